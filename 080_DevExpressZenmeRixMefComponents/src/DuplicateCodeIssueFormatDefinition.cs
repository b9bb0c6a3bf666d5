/*
 * Exports through MEF a user-visible format named CR - Duplicate Code, which the base class paints
 * in the duplicate-code issue color and gives that same string as its display name.
 */
using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Text.Classification;
using Microsoft.VisualStudio.Utilities;

namespace DevExpress.ZenmeRix.MefComponents
{
    [Export(typeof(EditorFormatDefinition))]
    [Name("CR - Duplicate Code")]
    [DisplayName("CR - Duplicate Code")]
    [UserVisible(true)]
    internal class DuplicateCodeIssueFormatDefinition : IssueFormatDefinition
    {
        public DuplicateCodeIssueFormatDefinition() : base(ClassificationColors.DuplicateCodeIssueColor, TextMarkerClassifications.DuplicateCodeIssueType) { }
    }
}
