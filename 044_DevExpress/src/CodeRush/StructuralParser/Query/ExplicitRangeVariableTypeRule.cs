/*
 * Rewrites a range variable that has an explicit type into an untyped one and wraps its source in
 * a Cast extension-method call that carries the removed type reference. Supports accepts only an
 * InExpression whose QueryIdent has a MemberTypeReference.
 */
using System.CodeDom;

namespace DevExpress.CodeRush.StructuralParser.Query {
	public class ExplicitRangeVariableTypeRule : QueryTranslationRule {
		public ExplicitRangeVariableTypeRule(QueryExpressionTranslator translator)
			: base(translator) {
		}
		public override bool Supports(LanguageElement element) {
			InExpression exp = element as InExpression;
			if (exp == null)
				return false;
			QueryIdent identifier = exp.QueryIdent;
			return identifier != null && identifier.MemberTypeReference != null;
		}
		public override LanguageElement Execute(LanguageElement element) {
			InExpression exp = element as InExpression;
			if (exp == null)
				return element;
			QueryIdent identifier = exp.QueryIdent;
			TypeReferenceExpression typeRef = identifier.MemberTypeReference;
			// The type node is detached from the identifier before it is handed to the Cast call.
			identifier.RemoveDetailNode(typeRef);
			identifier.MemberType = null; // Not to withdraw expression on recreation.
			exp.Expression = CreateExtensionMethodCallExpression(exp, "Cast", SourceRange.Empty, typeRef);
			return exp;
		}
	}
}
