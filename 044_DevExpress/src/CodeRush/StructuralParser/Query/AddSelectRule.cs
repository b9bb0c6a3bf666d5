/*
 * Adds a select clause to a query whose last clause is a plain from clause. Supports accepts only
 * that shape and skips queries that HasSingleInExpression accepts. Execute then appends the new
 * select to the same query object and returns it.
 */
namespace DevExpress.CodeRush.StructuralParser.Query
{
	public class AddSelectRule : QueryTranslationRule
	{
		public AddSelectRule(QueryExpressionTranslator translator)
			: base(translator)
		{
		}
		public override bool Supports(LanguageElement element)
		{
			QueryExpression query = element as QueryExpression;
			if (query == null || HasSingleInExpression(query))
				return false;
			FromExpression from = query.LastDetail as FromExpression;
			return from != null && from.ElementType == LanguageElementType.FromExpression;
		}
		public override LanguageElement Execute(LanguageElement element)
		{
			QueryExpression query = element as QueryExpression;
			if (query == null)
				return query;
			SelectExpression select = new SelectExpression();
			// FormAnonymousTypeIfNeeded may return null. In that case the select is still
			// appended, but with no returned expression.
			Expression expression = FormAnonymousTypeIfNeeded(query);
			if (expression != null)
				select.AddReturnedExpression(expression);
			query.AddDetailNode(select);
			return query;
		}
	}
}
