/*
 * Exports through MEF the user-visible format CR - Design Issue (severe). The base class draws it
 * in ClassificationColors.SevereCodeSmellIssueColor, with the severe code-smell type name as its
 * display name.
 */
using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Text.Classification;
using Microsoft.VisualStudio.Utilities;

namespace DevExpress.ZenmeRix.MefComponents
{
    [Export(typeof(EditorFormatDefinition))]
    [Name("CR - Design Issue (severe)")]
    [DisplayName("CR - Design Issue (severe)")]
    [UserVisible(true)]
    internal class SevereCodeSmellIssueFormatDefinition : IssueFormatDefinition
    {
        public SevereCodeSmellIssueFormatDefinition() : base(ClassificationColors.SevereCodeSmellIssueColor, TextMarkerClassifications.SevereCodeSmellIssueType) { }
    }
}
