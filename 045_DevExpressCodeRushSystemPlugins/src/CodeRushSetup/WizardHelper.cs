/*
 * Shows the setup wizard modally, owned by the application's main window if there is one.
 * Assigning OptionsService first loads current settings into the pages. After the dialog returns,
 * the content is detached and the window closed.
 */
using DevExpress.CodeRush.Platform.Options;
using DevExpress.Mvvm.POCO;
using System.Windows;

namespace DevExpress.CodeRush.SystemPlugins.CodeRushSetup {
	public class WizardHelper {
		public static void LaunchWizard(IOptionsStorageService optionsService) {
			MainView window = new MainView();
			WizardViewModel viewModel = ViewModelSource.Create<WizardViewModel>();
			if (optionsService != null)
			   viewModel.OptionsService = optionsService;
			window.DataContext = viewModel;
			if (Application.Current != null)
				window.Owner = Application.Current.MainWindow;
			window.ShowDialog();
			window.Content = null;
			window.Close();
		}
	}
}
