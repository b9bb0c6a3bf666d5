/*
 * Exports through MEF the user-visible format CR - Design Issue (moderate). The base class draws
 * it in ClassificationColors.ModerateCodeSmellIssueColor, with the moderate code-smell type name
 * as its display name.
 */
using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Text.Classification;
using Microsoft.VisualStudio.Utilities;

namespace DevExpress.ZenmeRix.MefComponents
{
    [Export(typeof(EditorFormatDefinition))]
    [Name("CR - Design Issue (moderate)")]
    [DisplayName("CR - Design Issue (moderate)")]
    [UserVisible(true)]
    internal class ModerateCodeSmellIssueFormatDefinition : IssueFormatDefinition
    {
          public ModerateCodeSmellIssueFormatDefinition() : base(ClassificationColors.ModerateCodeSmellIssueColor, TextMarkerClassifications.ModerateCodeSmellIssueType) { }
    }
}
