/*
 * View model for an animated wizard page. It exposes up to three image URIs taken from the page's
 * SetupOption. It opens a clicked hyperlink with the default handler, after sending a usage event.
 * The radio subclass adds no members; WizardViewModel picks it by option title.
 */
using System;
using DevExpress.Mvvm.POCO;
using DevExpress.Mvvm;
using System.Diagnostics;
using DevExpress.CodeRush.Platform.Diagnostics;
using System.Windows.Navigation;

namespace DevExpress.CodeRush.SystemPlugins.CodeRushSetup {
	public class AnimatedWizardPageViewModel : WizardPageBase {
		public AnimatedWizardPageViewModel() {
		}
		public bool CanNavigate(RequestNavigateEventArgs o) {
			return true;
		}
		/// <summary>
		/// If the launch fails, the exception is logged and swallowed. Handled then stays false,
		/// because it is set only after Process.Start returns.
		/// </summary>
		public void Navigate(RequestNavigateEventArgs e) {
			try {
				SendEvent("Navigate");
				ProcessStartInfo info = new ProcessStartInfo(e.Uri.AbsoluteUri);
				System.Diagnostics.Process.Start(info);
				e.Handled = true;
			} catch (Exception ex) {
				Log.SendException(ex);
			}
		}
		public virtual string ImageUri { get { return OptionsPage.Image; } }
		public virtual string Image2Uri { get { return OptionsPage.Image2; } }
		public virtual string Image3Uri { get { return OptionsPage.Image3; } }
	}
	public class AnimatedWizardPageViewModelWithRadio : AnimatedWizardPageViewModel {
		public AnimatedWizardPageViewModelWithRadio() {
		}
	}
}
