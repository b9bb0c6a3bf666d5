/*
 * Converts vector shape data (WMF) on the clipboard into XAML, SVG or GDI+ drawing code and
 * inserts it at the caret of the active editor. Three code providers each pair an availability
 * check with an apply handler that runs the matching paste. When the AutoPaste option is on, the
 * key-press handler can also intercept Ctrl+V or Shift+Insert and run the first conversion whose
 * check passes. Each paste runs as one undo step: it inserts the converted text, selects and
 * formats it, then collapses the selection to its end. The option is read when the plug-in starts
 * and read again whenever the OptVectorPaste options page changes.
 */
using System;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;

namespace CR_XamlPaste
{
    public partial class PlugIn1 : StandardPlugIn
    {
        /// <summary>
        /// Mirrors the AutoPaste option. It stays false until LoadSettings runs, and also when the
        /// setting was never stored, so shortcut interception is off by default.
        /// </summary>
        private bool supportShortcutPaste = false;

        public PlugIn1()
        {
            InitializeComponent();
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
            // Loading here means the key handler sees the stored option from the first key press,
            // before any options change event arrives.
            LoadSettings();

            // The designer sets RegisterInCR to false, so the action is registered only once the
            // plug-in is initialized.
            actCreatePasteAsXamlTest.RegisterInCR = true;
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        /// <summary>
        /// Moves the selection start onto its end position, which leaves the caret after the newly
        /// formatted text. It returns without changes when there is no active view or no selection.
        /// </summary>
        static private void MoveCaretToSelectionEnd()
        {
            var textView = CodeRush.TextViews.Active;
            if (textView == null) return;

            var selection = textView.Selection;
            if (selection == null) return;

            selection.SetStart(selection.EndPosition);
        }

        /// <summary>
        /// Matches only when Ctrl is down and Shift and Alt are both up, so Ctrl+Shift+V and
        /// Ctrl+Alt+V are not treated as paste.
        /// </summary>
        static bool IsCtrlV(DevExpress.CodeRush.Core.KeyPressedEventArgs ea)
        {
            bool result = ea.CtrlKeyDown &&
                !ea.ShiftKeyDown &&
                !ea.AltKeyDown &&
                (ea.KeyCode == 86); // 'V'

            return result;
        }

        /// <summary>
        /// Matches key code 45 with Shift down and Ctrl and Alt up, so Ctrl+Insert is not matched.
        /// </summary>
        static bool IsShiftInsert(DevExpress.CodeRush.Core.KeyPressedEventArgs ea)
        {
            bool result = !ea.CtrlKeyDown &&
                ea.ShiftKeyDown &&
                !ea.AltKeyDown &&
                (ea.KeyCode == 45); // Ins

            return result;
        }

        static private void PasteAsXaml(DevExpress.CodeRush.Core.TextDocument activeTextDocument)
        {
            // The insert, the formatting and the caret move are grouped into one undo entry. The
            // finally block closes the group even if conversion or insertion throws, so the undo
            // stack is never left open.
            CodeRush.UndoStack.BeginUpdate("CodeRush Paste to XAML");
            try
            {
                // InsertText returns the inserted range. Selecting that range lets
                // Edit.FormatSelection format only the pasted text and not the rest of the
                // document.
                var insertedText = activeTextDocument.InsertText(CodeRush.Caret.SourcePoint, XamlPaste.GetXamlFromWmfOnClipboard(true));
                activeTextDocument.SelectText(insertedText);
                CodeRush.Command.Execute("Edit.FormatSelection");
                MoveCaretToSelectionEnd();
            }
            finally
            {
                CodeRush.UndoStack.EndUpdate();
            }
        }

        static private void PasteAsSvg(DevExpress.CodeRush.Core.TextDocument activeTextDocument)
        {
            CodeRush.UndoStack.BeginUpdate("CodeRush Paste to SVG");
            try
            {
                var insertedText = activeTextDocument.InsertText(CodeRush.Caret.SourcePoint, XamlPaste.GetSvgFromWmfOnClipboard());
                activeTextDocument.SelectText(insertedText);
                CodeRush.Command.Execute("Edit.FormatSelection");
                MoveCaretToSelectionEnd();
            }
            finally
            {
                CodeRush.UndoStack.EndUpdate();
            }
        }

        private void PasteAsGdi(DevExpress.CodeRush.Core.TextDocument activeTextDocument)
        {
            CodeRush.UndoStack.BeginUpdate("CodeRush Paste to GDI+");
            try
            {
                var insertedText = activeTextDocument.InsertText(CodeRush.Caret.SourcePoint, XamlPaste.GetGdiCodeFromWmfOnClipboard());
                activeTextDocument.SelectText(insertedText);
                CodeRush.Command.Execute("Edit.FormatSelection");

                // The generated drawing code refers to System.Drawing types, so the namespace
                // references are added inside the same undo group as the insert.
                CodeRush.Source.DeclareNamespaceReference("System.Drawing");
                CodeRush.Source.DeclareNamespaceReference("System.Drawing.Drawing2D");

                MoveCaretToSelectionEnd();
            }
            finally
            {
                CodeRush.UndoStack.EndUpdate();
            }
        }

        /// <summary>
        /// The checks run in order: the IDE must not be in a modal state, the clipboard must hold
        /// WMF data, and a document must be open. A null document gives false, so paste methods
        /// reached through these checks always get a document.
        /// </summary>
        private static bool ClipboardShapeDataCanBePasted(DevExpress.CodeRush.Core.TextDocument activeTextDocument)
        {
            if (CodeRush.IDE.IsModal) return false;
            if (!XamlPaste.ClipboardHasWmf()) return false;
            if (activeTextDocument == null) return false;

            return true;
        }

        private static bool PasteToXamlAvailable(DevExpress.CodeRush.Core.TextDocument activeTextDocument)
        {
            // The language is tested before the clipboard, so the clipboard is only queried while
            // XAML is the active language.
            if (CodeRush.Language.Active != "XAML") return false;
            if (!ClipboardShapeDataCanBePasted(activeTextDocument)) return false;

            return true;
        }

        private static bool PasteToSvgAvailable(DevExpress.CodeRush.Core.TextDocument activeTextDocument)
        {
            if (CodeRush.Language.Active != "HTML") return false;
            if (!ClipboardShapeDataCanBePasted(activeTextDocument)) return false;

            return true;
        }

        /// <summary>
        /// Only the language names "CSharp" and "Basic" return true; every other language returns
        /// false.
        /// </summary>
        private static bool CanGenerateCodeInActiveLanguage()
        {
            string lang = CodeRush.Language.Active;
            switch (lang)
            {
                case "CSharp":
                case "Basic": return true;

                default: return false;
            }
        }

        /// <summary>
        /// The caret must be outside any member and any interface. For C# it must also be inside a
        /// namespace, while Basic skips the namespace requirement. The clipboard is checked last,
        /// after all the cheaper code-context checks.
        /// </summary>
        private bool PasteToCodeGdiAvailable(DevExpress.CodeRush.Core.TextDocument activeTextDocument)
        {
            if (!CanGenerateCodeInActiveLanguage()) return false;

            if (DevExpress.CodeRush.Core.CodeRush.Source.ActiveMember != null) return false;
            if (DevExpress.CodeRush.Core.CodeRush.Source.ActiveInterface != null) return false;
            if ((DevExpress.CodeRush.Core.CodeRush.Source.ActiveNamespace == null) &&
                (!((DevExpress.CodeRush.Core.CodeRush.Language.Active == "Basic")))) return false;
            if (!ClipboardShapeDataCanBePasted(activeTextDocument)) return false;

            return true;
        }

        private void PasteRawTextIfAvailableFirst()
        {
        }

        /// <summary>
        /// Returns early when the option is off or the key is not a paste shortcut, which leaves
        /// the key to the editor's normal handling. XAML, SVG and GDI+ are tried in that order, and
        /// the first available one wins. EatKey consumes the keystroke so the ordinary paste does
        /// not run as well. The wait cursor is reset in a finally block. When no conversion is
        /// available, the key passes through unchanged.
        /// </summary>
        private void PlugIn1_KeyPressed(DevExpress.CodeRush.Core.KeyPressedEventArgs ea)
        {
            if (!supportShortcutPaste) return;

            if (!IsCtrlV(ea) && !IsShiftInsert(ea)) return;

            var activeTextDocument = DevExpress.CodeRush.Core.CodeRush.Documents.ActiveTextDocument;
            if (PasteToXamlAvailable(activeTextDocument))
            {
                ea.EatKey();
                try
                {
                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

                    PasteRawTextIfAvailableFirst();
                    PasteAsXaml(activeTextDocument);
                }
                finally
                {
                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                }
                return;
            }

            if (PasteToSvgAvailable(activeTextDocument))
            {
                ea.EatKey();
                try
                {
                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

                    PasteRawTextIfAvailableFirst();
                    PasteAsSvg(activeTextDocument);
                }
                finally
                {
                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                }
                return;
            }

            if (PasteToCodeGdiAvailable(activeTextDocument))
            {
                ea.EatKey();
                try
                {
                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

                    PasteRawTextIfAvailableFirst();
                    PasteAsGdi(activeTextDocument);
                }
                finally
                {
                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                }
                return;
            }
        }

        /// <summary>
        /// The handler reads the active document again and relies on CheckAvailability having
        /// already confirmed there is WMF data to convert.
        /// </summary>
        private void cdePasteAsXaml_Apply(object sender, ApplyContentEventArgs ea)
        {
            PasteAsXaml(DevExpress.CodeRush.Core.CodeRush.Documents.ActiveTextDocument);
        }

        private void cdePasteAsXaml_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            ea.Available = PasteToXamlAvailable(DevExpress.CodeRush.Core.CodeRush.Documents.ActiveTextDocument);
        }

        private void cdePasteAsSVG_Apply(object sender, ApplyContentEventArgs ea)
        {
            PasteAsSvg(DevExpress.CodeRush.Core.CodeRush.Documents.ActiveTextDocument);
        }

        private void cdePasteAsSVG_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            ea.Available = PasteToSvgAvailable(DevExpress.CodeRush.Core.CodeRush.Documents.ActiveTextDocument);
        }

        private void cdePasteAsCodeGdi_Apply(object sender, ApplyContentEventArgs ea)
        {
            PasteAsGdi(DevExpress.CodeRush.Core.CodeRush.Documents.ActiveTextDocument);
        }

        private void cdePasteAsCodeGdi_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            ea.Available = PasteToCodeGdiAvailable(DevExpress.CodeRush.Core.CodeRush.Documents.ActiveTextDocument);
        }

        private void actCreatePasteAsXamlTest_Execute(ExecuteEventArgs ea)
        {
        }

        /// <summary>
        /// Reads AutoPaste from the "FunctionalOptions" section of the OptVectorPaste storage,
        /// defaulting to false.
        /// </summary>
        private void LoadSettings()
        {
            DevExpress.CodeRush.Core.DecoupledStorage userOptions = DevExpress.CodeRush.Core.CodeRush.Options.GetStorage(typeof(OptVectorPaste));
            supportShortcutPaste = userOptions.ReadBoolean("FunctionalOptions", "AutoPaste", false);
        }

        private void PlugIn1_OptionsChanged(OptionsChangedEventArgs ea)
        {
            // Changes to any other options page are ignored, so the stored setting is only reread
            // when this plug-in's own page changes.
            if (!ea.OptionsPages.Contains(typeof(OptVectorPaste))) return;

            LoadSettings();
        }
    }
}
