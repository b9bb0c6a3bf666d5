/*
 * Exports through MEF the user-visible format CR - Warning. The base class paints it in
 * ClassificationColors.OnTheFlyWarningIssueColor and uses the same name as its display name.
 */
using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Text.Classification;
using Microsoft.VisualStudio.Utilities;

namespace DevExpress.ZenmeRix.MefComponents
{
    [Export(typeof(EditorFormatDefinition))]
    [Name("CR - Warning")]
    [DisplayName("CR - Warning")]
    [UserVisible(true)]
    internal class OnTheFlyWarningIssueFormatDefinition : IssueFormatDefinition
    {
        public OnTheFlyWarningIssueFormatDefinition() : base(ClassificationColors.OnTheFlyWarningIssueColor, TextMarkerClassifications.OnTheFlyWarningIssueType) { }
    }
}
