/*
 * Gives analog input, output and value objects a shared base that stores a real present value,
 * status flags and engineering units, while each subclass fixes only the object type; PresentValue
 * edits the stored RealValue in place.
 */
namespace BACNet.Models
{
    public abstract class AnalogValueBase : CommonObject
    {
        public AnalogValueBase(ObjectIdentifier objectIdentifier) : base(objectIdentifier)
        {
            PropertyDict[PropertyIdEnum.PresentValue] = new RealValue(0);
            PropertyDict[PropertyIdEnum.StatusFlags] = new BitStringValue<StatusFlagsEnum>();
            PropertyDict[PropertyIdEnum.Units] = new EnumValue<BacNetEngineeringUnitsEnum>();
        }

        public float PresentValue
        {
            // Falls back to 0 when the entry isn't a RealValue.
            get => (PropertyDict[PropertyIdEnum.PresentValue] as RealValue)?.Value ?? 0;
            set
            {
                if (PropertyDict[PropertyIdEnum.PresentValue] is RealValue v) v.Value = value;
            }
        }
    }

    public class AnalogInput : AnalogValueBase
    {
        public AnalogInput(uint instanceNumber) : base(new ObjectIdentifier(ObjectTypeEnum.AnalogInput, instanceNumber))
        {
        }
    }
}
