/*
 * A trial welcome window that hides its send-info checkbox when send data already exists. The
 * Register and Continue buttons hide the window, pass the checkbox state to SetupManager, track
 * the choice, may ask for a restart, start LogifyService and close. The isClosing flag makes the
 * first of Close, Register or Continue the only one that runs. The Activated and Deactivated
 * handlers switch Topmost so the window stays on top only while its owner's windows are in use.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.Platform.Setup;
using DevExpress.CodeRush.Platform.Utils;
using Microsoft.VisualStudio.Shell.Interop;

namespace DevExpress.CodeRush.Package.Trial {
	public partial class TrialWelcome {
		private const string STR_ReaderName = "InstallUtil";
		/// <summary>
		/// Set by the first close or action click; later clicks return at once, so the setup calls
		/// and tracking run only once.
		/// </summary>
		bool isClosing;

		public string HostVersion { get; set; }
		public TrialWelcome() {
			InitializeComponent(); 
			tbVersion.Text = String.Format(" {0}", "17.1");
			cbSendInfo.IsChecked = true;
			if(LogifyService.ContainsSendData()) {
				cbSendInfo.Visibility = Visibility.Hidden;
			} else {
				cbSendInfo.Visibility = Visibility.Visible;
			}
		}
		void TrackEventTrial(string eventName) {
			try {
				if(string.IsNullOrEmpty(eventName))
					return;
				// For example, "Continue" is sent as "Welcome_Continue"; a failure is only logged,
				// so tracking never stops the close.
				EventTracker.SendWindows(string.Format("Welcome_{0}", eventName));
			} catch(Exception e) { 
				Log.SendException(e);
			}
		}
		void CloseWindow() {
			this.Close();
		}
		/// <summary>
		/// True only when the checkbox is visible and checked; hidden or indeterminate (null) gives
		/// false.
		/// </summary>
		bool WriteTrialInfoStatus() {
			if(cbSendInfo.Visibility == Visibility.Hidden)
				return false;
			if(!cbSendInfo.IsChecked.HasValue)
				return false;
			return cbSendInfo.IsChecked.Value;
		}
		void RunAction(TrialWindowResult action) {
			if(isClosing)
				return;
			isClosing = true;
			this.Hide();
			bool flag = WriteTrialInfoStatus();
			if(action == TrialWindowResult.ContinueTrial) {
				SetupManager.ContinueTrial(flag);
				TrackEventTrial("Continue");
			}
			else
				if(action == TrialWindowResult.Register) {
					SetupManager.Register(flag);
					TrackEventTrial("Register");
				}
			// Runs after either action and prompts for any license type other than Free.
			if(SetupManager.Default.GetLicenseType() != LicenseType.Free)
				MessageBox.Show("Please restart Visual Studio to update CodeRush license information", "Restart Visual Studio",
					MessageBoxButton.OK, MessageBoxImage.Exclamation);

			LogifyService.Start();
			CloseWindow();

		}

		private void btnClose_Click(object sender, RoutedEventArgs e) {
			if(isClosing)
				return;
			isClosing = true;
			this.DialogResult = false;
			TrackEventTrial("Close");
			CloseWindow();
		}

		private void bRegister_Click(object sender, RoutedEventArgs e) {
			RunAction(TrialWindowResult.Register);
		}

		private void bContinue_Click(object sender, RoutedEventArgs e) {
			RunAction(TrialWindowResult.ContinueTrial);
		}
		internal void ShowTrialWelcome() {
			Show();
		}
		private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
			try {
				DragMove();
			} catch(Exception ex) {
				Log.SendException(ex);
			}
		}

		void DialogWindow_Activated(object sender, EventArgs e) {
			Topmost = true;

		}

		void DialogWindow_Deactivated(object sender, EventArgs e) {
			// With no owner, or an active owner, Topmost keeps its current value.
			if(Owner == null || Owner.IsActive)
				return;
			try {
				bool anyActive = false;
				// Topmost stays on only if another window with the same owner is now active.
				foreach(Window window in Owner.OwnedWindows) {
					if(window.IsActive && window != this) 
						anyActive = true;
				}
				if(anyActive) {
					Topmost = true;
				} else {
					Topmost = false;
				}
			} catch(Exception ex) {
				Log.SendException(ex);
			}
		}
	}
}
