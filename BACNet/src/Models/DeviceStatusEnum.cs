/*
 * Same names and codes as DeviceStatus, so a cast between them keeps each member.
 */
namespace BACNet.Models
{
    public enum DeviceStatusEnum
    {
        Operational = 0,
        OperationalReadOnly = 1,
        DownloadRequired = 2,
        DownloadInProgress = 3,
        NonOperational = 4,
        BackupInProgress = 5,
    }
}
