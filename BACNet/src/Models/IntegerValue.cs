/*
 * Models an Integer Value object with present value, status flags and units entries; PresentValue
 * reads and writes the stored IntValue in place.
 */
namespace BACNet.Models
{
  public class IntegerValue : CommonObject
  {
    /// <summary>
    /// Both accessors cast the dictionary entry to IntValue on every call, so replacing that entry
    /// with another type makes them throw InvalidCastException.
    /// </summary>
    public int PresentValue
    {
      get { return ((IntValue) PropertyDict[PropertyIdEnum.PresentValue]).Value; }
      set { ((IntValue) PropertyDict[PropertyIdEnum.PresentValue]).Value = value; }
    }

    public IntegerValue(uint instanceNumber) : base(new ObjectIdentifier(ObjectTypeEnum.IntegerValue, instanceNumber))
    {
			PropertyDict[PropertyIdEnum.PresentValue] = new IntValue();
      PropertyDict[PropertyIdEnum.StatusFlags] = new BitStringValue<StatusFlagsEnum>();
			PropertyDict[PropertyIdEnum.Units] = new EnumValue<BacNetEngineeringUnitsEnum>();
		}
  }
}
