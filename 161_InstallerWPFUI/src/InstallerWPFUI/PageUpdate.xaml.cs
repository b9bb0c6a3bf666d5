/*
 * Page announcing an available update, with a caption, a version, a "what's new" link and an
 * Update button that raises onUpdateClick with this page as sender.
 */
using System.Windows;
using System.Windows.Controls;
using InstallerUIEngine;
using System;

namespace InstallerWPFUI
{
    public partial class PageUpdate : UserControl, IPageWithCustomCloseButton
    {
        public event RoutedEventHandler onUpdateClick = null;

        public PageUpdate()
        {
            InitializeComponent();
        }

        public void Init(string caption, string versionString, string whatsNewLink)
        {
            this.tbCaption.Text = caption;
            // The leading space separates the version from the text before it in the layout.
            this.tbVersion.Text = " " + versionString;
            // whatsNewLink must be an absolute URI, because the Uri constructor throws on a
            // relative or empty string.
            this.linkWhatsNew.NavigateUri = new Uri(whatsNewLink);
        }

        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            if (onUpdateClick != null)
            {
                onUpdateClick(this, null);
            }
        }

        public CloseButtonStyle GetCloseButtonStyle()
        {
            return CloseButtonStyle.Silver;
        }
    }
}
