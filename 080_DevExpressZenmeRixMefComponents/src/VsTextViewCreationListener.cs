/*
 * Connects each Visual Studio document text view to the extension's core text-view model through
 * MEF. VsTextViewCreated converts a new view adapter to its WPF view, and AttachTextView records
 * it, hooks its Closed event and calls RegisterTextViewObjects. That method installs per-view
 * command handlers as view properties, finds or creates the core TextView, and creates a
 * WpfTextViewExtensionManager, which in turn lazily registers the shared engines. While CodeRush
 * is not loaded, registration is skipped; ehBeforeLoaded later replays it for every recorded view.
 * Closing a view or unloading CodeRush reverses this work, and unloading also tears down the
 * engines.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Design;
using System.IO;
using Microsoft.VisualStudio.Editor;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Adornments;
using Microsoft.VisualStudio.Text.Classification;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Formatting;
using Microsoft.VisualStudio.Text.Operations;
using Microsoft.VisualStudio.Text.Outlining;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Utilities;
using DevExpress.CodeRush.Core;
using static DevExpress.CodeRush.VSCore.Manager;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Margins;
using DevExpress.ZenmeRix.MefComponents.CommandFilters;
using DevExpress.ZenmeRix.MefComponents.IntelliRush;
using DevExpress.ZenmeRix.MefComponents.Timers;
using DevExpress.ZenmeRix.TextClassification;
using DevExpress.CodeRush.Common.Timers;

namespace DevExpress.ZenmeRix.MefComponents
{
	using CodeRush = DevExpress.CodeRush.Core.CodeRush;

	/// <summary>
	/// MEF creates this listener for document-role views with text content, and it also serves as
	/// the line transform source provider.
	/// </summary>
	[Export(typeof(IVsTextViewCreationListener))]
	[Export(typeof(ILineTransformSourceProvider))]
	[ContentType("text")]
	[TextViewRole(PredefinedTextViewRoles.Document)]
	class VsTextViewCreationListener : IVsTextViewCreationListener, ILineTransformSourceProvider
	{

		/// <summary>
		/// Key under which each WPF view's manager is kept in the view's property bag;
		/// CreateManager stores it and RemoveManager deletes it.
		/// </summary>
		public const string STR_TextViewManagerPropertyName = "CR_TextViewExtensionManager";

		/// <summary>
		/// Every WPF view attached and not yet closed; the load and unload handlers walk a ToArray
		/// copy, so the list itself is not enumerated while views are processed.
		/// </summary>
		private List<IWpfTextView> _WpfViewList;
		/// <summary>
		/// Filters recorded per view; RemoveCommandFilters drops the view's entry and detaches each
		/// filter from the view adapter.
		/// </summary>
		Dictionary<IWpfTextView, List<BaseCommandFilter>> _CommandFilters;

		// Disable "Field is never assigned to..." and "Field is never used" compiler's warnings. Justification: the field is used by MEF.
		#pragma warning disable 169, 649

		[Export(typeof(AdornmentLayerDefinition))]
		[Name("CR_Editor")]
		[Order(After = "Intra Text Adornment", Before = "Caret")]
		[TextViewRole(PredefinedTextViewRoles.Document)]
		public AdornmentLayerDefinition editorAdornmentLayer;

		/// <summary>
		/// Stacked after CR_Editor and before the caret, so it draws above the editor layer.
		/// </summary>
		[Export(typeof(AdornmentLayerDefinition))]
		[Name("CR_Outlining")]
		[Order(After = "CR_Editor", Before = "Caret")]
		[TextViewRole(PredefinedTextViewRoles.Document)]
		public AdornmentLayerDefinition editorOutliningAdornmentLayer;

		/// <summary>
		/// Placed after selection highlighting and before inter-line adornments and text, so its
		/// content paints behind the text.
		/// </summary>
		[Export(typeof(AdornmentLayerDefinition))]
		[Name("CR_EditorBackground")]
		[Order(After = PredefinedAdornmentLayers.SelectionAndProvisionHighlight, Before = PredefinedAdornmentLayers.InterLineAdornment)]
		[Order(Before = PredefinedAdornmentLayers.Text)]
		[TextViewRole(PredefinedTextViewRoles.Document)]
		public AdornmentLayerDefinition editorBackgroundAdornmentLayer;

		/// <summary>
		/// Ordered after the caret, which makes it the topmost of the four layers exported here.
		/// </summary>
		[Export(typeof(AdornmentLayerDefinition))]
		[Name("CR_EditorForeground")]
		[Order(After = PredefinedAdornmentLayers.Caret)]
		[TextViewRole(PredefinedTextViewRoles.Document)]
		public AdornmentLayerDefinition editorForegroundAdornmentLayer;

		[Export(typeof(SpaceReservationManagerDefinition))]
		[Name("DevExpress")]
		[TextViewRole(PredefinedTextViewRoles.Document)]
		public SpaceReservationManagerDefinition DevExpressSpaceReservationManager;

		#pragma warning restore

		private IVsEditorAdaptersFactoryService _AdaptersFactory;
		/// <summary>
		/// Each imported service setter also copies the value into VisualStudioServices, so that
		/// copy is set as soon as MEF satisfies the import.
		/// </summary>
		[Import]
		internal IVsEditorAdaptersFactoryService AdaptersFactory
		{
			get
			{
				return _AdaptersFactory;
			}
			set
			{
				_AdaptersFactory = value;
				VisualStudioServices.VsEditorAdaptersFactoryService = value;
			}
		}

		private ITextDocumentFactoryService _TextDocumentFactory;
		[Import]
		internal ITextDocumentFactoryService TextDocumentFactory
		{
			get
			{
				return _TextDocumentFactory;
			}
			set
			{
				_TextDocumentFactory = value;
				VisualStudioServices.VsTextDocumentFactoryService = value;
			}
		}


		private IIntellisenseSessionStackMapService _IntellisenseService;
		[Import]
		internal IIntellisenseSessionStackMapService IntellisenseService
		{
			get
			{
				return _IntellisenseService;
			}
			set
			{
				_IntellisenseService = value;
				VisualStudioServices.IntellisenseService = value;
			}
		}

		private ISmartTagBroker _SmartTagBroker;
		[Import]
		internal ISmartTagBroker SmartTagBroker
		{
			get
			{
				return _SmartTagBroker;
			}
			set
			{
				_SmartTagBroker = value;
				VisualStudioServices.SmartTagBroker = value;
			}
		}

		private IOutliningManagerService _OutliningManagerService;
		[Import]
		internal IOutliningManagerService OutliningManagerService
		{
			get
			{
				return _OutliningManagerService;
			}
			set
			{
				_OutliningManagerService = value;
				VisualStudioServices.OutliningManagerService = value;
			}
		}

		private IEditorFormatMapService _EditorFormatMapService;
		[Import]
		internal IEditorFormatMapService EditorFormatMapService
		{
			get
			{
				return _EditorFormatMapService;
			}
			set
			{
				_EditorFormatMapService = value;
				VisualStudioServices.EditorFormatMapService = value;
			}
		}

		private IEditorOperationsFactoryService _EditorOperationsFactoryService;
		[Import]
		internal IEditorOperationsFactoryService EditorOperationsFactoryService
		{
			get
			{
				return _EditorOperationsFactoryService;
			}
			set
			{
				_EditorOperationsFactoryService = value;
				VisualStudioServices.EditorOperationsFactoryService = value;
			}
		}

		private ICompletionBroker _CompletionBroker;
		[Import]
		internal ICompletionBroker CompletionBroker
		{
			get
			{
				return _CompletionBroker;
			}
			set
			{
				_CompletionBroker = value;
				VisualStudioServices.CompletionBroker = value;
			}
		}

		#region Engines
		/// <summary>
		/// Shared engines, created on first use by RegisterEngines and cleared by
		/// UnregisterEngines; the null checks there make repeated registration a no-op.
		/// </summary>
		WpfAdornmentEngine _Engine;
		WpfCollapsibleRegionsProvider _CollapsibleRegionsProvider;
		WpfIntellisenseEngine _IntellisenseEngine;
		WpfTextClassificationEngine _TextClassificationEngine;
		WpfMarginEngine _MarginEngine;
		WpfThirdPartyExtensionsAnalyzer _ThirdPartyExtensionsAnalyzer;
		EditorOperationFactory _EditorOperationFactory;
		/// <summary>
		/// UnregisterEngines does not reset this flag, so the default timer is set only once for
		/// the listener's lifetime, even across reloads.
		/// </summary>
		bool _WPFTimerWasCreated;
		#endregion
		#region Constructors
		public VsTextViewCreationListener()
			:
			base()
		{
			// The list is created before the handlers are subscribed because ehBeforeLoaded and
			// ehZenmeRixUnloading iterate it.
			_WpfViewList = new List<IWpfTextView>();
			CodeRush.BeforeLoaded += ehBeforeLoaded;
			CodeRush.Loaded += ehZenmeRixLoaded;
			CodeRush.Unloading += ehZenmeRixUnloading;
		}
		#endregion

		private void ehBeforeLoaded(object sender, EventArgs e)
		{
			#region Preconditions
			if (_WpfViewList == null) return;
			#endregion

			try
			{
				// Views attached before CodeRush loaded got no objects; this replays registration
				// with loading set, which bypasses the IsLoaded check and repaints each view.
				foreach (IWpfTextView wpfTextView in _WpfViewList.ToArray())
				{
					RegisterTextViewObjects(wpfTextView, true);
				}
			}
			catch (Exception ex)
			{
				// Any exception from registration is logged and not rethrown to the event raiser.
				DevExpress.CodeRush.StructuralParser.Diagnostics.Log.SendException(ex);
			}
		}

		private void ehZenmeRixLoaded(ZenmeRixLoadedEventArgs ea)
		{
		}

		private void ehZenmeRixUnloading(ZenmeRixUnloadingEventArgs ea)
		{
			if (_WpfViewList == null) return;
			// Views stay in the list after unloading, so a later BeforeLoaded can register them
			// again.
			foreach (IWpfTextView wpfTextView in _WpfViewList.ToArray())
			{
				UnregisterTextViewObjects(wpfTextView);
			}
			// Engines go last because RemoveManager finds each manager through _Engine; clearing
			// engines first would leave the managers unclosed.
			UnregisterEngines();
		}

		private void AttachTextView(IWpfTextView wpfView)
		{
			#region Preconditions
			// A null view is ignored and not recorded.
			if (wpfView == null) return;
			#endregion

			_WpfViewList.Add(wpfView);

			wpfView.Closed += new EventHandler(ehWpfTextViewClosed);

			RegisterTextViewObjects(wpfView);
		}

		private void ehWpfTextViewClosed(object sender, EventArgs e)
		{
			// The sender is cast with as, so a sender that is not an IWpfTextView becomes null and
			// DetachTextView ignores it.
			DetachTextView(sender as IWpfTextView);
		}

		private void DetachTextView(IWpfTextView wpfView)
		{
			#region Preconditions
			if (wpfView == null) return;
			#endregion

			_WpfViewList.Remove(wpfView);

			// Unhooking with a new delegate works because delegate removal matches on target and
			// method.
			wpfView.Closed -= new EventHandler(ehWpfTextViewClosed);

			UnregisterTextViewObjects(wpfView);

		}

		private void RegisterTextViewObjects(IWpfTextView wpfView)
		{
			RegisterTextViewObjects(wpfView, false);
		}

		private bool HasCompletionProviders(string language)
		{
			// An empty or null language ID counts as supported, so views of unknown language still
			// get the IntelliSense handler; otherwise only a non-null provider supporting the
			// language gives true.
			if (string.IsNullOrEmpty(language)) return true;
			foreach (IntellisenseCompletionProvider provider in CodeRush.Intellisense.GetCompletionProviders())
			{
				if (provider != null && provider.IsLanguageSupported(language))
					return true;
			}
			return false;
		}
		private string GetFilePath(IWpfTextView wpfView)
		{
			// Each failure path returns an empty string rather than null, which Path.GetExtension
			// turns into an empty extension.
			if (wpfView == null) return string.Empty;
			ITextDocument document;
			// The path comes from the ITextDocument stored in the document buffer's property bag;
			// a buffer with no such document yields an empty path.
			if (!wpfView.TextDataModel.DocumentBuffer.Properties.TryGetProperty(typeof(ITextDocument), out document))
				return string.Empty;

			if (document == null || document.TextBuffer == null)
				return string.Empty;
			return document.FilePath;
		}
		private string GetLanguageFromView(IWpfTextView wpfView)
		{
			try
			{
				string filePath = GetFilePath(wpfView);
				if (filePath == null)
					return string.Empty;
				// Example: a path ending in .cs passes ".cs" to GetLanguageID; any exception
				// yields an empty ID, which HasCompletionProviders treats as supported.
				return CodeRush.Language.GetLanguageID(Path.GetExtension(filePath));
			}
			catch
			{
				return string.Empty;
			}
		}
		/// <summary>
		/// Order of steps: command handlers, then the core view and manager, then the view-created
		/// event, then filters and, during load only, decoration and repaint.
		/// </summary>
		private void RegisterTextViewObjects(IWpfTextView wpfView, bool loading)
		{
			// Outside the load replay nothing is registered until CodeRush is loaded;
			// ehBeforeLoaded picks such views up later.
			if (!loading && !CodeRush.IsLoaded) return;
			IVsTextView vsView = AdaptersFactory.GetViewAdapter(wpfView) as IVsTextView;
			// Views without a Visual Studio view adapter are skipped entirely.
			if (vsView == null) return;

			string language = GetLanguageFromView(wpfView);

			if (HasCompletionProviders(language))
			{
				Func<IntellisenseCommandHandler> createCommandHandler = () =>
				{
					return new IntellisenseCommandHandler(vsView, wpfView, this);
				};
				// GetOrCreateSingletonProperty keys by type, so registering the same view again
				// reuses its existing handler instead of adding another.
				wpfView.Properties.GetOrCreateSingletonProperty<IntellisenseCommandHandler>(createCommandHandler);
			}

			// The commit-completion handler is installed only when the running Visual Studio is
			// VS2012 or later.
			if (CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VS2012))
			{
				Func<CommitCompletionCommandHandler> createCommandHandler = () =>
					{
						return new CommitCompletionCommandHandler(vsView);
					};
				wpfView.Properties.GetOrCreateSingletonProperty<CommitCompletionCommandHandler>(createCommandHandler);
			}

			Func<IntelliRushCommandHandler> createIntelliRushCommandHandler = () =>
			{
				return new IntelliRushCommandHandler(vsView);
			};
			wpfView.Properties.GetOrCreateSingletonProperty<IntelliRushCommandHandler>(createIntelliRushCommandHandler);

			WpfTextViewExtensionManager manager = null;
			// A core view that already exists means the view was registered before, so its manager
			// is reused if the engine still knows it.
			DevExpress.CodeRush.Core.TextView coreView = CodeRush.TextViews.FindTextView(vsView);
			if (coreView != null)
			{
				manager = GetManager(wpfView);
				if (manager == null) // Manager was removed before closing view:
					manager = CreateManager(coreView, wpfView);
			}
			else
			{
				coreView = CodeRush.TextViews.CreateNewTextView(vsView, false);
				manager = CreateManager(coreView, wpfView);
			}
			if (coreView != null)
				EventNexus.OnTextViewCreated(coreView);
			if (manager == null) return;
			// RegisterCommandFilters only ensures the filter dictionary exists; it adds no filter
			// here.
			RegisterCommandFilters(manager);
			// Only during the load replay are decorators processed and the view repainted at once.
			if (loading)
			{
				manager.ProcessDecorators();
				manager.Repaint();
			}
		}

		private void UnregisterTextViewObjects(IWpfTextView wpfView)
		{
			// Classification and IntelliSense cleanup run only while their engines exist; after
			// UnregisterEngines these steps are skipped.
			if (_TextClassificationEngine != null)
			{
				TextView coreView = TextViewServices.GetZenmeRixTextView(wpfView);
				_TextClassificationEngine.ClearTextViewClassifications(coreView);
			}
			if (_IntellisenseEngine != null)
				_IntellisenseEngine.UnRegisterView(wpfView);
			// Filters and manager come last; RemoveManager needs _Engine to locate the manager.
			RemoveCommandFilters(wpfView);
			RemoveManager(wpfView);
		}

		#region Engines
		/// <summary>
		/// Each engine is created only if absent, so the call from every CreateManager does work
		/// only the first time; each new engine is also assigned to its CodeRush service.
		/// </summary>
		private void RegisterEngines()
		{
			if (_Engine == null)
			{
				_Engine = new WpfAdornmentEngine();
				CodeRush.Adornments.Engine = _Engine;
				DevExpress.CodeRush.VSCore.VSExtensionsManager.TextChangedEventIsExtended = true;
			}

			if (!this._WPFTimerWasCreated)
			{
				CodeRush.VSSettings.SetDefaultTimer(new WPFTimer(700));
				this._WPFTimerWasCreated = true;
			}

			if (_IntellisenseEngine == null)
			{
				_IntellisenseEngine = new WpfIntellisenseEngine(_IntellisenseService);
				CodeRush.Interfaces.RegisterIntellisenseEngine(_IntellisenseEngine);
				CodeRush.Windows.IntellisenseEngine = _IntellisenseEngine;
			}

			if (_CollapsibleRegionsProvider == null)
			{
				_CollapsibleRegionsProvider = new WpfCollapsibleRegionsProvider(_OutliningManagerService);
				CodeRush.Documents.CollapsibleRegionsProvider = _CollapsibleRegionsProvider;
			}

			if (_TextClassificationEngine == null)
			{
				// The classification engine is a shared instance rather than a new object;
				// UnregisterEngines closes it.
				_TextClassificationEngine = WpfTextClassificationEngine.Instance;
				CodeRush.TextClassification.Engine = _TextClassificationEngine;
			}

			if (_MarginEngine == null)
			{
				_MarginEngine = new WpfMarginEngine();
				CodeRush.Margins.Engine = _MarginEngine;
			}

			if (_EditorOperationFactory == null)
			{
				this._EditorOperationFactory = new EditorOperationFactory();
				CodeRush.TextViews.RegisterEditorOperationsFactory(this._EditorOperationFactory);
			}

			if (_ThirdPartyExtensionsAnalyzer == null)
			{
				_ThirdPartyExtensionsAnalyzer = new WpfThirdPartyExtensionsAnalyzer();
				CodeRush.ThirdPartyExtensions.SetAnalyzer(_ThirdPartyExtensionsAnalyzer);
			}
		}

		/// <summary>
		/// Leaves the default timer and the editor operations factory registered; only the engines
		/// cleared here are recreated by the next RegisterEngines.
		/// </summary>
		private void UnregisterEngines()
		{
			if (_Engine != null)
			{
				_Engine = null;
				CodeRush.Adornments.Engine = null;
			}

			if (_IntellisenseEngine != null)
			{
				// The IntelliSense and classification engines are shut down before their
				// references are cleared; the other engines are only detached.
				_IntellisenseEngine.Unload();
				_IntellisenseEngine = null;
				CodeRush.Interfaces.UnregisterIntellisenseEngine();
				CodeRush.Windows.IntellisenseEngine = null;
			}

			if (_CollapsibleRegionsProvider != null)
			{
				_CollapsibleRegionsProvider = null;
				CodeRush.Documents.CollapsibleRegionsProvider = null;
			}

			if (_TextClassificationEngine != null)
			{
				_TextClassificationEngine.Close();
				_TextClassificationEngine = null;
				CodeRush.TextClassification.Engine = null;
			}

			if (_MarginEngine != null)
			{
				_MarginEngine = null;
				CodeRush.Margins.Engine = null;
			}

			if (_ThirdPartyExtensionsAnalyzer != null)
			{
				_ThirdPartyExtensionsAnalyzer = null;
				CodeRush.ThirdPartyExtensions.SetAnalyzer(null);
			}
		}
		#endregion

		#region Text View Manager
		private WpfTextViewExtensionManager CreateManager(TextView coreView, IWpfTextView wpfView)
		{
			this.RegisterEngines();

			// Because the manager is cached in the view's property bag, a second call for the same
			// view returns the stored manager, which is still re-registered with both engines.
			WpfTextViewExtensionManager manager = wpfView.Properties.GetOrCreateSingletonProperty<WpfTextViewExtensionManager>(STR_TextViewManagerPropertyName, () => new WpfTextViewExtensionManager(coreView, wpfView));
			_Engine.RegisterManager(wpfView, manager);
			_IntellisenseEngine.RegisterView(wpfView);
			return manager;
		}

		/// <summary>
		/// Returns null once the engines are unregistered, even if a manager is still stored in the
		/// view's properties.
		/// </summary>
		private WpfTextViewExtensionManager GetManager(IWpfTextView wpfView)
		{
			if (_Engine == null)
				return null;
			else
				return _Engine.GetManager(wpfView);
		}

		private void RemoveManager(IWpfTextView wpfView)
		{
			WpfTextViewExtensionManager manager = GetManager(wpfView);
			if (manager == null) return;
			// The property is removed before closing, so a later CreateManager builds a fresh
			// manager instead of returning this closed one.
			wpfView.Properties.RemoveProperty(STR_TextViewManagerPropertyName);
			if (_Engine != null)
				_Engine.UnregisterManager(wpfView);
			manager.Close();
		}
		#endregion
		#region Command Filter
		private void RegisterCommandFilters(WpfTextViewExtensionManager manager)
		{
			if (_CommandFilters == null)
				_CommandFilters = new Dictionary<IWpfTextView, List<BaseCommandFilter>>();
		}
		private void AddCommandFilter(IWpfTextView wpfView, BaseCommandFilter filter)
		{
			// The view adapter returns the next command target in the chain, which is stored in
			// the filter's Next field.
			AdaptersFactory.GetViewAdapter(wpfView).AddCommandFilter(filter, out filter.Next);
			List<BaseCommandFilter> filters;
			if (!_CommandFilters.TryGetValue(wpfView, out filters))
				filters = new List<BaseCommandFilter>();
			filters.Add(filter);
			_CommandFilters.Add(wpfView, filters);
		}

		private void RemoveCommandFilters(IWpfTextView wpfView)
		{
			// Nothing to do when no filter was ever recorded.
			if (_CommandFilters == null || _CommandFilters.Count == 0) return;
			IVsTextView textView = AdaptersFactory.GetViewAdapter(wpfView);
			if (textView == null) return;
			List<BaseCommandFilter> filters;
			if (!_CommandFilters.TryGetValue(wpfView, out filters)) return;
			// The entry is removed before detaching, so a view's filters are detached at most
			// once.
			_CommandFilters.Remove(wpfView);
			foreach (IOleCommandTarget item in filters)
			{
				textView.RemoveCommandFilter(item);
			}
		}
		#endregion

		public void VsTextViewCreated(IVsTextView vsView)
		{
			// Visual Studio calls this for each new text view adapter; a null WPF view from the
			// conversion is ignored by AttachTextView.
			IWpfTextView wpfView = AdaptersFactory.GetWpfTextView(vsView);
			AttachTextView(wpfView);
		}

		#region ILineTransformSourceProvider Members

		public ILineTransformSource Create(IWpfTextView textView)
		{
			// One line transform source per view, cached in the view's property bag by type.
			return textView.Properties.GetOrCreateSingletonProperty<LineTransformSourceImplementer>(() => new LineTransformSourceImplementer(textView));
		}

		#endregion
	}
}
