/*
 * Shows an install page whose caption, version and explanatory text are set through Init, and
 * turns clicks on its trial and register buttons into the onInstallTrialClick and
 * onInstallRegisterClick events for the hosting code. SetRegisteredDisabled can switch the
 * register button off, and the page asks for the silver close button.
 */
using System.Windows;
using System.Windows.Controls;
using InstallerUIEngine;

namespace InstallerWPFUI {
	/// <summary>
	/// Interaction logic for PageInstall.xaml
	/// </summary>
	public partial class PageInstall : UserControl, IPageWithCustomCloseButton {
		public event RoutedEventHandler onInstallTrialClick;
		public event RoutedEventHandler onInstallRegisterClick;

		public PageInstall() {
			InitializeComponent();
		}
		/// <summary>
		/// A non-empty version gets a leading space so it sits apart from the caption; null or
		/// empty clears the version text.
		/// </summary>
		public void Init(string caption, string versionString, string annotation) {
			tbCaption.Text = caption;
			if (string.IsNullOrEmpty(versionString)) {
				tbVersion.Text = string.Empty;
			} else {
				tbVersion.Text = " " + versionString;
			}
			tbMainText.Text = annotation;
		}

		/// <summary>
		/// Delegates with an empty version, so the version text ends up blank.
		/// </summary>
		public void Init(string caption, string annotation) {
			Init(caption, string.Empty, annotation);
		}
		public void SetRegisteredDisabled() {
			btnInstallRegister.IsEnabled = false;
		}

		#region UI events

		/// <summary>
		/// Raises the event with this page as sender and null event args, so handlers must not rely
		/// on the args.
		/// </summary>
		private void btnInstallRegister_Click(object sender, RoutedEventArgs e) {
			if (onInstallRegisterClick != null) {
				onInstallRegisterClick(this, null);
			}
		}
		private void btnInstallTrial_Click(object sender, RoutedEventArgs e) {
			if (onInstallTrialClick != null) {
				onInstallTrialClick(this, null);
			}
		}
		#endregion

		#region IPageWithCustomCloseButton
		public CloseButtonStyle GetCloseButtonStyle() {
			return CloseButtonStyle.Silver;
		}
		#endregion

	}
}
