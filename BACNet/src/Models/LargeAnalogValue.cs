/*
 * Defines a large analog value object: like the analog base, but it stores a double-precision
 * present value, plus status flags and engineering units; PresentValue reads 0 and ignores writes
 * when the entry isn't a DoubleValue.
 */
namespace BACNet.Models
{
    public class LargeAnalogValue : CommonObject
    {
        public LargeAnalogValue(uint instanceNumber) : base(new ObjectIdentifier(ObjectTypeEnum.LargeAnalogValue,
            instanceNumber))
        {
            PropertyDict[PropertyIdEnum.PresentValue] = new DoubleValue(0);
            PropertyDict[PropertyIdEnum.StatusFlags] = new BitStringValue<StatusFlagsEnum>();
            PropertyDict[PropertyIdEnum.Units] = new EnumValue<BacNetEngineeringUnitsEnum>();
        }

        public double PresentValue
        {
            get => (PropertyDict[PropertyIdEnum.PresentValue] as DoubleValue)?.Value ?? 0;
            set
            {
                if (PropertyDict[PropertyIdEnum.PresentValue] is DoubleValue v) v.Value = value;
            }
        }
    }
}
