namespace BACNet.Models
{
    /// <summary>
    /// Engineering units of an analog value.
    /// </summary>
    public enum BacNetEngineeringUnitsEnum
    {
        SquareMeters = 0
    }
}
