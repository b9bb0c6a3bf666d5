/*
 * Connects each provider's events to the shared logic. Each CheckAvailability, Apply and
 * PreparePreview handler passes its event data and a Compress or Expand action to IsAvailable,
 * ApplyRefactoring or PreparePreview. PreparePreview builds the replacement the same way
 * ApplyRefactoring does, but only draws it over the old statement and leaves the text unchanged.
 * Both providers use one LanguageSupported handler.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;

namespace Refactor_Statements {
    public partial class ConvertAssignmentPlugIn : StandardPlugIn {
        #region Refactor_CompressAssignment
        private void rpCompressAssignment_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
            ea.Available = IsAvailable(ea.Element, ea.Selection.Exists, ea.SelectionRange, AssignmentActions.Compress);
        }
        private void rpCompressAssignment_Apply(object sender, ApplyContentEventArgs ea) {
            ApplyRefactoring(ea.Element, ea.TextDocument, AssignmentActions.Compress);
        }
        private void rpCompressAssignment_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
            PreparePreview(ea, AssignmentActions.Compress);
        }
        #endregion
        #region Refactor_ExpandAssignment
        private void rpExpandAssignment_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
            ea.Available = IsAvailable(ea.Element, ea.Selection.Exists, ea.SelectionRange, AssignmentActions.Expand);
        }
        private void rpExpandAssignment_Apply(object sender, ApplyContentEventArgs ea) {
            ApplyRefactoring(ea.Element, ea.TextDocument, AssignmentActions.Expand);
        }
        private void rpExpandAssignment_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
            PreparePreview(ea, AssignmentActions.Expand);
        }
        #endregion
        private void PreparePreview(PrepareContentPreviewEventArgs ea, AssignmentActions action) {
            LanguageElement active = ea.Element;
            TextView ctv = ea.TextView;

            Assignment activeAssignment = GetActiveAssignment(active);
            if(activeAssignment == null)
                return;

            Assignment newAssignment = null;
            switch(action) {
                case AssignmentActions.Compress: newAssignment = CompressAssignment(activeAssignment); break;
                case AssignmentActions.Expand: newAssignment = ExpandAssignment(activeAssignment); break;
            }
            if(newAssignment == null)
                return;

            // Any final line terminator is dropped so the preview covers only the statement's own
            // lines, as the text ApplyRefactoring inserts does.
            string text = CodeRush.Language.GenerateElement(newAssignment);
            text = CodeRush.StrUtil.RemoveLastLineTerminator(text);
            SourceRange range = activeAssignment.Range;

            // The new text is shown at the top of the old statement's range, and the old range is
            // struck through to mark what will be replaced.
            ea.AddCodePreview(range.Top, text);
            ea.AddStrikethrough(range);
        }
        /// <summary>
        /// Both refactorings are offered in every language except JavaScript.
        /// </summary>
        private void rpCompressAssignment_LanguageSupported(LanguageSupportedEventArgs ea) {
            ea.Handled = !CodeRush.Language.IsJavaScriptLanguage(ea.LanguageID);
        }
    }
}
