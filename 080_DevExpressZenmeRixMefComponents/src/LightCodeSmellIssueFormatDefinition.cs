/*
 * Exports through MEF the user-visible format CR - Design Issue (light). The base class draws it
 * in ClassificationColors.LightCodeSmellIssueColor and uses the light code-smell type name as its
 * display name.
 */
using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Text.Classification;
using Microsoft.VisualStudio.Utilities;

namespace DevExpress.ZenmeRix.MefComponents
{
    [Export(typeof(EditorFormatDefinition))]
    [Name("CR - Design Issue (light)")]
    [DisplayName("CR - Design Issue (light)")]
    [UserVisible(true)]
    internal class LightCodeSmellIssueFormatDefinition : IssueFormatDefinition
    {
        public LightCodeSmellIssueFormatDefinition() : base(ClassificationColors.LightCodeSmellIssueColor, TextMarkerClassifications.LightCodeSmellIssueType) { }
    }
}
