using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace DX_TextFieldEngine {
	public partial class TextFieldEnginePlugIn {
		/// <summary>The innermost element at the caret written with parentheses (a call or a member's parameter list), or null.</summary>
		IHasParens GetActiveHasParens() {
			LanguageElement element = CodeRush.Source.Active;
			while (element != null && !(element is IHasParens))
				element = element.Parent;
			return element as IHasParens;
		}
	}
}
