/*
 * Supplies the editor with a custom completion presenter through MEF.
 * TryCreateIntellisensePresenter first screens the session: the feature must be enabled, the
 * session must be a completion session with a text view, and its language must not be disabled. It
 * then finds the per-view IntelliRushCommandHandler and wraps the session through
 * CompletionSessionFactory. An expansion service is chosen by view kind and options, and an
 * IntelliRushService, an IntelliRushView and its view model are built. Imported services are
 * registered on the view model before Activate is called, and any exception is logged with null
 * returned.
 */
using System;
using System.Windows;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Utilities;
using Microsoft.VisualStudio.Editor;
using DevExpress.IntelliRush.Options;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Language.Intellisense;
using DevExpress.CodeRush.Intellisense;
using DevExpress.CodeRush.Foundation.Intellisense;
using DevExpress.CodeRush.Foundation.Templates;
using DevExpress.CodeRush.Intellisense.UI;
using DevExpress.CodeRush.VisualStudio.CodeCompletion;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeAnalysis;
using DevExpress.CodeRush.Intellisense.IntelliRush;

namespace DevExpress.CodeRush.VSIntelliRush {
    /// <summary>
    /// Ordered before the default completion presenter for all "text" content, so this provider is
    /// asked first and returning null lets a later provider supply the presenter.
    /// </summary>
    [Export(typeof(IIntellisensePresenterProvider))]
    [ContentType("text")]
    [Order(Before = "Default Completion Presenter")]
    [Name("CodeRush Intellisense Presenter")]
    public class IntelliRushPresenterProvider : IIntellisensePresenterProvider {
        /// <summary>
        /// Each import is filled by MEF when the provider is composed.
        /// </summary>
        [Import]
        internal ITextPartsService TextPartsService { get; set; }
        [Import]
        internal IVsEditorAdaptersFactoryService AdaptersFactory { get; set; }
        [Import]
        internal IIntelliRushOptionsContainer OptionsProvider { get; set; }
        [Import]
        internal IIntellisenseSessionStackMapService IntellisenseSessionStackMapService { get; set; }
        [Import]
        internal DevExpress.CodeRush.Foundation.Contexts.IContextProviderServices ContextServices { get; set; }
        [Import]
        internal ITemplateEngine TemplateEngine { get; set; }
        [Import]
        internal IActiveContextServices ActiveContext { get; set; }
        [Import]
        internal DevExpress.CodeRush.Foundation.ICompositionServiceProvider CompositionServiceProvider { get; set; }
        [Import]
        internal IUIMeasurements UIMeasurements { get; set; }
        [Import]
        internal IOverloadSearcher Searcher { get; set; }
        [Import]
        internal IHierarchyTypeOrganizer TypeOrganizer { get; set; }
        [Import]
        internal IExecuteCommandHandler CommandHandler { get; set; }
        [Import]
        internal IKeyHandler KeyHandler { get; set; }
        [Import]
        internal IExpansionFactory ExpansionFactory { get; set; }
        [Import]
        internal ICompletionRepository CompletionRepository { get; set; }
        [Import]
        internal ICompletionFactory CompletionSessionFactory { get; set; }
        [Import]
        internal IVSVersionService VSVersion { get; set; }
        [Import]
        internal ILanguageFeatures LanguageFeatures { get; set; }
        /// <summary>
        /// Sets size limits on the view from measured text. The width has a floor of 40, so a
        /// measured 25 becomes 40. A naming suggestions session shows up to nine items plus 8 units
        /// of padding: an item height of 16 gives a MaxHeight of 16 * 9 + 8 = 152, with a minimum
        /// of one item. Other sessions use the measured optimal height and a three-item minimum.
        /// </summary>
        void SetOptimalSize(IntelliRushView view, Visual visualElement, DevExpress.CodeRush.Foundation.CodeCompletion.ICompletionSession session, TextRunProperties textProperties) {
            double width = UIMeasurements.GetOptimalWidth(visualElement, session, textProperties);
            if(width < 40)
                width = 40;
            view.MinWidth = width;
            if(session.IsNamingSuggestionsSession) {
                ScreenHelper helper = new ScreenHelper();
                view.MaxHeight = helper.GetItemHeight(textProperties) * 9 + 8;
                view.MinHeight = UIMeasurements.GetMinHeight(textProperties, 1);
            } else {
                view.MaxHeight = UIMeasurements.GetOptimalHeight(visualElement, textProperties);
                view.MinHeight = UIMeasurements.GetMinHeight(textProperties, 3);
            }
            // Only views that implement IMinimumResizePropertiesOwner get resize bounds; the
            // minimum width repeats the 40 floor, and the maximums come from the screen holding
            // the visual element.
            IMinimumResizePropertiesOwner resizable = view as IMinimumResizePropertiesOwner;
            if(resizable != null) {
                resizable.MinimumHeight = view.MinHeight;
                resizable.MinimumWidth = 40;
                resizable.MaximumHeight = UIMeasurements.GetElementMaxHeightFromScreen(visualElement);
                resizable.MaximumWidth = UIMeasurements.GetElementMaxWidthFromScreen(visualElement);
            }
        }
        /// <summary>
        /// A null buffer or content type counts as enabled. Otherwise the language is disabled if
        /// the options disable the content type's own name or any name in its BaseTypes, with a
        /// null BaseTypes treated as empty.
        /// </summary>
        bool IsDisabledLanguage(ITextBuffer textBuffer) {
            if(textBuffer == null || textBuffer.ContentType == null)
                return false;
            IContentType contentType = textBuffer.ContentType;
            var options = OptionsProvider.Options;
            var baseTypes = contentType.BaseTypes ?? Enumerable.Empty<IContentType>();
            return options.IsDisabledLanguage(contentType.TypeName) || baseTypes.Any(x => options.IsDisabledLanguage(x.TypeName));
        }
        /// <summary>
        /// Only views whose roles contain "DOCUMENT" count as inside an editor; a null view or null
        /// roles count as outside.
        /// </summary>
        bool IsInsideEditor(ITextView textView) {
            if(textView == null || textView.Roles == null)
                return false;
            return textView.Roles.Contains("DOCUMENT");
        }
        /// <summary>
        /// Three cases: views outside an editor get NoEditorExpansionService whatever the options
        /// say, the VisualStudio text field type gets VisualStudioExpansionService, and any other
        /// type gets CodeRushExpansionService.
        /// </summary>
        IExpansionService CreateExpansionService(DevExpress.CodeRush.Foundation.CodeCompletion.ICompletionSession completionSession, ITextView textView, IntelliRushCommandHandler commandHandler, bool isInsideEditor) {
            if(!isInsideEditor)
                return new NoEditorExpansionService(completionSession, commandHandler.ExpansionClient, textView, IntellisenseSessionStackMapService);
            if(OptionsProvider.Options.TextFieldType == TextFieldType.VisualStudio)
                return new VisualStudioExpansionService(completionSession, commandHandler.ExpansionClient, textView, IntellisenseSessionStackMapService);
            // The boolean passed here is true only when the text field type is CodeRush, since
            // VisualStudio was already handled above.
            return new CodeRushExpansionService(ExpansionFactory, textView, completionSession, OptionsProvider.Options.TextFieldType == TextFieldType.CodeRush,
                IntellisenseSessionStackMapService, TemplateEngine, ActiveContext, LanguageFeatures);
        }
        /// <summary>
        /// Editor views get their handler from IntelliRushTextViewCreationHandler when the view is
        /// created. Views outside an editor get one created here on first use, under the same
        /// typeof key that GetOrCreateSingletonProperty uses, so the lookup below finds either. A
        /// null result makes the caller decline the session.
        /// </summary>
        IntelliRushCommandHandler GetCommandHandler(ITextView textView, bool isInsideEditor) {
            if(!isInsideEditor) {
                IntelliRushCommandHandler handler;
                // A stored null is treated like a missing entry, so a real handler is created.
                if(!textView.Properties.TryGetProperty(typeof(IntelliRushCommandHandler), out handler) || handler == null) {
                    Microsoft.VisualStudio.TextManager.Interop.IVsTextView vsView = AdaptersFactory.GetViewAdapter(textView);
                    Func<IntelliRushCommandHandler> factory = () => new IntelliRushCommandHandler(vsView, textView, CompositionServiceProvider);
                    textView.Properties.GetOrCreateSingletonProperty<IntelliRushCommandHandler>(factory);
                }
            }
            IntelliRushCommandHandler result;
            textView.Properties.TryGetProperty(typeof(IntelliRushCommandHandler), out result);
            if(result == null)
                return null;
            // IsWatchWindow is true only for views outside a document that are not WPF
            // FrameworkElements.
            result.IsWatchWindow = !isInsideEditor && !(textView is FrameworkElement);
            return result;
        }
        /// <summary>
        /// The checks run cheapest first, and each failing one returns null so another presenter
        /// can handle the session.
        /// </summary>
        public IIntellisensePresenter TryCreateIntellisensePresenter(IIntellisenseSession session) {
            try {
                if(OptionsProvider == null || !OptionsProvider.Options.Enabled)
                    return null;
                var completionSession = session as ICompletionSession;
                if(completionSession == null)
                    return null;
                ITextView textView = completionSession.TextView;
                if(textView == null)
                    return null;
                if(IsDisabledLanguage(textView.TextBuffer))
                    return null;
                bool isInsideEditor = IsInsideEditor(textView);
                IntelliRushCommandHandler commandHandler = GetCommandHandler(textView, isInsideEditor);
                if(commandHandler == null)
                    return null;
                // Wraps the editor session in the CodeRush session type that the rest of the
                // pipeline works with; a null wrapper means the session is declined.
                DevExpress.CodeRush.Foundation.CodeCompletion.ICompletionSession session1 = CompletionSessionFactory.CreateSession(completionSession);
                if(session1 == null)
                    return null;
                // The style's run properties are stored in a field of the imported
                // TextPartsService, so they hold the values of the most recently created presenter
                // and are used for later method descriptions.
                DevExpress.CodeRush.Foundation.CodeCompletion.ICompletionPresenterStyle style = CompletionSessionFactory.CreatePresenterStyle(completionSession);
                ((TextPartsService)TextPartsService).SetCompletionTextRunProperties(style.TextRunProperties);
                var expansionService = CreateExpansionService(session1, textView, commandHandler, isInsideEditor);
                // The text view is cast to IWpfTextView for its visual element; VSVersion is
                // optional, and null version options are passed when it was not imported.
                IntelliRushService intelliRushService = new IntelliRushService(session1, ((IWpfTextView)textView).VisualElement, OptionsProvider.Options, style, TextPartsService, UIMeasurements, Searcher, expansionService, VSVersion?.GetVSVersionOptions());
                IntelliRushView view = new IntelliRushView();
                // The view model is the view's DataContext, so it exists as soon as the view is
                // constructed.
                IntelliRushViewModel viewModel = (IntelliRushViewModel)view.DataContext;
                SetOptimalSize(view, intelliRushService.VisualElement, session1, style.TextRunProperties);
                // All services and the style are set before Activate, which is called last.
                viewModel.RegisterService(OptionsProvider);
                viewModel.RegisterService(ActiveContext);
                viewModel.RegisterService(CommandHandler);
                viewModel.RegisterService(KeyHandler);
                viewModel.RegisterService(CompletionRepository);
                viewModel.RegisterService(TypeOrganizer);
                viewModel.RegisterService(intelliRushService);
                viewModel.CompletionPresenterStyle = style;
                viewModel.Activate();
                return new IntelliRushPresenter(completionSession, view);
            } catch(Exception e) {
                Log.SendException(e);
                return null;
            }
        }
    }
}
