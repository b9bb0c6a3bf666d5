namespace DevExpress.CodeRush.Decompiler.Controls
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using DevExpress.CodeRush.Decompiler.ViewModel;
	using Xpf.Bars;

	/// <summary>
	/// Interaction logic for DecompilerUIControl.xaml
	/// </summary>
	public partial class DecompilerUIControl : UserControl
	{
		IDecompilerViewModel model;
		Window assemblySelector;

		public static readonly DependencyProperty AllowSwitchThemesMenuProperty =
			DependencyProperty.Register("AllowSwitchThemesMenu", typeof(bool), typeof(DecompilerUIControl), 
				new FrameworkPropertyMetadata(false, AllowSwitchThemesMenuPropertyChanged));

	    IDecompilerViewModel Model { get { return DataContext as IDecompilerViewModel; } }

	    bool loaded;
		/// <summary>
		/// oldFocus holds the element that last lost keyboard focus, and savedFocus is the copy
		/// taken on unload and restored on the next load.
		/// </summary>
		IInputElement oldFocus, savedFocus;

		static void AllowSwitchThemesMenuPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var view = (DecompilerUIControl)d;
			view.Model.ThemesSwitchingViewModel.AllowSwitchThemes = view.AllowSwitchThemesMenu;
		}

		public DecompilerUIControl()
		{
			model = new DecompilerViewModel(null, false);
			DataContext = model;
		    model.SymbolSearchModel.PropertyChanged += SymbolSearchModel_PropertyChanged;
		    model.AnalyzeViewModel.PropertyChanged += AnalyzeViewModel_PropertyChanged;
		    model.ThemesSwitchingViewModel.PropertyChanged += ThemesSwitchingViewModel_PropertyChanged;
			InitializeComponent();
			assemblySelector = CreateAssemblySelectorWindow(model.AssemblySelectorViewModel);
			assemblySelector.Tag = this;
		}

		void ThemesSwitchingViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			CodeRush.Wpf.ThemeController.SetTheme(Application.Current.MainWindow, Model.ThemesSwitchingViewModel.ActiveTheme);
		}

		void SymbolSearchModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName != "Active")
				return;
			// When search becomes active the row gets 100*, a proportional share of the space, and
			// when it is inactive the row is a fixed 100 pixels.
			searchCtrlRow.Height = new GridLength(100, model.SymbolSearchActive ? GridUnitType.Star : GridUnitType.Pixel);
			if (model.SymbolSearchActive)
			{
				searchCtrl.FocusSearchTextBox();
			}
		}

		void AnalyzeViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName != "Visible")
				return;
			// Same sizing rule for the analyze panel: 100* when visible, 100 pixels otherwise.
			analyzeCtrlRow.Height = new GridLength(100, model.AnalyzeVisible ? GridUnitType.Star : GridUnitType.Pixel);
		}

		protected virtual AssemblySelectorWindow CreateAssemblySelectorWindow(IAssemblySelectorViewModel model)
		{
			return new AssemblySelectorWindow(model) { Owner = GetWindow(this) };
		}

		protected override void OnPreviewLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
		{
			// Records the element losing focus so that Unloaded can save the last focused element.
			oldFocus = e.OldFocus;
			base.OnPreviewLostKeyboardFocus(e);
		}

		public event EventHandler<RequestActiveContextEventArgs> RequestActiveContext
		{
			// The handler is added to the model's event directly, and the control keeps no list of
			// its own.
			add { model.RequestActiveContext += value; }
			remove { model.RequestActiveContext -= value; }
		}

		public event EventHandler<RequestOptionServiceEventArgs> RequestOptionService
		{
			add { model.RequestOptionService += value; }
			remove { model.RequestOptionService -= value; }
		}

		public event EventHandler<RequestSyntaxViewOptionServicesEventArgs> RequestSyntaxViewOptionServices
		{
			add { model.RequestSyntaxOptionServices += value; }
			remove { model.RequestSyntaxOptionServices -= value; }
		}

		public event EventHandler<RequestWorkspaceServiceEventArgs> RequestWorkspaceService
		{
			add { model.RequestWorkspaceService += value; }
			remove { model.RequestWorkspaceService -= value; }
		}

		public event EventHandler<RequestXmlDocumentationServiceEventArgs> RequestXmlDocumentationService
		{
			add { model.RequestXmlDocumentationService += value; }
			remove { model.RequestXmlDocumentationService -= value; }
		}

		public event EventHandler Activated {
			add { model.Activated += value; }
			remove { model.Activated -= value; }
		}

		public bool AllowSwitchThemesMenu
		{
			get { return (bool)GetValue(AllowSwitchThemesMenuProperty); }
			set { SetValue(AllowSwitchThemesMenuProperty, value); }
		}

		public void SaveState()
		{
			model.Save();
			// The command runs only when it reports that it can execute.
			if (model.SaveLastLoadedAssemblies.CanExecute(null))
				model.SaveLastLoadedAssemblies.Execute(null);
		}

		public void RestoreState()
		{
			model.Restore();
			if (model.RestoreLastLoadedAssemblies.CanExecute(null))
				model.RestoreLastLoadedAssemblies.Execute(null);
		}


		void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			// Focus is restored on every load, but state is restored only on the first load,
			// guarded by loaded.
			if (savedFocus != null)
				FocusManager.SetFocusedElement(this, savedFocus);
			if (loaded)
				return;
			RestoreState();
			loaded = true;
		}

		void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
			// SaveState runs on every unload, so state is saved each time the control leaves the
			// tree.
			savedFocus = oldFocus;
			SaveState();
		}

		void UserControl_Drop(object sender, DragEventArgs e)
		{
			// Only file drops are handled, and other drags are left unmarked.
			if (!e.Data.GetDataPresent(DataFormats.FileDrop, true))
				return;

			string[] files = (string[])e.Data.GetData(DataFormats.FileDrop, true);
			if (files == null)
				return;

			// BeginInvoke queues the opening, so this handler returns first. The dropped paths are
			// passed through Libraries before being opened, and the view navigates to the first
			// one.
			Action action = () => model.OpenAssembliesAndNavigateToFirst(files.Libraries());
			Dispatcher.BeginInvoke(action);
			e.Handled = true;
		}

		private void ctxThemesMenu_ContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			
		}
	}
}
