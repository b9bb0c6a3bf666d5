/*
 * Declares three string constants that callers use as keys. Because they are const, each value is
 * compiled into every caller, so changing one means rebuilding the code that uses it.
 */
using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Adornments;
using Microsoft.VisualStudio.Text.Classification;
using Microsoft.VisualStudio.Text.Differencing;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Formatting;
using Microsoft.VisualStudio.Text.Tagging;
using Microsoft.VisualStudio.Utilities;

namespace DevExpress.CodeRush.VSIntelliRush {
	public static class ClassificationFormatMapKeys {
		public const string Tooltip = "tooltip";
		public const string Text = "text";
		public const string Completion = "completion";
	}
}
