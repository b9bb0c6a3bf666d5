/*
 * Hosts the Code Issues view in a Visual Studio tool window and forwards analysis and navigation
 * calls to the view model in the view's DataContext. Starting the view model needs
 * CodeIssuesWindowEngine.Instance. The engine's Start also calls this window's Start, so whichever
 * of the two starts last is the one that actually starts the view model. The static Instance lets
 * the engine find this window. Each forwarding method does nothing, or returns null or false,
 * while there is no view model.
 */
using DevExpress.CodeRush.CodeIssues.UI.ViewModels;
using DevExpress.CodeRush.CodeIssues.UI.Views;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.VisualStudio.ToolWindows;
using DevExpress.Mvvm;
using Microsoft.CodeAnalysis;
using Microsoft.VisualStudio.Imaging.Interop;
using System;
using System.Windows;
using System.Windows.Controls;
namespace DevExpress.CodeRush.VSCodeIssues {
	public interface ICodeIssuesToolWindow {
		void Start();
		void Stop();
		void AnalyzeActiveSolution();
		void AnalyzeActiveProject();
		void AnalyzeActiveDocument();
		void AnalyzeProject(Project project);
		void AnalyzeDocument(Document document);
		object SelectPreviousLocation();
		object SelectNextLocation();
		bool CanSelectNextLocation();
		bool CanSelectPreviousLocation();
	}
	public class CodeIssuesToolWindow : DxToolWindow, ICodeIssuesToolWindow {
		public const string ToolWindowGuid = "{4FFB9021-0D01-4F54-B87E-87EC79097D67}";
		public const string Title = "Code Issues";
		public CodeIssuesView Control { get; set; }
		/// <summary>
		/// Set by the most recently constructed window and cleared in Dispose;
		/// CodeIssuesWindowEngine reads it to find or reuse the window.
		/// </summary>
		public static CodeIssuesToolWindow Instance { get; set; }
		public CodeIssuesToolWindow() {
			Instance = this;
			BitmapImageMoniker = new ImageMoniker { Guid = new Guid("DF2BD6E6-77EA-4B9D-B25C-EC756F329A12"), Id = 1 };
		}
		/// <summary>
		/// Null when the view does not exist yet or its DataContext is not an ICodeIssuesViewModel;
		/// callers treat null as nothing to do.
		/// </summary>
		ICodeIssuesViewModel GetCodeIssuesViewModel() {
			if (Control == null)
				return null;
			return Control.DataContext as ICodeIssuesViewModel;
		}
		void StartViewModel() {
			ICodeIssuesViewModel viewModel = GetCodeIssuesViewModel();
			if (viewModel == null)
				return;
			// The engine instance exists only between CodeIssuesWindowEngine.Start and Stop;
			// before that the view model stays unstarted until the engine's Start reaches this
			// window.
			CodeIssuesWindowEngine windowEngine = CodeIssuesWindowEngine.Instance;
			if (windowEngine == null)
				return;
			RegisterViewModelServices(viewModel, windowEngine);
			// Services are registered before Start, so the view model already has them when it is
			// started.
			viewModel.Start(windowEngine.CodeIssuesEngine);
		}
		void StopViewModel() {
			ICodeIssuesViewModel viewModel = GetCodeIssuesViewModel();
			if (viewModel != null)
				viewModel.Stop();
		}
		void RegisterViewModelServices(ICodeIssuesViewModel viewModel, CodeIssuesWindowEngine windowEngine) {
			ISupportServices supportServices = viewModel as ISupportServices;
			// Nothing is registered without a service container, and each of the three services is
			// skipped on its own if its import is missing.
			if (supportServices == null || supportServices.ServiceContainer == null)
				return;
			if (windowEngine.FontAndColorService != null)
				viewModel.RegisterService(windowEngine.FontAndColorService);
			if (windowEngine.OptionsStorageService != null)
				viewModel.RegisterService(windowEngine.OptionsStorageService);
			if (windowEngine.OptionsService != null)
				viewModel.RegisterService(windowEngine.OptionsService);
		}
		void HookControlEvents() {
			if (Control == null)
				return;
			Control.IsVisibleChanged += ehViewIsVisibleChanged;
		}
		void UnHookControlEvents() {
			if (Control == null)
				return;
			Control.IsVisibleChanged -= ehViewIsVisibleChanged;
		}
		void ehViewIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
			ICodeIssuesViewModel viewModel = GetCodeIssuesViewModel();
			if (viewModel == null)
				return;
			// IsVisible is a bool property, so both values unbox to bool; the view model receives
			// the transition, for example false to true when the view becomes visible.
			viewModel.OnVisibleChanged((bool)e.OldValue, (bool)e.NewValue);
		}
		protected override void Initialize() {
			base.Initialize();
			Caption = Title;
			// The view is created before hooking and starting, because HookControlEvents and Start
			// both return at once while Control is null.
			Control = new CodeIssuesView();
			HookControlEvents();
			Start();
			if (Control != null)
				base.AddControl(Control);
		}
		protected override bool CanHandleCtrlFKeyDown() {
			return true;
		}
		/// <summary>
		/// Ctrl+F is always claimed by this window and sent to the view's search control, whose
		/// result is returned.
		/// </summary>
		protected override bool HandleCtrlFKeyDown() {
			return Control.FocusSearchControl();
		}
		protected override void Dispose(bool disposing) {
			if (disposing) {
				UnHookControlEvents();
				// Clearing the static reference keeps the engine from picking up this disposed
				// window on its next start or show.
				Instance = null;
			}
			base.Dispose(disposing);
		}
		protected override void OnClose() {
			base.OnClose();
		}
		public void Start() {
			if (Control == null)
				return;
			StartViewModel();
		}
		public void Stop() {
			if (Control == null)
				return;
			StopViewModel();
		}
		public void AnalyzeActiveSolution() {
			ICodeIssuesViewModel viewModel = GetCodeIssuesViewModel();
			if (viewModel == null)
				return;
			viewModel.AnalyzeActiveSolution();
		}
		public void AnalyzeActiveProject() {
			ICodeIssuesViewModel viewModel = GetCodeIssuesViewModel();
			if (viewModel == null)
				return;
			viewModel.AnalyzeActiveProject();
		}
		public void AnalyzeActiveDocument() {
			ICodeIssuesViewModel viewModel = GetCodeIssuesViewModel();
			if (viewModel == null)
				return;
			viewModel.AnalyzeActiveDocument();
		}
		public void AnalyzeProject(Project project) {
			ICodeIssuesViewModel viewModel = GetCodeIssuesViewModel();
			if (viewModel == null)
				return;
			viewModel.AnalyzeProject(project);
		}
		public void AnalyzeDocument(Document document) {
			ICodeIssuesViewModel viewModel = GetCodeIssuesViewModel();
			if (viewModel == null)
				return;
			viewModel.AnalyzeDocument(document);
		}
		public object SelectPreviousLocation() {
			ICodeIssuesViewModel viewModel = GetCodeIssuesViewModel();
			if (viewModel == null)
				return null;
			return viewModel.SelectPreviousLocation();
		}
		public object SelectNextLocation() {
			ICodeIssuesViewModel viewModel = GetCodeIssuesViewModel();
			if (viewModel == null)
				return null;
			return viewModel.SelectNextLocation();
		}
		public bool CanSelectNextLocation() {
			ICodeIssuesViewModel viewModel = GetCodeIssuesViewModel();
			if (viewModel == null)
				return false;
			return viewModel.CanSelectNextLocation();
		}
		public bool CanSelectPreviousLocation() {
			ICodeIssuesViewModel viewModel = GetCodeIssuesViewModel();
			if (viewModel == null)
				return false;
			return viewModel.CanSelectPreviousLocation();
		}
	}
}
