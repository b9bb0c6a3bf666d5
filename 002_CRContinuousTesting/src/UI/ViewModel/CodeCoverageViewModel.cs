/*
 * Backs the code coverage tool window. It turns method discovery and coverage results from the
 * continuous testing service into a coverage tree, status totals and a code preview. It also
 * handles selection, navigation and the hint banner. Initialize must run before anything that
 * touches the engine; it subscribes to service, profiling and theme events and posts an initial
 * load of the known methods. Event handlers post their work to the synchronization context
 * captured in the constructor, where the hierarchy is updated first and the status and preview are
 * then rebuilt from it. Close unsubscribes and drops the engine, models and context, after which
 * posted work does nothing.
 */
using CR_ContinuousTesting.Core;
using CR_ContinuousTesting.Core.Events;
using CR_ContinuousTesting.Options;
using CR_ContinuousTesting.Profiling;
using CR_ContinuousTesting.UI.View;
using CR_ContinuousTesting.UI.ViewModel.Hierarchy;
using DevExpress.Mvvm;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace CR_ContinuousTesting.UI.ViewModel {
	public class CodeCoverageViewModel : NotifyPropertyChanged {
		/// <summary>
		/// Set only by Initialize and cleared by Close. The Interop, Navigation, Profiling, Options
		/// and Service properties all read through it, so none of them can be used before
		/// Initialize.
		/// </summary>
		CodeCoverage.ICodeCoverageWindowEngine engine;
		internal const string STR_GotoType = "Go to type";
		internal const string STR_GotoMethod = "Go to method";
		CodeCoverageHierarchyModel hierarchyModel;
		CodePreviewViewModel previewViewModel;

		public CodeCoverageViewModel(CodeCoverageView view) {
			// Captures the context of the constructing thread; InvokePost later posts every
			// event-driven update back to it.
			SynchronizationContext = SynchronizationContext.Current;
			hierarchyModel = new CodeCoverageHierarchyModel();
			previewViewModel = new CodePreviewViewModel(view.codePreview);
			Status = new StatusInfo();
			SelectedItemChangedCommand = new DelegateCommand<object>(SelectedItemChanged);
			ContextMenuOpeningCommand = new DelegateCommand(ContextMenuOpening);
			ContextGotoClickCommand = new DelegateCommand(ContextGotoClick);
			CloseHintCommand = new DelegateCommand(CloseHintClick);
			ShowTestRunnerCommand = new DelegateCommand(ShowTestRunnerClick);
			ContextGotoHeader = STR_GotoMethod;
		}

		ICodeRushInterop Interop { get { return engine.Interop; } }
		INavigationService Navigation { get { return engine.NavigationService; } }
		IProfilingEngine Profiling { get { return engine.ProfilingEngine; } }
		ContinuousTestingOptions Options { get { return engine.Options; } }
		IContinuousTestingService Service { get { return engine.CTService; } }

		void ShowTestRunnerClick() {
			// Runs the host's test runner action by name. When the host returns no action, the
			// click does nothing.
			var action = Interop.GetAction("UnitTestsShowRunner");
			if (action == null)
				return;
			action.DoExecute();
		}
		void CloseHintClick() {
			// Collapses the banner at once and reports the dismissal to the engine; on the next
			// UpdateBindings, visibility is taken again from Options.ShowWindowHint.
			HintVisibility = Visibility.Collapsed;
			engine.ShouldNotShowWindowHint();
		}

		void GotoInfo(IMethodInfo info) {
			if (info == null)
				return;
			var fileName = info.FilePath;
			// Navigation targets the start position of the method's sequences span in its file.
			var line = info.SequencesSpan.Start.Line;
			var offset = info.SequencesSpan.Start.Offset;
			Navigation.NavigateTo(fileName, line, offset);
		}
		void ContextGotoClick() {
			if (SelectedNode == null)
				return;
			var info = SelectedNode.GetMethodInfo();
			GotoInfo(info);
		}
		void ContextMenuOpening() {
			if (SelectedNode == null)
				return;
			// Go to is enabled only for method and type nodes. For every other kind the header is
			// still set, to the method text, but the item is disabled.
			ContextGotoEnabled = SelectedNode.Kind == CoverageNodeKind.Method || SelectedNode.Kind == CoverageNodeKind.Type;
			ContextGotoHeader = SelectedNode.Kind == CoverageNodeKind.Type ? STR_GotoType : STR_GotoMethod;
		}
		/// <summary>
		/// With no selection, all three arguments reach the preview as null. A selected node whose
		/// method info is null leaves the preview unchanged. A method node shows just its own
		/// method, and a type node shows every method in the same file. Any other kind passes null
		/// for the methods to display while still supplying the file's methods.
		/// </summary>
		void UpdatePreview() {
			IMethodInfo info = null;
			System.Collections.Generic.IEnumerable<IMethodInfo> methodsToDisplay = null;
			System.Collections.Generic.IEnumerable<IMethodInfo> allMethods = null;
			if (SelectedNode != null) {
				info = SelectedNode.GetMethodInfo();
				if (info == null)
					return;
				allMethods = Service.GetMethodsInDocument(info.FilePath);
				if (SelectedNode.Kind == CoverageNodeKind.Method)
					methodsToDisplay = new IMethodInfo[] { info };
				else if (SelectedNode.Kind == CoverageNodeKind.Type)
					methodsToDisplay = allMethods;
			}
			PreviewViewModel.Update(info, methodsToDisplay, allMethods);
		}
		void SelectedItemChanged(object args) {
			var e = args as RoutedPropertyChangedEventArgs<object>;
			if (e == null)
				return;
			// A selection that is not a CoverageNode sets SelectedNode to null.
			SelectedNode = e.NewValue as CoverageNode;
			// While the hierarchy is mid-update the preview is not rebuilt here, because Update
			// and resultReceived call UpdatePreview themselves once the hierarchy change has
			// finished.
			if (!HierarchyModel.Updating)
				UpdatePreview();
		}
		/// <summary>
		/// Walks the tree depth-first. Only method nodes add to the sequence totals, type and
		/// project nodes add to their own counts, and children are visited for every node that is
		/// not a method. For a project holding one type with methods at 3 of 5 and 0 of 2 sequences
		/// covered, the result is 1 project, 1 type, 2 methods and 3 of 7 sequences.
		/// </summary>
		void CalculateCounts(System.Collections.Generic.IEnumerable<CoverageNode> nodes, StatusInfo status) {
			foreach (var node in nodes) {
				if (node == null)
					return;
				var kind = node.Kind;
				var state = node.State;
				if (kind == CoverageNodeKind.Method) {
					status.MethodsCount++;
					status.SequencesCovered += state.Covered;
					status.SequencesTotal += state.Total;
				}
				else if (kind == CoverageNodeKind.Type)
					status.TypesCount++;
				else if (kind == CoverageNodeKind.Project)
					status.ProjectsCount++;
				if (kind != CoverageNodeKind.Method)
					CalculateCounts(node.Children, status);
			}
		}
		void UpdateStatus() {
			// A fresh StatusInfo is built and assigned rather than the old one being changed, so
			// the Status setter receives a new reference.
			var result = new StatusInfo();
			CalculateCounts(hierarchyModel.Roots, result);
			Status = result;
		}
		void methodsDiscovered(object sender, MethodsDiscoveredEventArgs e) {
			// Runs on the captured context rather than on the raising thread, since it changes the
			// bound tree nodes.
			InvokePost(() => Update(e.Result));
		}
		void resultReceived(object sender, ResultReceivedEventArgs e) {
			InvokePost(() => {
				// Coverage is applied across the whole tree from the roots; status and preview are
				// then recomputed from the updated nodes.
				hierarchyModel.UpdateCoverage(e.Result, HierarchyModel.Roots);
				UpdateStatus();
				UpdatePreview();
			});
		}
		/// <summary>
		/// Shared by discovery events and the initial load. The hierarchy is changed first because
		/// both UpdateStatus and UpdatePreview read from it.
		/// </summary>
		void Update(MethodInfoUpdateResult result) {
			hierarchyModel.UpdateMethods(result);
			UpdateStatus();
			UpdatePreview();
		}
		void InvokePost(Action action) {
			// After Close the context is null, so nothing is posted.
			if (SynchronizationContext == null)
				return;
			SynchronizationContext.Post((state) => {
				// Rechecked when the posted work runs, because Close may have cleared the engine,
				// hierarchy or context after posting; in that case the action is dropped.
				if (engine == null || hierarchyModel == null || SynchronizationContext == null)
					return;
				action();
			}, null);
		}
		void LocateNode(CoverageNode node) {
			// Expands the node and then each ancestor, following the first parent at each step, so
			// the node is visible before it is selected.
			for (var current = node; current != null; current = current.ParentNodes.FirstOrDefault())
				current.IsExpanded = true;
			node.IsSelected = true;
		}
		/// <summary>
		/// Content stays disabled from a profiling session's StartSessionBegin until its
		/// StartSessionEnd.
		/// </summary>
		void startSessionEnd(object sender, EventArgs e) {
			ContentEnabled = true;
		}
		void startSessionBegin(object sender, EventArgs e) {
			ContentEnabled = false;
		}
		void Interop_VSThemeChanged(object sender, EventArgs e) {
			UpdateBindings();
			PreviewViewModel.UpdateBindings();
			UpdatePreview();
		}
		void UpdateBindings() {
			// FormatMap is read first because every brush below comes from it.
			FormatMap = Interop.FormatMap;
			HintVisibility = Options.ShowWindowHint ? Visibility.Visible : Visibility.Collapsed;
			HintForeground = FormatMap.HintForegroundBrush;
			TextForeground = FormatMap.TextForegroundBrush;
			Background = FormatMap.BackgroundBrush;
			SelectedBackground = FormatMap.SelectedBackgroundBrush;
		}


		public void Initialize(CodeCoverage.ICodeCoverageWindowEngine engine) {
			this.engine = engine;
			Service.MethodsDiscovered += methodsDiscovered;
			Service.ResultReceived += resultReceived;
			Profiling.StartSessionBegin += startSessionBegin;
			Profiling.StartSessionEnd += startSessionEnd;
			Interop.VSThemeChanged += Interop_VSThemeChanged;
			ContentEnabled = true;
			PreviewViewModel.Initialize(engine.CTService, engine.Interop);
			UpdateBindings();
			PreviewViewModel.UpdateBindings();
			// The initial load is posted rather than run inline. It works on a copy of
			// Service.Methods taken when the posted action runs.
			InvokePost(() => {
				var methods = new System.Collections.Generic.List<IMethodInfo>(Service.Methods);
				Update(MethodInfoUpdateResult.Create(null, methods));
			});
		}
		/// <summary>
		/// Unsubscribes every handler that Initialize attached. It then clears the fields that
		/// InvokePost and LocateActive check, so queued work and later locate calls become no-ops.
		/// </summary>
		public void Close() {
			if (Service != null) {
				Service.MethodsDiscovered -= methodsDiscovered;
				Service.ResultReceived -= resultReceived;
			}
			if (Profiling != null) {
				Profiling.StartSessionBegin -= startSessionBegin;
				Profiling.StartSessionEnd -= startSessionEnd;
			}
			if (Interop != null) {
				Interop.VSThemeChanged -= Interop_VSThemeChanged;
			}
			if (PreviewViewModel != null)
				PreviewViewModel.Close();
			engine = null;
			previewViewModel = null;
			hierarchyModel = null;
			SynchronizationContext = null;
		}
		/// <summary>
		/// Selects and reveals the tree node for the given method. A method with no entry in the
		/// hierarchy's key cache is ignored.
		/// </summary>
		public void LocateActive(IMethodInfo info) {
			if (hierarchyModel == null)
				return;
			var node = hierarchyModel.GetNode(info);
			if (node == null)
				return;
			LocateNode(node);
		}

		public SynchronizationContext SynchronizationContext { get; set; }
		public CodePreviewViewModel PreviewViewModel { get { return previewViewModel; } }
		public CodeCoverageHierarchyModel HierarchyModel { get { return hierarchyModel; } }
		/// <summary>
		/// Set from tree selection events. Here it is only read, to drive the preview and the Go to
		/// context menu.
		/// </summary>
		public CoverageNode SelectedNode { get; set; }
		public ICommand SelectedItemChangedCommand { get; set; }
		public ICommand ContextMenuOpeningCommand { get; set; }
		public ICommand ContextGotoClickCommand { get; set; }
		public ICommand CloseHintCommand { get; set; }
		public ICommand ShowTestRunnerCommand { get; set; }

		/// <summary>
		/// These values are stored through the base class's GetProperty and SetProperty, keyed by
		/// the property expression.
		/// </summary>
		public string ContextGotoHeader { get { return GetProperty(() => ContextGotoHeader); } set { SetProperty(() => ContextGotoHeader, value); } }
		public bool ContextGotoEnabled { get { return GetProperty(() => ContextGotoEnabled); } set { SetProperty(() => ContextGotoEnabled, value); } }
		public bool ContentEnabled { get { return GetProperty(() => ContentEnabled); } set { SetProperty(() => ContentEnabled, value); } }
		public StatusInfo Status { get { return GetProperty(() => Status); } set { SetProperty(() => Status, value); } }
		public Visibility HintVisibility { get { return GetProperty(() => HintVisibility); } set { SetProperty(() => HintVisibility, value); } }
		public Brush HintForeground { get { return GetProperty(() => HintForeground); } set { SetProperty(() => HintForeground, value); } }
		public Brush TextForeground { get { return GetProperty(() => TextForeground); } set { SetProperty(() => TextForeground, value); } }
		public Brush Background { get { return GetProperty(() => Background); } set { SetProperty(() => Background, value); } }
		public Brush SelectedBackground { get { return GetProperty(() => SelectedBackground); } set { SetProperty(() => SelectedBackground, value); } }
		public IContinuousTestingFormatMap FormatMap { get { return GetProperty(() => FormatMap); } set { SetProperty(() => FormatMap, value); } }
		/// <summary>
		/// Unlike the properties above, the value lives in Options. Each set saves the options to
		/// storage, which is disposed straight after, and then raises the change by name.
		/// </summary>
		public SplitterOrientation SplitterOrientation {
			get { return Options.SplitterOrientation; }
			set {
				Options.SplitterOrientation = value;
				using (var storage = OptContinuousTesting.Storage) {
					Options.Save(storage);
				}
				OnPropertyChanged("SplitterOrientation");
			}
		}
	}
}
