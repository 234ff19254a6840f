/*
 * Binary output object: the shared binary base tagged with the BinaryOutput type.
 */
namespace BACNet.Models
{
    public class BinaryOutput : BinaryValueBase
    {
        public BinaryOutput(uint instanceNumber) : base(new ObjectIdentifier(ObjectTypeEnum.BinaryOutput, instanceNumber))
        {
        }
    }
}
