/*
 * A hyperlink that opens its NavigateUri through Process.Start, on a click or on Space pressed and
 * released while it has focus. Any failure to open is swallowed.
 */
using System.Windows;
using System.Windows.Documents;
using System.Diagnostics;
using System.Windows.Input;

namespace InstallerWPFUI
{
    public partial class WorkingHyperlink : Hyperlink
    {
        public WorkingHyperlink() {
            InitializeComponent();
        } 

        private void hyperlink_Click(object sender, RoutedEventArgs e) {
            OpenUrl((Hyperlink)sender);
        }

        private static void OpenUrl(Hyperlink hyperlink) {
            try {
				// A null NavigateUri or a relative URI makes this line throw; the empty catch
				// swallows that, so nothing opens.
				var urlToOpen = hyperlink.NavigateUri.AbsoluteUri;
				if(!string.IsNullOrEmpty(urlToOpen))
					Process.Start(urlToOpen);
			}
			catch { }
        }

        /// <summary>
        /// Set only by a Space key-down on this link, so a Space pressed elsewhere and released
        /// here opens nothing.
        /// </summary>
        bool spaseInDown = false;

        private void Hyperlink_KeyDown(object sender, KeyEventArgs e) {
            if(e.Key == Key.Space) 
                spaseInDown = true;
        }

        private void Hyperlink_KeyUp(object sender, KeyEventArgs e) {
            if(e.Key == Key.Space && spaseInDown) 
                OpenUrl((Hyperlink)sender);
            // The flag is cleared on every key-up, so each press opens the link at most once.
            spaseInDown = false;
        }
    }
}
