/*
 * Analog value object: the shared analog base with the AnalogValue type.
 */
namespace BACNet.Models
{
    public class AnalogValue : AnalogValueBase
    {
        public AnalogValue(uint instanceNumber) : base(new ObjectIdentifier(ObjectTypeEnum.AnalogValue, instanceNumber))
        {
        }
    }
}
