/*
 * Registers through MEF the user-visible editor format for dead code, colored with
 * ClassificationColors.DeadCodeCodeIssueColor. Unlike its sibling issue formats, it also names the
 * matching classification type and is ordered after high priority.
 */
using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Text.Classification;
using Microsoft.VisualStudio.Utilities;

namespace DevExpress.ZenmeRix.MefComponents
{
    [Export(typeof(EditorFormatDefinition))]
    [Name("CR - Dead Code")]
    [DisplayName("CR - Dead Code")]
    [ClassificationType(ClassificationTypeNames = "CR - Dead Code")]
    [Order(After = Priority.High)]
    [UserVisible(true)]
    internal class DeadCodeIssueFormatDefinition : IssueFormatDefinition
    {
        public DeadCodeIssueFormatDefinition() : base(ClassificationColors.DeadCodeCodeIssueColor, TextMarkerClassifications.DeadCodeIssueType) { }
    }
}
