/*
 * Defines an accumulator object that stores an unsigned present value and maximum, both starting
 * at 0, plus status flags and an out-of-service flag.
 */
namespace BACNet.Models
{
    public class Accumulator : CommonObject
    {
        public Accumulator(uint instanceNumber) : base(new ObjectIdentifier(ObjectTypeEnum.Accumulator, instanceNumber))
        {
            PropertyDict[PropertyIdEnum.PresentValue] = new UIntValue(0);
            PropertyDict[PropertyIdEnum.MaxPresValue] = new UIntValue(0);
            PropertyDict[PropertyIdEnum.StatusFlags] = new BitStringValue<StatusFlagsEnum>();
            PropertyDict[PropertyIdEnum.OutOfService] = new BoolValue(false);
        }

        public uint PresentValue
        {
            // Reads 0 if AssignProperty replaced the entry with a non-UIntValue; the setter then
            // does nothing.
            get => (PropertyDict[PropertyIdEnum.PresentValue] as UIntValue)?.Value ?? 0;
            set
            {
                if (PropertyDict[PropertyIdEnum.PresentValue] is UIntValue v) v.Value = value;
            }
        }
    }
}
