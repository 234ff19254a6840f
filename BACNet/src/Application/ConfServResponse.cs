/*
 * Reply to a confirmed request, paired with its ConfServIndication so ServerUser can route it to
 * the same server transaction.
 */
#region

using BACNet.Network;

#endregion

namespace BACNet.Application
{
    public class ConfServResponse : AbstractServicePrimitive
    {
        public TransactionId TransactionId { get; set; }
        public ConfirmedServiceChoiceEnum ServiceChoice { get; set; }
        public ServiceResponse ServiceResponse { get; set; }

        public ConfServResponse()
        {
        }

        public ConfServResponse(ConfServIndication request)
        {
            // Da takes the request's source, so the reply goes back to the requester;
            // ServiceResponse is left for the caller to set.
            this.Da             = request.Sa;
            this.Np             = request.Np;
            this.Sec            = request.Sec;
            this.TransactionId  = request.TransactionId;
            this.ServiceChoice  = request.ServiceChoice;
        }
    }
}
