/*
 * Abort PDU that carries an abort reason and a server flag; ClientTransaction reads only its
 * reason.
 */
using BACNet.Models;

namespace BACNet.APDUs
{
    public class AbortPdu : TrackedPdu
    {
        public override PduTypeEnum PduType => PduTypeEnum.Abort;
        public bool Server { get; set; }

        public AbortReason Reason { get; set; }

        public AbortPdu(){}
    }
}
