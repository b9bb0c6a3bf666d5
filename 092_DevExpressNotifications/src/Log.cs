/*
 * A static fan-out logger: each message or exception goes to every registered listener in the
 * order they were added, and with no listeners it is dropped. The list is static and shared by all
 * callers in the AppDomain, so a listener added twice receives each entry twice.
 */
namespace DevExpress.Notifications {
    using System;
    using System.Collections.Generic;

    public static class Log {
        static List<ILogListener> listeners = new List<ILogListener>();
        public static void AddLogListener(ILogListener listener) {
            listeners.Add(listener);
        }
        public static void ClearLogListeners() {
            listeners.Clear();
        }
        public static void SendMessage(LogLevel level, string message, params object[] args) {
            foreach(ILogListener listener in listeners)
                listener.SendMessage(level, message, args);
        }
        public static void SendException(Exception exception) {
            foreach(ILogListener listener in listeners)
                listener.SendException(exception);
        }
    }
}
