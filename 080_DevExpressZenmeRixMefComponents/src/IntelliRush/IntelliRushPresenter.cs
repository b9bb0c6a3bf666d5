/*
 * Supplies the editor with a custom completion popup in place of the default presenter.
 * IntelliRushPresenterProvider checks CodeRush state and options, makes sure an
 * IntelliRushCommandHandler is attached to the text view, picks an expansion service, fills an
 * IntelliRushSessionContext with the current settings, builds the view and its view model,
 * registers services and sizes the view, then wraps the result in an IntelliRushPresenter. The
 * presenter exposes that view as the popup surface, maps the session's applicable-to span into the
 * view's buffer, forwards mouse wheel input to the view model, and on dismissal removes one editor
 * popup entry from the text view's properties. Returning null at any step leaves the session to
 * later presenter providers.
 */
using System;
using Microsoft.VisualStudio.Language.Intellisense;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.CodeRush.VSCore;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Utilities;
using DevExpress.IntelliRush.Core;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Adornments;

namespace DevExpress.ZenmeRix.MefComponents.IntelliRush
{
    using CodeRush = DevExpress.CodeRush.Core.CodeRush;

    public class IntelliRushPresenter : IPopupIntellisensePresenter, IIntellisensePresenter, IMouseProcessor
    {
        /// <summary>
        /// Subscribed to for Dismissed in the constructor and unsubscribed in ehSessionDismissed,
        /// so the handler runs at most once per session.
        /// </summary>
        private ICompletionSession _Session;
        private IntelliRushSessionContext _Context;
        private IntelliRushView view;
        public IntelliRushPresenter(ICompletionSession session, IntelliRushView view, IntelliRushSessionContext context)
        {
            _Session = session;
            _Session.Dismissed += ehSessionDismissed;
            _Context = context;
            this.view = view;
        }

        /// <summary>
        /// Shared by all presenters: once a matching key is found it is reused for every later
        /// dismissal, while a failed search leaves it null and is repeated next time.
        /// </summary>
        private static Type theKey;

        /// <summary>
        /// Scans the view's property bag for a key that is the closed generic type
        /// Dictionary&lt;WeakReferenceForDictionaryKey, PopupAgent+PopupOrWindowContainer&gt;,
        /// matching by name strings; returns null when absent, and logs and returns null on any
        /// exception.
        /// </summary>
        private Type GetTargetKey(PropertyCollection properties)
        {
            try
            {
                if (properties == null)
                    return null;
                ReadOnlyCollection<KeyValuePair<object, object>> list = properties.PropertyList;
                // The first matching key wins; non-Type keys and non-generic or non-class types
                // are skipped.
                foreach (KeyValuePair<object, object> item in list)
                {
                    if (item.Key is Type)
                    {
                        Type t = (Type)item.Key;
                        if (t.IsGenericType && t.IsClass)
                            if (t.Name == "Dictionary`2" && t.Namespace == "System.Collections.Generic")
                            {
                                Type[] generics = t.GetGenericArguments();
                                if (generics != null && generics.Length == 2)
                                    if (generics[0].FullName == "Microsoft.VisualStudio.Text.Utilities.WeakReferenceForDictionaryKey")
                                        if (generics[1].FullName == "Microsoft.VisualStudio.Text.Editor.Implementation.PopupAgent+PopupOrWindowContainer")
                                            return t;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                DevExpress.CodeRush.StructuralParser.Diagnostics.Log.SendException(ex);
            }
            return null;
        }

        /// <summary>
        /// Unsubscribes first, then deletes the popup-agent dictionary entry from the view's
        /// properties, looking up the key only on the first dismissal that finds one.
        /// </summary>
        private void ehSessionDismissed(object sender, EventArgs e)
        {
            if (_Session != null)
                _Session.Dismissed -= ehSessionDismissed;
            if (_Session != null && _Session.TextView != null && _Session.TextView.Properties != null)
            {
                if (theKey == null)
                    theKey = GetTargetKey(_Session.TextView.Properties);
                if (theKey != null)
                    _Session.TextView.Properties.RemoveProperty(theKey);
            }
        }

        #region IIntellisensePresenter Members

        IIntellisenseSession IIntellisensePresenter.Session
        {
            get { return _Session; }
        }

        #endregion

        #region IPopupIntellisensePresenter Members

        public double Opacity
        {
            get { return this.SurfaceElement.Opacity; }
            set { this.SurfaceElement.Opacity = value; }
        }

        public PopupStyles PopupStyles
        {
            get { return PopupStyles.PositionClosest; }
        }

        /// <summary>
        /// Null while there is no session, no selected completion set or no text view.
        /// </summary>
        public ITrackingSpan PresentationSpan
        {
            get
            {
                if (_Session == null || _Session.SelectedCompletionSet == null)
                    return null;

                ITextView textView = _Session.TextView;
                if (textView == null)
                    return null;

                ITrackingSpan applicableToSpan = _Session.SelectedCompletionSet.ApplicableTo;
                SnapshotSpan span = applicableToSpan.GetSpan(applicableToSpan.TextBuffer.CurrentSnapshot);
                // The applicable-to span may live in a lower buffer, such as a projection's
                // source, so it is mapped up to the view's top buffer using the span's own
                // tracking mode.
                NormalizedSnapshotSpanCollection spans = textView.BufferGraph.MapUpToBuffer(span, applicableToSpan.TrackingMode, textView.TextBuffer);

                // An empty mapping means the completion span cannot be shown in this view, which
                // is reported as an exception rather than as a null span.
                if (spans.Count <= 0)
                    throw new InvalidOperationException("Completion Session Applicable-To Span is invalid.  It doesn't map to a span in the session's text view.");

                // Only the first mapped piece is used; if the span maps to two pieces, the popup
                // is placed against the first.
                SnapshotSpan presentationSpan = spans[0];
                // EdgeInclusive makes the span grow as text is typed at either edge while the
                // popup is open.
                return textView.TextBuffer.CurrentSnapshot.CreateTrackingSpan(presentationSpan.Span, SpanTrackingMode.EdgeInclusive);
            }
        }

        public string SpaceReservationManagerName
        {
            // Makes the popup reserve space under the editor's "completion" space reservation
            // manager.
            get { return "completion"; }
        }

        public event EventHandler<ValueChangedEventArgs<PopupStyles>> PopupStylesChanged;

        public event EventHandler SurfaceElementChanged;

        public event EventHandler PresentationSpanChanged;

        /// <summary>
        /// The IntelliRushView passed to the constructor is the popup's visual; Opacity reads and
        /// writes it directly.
        /// </summary>
        public System.Windows.UIElement SurfaceElement
        {
            get { return view; }
        }

        public IntelliRushViewModel RootViewModel
        {
            // Null when there is no view or its DataContext is not an IntelliRushViewModel.
            get
            {
                if (view != null)
                    return view.DataContext as IntelliRushViewModel;
                return null;
            }
        }

        #endregion

        #region IMouseProcessor Members

        void IMouseProcessor.PreprocessMouseLeftButtonDown(MouseButtonEventArgs e)
        {
        }

        void IMouseProcessor.PostprocessMouseLeftButtonDown(MouseButtonEventArgs e)
        {
        }

        void IMouseProcessor.PreprocessMouseRightButtonDown(MouseButtonEventArgs e)
        {
        }

        void IMouseProcessor.PostprocessMouseRightButtonDown(MouseButtonEventArgs e)
        {
        }

        void IMouseProcessor.PreprocessMouseLeftButtonUp(MouseButtonEventArgs e)
        {
        }

        void IMouseProcessor.PostprocessMouseLeftButtonUp(MouseButtonEventArgs e)
        {
        }

        void IMouseProcessor.PreprocessMouseRightButtonUp(MouseButtonEventArgs e)
        {
        }

        void IMouseProcessor.PostprocessMouseRightButtonUp(MouseButtonEventArgs e)
        {
        }

        void IMouseProcessor.PreprocessMouseUp(MouseButtonEventArgs e)
        {
        }

        void IMouseProcessor.PostprocessMouseUp(MouseButtonEventArgs e)
        {
        }

        void IMouseProcessor.PreprocessMouseDown(MouseButtonEventArgs e)
        {
        }

        void IMouseProcessor.PostprocessMouseDown(MouseButtonEventArgs e)
        {
        }

        void IMouseProcessor.PreprocessMouseMove(MouseEventArgs e)
        {
        }

        void IMouseProcessor.PostprocessMouseMove(MouseEventArgs e)
        {
        }

        /// <summary>
        /// Mouse wheel is the only mouse input this presenter acts on; it goes to the view model
        /// before the editor handles it.
        /// </summary>
        void IMouseProcessor.PreprocessMouseWheel(MouseWheelEventArgs e)
        {
            if (RootViewModel != null)
                RootViewModel.PreprocessMouseWheel(e);
        }

        void IMouseProcessor.PostprocessMouseWheel(MouseWheelEventArgs e)
        {
        }

        void IMouseProcessor.PreprocessMouseEnter(MouseEventArgs e)
        {
        }

        void IMouseProcessor.PostprocessMouseEnter(MouseEventArgs e)
        {
        }

        void IMouseProcessor.PreprocessMouseLeave(MouseEventArgs e)
        {
        }

        void IMouseProcessor.PostprocessMouseLeave(MouseEventArgs e)
        {
        }

        void IMouseProcessor.PreprocessDragLeave(DragEventArgs e)
        {
        }

        void IMouseProcessor.PostprocessDragLeave(DragEventArgs e)
        {
        }

        void IMouseProcessor.PreprocessDragOver(DragEventArgs e)
        {
        }

        void IMouseProcessor.PostprocessDragOver(DragEventArgs e)
        {
        }

        void IMouseProcessor.PreprocessDragEnter(DragEventArgs e)
        {
        }

        void IMouseProcessor.PostprocessDragEnter(DragEventArgs e)
        {
        }

        void IMouseProcessor.PreprocessDrop(DragEventArgs e)
        {
        }

        void IMouseProcessor.PostprocessDrop(DragEventArgs e)
        {
        }

        void IMouseProcessor.PreprocessQueryContinueDrag(QueryContinueDragEventArgs e)
        {
        }

        void IMouseProcessor.PostprocessQueryContinueDrag(QueryContinueDragEventArgs e)
        {
        }

        void IMouseProcessor.PreprocessGiveFeedback(GiveFeedbackEventArgs e)
        {
        }

        void IMouseProcessor.PostprocessGiveFeedback(GiveFeedbackEventArgs e)
        {
        }
        #endregion
    }

    /// <summary>
    /// Exported for all text content and ordered ahead of the default completion presenter, so the
    /// editor asks this provider first and falls back when it returns null.
    /// </summary>
    [Export(typeof(IIntellisensePresenterProvider))]
    [ContentType("text")]
    [Order(Before = "Default Completion Presenter")]
    [Name("ZenmeRix Intellisense Presenter")]
    public class IntelliRushPresenterProvider : IIntellisensePresenterProvider
    {
#pragma warning disable 649
        [Import(typeof(ITextPartsService))]
        internal ITextPartsService TextPartsService { get; set; }

        [Import(typeof(Microsoft.VisualStudio.Editor.IVsEditorAdaptersFactoryService))]
        internal Microsoft.VisualStudio.Editor.IVsEditorAdaptersFactoryService AdaptersFactory { get; set; }

        /// <summary>
        /// Wraps CodeRush's application object as an OLE service provider and asks it for the MEF
        /// component model; returns null when that service is unavailable.
        /// </summary>
        private Microsoft.VisualStudio.ComponentModelHost.IComponentModel GetComponentModel()
        {
            Microsoft.VisualStudio.OLE.Interop.IServiceProvider sp = CodeRush.ApplicationObject as Microsoft.VisualStudio.OLE.Interop.IServiceProvider;
            Microsoft.VisualStudio.Shell.ServiceProvider serviceProvider = new Microsoft.VisualStudio.Shell.ServiceProvider(sp);
            return serviceProvider.GetService(typeof(Microsoft.VisualStudio.ComponentModelHost.SComponentModel)) as Microsoft.VisualStudio.ComponentModelHost.IComponentModel;
        }

#pragma warning restore 649

        private IIntellisenseUIContext intellisenseUIContext;
        /// <summary>
        /// Created on first use and given its imports from the component model only at that moment;
        /// if creation yields null, the next access tries again.
        /// </summary>
        private IIntellisenseUIContext IntellisenseUIContext
        {
            get
            {
                if (intellisenseUIContext == null)
                {
                    intellisenseUIContext = Manager.CreateIntellisenseUIContext() as IIntellisenseUIContext;
                    if (intellisenseUIContext != null)
                    {
                        Microsoft.VisualStudio.ComponentModelHost.IComponentModel componentModel = GetComponentModel();
                        if (componentModel != null)
                            intellisenseUIContext.SatisfyImports(componentModel);
                    }
                }
                return intellisenseUIContext;
            }
        }

        private IIntellisenseCompletionManager intellisenseCompletionManager;
        /// <summary>
        /// Lazily created like IntellisenseUIContext; a null result is retried on the next access.
        /// </summary>
        private IIntellisenseCompletionManager IntellisenseCompletionManager
        {
            get
            {
                if (intellisenseCompletionManager == null)
                    intellisenseCompletionManager = Manager.CreateIntellisenseCompletionManager() as IIntellisenseCompletionManager;
                return intellisenseCompletionManager;
            }
        }
        private UIMeasurements uiMeasurements;
        private IUIMeasurements UIMeasurements
        {
            get
            {
                if (uiMeasurements == null)
                    uiMeasurements = new UIMeasurements();
                return uiMeasurements;
            }
        }

        /// <summary>
        /// Sizes the view from the completion font and screen: a computed width of 25 is raised to
        /// the 40 floor, and a resizable view also gets screen-based maximum bounds and a 40
        /// minimum width.
        /// </summary>
        private void SetOptimalSize(IntelliRushView view, Visual visualElement, ICompletionSession session, TextRunProperties textProperties)
        {
            view.MinWidth = UIMeasurements.GetOptimalWidth(visualElement, session, textProperties);
            if (view.MinWidth < 40)
                view.MinWidth = 40;
            view.MaxHeight = UIMeasurements.GetOptimalHeight(visualElement, textProperties);
            view.MinHeight = UIMeasurements.GetMinHeight(textProperties);
            var minimumResizePropertiesOwner = view as IMinimumResizePropertiesOwner; 
            if (minimumResizePropertiesOwner != null)
            {
                minimumResizePropertiesOwner.MinimumHeight = view.MinHeight;
                minimumResizePropertiesOwner.MinimumWidth = 40;
                minimumResizePropertiesOwner.MaximumHeight = UIMeasurements.GetElementMaxHeightFromScreen(visualElement);
                minimumResizePropertiesOwner.MaximumWidth = UIMeasurements.GetElementMaxWidthFromScreen(visualElement);
            }
        }

        #region IIntellisensePresenterProvider Members

        public IIntellisensePresenter TryCreateIntellisensePresenter(Microsoft.VisualStudio.Language.Intellisense.IIntellisenseSession session)
        {
            try
            {
                // Each of these guards returns null so the editor falls back to its default
                // completion presenter.
                if (!CodeRush.IsLoaded || !CodeRush.IntelliRush.Enabled || CodeRush.Language.CodeRushIsDisabledForSolution())
                    return null;
                IntelliRushOptions options = CodeRush.IntelliRush.Options;
                if (options == null)
                    return null;
                if (options.DisabledLanguages == null)
                    return null;
                if (options.DisabledLanguages.Contains(CodeRush.Language.Active))
                    return null;

                // Only completion sessions with a text view are presented; other Intellisense
                // session kinds return null.
                ICompletionSession cs = session as ICompletionSession;
                if (cs == null)
                    return null;
                ITextView tv = cs.TextView;
                if (tv == null)
                    return null;

                // Raised before any context or view is built for this session.
                EventNexus.OnIntellisensePresenterCreating();

                IntelliRushSessionContext context = new IntelliRushSessionContext(cs);

                // Outside the editor, a single command handler per text view is created on demand
                // and stored under its type, and its constructor hooks it into the view's command
                // chain; inside the editor one must already be attached.
                if (!context.IsInsideEditor)
                {
                    IntelliRushCommandHandler target;
                    if (!tv.Properties.TryGetProperty(typeof(IntelliRushCommandHandler), out target) || target == null)
                    {
                        var vsView = AdaptersFactory.GetViewAdapter(tv);
                        Func<IntelliRushCommandHandler> f = () => { return new IntelliRushCommandHandler(vsView); };
                        IntelliRushCommandHandler commandFilter = tv.Properties.GetOrCreateSingletonProperty(f);
                    }
                }

                context.RegisterEngineService((IEngineService)CodeRush.IntelliRush.EngineService);

                IntelliRushCommandHandler commandHandler;
                // No attached handler means no presenter, which is how an editor view without a
                // prior handler ends up with null.
                tv.Properties.TryGetProperty(typeof(IntelliRushCommandHandler), out commandHandler);
                if (commandHandler == null)
                    return null;

                IExpansionService expansionService = null;
                // Outside the editor the no-editor service is always used; inside it, the
                // TextFieldType setting chooses, and the CodeRush service is told to expand only
                // for CodeRushExpanded.
                if (!context.IsInsideEditor)
                    expansionService = new NoEditorExpansionService(cs, commandHandler.ExpansionClient);
                else if (CodeRush.IntelliRush.TextFieldType == IntelliRushTextFieldType.VisualStudio)
                    expansionService = new VisualStudioExpansionService(cs, commandHandler.ExpansionClient);
                else
                {
                    bool expanded = CodeRush.IntelliRush.TextFieldType == IntelliRushTextFieldType.CodeRushExpanded;
                    expansionService = new CodeRushExpansionService(cs, expanded);
                }

                context.RegisterExpansionService(expansionService);
                // These values are copied once, so a settings change affects only sessions created
                // afterwards.
                context.InsertCharacter = CodeRush.IntelliRush.InsertCharacter;
                context.InsertArgumentList = CodeRush.IntelliRush.InsertArgumentList;
                context.TapDelay = CodeRush.IntelliRush.TapDelay;
                context.HighlightText = CodeRush.IntelliRush.HighlightText;
                context.HandleHomeEnd = CodeRush.IntelliRush.HandleHomeEnd;
                context.Language = CodeRush.Language.Active;

                IntelliRushView view = new IntelliRushView();
                // The view must create an IntelliRushViewModel as its DataContext; any other type
                // makes the cast throw and the catch returns null.
                IntelliRushViewModel viewModel = (IntelliRushViewModel)view.DataContext;

                viewModel.RegisterService(TextPartsService);
                viewModel.RegisterService(UIMeasurements);
                if (IntellisenseUIContext != null)
                {
                    // The presenter style is validated against this session before the context is
                    // registered, and its text properties are pushed into TextPartsService only
                    // when they are real and the service is the concrete type.
                    IntellisenseUIContext.ValidateCompletionPresenterStyle(cs);
                    viewModel.RegisterService(IntellisenseUIContext);
                    if (IntellisenseUIContext.HasActualTextProperties)
                        if (IntellisenseUIContext.CompletionPresenterStyle != null)
                            if (TextPartsService is TextPartsService)
                                ((TextPartsService)TextPartsService).SetCompletionTextRunProperties(IntellisenseUIContext.CompletionPresenterStyle.CompletionTextRunProperties);
                }
                if (IntellisenseCompletionManager != null)
                {
                    ((TextPartsService)TextPartsService).SetCompletionManager(IntellisenseCompletionManager);
                    viewModel.RegisterService(IntellisenseCompletionManager);
                }
                // Without a presenter style the view keeps its default size.
                if (IntellisenseUIContext != null && IntellisenseUIContext.CompletionPresenterStyle != null)
                    SetOptimalSize(view, context.VisualElement, cs, IntellisenseUIContext.CompletionPresenterStyle.CompletionTextRunProperties);
                
                // The session context is registered last, after the rendering and measurement
                // services.
                viewModel.RegisterService(context);

                // Assigned after every service is registered, so the view model sees a complete
                // set when the session arrives.
                viewModel.Session = cs;
                return new IntelliRushPresenter(cs, view, context);
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
                return null;
            }
        }

        #endregion
    }
}
