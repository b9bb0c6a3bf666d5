using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using InstallerUIEngine;

namespace InstallerWPFUI
{
    /// <summary>
    /// Shows the licence agreements of what is installed. Install is enabled only while the
    /// agreements are accepted and the page is not locked or validating.
    /// </summary>
    public partial class PageEula : UserControl
    {
        public event RoutedEventHandler onIinstallClick;
        bool locked;
        bool validating;

        public PageEula()
        {
            InitializeComponent();
            tbCaption.Text = InstallerUIEngine.Properties.Resources.pageDestination_DestinationText;
            cbAccept.Content = InstallerUIEngine.Properties.Resources.pageDestination_LicenseCheckBoxContent;
            cbSendInfo.Content = InstallerUIEngine.Properties.Resources.pageEula_SendInfoText;
            btnInstall.Content = InstallerUIEngine.Properties.Resources.pageDestination_InstallButtonContent;
        }

        public bool? IsSendInfo
        {
            get { return cbSendInfo.IsChecked; }
        }

        /// <summary>
        /// The destination page shows its own caption above this one.
        /// </summary>
        public void InitAsPartOfDestination()
        {
            tbCaption.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// eulas maps each agreement's name to its text; they are shown one after another.
        /// </summary>
        public void SetEula(Dictionary<string, string> eulas, bool? isSendInfoChecked)
        {
            StringBuilder text = new StringBuilder();
            foreach (KeyValuePair<string, string> eula in eulas)
            {
                text.AppendLine(eula.Key);
                text.AppendLine(eula.Value);
                text.AppendLine();
            }
            tbEula.Text = text.ToString();
            cbSendInfo.IsChecked = isSendInfoChecked;
        }

        public void LockInstallButton()
        {
            locked = true;
            UpdateInstallButton();
        }

        public void UnLockInstallButton()
        {
            locked = false;
            UpdateInstallButton();
        }

        public void SetValidateState()
        {
            validating = true;
            wbValidate.SetAnimationEnabled(true);
            UpdateInstallButton();
        }

        public void FinishValidateState()
        {
            validating = false;
            wbValidate.SetAnimationEnabled(false);
            UpdateInstallButton();
        }

        void UpdateInstallButton()
        {
            btnInstall.IsEnabled = cbAccept.IsChecked == true && !locked && !validating;
        }

        void cbAccept_Changed(object sender, RoutedEventArgs e)
        {
            UpdateInstallButton();
        }

        void btnInstall_Click(object sender, RoutedEventArgs e)
        {
            if (onIinstallClick != null)
            {
                onIinstallClick(this, null);
            }
        }
    }
}
