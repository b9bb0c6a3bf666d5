/*
 * A rule that matches nothing: Supports always returns false and Execute returns null, so a
 * first-match search over rules never picks it.
 */
using System.CodeDom;

namespace DevExpress.CodeRush.StructuralParser.Query {
	public class GroupRule : QueryTranslationRule {
		public GroupRule(QueryExpressionTranslator translator)
			: base(translator) {
		}
		public override bool Supports(LanguageElement element) {
			return false;
		}
		public override LanguageElement Execute(LanguageElement element) {
			return null;
		}
	}
}
