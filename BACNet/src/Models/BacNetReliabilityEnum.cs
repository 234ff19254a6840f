namespace BACNet.Models
{
    /// <summary>
    /// Reliability of an object's present value.
    /// </summary>
    public enum BacNetReliabilityEnum
    {
        NoFaultDetected = 0
    }
}
