namespace DevExpress.Notifications {
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// One notification as the client shows it; ActionUrl is what a click opens.
    /// </summary>
    public interface IClientNotification {
        string Identifier { get; }
        string Title { get; }
        string Description { get; }
        string ActionUrl { get; }
        bool IsTransient { get; }
    }

    /// <summary>
    /// String values kept per user under a key name; a missing key reads as null.
    /// </summary>
    public interface IClientNotificationStorage {
        void SetValue(string key, string value);
        string GetValue(string key);
    }

    public interface IClientInfoProvider {
        ClientInfo GetCurrentClient();
    }

    public interface IClientInfoProviderFactory {
        IClientInfoProvider CreateClientInfoProvider();
    }

    /// <summary>
    /// Asks the notification server for the client's notifications; the callback gets what it
    /// answered.
    /// </summary>
    public interface IClientNotificationWebService {
        void CheckForNotificationsAsync(ClientInfo client, Action<IClientNotification[]> callback);
    }

    public interface IClientNotificationUIService {
        void ShowNotifications(IEnumerable<IClientNotification> notifications);
    }

    /// <summary>
    /// Read access to HKEY_LOCAL_MACHINE.
    /// </summary>
    public interface IRegistryService {
        string[] GetLocalMachineSubKeyNames(string registryKey);
        bool TryGetLocalMachineStringValue(string registryKey, string keyName, out string result);
        bool TryGetLocalMachineIntValue(string registryKey, string keyName, out int result);
    }

    public enum LogLevel {
        Info,
        Warning,
        Error
    }

    public interface ILogListener {
        void SendMessage(LogLevel level, string message, object[] args);
        void SendException(Exception exception);
    }
}
