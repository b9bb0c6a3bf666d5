/*
 * Registers, through MEF, a light-bulb suggested-actions source provider for XAML content. Each
 * request gets a new SuggestedActionsSource, built from the imported active context, all imported
 * ILightBulbActionProvider instances and a true flag. The passed text view and buffer are not
 * used.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Foundation.LightBulb;
using DevExpress.CodeRush.VSIntelliRush.XamlLightBulb;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Utilities;

namespace DevExpress.CodeRush.VSIntelliRush.XamlLightBulb {
	[Export(typeof(ISuggestedActionsSourceProvider))]
	[ContentType("XAML")]
	[Name("CodeRushXamlRefactorings")]
	[Order]
	class XamlSuggestedActionsSourceProvider : ISuggestedActionsSourceProvider {
		[Import]
		internal IActiveContextServices activeContext;
		[ImportMany]
		internal IEnumerable<ILightBulbActionProvider> Providers { get; set; }

		public ISuggestedActionsSource CreateSuggestedActionsSource(ITextView textView, ITextBuffer textBuffer) {
			return new SuggestedActionsSource(activeContext, Providers, true);
		}
	}
}
