/*
 * Translates a from clause followed by a let clause into a Select call. Its lambda over the range
 * variable returns the range variable plus the first let declaration. The let clause is then
 * removed. If clauses remain, the from range variable is renamed to a transparent identifier
 * registered over those two members, and its source becomes the Select call. Otherwise the Select
 * call replaces the query.
 */
using System.CodeDom;

namespace DevExpress.CodeRush.StructuralParser.Query {
	public class LetRule : QueryTranslationRule {
		public LetRule(QueryExpressionTranslator translator)
			: base(translator) {
		}
		public override bool Supports(LanguageElement element) {
			QueryExpression exp = element as QueryExpression;
			if (exp == null || exp.DetailNodeCount < 2)
				return false;
			FromExpression fromExpr = exp.DetailNodes[0] as FromExpression;
			LetExpression let = exp.DetailNodes[1] as LetExpression;
			return FromExpressionIsValid(fromExpr) && let != null;
		}
		public override LanguageElement Execute(LanguageElement element) {
			QueryExpression exp = element as QueryExpression;
			if (exp == null || exp.DetailNodeCount < 2)
				return exp;
			FromExpression fromExpr = exp.DetailNodes[0] as FromExpression;
			LetExpression let = exp.DetailNodes[1] as LetExpression;
			// Only the first in-expression and the first let declaration are used.
			InExpression inExpr = fromExpr.InExpressions[0] as InExpression;
			QueryIdent inIdent = inExpr.QueryIdent;
			QueryIdent letIdent = let.Declarations[0] as QueryIdent;
			bool considerSelectDeclarations = exp.DetailNodeCount > 2 && exp.DetailNodes[2] is SelectExpression;
			LanguageElementCollection ret = new LanguageElementCollection();
			ret.Add(inExpr);
			ret.Add(letIdent);
			MethodCallExpression selectMethod = CreateExtensionMethodCallExpression(inExpr, "Select", SourceRange.Empty);
			Expression lambda = CreateLambdaExpression(new TypeReferenceExpression[] { inIdent.MemberTypeReference }, new string[] { inIdent.Name }, new SourceRange[] { inIdent.NameRange }, ret);
			selectMethod.AddArgument(lambda);
			// When a select follows, the anonymous type found under the current range variable
			// name, if there is one, has SplitOnMembers cleared.
			if (considerSelectDeclarations) {
				AnonymousType at = Translator.IteratorBinder.FindAnonymousType(inExpr.QueryIdent.Name);
				if (at != null)
					at.SplitOnMembers = false;
			}
			exp.RemoveDetailNode(let);
			// No clauses beyond the from clause remain, so the Select call replaces the query.
			if (exp.DetailNodeCount <= 1)
				return selectMethod;
			SourceRange itNameRange;
			TypeReferenceExpression itType;
			bool visualBasic = ParserServices.IsInVisualBasic(exp);
			string itName = Translator.IteratorBinder.RegisterIterator(ret, visualBasic, out itType, out itNameRange);
			inIdent.Name = itName;
			inIdent.NameRange = itNameRange;
			inIdent.MemberTypeReference = itType;
			inExpr.Expression = selectMethod;
			return exp; // Limit the following query members as nested collection of a new iterator (if there are some left).
		}
	}
}
