/*
 * Binary value object: the shared binary base tagged with the BinaryValue type.
 */
namespace BACNet.Models
{
    public class BinaryValue : BinaryValueBase
    {
        public BinaryValue(uint instanceNumber)
            : base(new ObjectIdentifier(ObjectTypeEnum.BinaryValue, instanceNumber))
        {
        }
    }
}
