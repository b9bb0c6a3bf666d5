using DevExpress.CodeRush.StructuralParser;

namespace Refactor_SplitMultivariableDeclaration {
	// The plug-in's own lookup of the declaration it splits.
	public partial class SplitMultivariableDeclarationPlugIn {
		/// <summary>The variable the element is, or the one it stands in (its type, name or initializer).</summary>
		private Variable GetActiveVariable(LanguageElement element) {
			if (element == null)
				return null;
			return element as Variable ?? element.GetParentStatementOrVariable() as Variable;
		}
	}
}
