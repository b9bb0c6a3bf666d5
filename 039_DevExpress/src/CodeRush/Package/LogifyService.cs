/*
 * Gates Logify crash reporting on a consent value, TrialSendInfo, stored under the local-machine
 * key SOFTWARE\DevExpress. ContainsSendData tells whether any value was stored, and CanSendData
 * tells whether that value is non-empty. WriteCanSendData stores "1" or an empty string. Start
 * creates the single static LogifyAlert client only when consent is present, and Stop stops it.
 * Registry errors are swallowed and client errors are logged, never thrown.
 */
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.Logify.Win;
using System;
using Microsoft.Win32;

namespace DevExpress.CodeRush.Package {
    static class LogifyService {
        const string MiniDumpServiceUrl = "";
        const string ApiKey = "YOUR_LOGIFY_API_KEY";
        const string AppName = "SolriNex for Roslyn";
        static LogifyAlert client;
        /// <summary>
        /// An empty value still counts here, so this reports whether a choice was stored at all,
        /// while CanSendData reports whether the choice was yes.
        /// </summary>
        public static bool ContainsSendData() {
            try {
                using (RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\DevExpress")) {
                    if (registryKey == null)
                        return false;
                    if (registryKey.GetValue("TrialSendInfo") == null)
                        return false;
                    return true;
                }
            }
            catch {
                return false;
            }
        }

        public static void WriteCanSendData(bool canSendData) {
            try {
                // The key is opened writable; a missing key or any write failure leaves the
                // registry unchanged without notice.
                using (RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\DevExpress", true)) {
                    if (registryKey == null)
                        return;
                    // Declining stores an empty string instead of deleting the value, so
                    // ContainsSendData still returns true afterwards.
                    if (canSendData)
                        registryKey.SetValue("TrialSendInfo", "1");
                    else
                        registryKey.SetValue("TrialSendInfo", "");
                }
            }
            catch { }
        }
        public static bool CanSendData() {
            try {
                using (RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\DevExpress")) {
                    if (registryKey == null)
                        return false;
                    object data = registryKey.GetValue("TrialSendInfo");
                    if (data == null)
                        return false;
                    // A value of any registry type counts as consent when its ToString result is
                    // non-empty.
                    if (String.IsNullOrEmpty(data.ToString()))
                        return false;
                    return true;
                }
            }
            catch {
                return false;
            }
        }
        public static void Start() {
            // Guarding on the existing client keeps Start from creating a second LogifyAlert.
            if (client != null)
                return;

            if (!CanSendData())
                return;
            try {
                client = new DevExpress.Logify.Win.LogifyAlert();
                client.ApiKey = ApiKey;
                client.Run();
                client.AppName = AppName;
                client.AppVersion = "17.1.7.0";
            }
            catch (Exception ex) {
                Log.SendException(ex);
            }
        }

        public static void Stop() {
            if (client == null)
                return;
            try {
                // The client stays non-null after Stop, so a later Start call returns at its first
                // check.
                client.Stop();
            }
            catch (Exception ex) {
                Log.SendException(ex);
            }
        }
    }
}
