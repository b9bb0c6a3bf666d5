/*
 * A factory builds an expansion text provider from commit settings: text fields, the committed
 * character, whether to insert it, and whether to insert empty parens. That provider renders a
 * method's text, and a separate service commits expansions.
 */
namespace DevExpress.CodeRush.Intellisense {
	public interface IExpansionFactory {
		IExpansionTextProvider CreateExpansionTextProvider(bool useTextFields, string commitedCharacter, bool insertCommitedCharacter, bool insertEmptyParens);
	}

	public interface IExpansionTextProvider {
		string GetExpansionText(IMethod methodElement);
	}

	public interface IExpansionService {
		void CommitExpansion(CommitExpansionArgs args);
	}
}
