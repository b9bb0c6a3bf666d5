/*
 * Rewrites a query whose first clause is a from and whose second is an orderby into a chain of
 * ordering extension calls, one call per ordering key. Supports checks that shape. Execute builds
 * the chain on the source of the first from clause and removes the orderby clause. It then either
 * splices the chain in as the from clause's new source, leaving the rest of the query for later
 * rules, or returns the chain alone when nothing but the from clause remains.
 */
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.StructuralParser.Query
{
    public class OrderByRule : QueryTranslationRule
    {
        public OrderByRule(QueryExpressionTranslator translator)
            : base(translator) { }

        /// <summary>
        /// Only the first key (i == 0) starts the chain with OrderBy, and later keys use ThenBy. A
        /// descending key appends "Descending", so key 1 sorted descending gives
        /// "ThenByDescending".
        /// </summary>
        private string GetExtMethodName(OrderingExpression orderingExpr, int i)
        {
            string methodName = "OrderBy";
            if (i > 0)
                methodName = "ThenBy";
            if (orderingExpr.Order == OrderingType.Descending)
                methodName += "Descending";
            return methodName;
        }

        private MethodCallExpression GetExtensionMethodCall(InExpression inExpr, Expression qualifier,
            string extMethodName, int i)
        {
            // The first call is qualified by the from clause's source, wrapped in parentheses, and
            // carries the range variable's type. Later calls are qualified by the previous call,
            // with no parentheses added and no element type.
            if (i == 0)
                return CreateExtensionMethodCallExpression(inExpr, extMethodName, SourceRange.Empty);
            else
                return CreateExtensionMethodCallExpression(qualifier, extMethodName, SourceRange.Empty, false);
        }

        public override bool Supports(LanguageElement element)
        {
            QueryExpression query = element as QueryExpression;
            if (query == null || query.DetailNodeCount < 2)
                return false;

            FromExpression fromExpr = query.DetailNodes[0] as FromExpression;
            OrderByExpression orderByExpr = query.DetailNodes[1] as OrderByExpression;

            return FromExpressionIsValid(fromExpr) && (orderByExpr != null);
        }

        public override LanguageElement Execute(LanguageElement element)
        {
            QueryExpression query = element as QueryExpression;
            if (query == null)
                return element;

            FromExpression fromExpr = query.DetailNodes[0] as FromExpression;
            OrderByExpression orderByExpr = query.DetailNodes[1] as OrderByExpression;

            if (fromExpr.InExpressions == null || fromExpr.InExpressions.Count == 0)
                return element;

            InExpression inExpr = fromExpr.InExpressions[0] as InExpression;
            string paramName = inExpr.QueryIdent.Name;
            SourceRange paramNameRange = inExpr.QueryIdent.NameRange;
            TypeReferenceExpression paramType = inExpr.QueryIdent.MemberTypeReference;
            MethodCallExpression extensionMethodCall = null;
            Expression extensionMethodQualifier = null;

            // Traced for "from c in cs orderby c.A, c.B descending": pass 0 yields (cs).OrderBy(c
            // => c.A), and pass 1 qualifies .ThenByDescending(c => c.B) with that call. Every
            // lambda reuses the from clause's variable name, name range and type.
            for (int i = 0; i < orderByExpr.Orderings.Count; i++)
            {
                OrderingExpression orderingExpr = orderByExpr.Orderings[i] as OrderingExpression;
                string extMethodName = GetExtMethodName(orderingExpr, i);
                extensionMethodCall = GetExtensionMethodCall(inExpr, extensionMethodQualifier, extMethodName, i);
                LambdaExpression lambdaExpr = CreateLambdaExpression(paramType, paramName, paramNameRange, orderingExpr.Ordering);
                extensionMethodCall.AddArgument(lambdaExpr);
                extensionMethodQualifier = extensionMethodCall;
            }

            query.RemoveDetailNode(orderByExpr);

            // More than one remaining detail node means clauses still follow the from, so the
            // chain replaces the from source and the query is returned for further translation.
            if (query.DetailNodeCount > 1)
            {
                if (inExpr != null)
                    inExpr.Expression = extensionMethodCall;
                return query;
            }
            else
                return extensionMethodCall;
        }
    }
}
