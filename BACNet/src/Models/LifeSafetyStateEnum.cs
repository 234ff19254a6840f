namespace BACNet.Models
{
    /// <summary>
    /// State of a life safety point or zone.
    /// </summary>
    public enum LifeSafetyStateEnum
    {
        Quiet = 0
    }
}
