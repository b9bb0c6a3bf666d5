/*
 * Shows a modal trial welcome window whose buttons each close it after at most one action, and
 * isClosing makes a second click do nothing. Register finds a setup program through the registry
 * or, failing that, in the parent of the loader's directory, and runs it with /Register. Continue
 * runs an installer utility found in that same directory and passes it a licensing message code.
 * Both wait for the started program to exit and then save the consent checkbox choice for Logify
 * data sending. ShowTrialWelcome turns the dialog outcome into a TrialWindowResult.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using System.Diagnostics;
using System.IO;
using System.Windows.Interop;
using DevExpress.CodeRush.Common.Logify;

namespace DevExpress.ZenmeRix.Loader
{
    /// <summary>
    /// Interaction logic for TrialWelcome.xaml
    /// </summary>
    public partial class TrialWelcome : Window
    {
        #region Const
        /// <summary>
        /// Prefixes matched against file names in the parent directory when looking for the
        /// programs to start.
        /// </summary>
        const string STR_Setup_Name = "DevExpressCodeRushRegistration";
        const string STR_ReaderName = "InstallUtil";
        #endregion
        private TrialWindowResult _Result;
        private bool isClosing = false;

        public TrialWelcome()
        {
            InitializeComponent();
            tbVersion.Text = String.Format(" {0}", "16.1");
            // Consent starts checked. The box is hidden when a send-data choice is already stored,
            // and in that case WriteTrialInfoStatus leaves the stored choice alone.
            cbSendInfo.IsChecked = true;
            if (LogifyService.ContainsSendData())
            {
                cbSendInfo.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                cbSendInfo.Visibility = System.Windows.Visibility.Visible;
            }
        }

        private void CloseWindow()
        {
            Close();
        }

        private void WriteTrialInfoStatus()
        {
            if (cbSendInfo.Visibility == System.Windows.Visibility.Hidden)
                return;
            if (!cbSendInfo.IsChecked.HasValue)
                return;
            LogifyService.WriteCanSendData(cbSendInfo.IsChecked.Value);
            LogifyService.Start();
        }

        /// <summary>
        /// A missing key or value formats to an empty string, which File.Exists rejects, so the
        /// result is either an existing file path or empty.
        /// </summary>
        private string GetSetupFilePath(string keyPath, string keyName)
        {
            RegistryKey baseKey = Registry.LocalMachine.OpenSubKey(keyPath);
            if (baseKey != null)
            {
                var val = String.Format("{0}", baseKey.GetValue(keyName));
                if (File.Exists(val))
                    return val;
            }
            return String.Empty;
        }

        /// <summary>
        /// Retries under the 32-bit registry view, for example SOFTWARE\DevExpress\CodeRush\v16.1
        /// becomes SOFTWARE\Wow6432Node\DevExpress\CodeRush\v16.1.
        /// </summary>
        private string CalcSetupFilePath(string keyPath, string keyName)
        {
            string sFilePath = GetSetupFilePath(keyPath, keyName);
            if (sFilePath == String.Empty)
            {
                sFilePath = GetSetupFilePath(keyPath.Replace(@"SOFTWARE", @"SOFTWARE\Wow6432Node"), keyName);
            }
            return sFilePath;
        }

        private void ProcessStart(string name, bool waitForExit)
        {
            ProcessStart(name, string.Empty, waitForExit);
        }
        /// <summary>
        /// Failures, including an empty file name when no program was found, are logged and not
        /// rethrown, so the button handlers carry on to record the result and close.
        /// </summary>
        private void ProcessStart(string name, string arguments, bool waitForExit)
        {
            try
            {
                var process = new Process();
                process.StartInfo.FileName = name;
                process.StartInfo.Arguments = arguments;
                process.StartInfo.Verb = "Open";
                process.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
                process.Start();
                if (waitForExit)
                    process.WaitForExit();
            }
            catch (Exception ex)
            {
                DevExpress.CodeRush.Diagnostics.UserInterface.Log.SendException(ex);
            }
        }

        private void Register()
        {
            string file = CalcSetupFilePath(@"SOFTWARE\DevExpress\CodeRush\v16.1", "SetupFilePath");
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
            {
                // The fallback takes the first file, in the order Directory.GetFiles returns them,
                // whose name starts with the setup prefix, searching one directory above the
                // executing assembly.
                string path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                path = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(path))
                {
                    string[] files = Directory.GetFiles(path);
                    foreach (var currFile in files)
                    {
                        string onlyFile = Path.GetFileName(currFile);
                        if (!string.IsNullOrEmpty(onlyFile) && (onlyFile.StartsWith(STR_Setup_Name)))
                        {
                            file = currFile;
                            break;
                        }
                    }
                }
            }
            ProcessStart(file, "/Register", true);
        }
        private void ContinueTrial()
        {
            string file = String.Empty;
            string path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            path = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(path))
            {
                string[] files = Directory.GetFiles(path);
                foreach (var currFile in files)
                {
                    string onlyFile = Path.GetFileName(currFile);
                    if (!string.IsNullOrEmpty(onlyFile) && (onlyFile.StartsWith(STR_ReaderName)))
                    {
                        file = currFile;
                        break;
                    }
                }

            }
            // The enum member is passed as its numeric value in text form, and it is the only
            // argument the utility receives.
            string args = ((int)CodeRush.Common.DxLicensingMessages.codeRushV3GlobalLicenseRequired).ToString();
            ProcessStart(file, args, true);
        }

        #region event handlers

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // isClosing lets each handler run only once, so a double click cannot start a program
            // twice or overwrite the recorded result.
            if (isClosing)
                return;
            isClosing = true;
            DialogResult = false;
            _Result = TrialWindowResult.Cancel;
            CloseWindow();
        }

        private void bRegister_Click(object sender, RoutedEventArgs e)
        {
            if (isClosing)
                return;
            isClosing = true;
            // The window is hidden while the external program runs. The choice is recorded only
            // after the process exits, because ProcessStart waits for it.
            DialogResult = true;
            Hide();
            Register();
            this._Result = TrialWindowResult.Register;
            WriteTrialInfoStatus();
            CloseWindow();
        }

        private void bContinue_Click(object sender, RoutedEventArgs e)
        {
            if (isClosing)
                return;
            isClosing = true;
            DialogResult = true;
            Hide();
            ContinueTrial();
            this._Result = TrialWindowResult.ContinueTrial;
            WriteTrialInfoStatus();
            CloseWindow();
        }
        #endregion

        #region interfaces
        internal TrialWindowResult ShowTrialWelcome()
        {
            // Reset so a result from an earlier showing cannot leak through. Any outcome other
            // than a true dialog result, such as the close button or closing the window, reports
            // Cancel.
            _Result = TrialWindowResult.Cancel;
            var result = ShowDialog();
            if (result.HasValue && result.Value)
                return _Result;
            else
                return TrialWindowResult.Cancel;
        }
        #endregion

        #region event handlers
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
        #endregion
    }

}
