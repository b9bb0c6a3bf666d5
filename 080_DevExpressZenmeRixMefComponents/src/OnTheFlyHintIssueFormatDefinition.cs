/*
 * Exports through MEF the user-visible format CR - Hint. The base class colors it with
 * ClassificationColors.OnTheFlyHintIssueColor and uses the same name as its display name.
 */
using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Text.Classification;
using Microsoft.VisualStudio.Utilities;

namespace DevExpress.ZenmeRix.MefComponents
{
    [Export(typeof(EditorFormatDefinition))]
    [Name("CR - Hint")]
    [DisplayName("CR - Hint")]
    [UserVisible(true)]
    internal class OnTheFlyHintIssueFormatDefinition : IssueFormatDefinition
    {
        public OnTheFlyHintIssueFormatDefinition() : base(ClassificationColors.OnTheFlyHintIssueColor, TextMarkerClassifications.OnTheFlyHintIssueType) { }
    }
}
