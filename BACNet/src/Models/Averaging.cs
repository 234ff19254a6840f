/*
 * Builds an Averaging object whose PropertyDict starts with zero real values for maximum, minimum
 * and average, and zero unsigned counters for samples and window settings.
 */
namespace BACNet.Models
{
  public class Averaging : CommonObject
  {
    /// <summary>
    /// Indexer assignment replaces any entry already stored under the same key, so these seven
    /// defaults win over earlier ones.
    /// </summary>
    public Averaging(uint instanceNumber) : base(new ObjectIdentifier(ObjectTypeEnum.Averaging, instanceNumber))
    {
      PropertyDict[PropertyIdEnum.MaximumValue] = new RealValue(0);
      PropertyDict[PropertyIdEnum.MinimumValue] = new RealValue(0);
      PropertyDict[PropertyIdEnum.AverageValue] = new RealValue(0);
      PropertyDict[PropertyIdEnum.AttemptedSamples] = new UIntValue(0);
      PropertyDict[PropertyIdEnum.ValidSamples] = new UIntValue(0);
      PropertyDict[PropertyIdEnum.WindowInterval] = new UIntValue(0);
      PropertyDict[PropertyIdEnum.WindowSamples] = new UIntValue(0);
    }
  }
}
