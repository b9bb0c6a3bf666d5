/*
 * Runs a single parameter selector session in the editor and exposes it through MEF as
 * IParameterSelectorService and IStartable. Start(context, applier) picks a language-specific
 * marking provider, then on the dispatcher stops any current selector, starts a new one and turns
 * off current-line, reference and keyword highlighting. Accept and Cancel restore that
 * highlighting and clear the selector. Every public command is queued through BeginInvoke, so it
 * runs later on the dispatcher with exceptions logged. The IStartable Start/Stop pair hooks mouse,
 * keyboard and view-activation events that cancel the session or eat keys while it is active.
 */
using System;
using System.ComponentModel.Composition;
using DevExpress.CodeAnalysis.ParameterSelector;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.Win32;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis.Options;
using DevExpress.CodeAnalysis.Workspaces.Formatting;
using DevExpress.CodeAnalysis.UI.CodeView;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeRush.VisualizePlugins.ParameterSelector {
    [Export(typeof(IParameterSelectorService))]
    [Export(typeof(IStartable))]
    class ParameterSelectorService : IParameterSelectorService, IStartable {
        /// <summary>
        /// The one running session, null when idle; set by StartInternal and cleared by
        /// StopInternal, AcceptInternal or the selector's Stopped event.
        /// </summary>
        private ParameterSelector activeSelector;
        /// <summary>
        /// Highlighting states captured by DisableReferencePainting for EnableReferencePainting to
        /// restore; they are kept in fields because the two calls run in separate dispatcher
        /// callbacks.
        /// </summary>
        private bool highlightCurrentLine;
        private bool highlightReferences;
        private bool highlightKeywords;

        [Import] public IDispatcherService Dispatcher { get; set; }
        [Import("Editor")] internal IMouseEvents EditorMouseEvents { get; set; }
        [Import] internal IVSKeyboardEvents KeyboardEvents { get; set; }
        [Import] internal DevExpress.CodeRush.Wpf.IFontAndColorServices FontsAndColors { get; set; }
        [Import] internal IFormattingOptionsService FormattingOptions { get; set; }
        [Import] internal ITextViewServices TextViewService { get; set; }
        [Import] internal IEditorFeatures EditorFeatures { get; set; }
        [Import] internal IWorkspaceServices WorkspaceService { get; set; }

        /// <summary>
        /// Queues the action on the dispatcher and logs any exception instead of letting it escape;
        /// when no dispatcher was imported the action is silently dropped.
        /// </summary>
        private void BeginInvoke(Action action) {
            if (Dispatcher == null)
                return;
            Dispatcher.BeginInvoke(() => {
                try {
                    action();
                }
                catch (Exception ex) {
                    Log.SendException(ex);
                }
            });
        }

        /// <summary>
        /// Saves and switches off current-line highlighting on the view, then records reference and
        /// keyword highlighting for the view's language in the active workspace and turns off only
        /// those that were on. Without a language or workspace only the current-line setting
        /// changes.
        /// </summary>
        private void DisableReferencePainting(ITextView view) {
            if (view != null) {
                highlightCurrentLine = view.Options.HighlightCurrentLine;
                view.Options.HighlightCurrentLine = false;
            }
            if (WorkspaceService == null)
                return;
            var viewDoc = view?.TextDocument;
            string language = viewDoc?.GetLanguage();
            Workspace workspace = WorkspaceService.GetActiveWorkspace();
            if (workspace == null || string.IsNullOrEmpty(language))
                return;
            highlightReferences = workspace.Options.GetOption(EditorFeatures.ReferenceHighlighting, language);
            highlightKeywords = workspace.Options.GetOption(EditorFeatures.KeywordHighlighting, language);
            // Workspace options are immutable: WithChangedOption returns a new set, so the result
            // has to be assigned back to workspace.Options to take effect.
            if (highlightReferences || highlightKeywords) {
                var options = workspace.Options;
                if (highlightReferences)
                    options = options.WithChangedOption(EditorFeatures.ReferenceHighlighting, language, false);
                if (highlightKeywords)
                    options = options.WithChangedOption(EditorFeatures.KeywordHighlighting, language, false);
                workspace.Options = options;
            }
        }

        /// <summary>
        /// Mirrors DisableReferencePainting: restores the saved current-line flag and re-enables
        /// only the highlight options recorded as on, so options that were already off stay off.
        /// </summary>
        private void EnableReferencePainting(ITextView view) {
            if (view != null)
                view.Options.HighlightCurrentLine = highlightCurrentLine;
            if (WorkspaceService == null)
                return;
            var viewDoc = view?.TextDocument;
            string language = viewDoc?.GetLanguage();
            Workspace workspace = WorkspaceService.GetActiveWorkspace();
            if (workspace == null || string.IsNullOrEmpty(language))
                return;
            if (highlightReferences || highlightKeywords) {
                var options = workspace.Options;
                if (highlightReferences)
                    options = options.WithChangedOption(EditorFeatures.ReferenceHighlighting, language, true);
                if (highlightKeywords)
                    options = options.WithChangedOption(EditorFeatures.KeywordHighlighting, language, true);
                workspace.Options = options;
            }
        }

        /// <summary>
        /// Only one selector runs at a time; stopping the old one first restores its highlighting
        /// before the new session disables it again.
        /// </summary>
        private void StartInternal(ISignatureMarkingProvider locationProvider, IParameterSelectorApplier applier) {
            if (activeSelector != null)
                StopInternal();
            activeSelector = ParameterSelector.Start(locationProvider, applier, new SyntaxViewOptionServices(this.FontsAndColors, this.FormattingOptions));
            // When the selector stops on its own, this handler makes the service forget it, so
            // IsActive turns false.
            activeSelector.Stopped += ehSelectorStopped;
            DisableReferencePainting(activeSelector?.TextView);
        }

        /// <summary>
        /// Restores highlighting before the selector is stopped, while its TextView is still
        /// reachable. The handler is removed before Stop(), so ehSelectorStopped does not run
        /// during Stop().
        /// </summary>
        private void StopInternal() {
            if (activeSelector == null)
                return;
            EnableReferencePainting(activeSelector?.TextView);
            activeSelector.TextView?.Caret?.Show();
            activeSelector.Stopped -= ehSelectorStopped;
            activeSelector.Stop();
            activeSelector = null;
        }

        /// <summary>
        /// The Stopped handler is detached before Accept(). Like StopInternal, this method
        /// restores highlighting.
        /// </summary>
        private void AcceptInternal() {
            if (activeSelector == null)
                return;
            activeSelector.Stopped -= ehSelectorStopped;
            EnableReferencePainting(activeSelector.TextView);
            activeSelector.TextView?.Caret?.Show();
            activeSelector.Accept();
            activeSelector = null;
        }

        /// <summary>
        /// Chooses the provider by Roslyn language name: C# and Visual Basic each get their own
        /// provider, and any other language yields null, which makes Start cancel.
        /// </summary>
        private ISignatureMarkingProvider GetLocationProvider(ParameterSelectorContext context) {
            ISignatureMarkingProvider result = null;
            switch (context.LanguageName) {
                case LanguageNames.CSharp:
                    result = new CSSignatureMarkingProvider();
                    break;
                case LanguageNames.VisualBasic:
                    result = new VBParameterLocationProvider();
                    break;
            }
            result?.Init(context);
            return result;
        }

        /// <summary>
        /// Activating a different text view during a session cancels it; reactivating the
        /// selector's own view does nothing.
        /// </summary>
        private void ehTextViewActivated(object sender, DevExpress.CodeRush.TextEditor.Events.TextViewEventArgs e) {
            if (!this.IsActive)
                return;
            if (activeSelector != null && activeSelector.TextView != e.TextView)
                Cancel();
        }

        /// <summary>
        /// Every editor mouse down queues a cancel, even with no session running, in which case
        /// StopInternal finds no selector and returns.
        /// </summary>
        private void ehEditorMouseDown(MouseEventArgs ea) {
            Cancel();
        }

        /// <summary>
        /// While a session is active, every key press that reaches this handler is eaten.
        /// </summary>
        private void ehKeyPressed(object sender, KeyPressedEventArgs e) {
            if (IsActive)
                e.EatKey();
        }

        private void ehSelectorStopped(object sender, EventArgs e) {
            activeSelector = null;
        }

        /// <summary>
        /// IStartable entry point that hooks the editor events; Stop unhooks them and cancels any
        /// running session.
        /// </summary>
        public void Start() {
            EditorMouseEvents.MouseDown += ehEditorMouseDown;
            KeyboardEvents.KeyPressed += ehKeyPressed;
            TextViewService.TextViewActivated += ehTextViewActivated;
        }

        public void Stop() {
            EditorMouseEvents.MouseDown -= ehEditorMouseDown;
            KeyboardEvents.KeyPressed -= ehKeyPressed;
            TextViewService.TextViewActivated -= ehTextViewActivated;
            Cancel();
        }

        /// <summary>
        /// The caret is hidden at once and shown again on each early exit; on success it stays
        /// hidden until StopInternal or AcceptInternal shows it. The provider lookup runs
        /// synchronously, but the selector itself starts later on the dispatcher.
        /// </summary>
        public void Start(ParameterSelectorContext context, IParameterSelectorApplier applier) {
            context?.View?.Caret?.Hide();
            try {
                ISignatureMarkingProvider locationProvider = GetLocationProvider(context);
                if (locationProvider == null) {
                    // Queues the stop of any selector left from an earlier session, since no new
                    // one will replace it.
                    Cancel();
                    context?.View?.Caret?.Show();
                    return;
                }
                BeginInvoke(() => {
                    StartInternal(locationProvider, applier);
                });
            }
            catch (Exception ex) {
                Log.SendException(ex);
                context?.View?.Caret?.Show();
                return;
            }
        }
        /// <summary>
        /// Accept, Cancel and the navigation commands return before the selector is touched; the
        /// work happens when the dispatcher runs the queued action.
        /// </summary>
        public void Accept() {
            BeginInvoke(() => {
                AcceptInternal();
            });
        }

        public void Cancel() {
            BeginInvoke(() => {
                StopInternal();
            });
        }

        public void FocusNext() {
            BeginInvoke(() => {
                activeSelector.FocusNext();
            });
        }

        public void FocusPrevious() {
            BeginInvoke(() => {
                activeSelector.FocusPrevious();
            });
        }

        public void MoveLeft() {
            BeginInvoke(() => {
                activeSelector.MoveLeft();
            });
        }

        public void MoveRight() {
            BeginInvoke(() => {
                activeSelector.MoveRight();
            });
        }

        /// <summary>
        /// True only while a selector exists and reports itself active.
        /// </summary>
        public bool IsActive { get { return activeSelector != null && activeSelector.IsActive; } }
        public int Order { get { return 10; } }
    }
}
