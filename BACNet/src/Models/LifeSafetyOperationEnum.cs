namespace BACNet.Models
{
    /// <summary>
    /// Operation expected of a life safety point or zone.
    /// </summary>
    public enum LifeSafetyOperationEnum
    {
        None = 0,
        Silence = 1,
        SilenceAudible = 2,
        SilenceVisual = 3,
        Reset = 4,
        ResetAlarm = 5,
        ResetFault = 6,
        Unsilence = 7,
        UnsilenceAudible = 8,
        UnsilenceVisual = 9
    }
}
