/*
 * Backup and restore progress states; Idle is 0, so RestoreFailure implicitly becomes 6.
 */
namespace BACNet
{
    public enum BackupState
    {
        Idle = 0,
        PreparingForBackup,
        PreparingForRestore,
        PerformingABackup,
        PerformingARestore,
        BackupFailure,
        RestoreFailure,
    }
}
