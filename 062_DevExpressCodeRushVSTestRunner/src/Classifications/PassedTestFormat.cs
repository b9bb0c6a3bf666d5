/*
 * Registers the editor foreground color for the Test Passed classification, which
 * SummaryClassificationType assigns to the count after "Passed: ". The color comes from the
 * manager for the theme that is current at construction.
 */
using Microsoft.VisualStudio.Text.Classification;
using Microsoft.VisualStudio.Utilities;
using System.ComponentModel.Composition;

namespace DevExpress.CodeRush.VSTestRunner.Classifications
{
	[Export(typeof(EditorFormatDefinition))]
	[ClassificationType(ClassificationTypeNames = SummaryClassificationType.PassedName)]
	[Name(SummaryClassificationType.PassedName)]
	[UserVisible(false)]
	public sealed class PassedTestFormat : ClassificationFormatDefinition
	{
		[ImportingConstructor]
		public PassedTestFormat(ClassificationColorManager manager)
		{
			DisplayName = SummaryClassificationType.PassedName;
			ForegroundColor = manager.CurrentColors[DisplayName];
		}
	}
}
