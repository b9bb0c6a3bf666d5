/*
 * Shows a maintenance page whose modify, register, remove and repair buttons each stand for one
 * InstallType. Each button is mapped to its InstallType at construction, and btnAction_Click looks
 * up the clicked button and raises onNextClick, passing the type as the event's source.
 * InitButtons(bool, bool, bool) and InitRemoveOnly then decide which buttons stay visible.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using InstallerUIEngine;

namespace InstallerWPFUI {
	/// <summary>
	/// Interaction logic for PageModify.xaml
	/// </summary>
	public partial class PageModify : UserControl, IPageWithCustomCloseButton {

		public event RoutedEventHandler onNextClick;
		/// <summary>
		/// Filled once in the constructor after InitializeComponent, since the button fields must
		/// already exist to serve as keys.
		/// </summary>
		private Dictionary<Button, InstallType> actionButtons;

		private void InitButtons() {
			actionButtons = new Dictionary<Button, InstallType>();
			actionButtons[this.btnModify] = InstallType.Modify;
			actionButtons[this.btnRegister] = InstallType.Register;
			actionButtons[this.btnRemove] = InstallType.Remove;
			actionButtons[this.btnRepair] = InstallType.Repair;
		}

		public PageModify() {
			InitializeComponent();
			InitButtons();
		}

		public void Init(string caption, string versionString) {
			tbCaption.Text = caption;
			// The space is always added, so a null or empty version still leaves a single space.
			tbVersion.Text = " " + versionString;
		}

		public void InitRemoveOnly(string caption, string versionString, string mainText) {
			Init(caption, versionString);
			tbMainText.Text = mainText;
			// Only the remove button is left untouched and keeps its own visibility.
			btnModify.Visibility = btnRegister.Visibility = btnRepair.Visibility = Visibility.Collapsed;
		}

		public void InitButtons(bool isRegistered, bool isRegisterAvailable, bool isCanModify) {
			btnModify.Visibility = isCanModify ? Visibility.Visible : Visibility.Collapsed;
			// The register button shows only when not yet registered and registration is
			// available; the inner assignment just yields Visible. Remove and repair are not
			// changed here.
			btnRegister.Visibility = isRegistered || !isRegisterAvailable  ? Visibility.Collapsed : (btnRegister.Visibility = Visibility.Visible);
		}

		private void btnAction_Click(object sender, RoutedEventArgs e) {
			InstallType it = actionButtons[(Button)sender];
			if (onNextClick != null) {
				// Handlers read the chosen InstallType from the event args' Source, e.g. a click
				// on btnRepair gives InstallType.Repair.
				onNextClick(this, new RoutedEventArgs(null, it));
			}
		}

		#region IPageWithCustomCloseButton
		public CloseButtonStyle GetCloseButtonStyle() {
			return CloseButtonStyle.Silver;
		}
		#endregion
	}
}
