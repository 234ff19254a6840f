/*
 * Incoming unconfirmed request, built by ServerUser from the network indication and the decoded
 * PDU and raised through its UnconfirmedServiceIndication event.
 */
using BACNet.Network;

namespace BACNet.Application
{
    public class UnconfServIndication : AbstractServicePrimitive
    {
        public UnconfServIndication()
        {
        }
        
        public UnconfServIndication(NDataUnitIndication nDataUnitIndication, UnconfirmedRequestPdu unconfRequestPdu) : base(nDataUnitIndication)
        {
            this.Request        = unconfRequestPdu.ServiceRequest;
            this.ServiceChoice  = unconfRequestPdu.ServiceChoice;
        }

        public UnConfirmedServiceRequest Request { get; set; }
        public UnconfirmedServiceChoiceEnum ServiceChoice { get; set; }
    }
}
