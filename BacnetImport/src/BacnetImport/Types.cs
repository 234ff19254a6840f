/*
 * Message severity levels and read or write access kinds.
 */
namespace BacnetImport
{
    public enum TypeMessage
    {
        Info,
        Warn,
        Error
    }

    public enum TypeAccess
    {
        ReadOnly,
        ReadWrite
    }
}
