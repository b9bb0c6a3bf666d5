/*
 * Rewrites a query whose first two clauses are a from clause and a take clause into a Take
 * extension method call built from the first in-expression. The count expression is passed through
 * unchanged rather than as a lambda. After the take clause is detached, the call either stands
 * alone or becomes the from clause's source for the remaining clauses.
 */
namespace DevExpress.CodeRush.StructuralParser.Query {
  public class TakeRule : QueryTranslationRule {
    public TakeRule(QueryExpressionTranslator translator) :
      base(translator) {
    }
    public override bool Supports(LanguageElement element) {
      QueryExpression queryExpression = element as QueryExpression;
      if (queryExpression == null || queryExpression.DetailNodeCount < 2)
        return false;
      FromExpression fromExpr = queryExpression.DetailNodes[0] as FromExpression;
      TakeExpression takeExpr = queryExpression.DetailNodes[1] as TakeExpression;
      return FromExpressionIsValid(fromExpr) && takeExpr != null && takeExpr.ElementType == LanguageElementType.TakeExpression;
    }
    public override LanguageElement Execute(LanguageElement element) {
      QueryExpression queryExpression = element as QueryExpression;
      if (queryExpression == null || queryExpression.DetailNodeCount < 2)
        return element;
      FromExpression fromExpr = queryExpression.DetailNodes[0] as FromExpression;
      TakeExpression takeExpr = queryExpression.DetailNodes[1] as TakeExpression;
      // Execute depends on Supports having passed, because fromExpr is dereferenced with no null
      // check; an empty in-expression list leaves the element unchanged.
      if (fromExpr.InExpressions == null || fromExpr.InExpressions.Count == 0)
        return element;
      InExpression inExpr = fromExpr.InExpressions[0] as InExpression;
      MethodCallExpression methodCall = CreateExtensionMethodCallExpression(inExpr, "Take", SourceRange.Empty);
      // The take operand is a count, not a per-element condition, so it is added directly and no
      // lambda is built.
      if (takeExpr.Expression != null)
        methodCall.AddArgument(takeExpr.Expression);
      queryExpression.RemoveDetailNode(takeExpr);
      // With [from, take, select], two nodes remain, so the from clause is repointed at the call
      // and the query is returned; with [from, take], the call alone replaces the query.
      if (queryExpression.DetailNodeCount > 1) {
        inExpr.Expression = methodCall;
        return queryExpression;
      }
      return methodCall;
    }
  }
}
