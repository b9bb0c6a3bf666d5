/*
 * Offers a C/C++ refactoring that replaces the macro use under the caret with its expansion,
 * previews the change, and applies it as a text edit. The availability check scans the file's
 * macro ranges for one that contains the caret. When it finds one, it stores that macro's full
 * range and expansion in fields, and the handler also caches the element and document. Preview and
 * apply read only these cached fields, so they rely on the availability check having run for the
 * same caret first.
 */
#region Using directives
using System;
using System.ComponentModel;

using DevExpress.Refactor.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
#endregion

namespace Refactor_InlineMacro
{

    public class Refactor_InlineMacroPlugIn : StandardPlugIn
    {
        /// <summary>
        /// Full range of the matched macro use; it is both the text that gets replaced and the
        /// region struck through in the preview.
        /// </summary>
        SourceRange _MacroRange = SourceRange.Empty;
        string _MacroExpansion = string.Empty;
        LanguageElement _Element = null;
        TextDocument _Document = null;

        private RefactoringProvider rpInlineMacro;
        private IContainer components;
        public Refactor_InlineMacroPlugIn()
        {
            InitializeComponent();
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this.rpInlineMacro = new RefactoringProvider(this.components);
            ((ISupportInitialize)(this.rpInlineMacro)).BeginInit();
            ((ISupportInitialize)(this)).BeginInit();
            // 
            // rpInlineMacro
            // 
            this.rpInlineMacro.ActionHintText = "";
            this.rpInlineMacro.AutoActivate = true;
            this.rpInlineMacro.AutoUndo = true;
            this.rpInlineMacro.Description = "Replaces this macro with its definition.";
            this.rpInlineMacro.ProviderName = "Inline Macro";
            this.rpInlineMacro.Register = true;
            this.rpInlineMacro.CheckAvailability += new CheckAvailabilityEventHandler(rpInlineMacro_CheckAvailability);
            this.rpInlineMacro.PreparePreview += new PrepareRefactoringPreviewEventHandler(rpInlineMacro_PreparePreview);
            this.rpInlineMacro.LanguageSupported += new LanguageSupportedEventHandler(this.rpInlineMacro_LanguageSupported);
            this.rpInlineMacro.Apply += new ApplyRefactoringEventHandler(this.rpInlineMacro_Apply);
            ((ISupportInitialize)(this.rpInlineMacro)).EndInit();
            ((ISupportInitialize)(this)).EndInit();

        }

        private bool InsideMacro(LanguageElement element, TextDocument document, SourcePoint caretPoint)
        {
            if (element == null)
                return false;

            // A non-file element must belong to a file, because macro ranges are stored per source
            // file.
            if (!(element is SourceFile) && element.FileNode == null)
                return false;

            SourceFile sourceFile = null;
            if (element is SourceFile)
                sourceFile = element as SourceFile;
            else
                sourceFile = element.FileNode;

            MacroInfoCollection macroInfoCollection = sourceFile.MacroRanges;

            if (macroInfoCollection == null || macroInfoCollection.Count == 0)
                return false;

            System.Collections.IDictionaryEnumerator enumerator = macroInfoCollection.GetEnumerator();
            enumerator.Reset();

            while (enumerator.MoveNext())
            {
                // Each key is a macro range in the file; the first key containing the caret wins,
                // and later overlapping keys are never examined.
                SourceRange sr = (SourceRange)enumerator.Key;

                if (sr.Contains(caretPoint))
                {
                    MacroInfo macroInfo = sourceFile.MacroRanges[sr];
                    // The replacement covers the macro's full range, which can differ from the key
                    // range that matched the caret.
                    _MacroRange = macroInfo.MacroFullRange;

                    if (_MacroRange.IsEmpty)
                        return false;

                    // An empty expansion still counts as available; only a null result from the
                    // language service rejects it.
                    _MacroExpansion = GetMacroText(document, element);

                    if (_MacroExpansion == null)
                        return false;

                    return true;
                }
            }

            return false;
        }

        private bool GetAvailability(LanguageElement element, TextDocument document, SourcePoint caretPosition)
        {
            return InsideMacro(element, document, caretPosition);
        }

        private string GetMacroText(TextDocument document, LanguageElement element)
        {
            // Returns empty instead of null, so callers that test for null treat a missing element
            // as having an empty expansion.
            if (element == null)
                return string.Empty;

            SourceFile sourceFile;
            if (element is SourceFile)
                sourceFile = element as SourceFile;
            else
            {
                if (element.FileNode == null)
                    return string.Empty;

                sourceFile = element.FileNode;
            }


            return CodeRush.Language.GetMacroExpansion(sourceFile, document, _MacroRange);
        }

        private void ExecuteRefactoring()
        {
            if (_Document == null || _Element == null)
                return;

            // Parsed as (non-file element without a file node) OR empty range; either one aborts
            // before the document is touched.
            if (!(_Element is SourceFile) && _Element.FileNode == null || _MacroRange.IsEmpty)
                return;

            if (_MacroExpansion != null)
            {
                // Deleting first and then inserting at the old start puts the expansion where the
                // macro began. The range returned by the insert is then formatted.
                _Document.DeleteText(_MacroRange);
                SourceRange range = _Document.InsertText(_MacroRange.Start, _MacroExpansion);
                _Document.Format(range);
            }
        }

        private SourceRange GetRepaintRange()
        {
            return _MacroRange;
        }

        private void CreateCodePreviewWindow(PrepareContentPreviewEventArgs prepareContentPreviewEventArgs)
        {
            SourceRange repaintRange = GetRepaintRange();
            // The expansion is fetched again from the cached document and element rather than
            // reused from the field, so it reflects the current macro range.
            string macroText = GetMacroText(_Document, _Element);

            if (repaintRange.IsEmpty || macroText == null)
                return;

            int lines = CodeRush.StrUtil.CountLines(macroText);
            SourcePoint topPoint = repaintRange.Start;

            prepareContentPreviewEventArgs.AddCodePreview(topPoint, macroText);
        }

        #region Event handlers
        private void rpInlineMacro_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            // Only the C/C++ language enables this provider.
            ea.Handled = ea.LanguageID == "C/C++";
        }

        private void rpInlineMacro_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            if (GetAvailability(ea.Element, ea.TextDocument, ea.Caret))
            {
                // These fields are assigned only when the refactoring is available; apply and
                // preview use whatever was cached last.
                _Element = ea.Element;
                _Document = ea.TextDocument;
                ea.Availability = RefactoringAvailability.Available;
            }
        }

        private void rpInlineMacro_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            ExecuteRefactoring();
        }

        private void rpInlineMacro_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            SourceRange repaintRange = GetRepaintRange();
            if (repaintRange.IsEmpty)
                return;

            CreateCodePreviewWindow(ea);
            // The original macro text is struck through, and the expansion preview is anchored at
            // its start.
            ea.AddStrikethrough(repaintRange);
        }
        #endregion
    }
}
