/*
 * Creates a DateTime Value object with a fixed present value plus default status flags, event
 * state, reliability and out-of-service entries.
 */
namespace BACNet.Models
{
  public class DateTimeValueObject : CommonObject
  {
    public DateTimeValueObject(uint instanceNumber) : base(new ObjectIdentifier(ObjectTypeEnum.DateTimeValue, instanceNumber))
    {
      // The present value starts as a hard-coded date and time rather than the current clock, so
      // callers wanting a real timestamp must overwrite this entry.
      PropertyDict[PropertyIdEnum.PresentValue] = new DateTimeValue()
      {
        Value = new BDateTime()
        {
          Date = new BDate(){Year = 2016, Month = 6, Day = 2, WeekDay = 4},
          Time = new BTime(){Hours = 12, Minutes = 9, Seconds = 35, Centiseconds = 50}
        }
      };
      PropertyDict[PropertyIdEnum.StatusFlags] = new BitStringValue<StatusFlagsEnum>();
      PropertyDict[PropertyIdEnum.EventState] = new EnumValue<BacNetEventStateEnum>();
      PropertyDict[PropertyIdEnum.Reliability] = new EnumValue<BacNetReliabilityEnum>();
      PropertyDict[PropertyIdEnum.OutOfService] = new BoolValue();
    }
  }
}
