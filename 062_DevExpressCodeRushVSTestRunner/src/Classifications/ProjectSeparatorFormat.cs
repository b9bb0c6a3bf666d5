/*
 * Classifies lines that begin with the box-drawing character ─ as project separators. The whole
 * line is colored through the base GetClassifications, and a separate format registers the
 * separator color looked up from the color manager.
 */
using Microsoft.VisualStudio.Text.Classification;
using Microsoft.VisualStudio.Utilities;
using System;
using System.ComponentModel.Composition;

namespace DevExpress.CodeRush.VSTestRunner.Classifications
{
	public class ProjectSeparatorClassificationType : OutputClassificationType
	{
		public const string SeparatorName = "Project separator";
		public override string Name
		{
			get
			{
				return SeparatorName;
			}
		}

		public override bool Match(string text)
		{
			if (string.IsNullOrEmpty(text))
				return false;
			// Only the first character is tested, so a line of any length that begins with ─
			// matches. A line that starts with an ordinary hyphen does not match.
			return text.StartsWith('─'.ToString());
		}
	}
	[Export(typeof(EditorFormatDefinition))]
	[ClassificationType(ClassificationTypeNames = ProjectSeparatorClassificationType.SeparatorName)]
	[Name(ProjectSeparatorClassificationType.SeparatorName)]
	[UserVisible(false)]
	public sealed class ProjectSeparatorFormat : ClassificationFormatDefinition
	{
		[ImportingConstructor]
		public ProjectSeparatorFormat(ClassificationColorManager manager)
		{
			DisplayName = ProjectSeparatorClassificationType.SeparatorName;
			ForegroundColor = manager.CurrentColors[DisplayName];
		}
	}
}
