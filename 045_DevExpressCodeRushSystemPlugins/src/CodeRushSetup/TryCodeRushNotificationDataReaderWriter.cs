/*
 * Stores and reads whether the "try CodeRush" notification has been shown or turned off, using two
 * string flags under a per-user registry key. Reading maps the flags to a state, with suppression
 * taking precedence, and failures turn into a logged Unknown. Writing only ever sets a flag to
 * "True" and never clears one.
 */
using System;
using DevExpress.CodeRush.Platform;
using System.IO;

namespace DevExpress.CodeRush.SystemPlugins.CodeRushSetup {
    class TryCodeRushNotificationDataReaderWriter : ITryCodeRushNotificationDataReaderWriter {
        const string STR_CurrentUser = "HKEY_CURRENT_USER";
        const string STR_RegistryRootBase = "Software\\DevExpress\\CodeRush\\CRR1.1\\SetupWizard";
        public TryCodeRushNotificationState ReadState() {
            try {
                string runOnceValue;
                // Path.Combine joins the hive and key with a backslash, giving the full registry
                // path the read call expects.
                RegistrySystem.ReadStringValue(Path.Combine(STR_CurrentUser, STR_RegistryRootBase), "RunOnce", out runOnceValue);
                string suppressValue;
                RegistrySystem.ReadStringValue(Path.Combine(STR_CurrentUser, STR_RegistryRootBase), "Suppress", out suppressValue);
                bool runOnce;
                // Missing or unparsable text counts as false; bool.TryParse ignores case, so
                // "true" and "True" both set the flag.
                if (!bool.TryParse(runOnceValue, out runOnce)) runOnce = false;
                bool suppress;
                if (!bool.TryParse(suppressValue, out suppress)) suppress = false;
                // Suppress wins over RunOnce: with both flags true the state is Canceled, not
                // Shown.
                if (suppress) return TryCodeRushNotificationState.Canceled;
                if (runOnce) return TryCodeRushNotificationState.Shown;
                return TryCodeRushNotificationState.ShouldBeShown;
            } catch (Exception exc) {
                Platform.Diagnostics.Log.SendException(exc);
                return TryCodeRushNotificationState.Unknown;
            }
        }
        /// <summary>
        /// Only Shown and Canceled are persisted; any other state writes nothing, and each write
        /// failure is logged and swallowed.
        /// </summary>
        public void WriteState(TryCodeRushNotificationState state) {
            if (state == TryCodeRushNotificationState.Shown) {
                try {
                    RegistrySystem.SetValues(STR_CurrentUser, STR_RegistryRootBase, new string[] { "RunOnce" }, new object[] { "True" });
                } catch (Exception exc) {
                    Platform.Diagnostics.Log.SendException(exc);
                }
            }
            if (state == TryCodeRushNotificationState.Canceled) {
                try {
                    RegistrySystem.SetValues(STR_CurrentUser, STR_RegistryRootBase, new string[] { "Suppress" }, new object[] { "True" });
                } catch (Exception exc) {
                    Platform.Diagnostics.Log.SendException(exc);
                }
            }
        }
    }
}
