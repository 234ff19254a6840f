/*
 * Passes log and status messages to any subscriber of OnMessage, always on the UI thread's
 * dispatcher, so handlers can update window state.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace BacnetImport
{
    static class Logger
    {

        public delegate void Message(string msg, TypeMessage Type, bool ToStatus);

        /// <summary>
        /// The dispatcher is fetched on the first message, so an application instance must exist by
        /// then.
        /// </summary>
        static Lazy<Dispatcher> dispatcher = new Lazy<Dispatcher>(() => Application.Current.Dispatcher);

        public static event Message OnMessage;

        //Добавить сообщение в лог и статус
        public static void SendMessage(string msg, TypeMessage Type, bool ToStatus)
        {
            // Messages from the UI thread are handled at once. Messages from other threads are
            // queued and not awaited, so they may arrive after the sender has moved on.
            if (dispatcher.Value.CheckAccess())
                OnMessage?.Invoke(msg, Type, ToStatus);
            else
                dispatcher.Value.InvokeAsync(() => OnMessage?.Invoke(msg, Type, ToStatus));
        }

    }
}
