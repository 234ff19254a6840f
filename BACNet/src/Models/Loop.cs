/*
 * Creates a Loop object seeded with zero present value, controlled variable value and setpoint,
 * default status flags, and out-of-service explicitly false.
 */
namespace BACNet.Models
{
  public class Loop : CommonObject
  {
    public Loop(uint instanceNumber) : base(new ObjectIdentifier(ObjectTypeEnum.Loop, instanceNumber))
    {
      PropertyDict[PropertyIdEnum.PresentValue] = new RealValue(0);
      PropertyDict[PropertyIdEnum.StatusFlags] = new BitStringValue<StatusFlagsEnum>();
      PropertyDict[PropertyIdEnum.OutOfService] = new BoolValue(false);
      PropertyDict[PropertyIdEnum.ControlledVariableValue] = new RealValue(0);
      PropertyDict[PropertyIdEnum.Setpoint] = new RealValue(0);
    }
  }
}
