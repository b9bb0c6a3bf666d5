using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.Refactor.Core {
	public partial class DeclarationsHelper {
		/// <summary>The variable the element is, or the one it stands in (its type, name or initializer).</summary>
		public static Variable GetActiveVariable(LanguageElement element) {
			if (element == null)
				return null;
			return element as Variable ?? element.GetParentStatementOrVariable() as Variable;
		}
	}
}
