/*
 * Intercepts paste keystrokes in the editor and, when the clipboard holds WMF shape data, inserts
 * converted markup instead: XAML in XAML documents and SVG in HTML documents. InitializePlugIn
 * hooks global key presses and loads options, and FinalizePlugIn removes both. The cached options
 * field is replaced whenever stored options change. Each paste wraps conversion, insertion and
 * formatting in one undo unit. The plug-in passes itself to the conversion service as the project
 * callback, so the service can find the active project and add files to it.
 */
using System;
using System.ComponentModel.Composition;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Engine;
using DevExpress.CodeRush.Foundation.Actions;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.Platform.Options;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.Win32;
using DevExpress.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.XamlPaste {
    public class XamlPastePlugIn : StandardPlugIn, IXamlPasteProjectServices {
        /// <summary>
        /// Windows virtual-key codes compared with KeyPressedEventArgs.KeyCode: 86 is the V key and
        /// 45 is Insert.
        /// </summary>
        private const int KeyCodeV = 86;
        private const int KeyCodeInsert = 45;

        [Import]
        public IActiveContextServices ActiveContext { get; set; }
        [Import]
        public ISolutionOperationsService SolutionOperations { get; set; }
        [Import]
        public IActionServices Actions { get; set; }
        [Import]
        public IGlobalKeyboardEventsService KeyEventsService { get; set; }
        [Import]
        public IXamlPasteService XamlPasteService { get; set; }
        [Import]
        public IOptionsStorageService OptionsStorage { get; set; }

        /// <summary>
        /// Stays null until options are loaded; IsXamlPasteEnabled treats null as enabled.
        /// </summary>
        private XamlPasteOptions options;

        #region Options Management
        private void InitOptions() {
            if (OptionsStorage == null) {
                Log.SendErrorWithStackTrace("Options service is null.");
                return;
            }
            // Subscribes before the first read, so any later change replaces the cached container.
            OptionsStorage.OptionsChanged += ehOptionsServiceOptionsChanged;
            UpdateOptions(OptionsStorage.GetOptions<XamlPasteOptions>());
        }
        private void FinalizeOptions() {
            if (OptionsStorage == null)
                return;
            OptionsStorage.OptionsChanged -= ehOptionsServiceOptionsChanged;
        }
        /// <summary>
        /// A null container is ignored, so the last known options, or the enabled-by-default null
        /// state, stay in effect.
        /// </summary>
        private void UpdateOptions(XamlPasteOptions options) {
            if (options == null)
                return;
            this.options = options;
        }
        #endregion
        #region Event Handlers (Options)
        void ehOptionsServiceOptionsChanged(object sender, OptionsChangedEventArgs args) {
            // Only events that carry this plug-in's options replace the cache; changes to other
            // option pages are ignored.
            if(args.Contains<XamlPasteOptions>())
                UpdateOptions(args.Get<XamlPasteOptions>());
        }
        #endregion

        #region Initialization and Finalization

        public override void InitializePlugIn() {
            // Without the keyboard service no hook is installed, and the plug-in never intercepts
            // a paste.
            if (KeyEventsService != null)
                KeyEventsService.KeyPressed += new KeyPressedEventHandler(ehKeyPressed);
            InitOptions();
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn() {
            FinalizeOptions();
            // Unsubscribing with a new delegate instance works because delegate equality compares
            // the target and the method.
            if (KeyEventsService != null)
                KeyEventsService.KeyPressed -= new KeyPressedEventHandler(ehKeyPressed);
            base.FinalizePlugIn();
        }

        #endregion

        internal bool IsXamlPasteEnabled() {
            if (options == null) {
                return true;
            }
            return options.Enabled;
        }
        /// <summary>
        /// Requires an exact modifier match, so Ctrl+Shift+V and Ctrl+Alt+V do not count.
        /// </summary>
        private static bool IsCtrlV(KeyPressedEventArgs ea) {
            return ea.CtrlKeyDown && !ea.ShiftKeyDown && !ea.AltKeyDown && ea.KeyCode == KeyCodeV;
        }

        private static bool IsShiftInsert(KeyPressedEventArgs ea) {
            return !ea.CtrlKeyDown && ea.ShiftKeyDown && !ea.AltKeyDown && ea.KeyCode == KeyCodeInsert;
        }
        
        /// <summary>
        /// Checks the clipboard for WMF data first, then requires a document to paste into.
        /// </summary>
        private bool ClipboardShapeDataCanBePasted(ITextDocument activeTextDocument) {
            if (!XamlPasteService.ClipboardHasWmf())
                return false;
            if (activeTextDocument == null)
                return false;
            return true;
        }

        private void MoveCaretToSelectionEnd() {
            ITextView textView = ActiveContext.GetActiveTextView();
            if (textView == null)
                return;
            ITextSelection selection = textView.Selection;
            if (selection == null)
                return;
            // Collapses the selection to an empty span at its end, which leaves the caret after
            // the inserted text.
            selection.Select(selection.EndPosition, selection.EndPosition);
        }

        private void InsertAndFormat(ITextView textView, string text) {
            // insert text and format it (by executing Format Selection command)
            if (string.IsNullOrEmpty(text))
                return;

            ITextBuffer textBufer = textView.TextBuffer;
            if (textBufer == null)
                return;
            
            // delete old selection
            if (textView.Selection != null && !textView.Selection.IsEmpty) {
                // Replaces any selection: it deletes the span and moves the caret to its start.
                // For example, a selection of 10..25 deletes 15 characters, and the text is then
                // inserted at 10.
                TextSpan selectionBounds = TextSpan.FromBounds(textView.Selection.StartPosition, textView.Selection.EndPosition);
                textView.Caret.MoveTo(selectionBounds.Start);
                textBufer.Delete(selectionBounds.Start, selectionBounds.Length);
            }

            // insert text
            int position = textView.Caret.CaretPosition;
            textBufer.Insert(position, text);

            // select text
            textView.Selection.Select(position, position + text.Length);

            // format selection
            if (Actions != null) {
                Actions.ExecuteCommand("Edit.FormatSelection");
            }

            // position caret at the end of text
            MoveCaretToSelectionEnd();
        }

        private void PasteAsXaml(ITextDocument activeTextDocument, ITextView textView) {
            ITextBuffer textBuffer = activeTextDocument.TextBuffer;
            if (textBuffer == null)
                return;

            // One parent undo unit groups the deletion, insertion and formatting, so a single undo
            // reverts the whole paste. The finally block closes the unit even if conversion
            // throws.
            IParentUndoUnit undoUnit = textBuffer.OpenParentUndo("CodeRush Paste to XAML");
            
            try {
                // Passes this plug-in as the project-services callback, so the service can ask for
                // the active project and add files to it.
                string xaml = XamlPasteService.GetXamlFromWmfOnClipboard(this, pasteAsXaml: true);

                InsertAndFormat(textView, xaml);
            }
            finally {
                // close undo, operation is completed
                if (undoUnit != null) {
                    undoUnit.Close();
                }
            }
        }

        private void PasteAsSvg(ITextDocument activeTextDocument, ITextView textView) {
            ITextBuffer textBuffer = activeTextDocument.TextBuffer;
            if (textBuffer == null)
                return;

            IParentUndoUnit undoUnit = textBuffer.OpenParentUndo("CodeRush Paste to SVG");
            try {
                string svg = XamlPasteService.GetSvgFromWmfOnClipboard(this);

                InsertAndFormat(textView, svg);
            }
            finally {
                // close undo, operation is completed
                if (undoUnit != null) {
                    undoUnit.Close();
                }
            }
        }
        
        private bool PasteToXamlAvailable(ITextDocument activeTextDocument) {
            // Only a document whose active language is XAML gets XAML output.
            if (ActiveContext.GetActiveDocumentLanguage() != "XAML")
                return false;
            if (!ClipboardShapeDataCanBePasted(activeTextDocument))
                return false;
            return true;
        }

        private bool PasteToSvgAvailable(ITextDocument activeTextDocument) {
            // SVG is offered only in HTML documents, so this check never overlaps with the XAML
            // one.
            if (ActiveContext.GetActiveDocumentLanguage() != "HTML")
                return false;
            if (!ClipboardShapeDataCanBePasted(activeTextDocument))
                return false;
            return true;
        }

        #region IXamlPasteProjectServices
        /// <summary>
        /// Returns the project file path of the active document's project, or null when no document
        /// is active.
        /// </summary>
        string IXamlPasteProjectServices.GetActiveProjectFullName() {
            Microsoft.CodeAnalysis.Document document = ActiveContext.GetActiveDocument();
            if (document == null)
                return null;
            return document.Project.FilePath;
        }

        void IXamlPasteProjectServices.AddFileToActiveProject(string imageFileName) {
            string activeProjectFilePath = ((IXamlPasteProjectServices)this).GetActiveProjectFullName();
            // Adds the given file to the project that contains the active document.
            SolutionOperations.AddFileToProject(activeProjectFilePath, imageFileName, true);
        }
        #endregion
        #region Event Handlers
        void ehKeyPressed(KeyPressedEventArgs ea) {
            try {
                // Only the two paste shortcuts are handled; every other key passes through
                // untouched.
                if (!IsCtrlV(ea) && !IsShiftInsert(ea))
                    return;

                if (!IsXamlPasteEnabled())
                    return;

                ITextView textView = ActiveContext.GetActiveTextView();
                if (textView == null)
                    return;

                ITextDocument activeTextDocument = textView.TextDocument;
                if (activeTextDocument == null)
                    return;

                if (PasteToXamlAvailable(activeTextDocument)) {
                    // The key is eaten only after a conversion is chosen, so the editor's normal
                    // paste still runs whenever neither branch applies.
                    ea.EatKey();
                    PasteAsXaml(activeTextDocument, textView);
                } else if (PasteToSvgAvailable(activeTextDocument)) {
                    ea.EatKey();
                    PasteAsSvg(activeTextDocument, textView);
                }
            }
            catch (Exception e) {
                // Logs and swallows every exception, so a failed conversion does not escape the
                // keyboard hook.
                Log.SendException(e);
            }
        }
        #endregion
    }
}
