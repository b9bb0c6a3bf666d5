/*
 * Exports through MEF the user-visible format CR - Error. The base class colors it with
 * ClassificationColors.OnTheFlyErrorIssueColor and uses the same name as its display name.
 */
using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Text.Classification;
using Microsoft.VisualStudio.Utilities;

namespace DevExpress.ZenmeRix.MefComponents
{
    [Export(typeof(EditorFormatDefinition))]
    [Name("CR - Error")]
    [DisplayName("CR - Error")]
    [UserVisible(true)]
    internal class OnTheFlyErrorIssueFormatDefinition : IssueFormatDefinition
    {
        public OnTheFlyErrorIssueFormatDefinition() : base(ClassificationColors.OnTheFlyErrorIssueColor, TextMarkerClassifications.OnTheFlyErrorIssueType) { }
    }
}
