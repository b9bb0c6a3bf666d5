/*
 * Opens two files side by side in WinMerge, using an executable path read from the machine
 * registry; whether that path exists is checked once and cached.
 */
using System.Diagnostics;
using Microsoft.Win32;
namespace CR_DuplicateCodeUI {
    public class WinMergeComparer : IComparerProgram {
        private const string StrWinMergeExeKey = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Thingamahoochie\\WinMerge";
        private const string StrExecutable = "Executable";
        private bool? isAvailable;
        /// <summary>
        /// Returns empty when the value is absent, and null when the read throws or the value is
        /// not a string; both cases count as unavailable.
        /// </summary>
        string GetWinMergePath() {
            try {
                object value = Registry.GetValue(StrWinMergeExeKey, StrExecutable, null);
                if(value == null)
                    return string.Empty;
                else
                    return value as string;
            }
            catch { }
            return null;
        }
        bool CheckWinMergeIsAvailable() {
            string path = GetWinMergePath();
            return !string.IsNullOrEmpty(path);
        }
        #region IComparerProgram Members
        public void Run(string firstFile, string secondFile) {
            string execPath = GetWinMergePath();
            if(string.IsNullOrEmpty(execPath))
                return;
            // Each path is quoted so that paths with spaces stay single arguments.
            string args = string.Format("\"{0}\" \"{1}\"", firstFile, secondFile);
            ProcessStartInfo si = new System.Diagnostics.ProcessStartInfo(execPath, args);
            Process.Start(si);
        }
        public bool IsAvailable {
            get {
                // The result is cached after the first check, so this instance does not notice a
                // later install.
                if(isAvailable == null) {
                    isAvailable = CheckWinMergeIsAvailable();
                }
                return (bool)isAvailable;
            }
        }
        #endregion
    }
}
