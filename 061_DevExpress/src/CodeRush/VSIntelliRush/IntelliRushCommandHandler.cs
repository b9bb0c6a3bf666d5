/*
 * Intercepts editor commands for one text view by joining the view's command filter chain, then
 * either handles each command or passes it to the next filter. The constructor satisfies MEF
 * imports first, and only then does Setup register the filter and build the expansion client, so
 * the imported ContextServices and KeyHandler are available to Setup. Exec first checks whether
 * IntelliRush is disabled, then gives an active snippet session the first chance at the command.
 * After that it routes typed characters, and in a watch window any command, to the IntelliRush
 * command logic, and otherwise falls back to the next filter. Closing the view unhooks the key and
 * close handlers.
 */
using System;
using System.ComponentModel.Composition;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.TextManager.Interop;
using System.ComponentModel.Composition.Hosting;
using DevExpress.CodeRush.Foundation;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.Foundation.Contexts;
using System.Windows.Input;
using DevExpress.CodeRush.Foundation.Intellisense;

namespace DevExpress.CodeRush.VSIntelliRush {
    class IntelliRushCommandHandler : IntelliRushCommandFactoryBase, IOleCommandTarget {
        #region Fields

        /// <summary>
        /// Next filter in the chain, filled in by AddCommandFilter; every command not handled here
        /// is passed to it, so it must be set before Exec or QueryStatus run.
        /// </summary>
        private IOleCommandTarget _NextCommandHandler;
        private IIntelliRushExpansionClient expansionClient;
        private ICompositionServiceProvider compositionServiceProvider;
        private ITextView textView;

        #endregion

        #region Properties

        /// <summary>
        /// When true, Exec sends every command to the IntelliRush logic, not only typed characters,
        /// and PageUp and PageDown key presses are also turned into commands.
        /// </summary>
        internal bool IsWatchWindow { get; set; }
        #endregion

        #region Import properties

        [Import]
        internal IContextProviderServices ContextServices { get; set; }
        [Import]
        internal DevExpress.IntelliRush.Options.IIntelliRushOptionsContainer OptionsProvider { get; set; }
        [Import]
        internal IActiveContextServices ActiveContext { get; set; }
        [Import]
        internal IKeyHandler KeyHandler { get; set; }
        #endregion

        #region Constructor, Destructor

        internal IntelliRushCommandHandler(IVsTextView textViewAdapter, ITextView textView, ICompositionServiceProvider compositionServiceProvider) {
            this.compositionServiceProvider = compositionServiceProvider;
            if (compositionServiceProvider != null) {
                ICompositionService service = compositionServiceProvider.GetCompositionService();
                if (service != null) {
                    service.SatisfyImportsOnce(this);
                }
            }
            // Runs after imports are satisfied so that Setup can use KeyHandler and
            // ContextServices.
            Setup(textViewAdapter, textView);
        }

        void Setup(IVsTextView textViewAdapter, ITextView textView) {
            // Puts this object into the view's filter chain; the filter that was there before is
            // returned in _NextCommandHandler.
            textViewAdapter.AddCommandFilter(this, out _NextCommandHandler);
            this.textView = textView;
            this.textView.Closed += TextView_Closed;
            if (KeyHandler != null)
                KeyHandler.KeyDown += KeyHandler_KeyDown;
            expansionClient = new IntelliRushExpansionClient(textViewAdapter, ContextServices);
        }

        /// <summary>
        /// Detaches both handlers so the shared key handler stops calling into a closed view;
        /// exceptions are logged instead of reaching the editor.
        /// </summary>
        void TextView_Closed(object sender, EventArgs e) {
            try {
                if (KeyHandler != null)
                    KeyHandler.KeyDown -= KeyHandler_KeyDown;
                if (textView != null)
                    textView.Closed -= TextView_Closed;
                textView = null;
            }
            catch (Exception ex) {
                Log.SendException(ex);
            }
        }

        /// <summary>
        /// Key presses outside a watch window are ignored; inside one, PageDown and PageUp become
        /// the matching VSStd2K commands with no typed character.
        /// </summary>
        void KeyHandler_KeyDown(object sender, KeyEventArgs e) {
            try {
                if (!IsWatchWindow)
                    return;
                if (e.Key == Key.PageDown) {
                    if (ExecuteIntelliRushCommand(VSConstants.VSStd2K, (uint)VSConstants.VSStd2KCmdID.PAGEDN, '\0'))
                        return;
                }
                else if (e.Key == Key.PageUp) {
                    ExecuteIntelliRushCommand(VSConstants.VSStd2K, (uint)VSConstants.VSStd2KCmdID.PAGEUP, '\0');
                }
            }
            catch (Exception ex) {
                Log.SendException(ex);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns false only for punctuation typed in an HTML, JSON, LESS, CSS, SCSS or TypeScript
        /// document, which leaves those characters to the next filter. For example, '.' in a CSS
        /// file gives false, while '.' in C# or a letter in CSS gives true. The '\0' used for
        /// commands that are not typing is not punctuation, so it always passes.
        /// </summary>
        internal bool ShouldExecuteCommand(char typedChar) {
            if (char.IsPunctuation(typedChar))
                switch (ActiveContext.GetActiveDocumentLanguage()) {
                    case "HTML":
                    case "JSON":
                    case "LESS":
                    case "CSS":
                    case "SCSS":
                    case "TypeScript":
                        return false;
                }
            return true;
        }
        #endregion
        #region IOleCommandTarget Members

        public int Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut) {
            // When options exist and Enabled is false, every command goes straight to the next
            // filter and nothing else here runs.
            if (OptionsProvider != null && OptionsProvider.Options != null && !OptionsProvider.Options.Enabled)
                return _NextCommandHandler.Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);
            // An active snippet session gets Tab, Shift+Tab and the ending keys before IntelliRush
            // sees them.
            if (expansionClient != null && expansionClient.Exec(nCmdID) == VSConstants.S_OK)
                return VSConstants.S_OK;
            bool shouldExecuteIntelliRushCommand = pguidCmdGroup == VSConstants.VSStd2K && nCmdID == (uint)VSConstants.VSStd2KCmdID.TYPECHAR;
            if (IsWatchWindow || shouldExecuteIntelliRushCommand) {
                char typedChar = '\0';
                if (shouldExecuteIntelliRushCommand)
                    typedChar = (char)((ushort)Marshal.GetObjectForNativeVariant(pvaIn));
                // A true result from ExecuteIntelliRushCommand marks the command as handled, so it
                // is not forwarded.
                if (ShouldExecuteCommand(typedChar) && ExecuteIntelliRushCommand(pguidCmdGroup, nCmdID, typedChar))
                    return VSConstants.S_OK;
            }
            return _NextCommandHandler.Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);
        }

        

        /// <summary>
        /// Command status is never changed here; every query goes to the next filter.
        /// </summary>
        public int QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText) {
            return _NextCommandHandler.QueryStatus(ref pguidCmdGroup, cCmds, prgCmds, pCmdText);
        }
        #endregion
        #region Properties
        public IIntelliRushExpansionClient ExpansionClient { get { return expansionClient; } }
        #endregion
    }
}
