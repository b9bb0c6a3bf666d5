/*
 * Registers a completion source provider for the "code" content type through a MEF export, ordered
 * after the default provider. For each text buffer it is asked about, it hands out an
 * IntellisenseCompletionSource.
 */
using System.Windows;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Utilities;
using Microsoft.VisualStudio.Text;
using DevExpress.CodeRush.Core;
using System.ComponentModel.Composition;
using Microsoft;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Shell.Interop;

namespace DevExpress.ZenmeRix.MefComponents {
	[Export(typeof(ICompletionSourceProvider))]
	[Order(After = "default")]
	[ContentType("code")]
	[Name("ZalneVio Intellisense Completion")]
	class IntellisenseCompletionSourceProvider : ICompletionSourceProvider {
		/// <summary>
		/// A new source is built on every call; nothing is cached per buffer.
		/// </summary>
		public ICompletionSource TryCreateCompletionSource(ITextBuffer textBuffer) {
			return new IntellisenseCompletionSource(textBuffer);
		}
	}
}
