namespace BACNet.Models
{
    /// <summary>
    /// Last_Restart_Reason of a device.
    /// </summary>
    public enum RestartReason
    {
        Coldstart = 1
    }
}
