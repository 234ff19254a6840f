/*
 * Models a Positive Integer Value object holding an unsigned present value, status flags and
 * units.
 */
namespace BACNet.Models
{
  public class PositiveIntegerValue : CommonObject
  {
    /// <summary>
    /// Reads and writes the Value of the stored UIntValue, casting each time, so an entry of
    /// another type throws InvalidCastException.
    /// </summary>
    public uint PresentValue
    {
      get { return ((UIntValue) PropertyDict[PropertyIdEnum.PresentValue]).Value;}
      set { ((UIntValue) PropertyDict[PropertyIdEnum.PresentValue]).Value = value;}
    }

    public PositiveIntegerValue(uint instanceNumber) : base(new ObjectIdentifier(ObjectTypeEnum.PositiveIntegerValue, instanceNumber))
    {
			PropertyDict[PropertyIdEnum.PresentValue] = new UIntValue();
			PropertyDict[PropertyIdEnum.StatusFlags] = new BitStringValue<StatusFlagsEnum>();
			PropertyDict[PropertyIdEnum.Units] = new EnumValue<BacNetEngineeringUnitsEnum>();
		}
  }
}
