/*
 * Marks output lines that begin with "Ignored: " as the Test Ignored classification. It also
 * registers the editor foreground color for that classification, read from the color manager for
 * the theme that is current when the format object is constructed.
 */
using Microsoft.VisualStudio.Text.Classification;
using Microsoft.VisualStudio.Utilities;
using System;
using System.ComponentModel.Composition;

namespace DevExpress.CodeRush.VSTestRunner.Classifications
{
	public class IgnoredClassificationType : OutputClassificationType
	{
		public const string IgnoredName = "Test Ignored";
		public const string IgnoredText = "Ignored: ";
		public override string Name
		{
			get
			{
				return IgnoredName;
			}
		}

		/// <summary>
		/// Null or empty text never matches. The comparison covers the whole prefix, trailing space
		/// included, and is case-sensitive, so "ignored: " does not match.
		/// </summary>
		public override bool Match(string text)
		{
			if (string.IsNullOrEmpty(text))
				return false;
			return text.StartsWith(IgnoredText);
		}
	}

	[Export(typeof(EditorFormatDefinition))]
	[ClassificationType(ClassificationTypeNames = IgnoredClassificationType.IgnoredName)]
	[Name(IgnoredClassificationType.IgnoredName)]
	[UserVisible(false)]
	public sealed class IgnoredTestFormat : ClassificationFormatDefinition
	{
		[ImportingConstructor]
		public IgnoredTestFormat(ClassificationColorManager manager)
		{
			DisplayName = IgnoredClassificationType.IgnoredName;
			ForegroundColor = manager.CurrentColors[DisplayName];
		}
	}
}
