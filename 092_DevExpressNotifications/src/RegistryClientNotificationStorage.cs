/*
 * Keeps notification settings as named values under a per-user registry key.
 */
using Microsoft.Win32;

namespace DevExpress.Notifications {
    public class RegistryClientNotificationStorage : IClientNotificationStorage {
        const string StrRegKeyName = @"HKEY_CURRENT_USER\SOFTWARE\DevExpress\Notifications";
        #region IClientNotificationStorage Members
        public void SetValue(string key, string value) {
            // Registry.SetValue creates the key if it is missing and stores the string as REG_SZ.
            Registry.SetValue(StrRegKeyName, key, value);
        }
        public string GetValue(string key) {
            object result = Registry.GetValue(StrRegKeyName, key, null);
            if(result == null)
                return null;
            // Null means the key or value is missing; other value kinds are turned into text, so a
            // DWORD 1 reads as "1".
            return result.ToString();
        }
        #endregion
    }
}
