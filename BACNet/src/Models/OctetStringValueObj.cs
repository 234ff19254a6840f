/*
 * Creates an Octet String Value object whose present value and relinquish default start as
 * default-constructed octet strings, plus status flags, event-state, reliability and
 * out-of-service entries.
 */
namespace BACNet.Models
{
  public class OctetStringValueObj : CommonObject
  {
    public OctetStringValueObj(uint instanceNumber) : base(new ObjectIdentifier(ObjectTypeEnum.OctetStringValue, instanceNumber))
    {
      PropertyDict[PropertyIdEnum.PresentValue] = new OctetStringValue();
      PropertyDict[PropertyIdEnum.RelinquishDefault] = new OctetStringValue();
      PropertyDict[PropertyIdEnum.StatusFlags] = new BitStringValue<StatusFlagsEnum>();
      PropertyDict[PropertyIdEnum.EventState] = new EnumValue<BacNetEventStateEnum>();
      PropertyDict[PropertyIdEnum.Reliability] = new EnumValue<BacNetReliabilityEnum>();
      PropertyDict[PropertyIdEnum.OutOfService] = new BoolValue();
    }

    /// <summary>
    /// Both accessors cast the PresentValue entry on every call, so they throw InvalidCastException
    /// if that entry is replaced by a non-OctetStringValue.
    /// </summary>
    public byte[] PresentValue
    {
      get { return ((OctetStringValue) PropertyDict[PropertyIdEnum.PresentValue]).Value;}
      set { ((OctetStringValue) PropertyDict[PropertyIdEnum.PresentValue]).Value = value; }
    }
  }
}
