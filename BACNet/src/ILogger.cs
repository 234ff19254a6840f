/*
 * Writes plain or formatted log messages, and can also clear, save or copy the log.
 */
namespace BACNet
{
    public interface ILogger
    {
        void Write(string message);
        void Write(string messageFormat, params object[] paramObjects);
        void Clear();
        void Save();
        void CopyToClipboard();
    }
}
