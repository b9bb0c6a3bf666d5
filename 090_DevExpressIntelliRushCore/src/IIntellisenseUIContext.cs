/*
 * Declares access to the completion presenter style, a check of that style against a completion
 * session, and import composition from an untyped component model.
 */
using Microsoft.VisualStudio.Language.Intellisense;

namespace DevExpress.IntelliRush.Core {
	public interface IIntellisenseUIContext {
		CompletionPresenterStyle CompletionPresenterStyle { get; }
		void ValidateCompletionPresenterStyle(ICompletionSession session);
		void SatisfyImports(object componentModel);
		bool HasActualTextProperties { get; }
	}
}
