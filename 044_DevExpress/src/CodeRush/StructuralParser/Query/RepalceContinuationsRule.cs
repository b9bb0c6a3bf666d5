/*
 * Rewrites a query continuation. Every clause before an into clause moves into an inner query, and
 * the rest continues from a new from clause over that inner query in parentheses, with the into
 * name as its range variable. Supports requires a leading from clause and an into among the
 * query's immediate detail nodes or nodes.
 */
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.StructuralParser.Query
{
    public class RepalceContinuationsRule : QueryTranslationRule
    {
        public RepalceContinuationsRule(QueryExpressionTranslator translator)
            : base(translator) { }

        public override bool Supports(LanguageElement element)
        {
            QueryExpression query = element as QueryExpression;
            if (query == null || query.DetailNodeCount == 0)
                return false;

            FromExpression fromExpr = query.DetailNodes[0] as FromExpression;
            if (fromExpr == null || fromExpr.ElementType != LanguageElementType.FromExpression)
                return false;

            return Contains(element, LanguageElementType.IntoExpression);
        }

        public override LanguageElement Execute(LanguageElement element)
        {
            QueryExpression query = element as QueryExpression;
            if (query == null)
                return element;

            FromExpression originalFrom = query.DetailNodes[0] as FromExpression;

            // Cut before and including "into" statements
            QueryExpression innerQuery = new QueryExpression();
            IntoExpression intoExpression = null;
            int cnt = query.DetailNodeCount;
            // Always takes index 0 because each removal shifts the rest forward. cnt is read
            // before any removal, and the loop stops at the first into clause, which is removed
            // but not copied into the inner query.
            for (int i = 0; i < cnt; i++)
            {
                LanguageElement elem = query.DetailNodes[0] as LanguageElement;
                query.RemoveDetailNode(elem);
                if (elem is IntoExpression)
                {
                    intoExpression = (IntoExpression)elem;
                    break;
                }
                innerQuery.AddDetailNode(elem);
            }

            // Create query that seats inside the original from expr
            FromExpression fromExpression = new FromExpression();
            QueryIdent ident = CreateQueryIdent(intoExpression);
            ParenthesizedExpression innerQueryParens = new ParenthesizedExpression(innerQuery);
            InExpression inExpression = CreateInExpression(ident, innerQueryParens);
            fromExpression.AddInExpression(inExpression);

            query.InsertDetailNode(0, fromExpression);
            return query;
        }
    }
}
