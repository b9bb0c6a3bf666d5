using System;
using System.ComponentModel;
using System.Windows;

namespace DevExpress.CodeRush.VisualStudio.PackageInstallerUI {
	/// <summary>
	/// The package installer's dialog over its DialogViewModel: it closes with the result the view model sets (OK,
	/// Cancel, or a provider's installed package), and tells the view model when it closes.
	/// </summary>
	public partial class Dialog : Window {
		public Dialog() {
			InitializeComponent();
			ViewModel.PropertyChanged += ehViewModelPropertyChanged;
		}

		void ehViewModelPropertyChanged(object sender, PropertyChangedEventArgs e) {
			if (e.PropertyName != nameof(DialogViewModel.DialogResult) || ViewModel.DialogResult == null)
				return;
			// Set from an install's task too: the window is closed on its own thread (once: Cancel closes it by itself).
			Dispatcher.BeginInvoke(new Action(() => {
				if (IsVisible)
					DialogResult = ViewModel.DialogResult;
			}));
		}

		protected override void OnClosing(CancelEventArgs e) {
			base.OnClosing(e);
			ViewModel.PropertyChanged -= ehViewModelPropertyChanged;
			ViewModel.OnDialogClosing();
		}

		public DialogViewModel ViewModel => (DialogViewModel)DataContext;
	}
}
