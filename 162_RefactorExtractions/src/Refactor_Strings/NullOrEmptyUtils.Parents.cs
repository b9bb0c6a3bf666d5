using DevExpress.CodeRush.StructuralParser;

namespace Refactor_Strings{
	public sealed partial class NullOrEmptyUtils {
		/// <summary>The parent of element when it is a logical operation (&amp;&amp;, ||, AndAlso, OrElse), else null.</summary>
		static LanguageElement GetLogicalOperationParent(LanguageElement element) {
			return element.Parent as LogicalOperation;
		}
	}
}
