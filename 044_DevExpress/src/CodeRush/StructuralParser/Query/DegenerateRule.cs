/*
 * Translates a query made of exactly a from clause followed by a select into a Select extension
 * call on the from's in expression. The call gets one lambda argument. The lambda's parameter is
 * the range variable, taken with its type, name and name range, and its body is the select's
 * returned elements. QueryExpressionTranslator registers this rule for C# only.
 */
namespace DevExpress.CodeRush.StructuralParser.Query
{
	public class DegenerateRule : QueryTranslationRule
	{
		public DegenerateRule(QueryExpressionTranslator translator)
			: base(translator)
		{
		}
		public override bool Supports(LanguageElement element)
		{
			QueryExpression query = element as QueryExpression;
			if (query == null)
				return false;
			NodeList details = query.DetailNodes;
			int detailCount = details.Count;
			// Any other detail count, such as a from followed by a where and then a select, is
			// left to other rules.
			if (detailCount != 2)
				return false;
			FromExpression from = details[0] as FromExpression;
			if (from == null || from.ElementType != LanguageElementType.FromExpression)
				return false;
			SelectExpression select = details[1] as SelectExpression;
			return select != null;
		}
		public override LanguageElement Execute(LanguageElement element)
		{
			QueryExpression query = element as QueryExpression;
			if (query == null)
				return element;
			NodeList details = query.DetailNodes;
			FromExpression from = details[0] as FromExpression;
			SelectExpression select = details[1] as SelectExpression;
			// Only the first in expression is used. Its QueryIdent supplies the single lambda
			// parameter, so for "from c in cs select c.Name" the parameter is c and the body is
			// c.Name.
			InExpression inExpr = from.InExpressions[0] as InExpression;
			MethodCallExpression selectExpr = CreateExtensionMethodCallExpression(inExpr, "Select", SourceRange.Empty, new TypeReferenceExpression[0]);
			LambdaExpression lambda = CreateLambdaExpression(new TypeReferenceExpression[] { inExpr.QueryIdent.MemberTypeReference },
				new string[] { inExpr.QueryIdent.Name },
				new SourceRange[] { inExpr.QueryIdent.NameRange }, select.ReturnedElements);
			selectExpr.AddArgument(lambda);
			return selectExpr;
		}
	}
}
