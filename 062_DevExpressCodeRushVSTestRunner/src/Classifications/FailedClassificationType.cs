/*
 * Marks output lines that begin with "Failed: " as the Test Failed classification. It also
 * registers the editor foreground color for that classification, taken from the color manager for
 * the theme that is current when the format object is constructed.
 */
using Microsoft.VisualStudio.Text.Classification;
using Microsoft.VisualStudio.Utilities;
using System;
using System.ComponentModel.Composition;

namespace DevExpress.CodeRush.VSTestRunner.Classifications
{
	public class FailedClassificationType : OutputClassificationType
	{
		public const string FailedName = "Test Failed";
		public const string FailedText = "Failed: ";
		public override string Name
		{
			get
			{
				return FailedName;
			}
		}

		/// <summary>
		/// Null or empty text never matches. The prefix includes the trailing space, so "Failed:x"
		/// does not match, and the check is case-sensitive.
		/// </summary>
		public override bool Match(string text)
		{
			if (string.IsNullOrEmpty(text))
				return false;
			return text.StartsWith(FailedText);
		}
	}

	[Export(typeof(EditorFormatDefinition))]
	[ClassificationType(ClassificationTypeNames = FailedClassificationType.FailedName)]
	[Name(FailedClassificationType.FailedName)]
	[UserVisible(false)]
	public sealed class FailedTestFormat : ClassificationFormatDefinition
	{
		[ImportingConstructor]
		public FailedTestFormat(ClassificationColorManager manager)
		{
			DisplayName = FailedClassificationType.FailedName;
			ForegroundColor = manager.CurrentColors[DisplayName];
		}
	}
}
