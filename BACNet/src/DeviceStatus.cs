/*
 * Device operating states with fixed codes 0 to 5, Operational being 0.
 */
namespace BACNet
{
    public enum DeviceStatus
    {
        Operational= 0,
        OperationalReadOnly= 1,
        DownloadRequired=2,
        DownloadInProgress=3,
        NonOperational=4,
        BackupInProgress = 5,
    }
}
