/*
 * Builds a time-value object whose table holds a present value, status flags, event state,
 * reliability and an out-of-service flag. It has no typed accessors, so access goes through
 * ObjectBase.
 */
namespace BACNet.Models
{
    public class TimeValueObject : CommonObject
    {
        public TimeValueObject(uint instanceNumber) : base( new ObjectIdentifier( ObjectTypeEnum.TimeValue, instanceNumber))
        {
            PropertyDict[PropertyIdEnum.PresentValue] = new TimeValue(null, 30, 0, 0);
            PropertyDict[PropertyIdEnum.StatusFlags] = new BitStringValue<StatusFlagsEnum>();
            PropertyDict[PropertyIdEnum.EventState] = new EnumValue<BacNetEventStateEnum>();
            PropertyDict[PropertyIdEnum.Reliability] = new EnumValue<BacNetReliabilityEnum>();
            PropertyDict[PropertyIdEnum.OutOfService] = new BoolValue();
        }
    }
}
