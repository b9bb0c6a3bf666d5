/*
 * Hosts the embedded EULA control together with a destination text box, and lets the install click
 * through only after the typed folder passes a local path check. The constructor subscribes to the
 * EULA control's install event. Its handler validates the text box, marks the box with a localized
 * invalid-state word in its Tag on failure, clears that Tag on success, and then raises this
 * control's own install event. A folder browser can fill the text box, and the EULA setup and
 * button lock, unlock and validate-state calls are passed straight to the embedded control.
 */
namespace InstallerWPFUI
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Forms;
    using InstallerUIEngine;

    /// <summary>
    /// Логика взаимодействия для PageDestination.xaml
    /// </summary>
    public partial class PageDestination : System.Windows.Controls.UserControl, IPageWithCustomCloseButton
    {
        CloseButtonStyle closeButtonStyle;
        /// <summary>
        /// Cached on the first failed validation so the resource lookup runs once.
        /// </summary>
        private string invalidStateWord;

        /// <summary>
        /// Gets a value indicating whether is on eula page checkbox checked.
        /// </summary>
        public bool? IsSendInfo
        {
            get
            {
                return this.pageEula.IsSendInfo;
            }
        }

        public string Destination
        {
            get
            {
                return this.tbDestination.Text;
            }
            set
            {
                this.tbDestination.Text = value;
            }
        }

        /// <summary>
        /// Raised only after the destination validates, with this control as sender and null event
        /// arguments.
        /// </summary>
        public event RoutedEventHandler onIinstallClick;
         
        public PageDestination()
        {
            this.InitializeComponent();
            this.pageEula.onIinstallClick += this.pageEula_onIinstallClick;
            this.pageEula.InitAsPartOfDestination();
            closeButtonStyle = CloseButtonStyle.Silver;
        }

        public void SetEula(Dictionary<string, string> eulas, bool? isSendInfoChecked)
        {
            this.pageEula.SetEula(eulas, isSendInfoChecked);
        }

        /// <summary>
        /// A path passes only if it is non-blank, begins with an existing logical drive root, has
        /// no invalid path characters and has a parent directory.
        /// </summary>
        private bool IsDirectoryValid(string dir)
        {
            bool drivePathOk = false;
            if (string.IsNullOrEmpty(dir.Trim()))
            {
                return false;
            }
            foreach (string drive in Directory.GetLogicalDrives())
            {
                // The match is a case-insensitive prefix test, so "c:\Apps" matches the drive
                // "C:\".
                if (dir.StartsWith(drive, StringComparison.InvariantCultureIgnoreCase))
                {
                    drivePathOk = true;
                }
            }
            if (drivePathOk == false)
            {
                return false;
            }
            foreach (char directorySymbol in Path.GetInvalidPathChars())
            {
                if (dir.Contains(directorySymbol))
                {
                    return false;
                }
            }
            // This rejects a bare drive root: "C:\" passes the prefix test but has no parent, so
            // installing directly into a drive root fails.
            if (Directory.GetParent(dir) == null)
            {
                return false;
            }
            return true;
        }

        private void pageEula_onIinstallClick(object sender, RoutedEventArgs e)
        {
            if (IsDirectoryValid(this.tbDestination.Text) == false)
            {
                if (string.IsNullOrEmpty(this.invalidStateWord))
                {
                    // Takes the text from the first merged resource dictionary under the key
                    // InvalidStateString.
                    this.invalidStateWord = (string)this.Resources.MergedDictionaries[0]["InvalidStateString"];
                }

                // On failure the event is not raised, and the Tag keeps the word until a later
                // valid click.
                this.tbDestination.Tag = this.invalidStateWord;
                return;
            }

            // Clears a previous invalid mark once the path validates.
            if (string.IsNullOrEmpty((string)this.tbDestination.Tag) == false)
            {
                this.tbDestination.Tag = string.Empty;
            }

            if (this.onIinstallClick != null)
            {
                this.onIinstallClick(this, null);
            }
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            FolderBrowserDialog folderDialog = new FolderBrowserDialog();
            // The dialog opens at the currently typed destination, and the text box changes only
            // when the user confirms with OK.
            folderDialog.SelectedPath = this.Destination;
            if (folderDialog.ShowDialog() == DialogResult.OK)
            {
                this.tbDestination.Text = folderDialog.SelectedPath;
            }
        }

        /// <summary>
        /// Задизейбливает кнопку Install
        /// </summary>
        public void LockInstallButton()
        {
            pageEula.LockInstallButton();
        }

        /// <summary>
        /// Активирует кнопку Install
        /// </summary>
        public void UnLockInstallButton()
        {
            pageEula.UnLockInstallButton();
        }

        public void FinishValidateState()
        {
            pageEula.FinishValidateState();
        }

        public void SetValidateState()
        {
            pageEula.SetValidateState();
        }

        public CloseButtonStyle GetCloseButtonStyle()
        {
            return closeButtonStyle;
        }
    }
}
