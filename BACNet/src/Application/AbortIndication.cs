/*
 * Abort outcome of a confirmed request, built from an abort PDU's indication and reason, or with
 * only Reason set on timeout or cancel.
 */
using BACNet.Network;

namespace BACNet.Application
{
    public class AbortIndication : AbstractServicePrimitive
    {
        public AbortIndication()
        {
        }

        public AbortIndication(NDataUnitIndication nDataUnitIndication, Models.AbortReason reason) : base(nDataUnitIndication)
        {
            Reason = reason;
        }

        public Models.AbortReason Reason { get; set; }
    }
}
