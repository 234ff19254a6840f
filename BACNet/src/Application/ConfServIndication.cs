/*
 * Incoming confirmed request raised to the server user, with addresses and priority from the
 * network indication and the service choice and request from the decoded PDU.
 */
#region

using BACNet.Network;

#endregion

namespace BACNet.Application
{
    public class ConfServIndication : AbstractServicePrimitive
    {
        public ConfServIndication()
        {
        }

        public ConfServIndication(NDataUnitIndication nDataUnitIndication, ConfirmedRequestPdu confirmedRequestPdu)
                : base(nDataUnitIndication)
        {
            this.Request = confirmedRequestPdu.ServiceRequest;
            this.ServiceChoice = confirmedRequestPdu.ServiceChoice;
        }

        public ConfirmedServiceRequest Request { get; private set; }
        public ConfirmedServiceChoiceEnum ServiceChoice { get; private set; }

        /// <summary>
        /// Not set by the constructor; ConfServResponse copies it so the reply finds its server
        /// transaction.
        /// </summary>
        public TransactionId TransactionId { get; set; }
    }
}
