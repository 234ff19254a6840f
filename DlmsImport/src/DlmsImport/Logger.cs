namespace DlmsImport
{
    /// <summary>
    /// Passes status messages and log lines to whoever listens, the main window.
    /// </summary>
    static class Logger
    {
        public delegate void Text(string msg);

        public static event Text OnMessage;
        public static event Text OnLog;

        public static void SendMessage(string msg)
        {
            OnMessage?.Invoke(msg);
        }

        public static void SendLog(string msg)
        {
            OnLog?.Invoke(msg);
        }
    }
}
