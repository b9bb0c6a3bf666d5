/*
 * Translates a query whose second clause is skip into a Skip call on the first source of the from
 * clause, with the skip count as its argument. The call then becomes the from clause's new source
 * when other clauses remain, or it is returned alone when only the from clause is left.
 */
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.StructuralParser.Query
{
    public class SkipRule : QueryTranslationRule
    {
        public SkipRule(QueryExpressionTranslator translator)
            : base(translator) { }

        public override bool Supports(LanguageElement element)
        {
            QueryExpression query = element as QueryExpression;
            if (query == null || query.DetailNodeCount < 2)
                return false;

            FromExpression fromExpr = query.DetailNodes[0] as FromExpression;
            SkipExpression skipExpr = query.DetailNodes[1] as SkipExpression;

            return FromExpressionIsValid(fromExpr) && (skipExpr != null) &&
                skipExpr.ElementType == LanguageElementType.SkipExpression;
        }

        public override LanguageElement Execute(LanguageElement element)
        {
            QueryExpression query = element as QueryExpression;
            if (query == null || query.DetailNodeCount < 2)
                return element;

            FromExpression fromExpr = query.DetailNodes[0] as FromExpression;
            SkipExpression skipExpr = query.DetailNodes[1] as SkipExpression;

            if (fromExpr.InExpressions == null || fromExpr.InExpressions.Count == 0)
                return element;

            InExpression inExpr = fromExpr.InExpressions[0] as InExpression;

            MethodCallExpression extSkipCall = CreateExtensionMethodCallExpression(inExpr, "Skip", SourceRange.Empty);
            // The skip clause's own expression node is passed as the argument; with no expression,
            // Skip gets no arguments.
            if (skipExpr.Expression != null)
                extSkipCall.AddArgument(skipExpr.Expression);

            query.RemoveDetailNode(skipExpr);

            // For "from c in cs skip 2 select c" the query continues as "from c in (cs).Skip(2)
            // select c", ready for the select rule.
            if (query.DetailNodeCount > 1)
            {
                inExpr.Expression = extSkipCall;
                return query;
            }
            else
                return extSkipCall;
        }
    }
}
