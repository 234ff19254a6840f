/*
 * Reject outcome of a confirmed request; ClientUser puts its RejectReason into the message of an
 * ApplicationException.
 */
using BACNet.Network;

namespace BACNet.Application
{
    public class RejectIndication : AbstractServicePrimitive
    {
        public RejectIndication(NDataUnitIndication nDataUnitIndication, RejectReasonEnum rejectReason) : base(nDataUnitIndication)
        {
            RejectReason = rejectReason;
        }
        
        public RejectReasonEnum RejectReason { get; set; }
    }
}
