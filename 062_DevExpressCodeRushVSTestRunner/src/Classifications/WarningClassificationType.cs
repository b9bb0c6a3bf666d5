/*
 * Marks output lines that begin with "WARNING: " as the Warning classification. It also exports a
 * format definition that gives this classification the color manager's current Warning foreground
 * color.
 */
namespace DevExpress.CodeRush.VSTestRunner.Classifications {
	using System;
	using System.ComponentModel.Composition;

	using Microsoft.VisualStudio.Text;
	using Microsoft.VisualStudio.Text.Classification;
	using Microsoft.VisualStudio.Text.Formatting;
	using Microsoft.VisualStudio.Utilities;

	public class WarningClassificationType : OutputClassificationType {
		public const string WarningName = "Warning";
		public override string Name { get { return WarningName; } }
		public const string WarningText = "WARNING: ";
		public override bool Match(string text) {
			if (string.IsNullOrEmpty(text)) {
				return false;
			}
			// The comparison is case-sensitive, so "Warning: " does not match.
			return text.StartsWith(WarningText);
		}
	}

	[Export(typeof(EditorFormatDefinition))]
	[ClassificationType(ClassificationTypeNames = WarningClassificationType.WarningName)]
	[Name(WarningClassificationType.WarningName)]
	[UserVisible(false)]
	public sealed class WarningTestFormat : ClassificationFormatDefinition {
		[ImportingConstructor]
		public WarningTestFormat(ClassificationColorManager manager) {
			DisplayName = WarningClassificationType.WarningName;
			// The color is read once here; later theme changes are applied by the output
			// classifier's UpdateColors.
			ForegroundColor = manager.CurrentColors[DisplayName];
		}
	}
}
