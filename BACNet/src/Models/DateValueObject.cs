/*
 * Creates a Date Value object whose present value starts as a fixed date built from four numbers,
 * with default status flags, event-state, reliability and out-of-service entries.
 */
namespace BACNet.Models
{
  public class DateValueObject : CommonObject
  {
    public DateValueObject(uint instanceNumber) : base(new ObjectIdentifier(ObjectTypeEnum.DateValue, instanceNumber))
    {
      PropertyDict[PropertyIdEnum.PresentValue] = new DateValue(2016,5,31,2);
      PropertyDict[PropertyIdEnum.StatusFlags] = new BitStringValue<StatusFlagsEnum>();
      PropertyDict[PropertyIdEnum.EventState] = new EnumValue<BacNetEventStateEnum>();
      PropertyDict[PropertyIdEnum.Reliability] = new EnumValue<BacNetReliabilityEnum>();
      PropertyDict[PropertyIdEnum.OutOfService] = new BoolValue();
    }
  }
}
