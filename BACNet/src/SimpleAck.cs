/*
 * Simple-ack PDU: a service-tracked PDU whose only addition is its SimpleAck type.
 */
namespace BACNet
{
    public class SimpleAck : ServiceTrackedPdu
    {
        public override PduTypeEnum PduType => PduTypeEnum.SimpleAck;
    }
}
