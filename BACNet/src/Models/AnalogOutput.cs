/*
 * Analog output object: the shared analog base with the AnalogOutput type.
 */
namespace BACNet.Models
{
    public class AnalogOutput : AnalogValueBase
    {
        public AnalogOutput(uint instanceNumber) : base(new ObjectIdentifier(ObjectTypeEnum.AnalogOutput, instanceNumber))
        {
        }
    }
}
