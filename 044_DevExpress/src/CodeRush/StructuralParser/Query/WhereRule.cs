/*
 * Rewrites a query that begins with a from clause followed by a where clause into a Where
 * extension method call built from the first in-expression. The filter is passed as a lambda over
 * the range variable. After the where clause is removed, either the call replaces the query or it
 * becomes the from clause's source so the remaining clauses stay on the query for later rules.
 */
namespace DevExpress.CodeRush.StructuralParser.Query {
  public class WhereRule : QueryTranslationRule {
    public WhereRule(QueryExpressionTranslator translator):
      base(translator) {
    }
    private void AddArgumentsIntoExtensionMethodCall(MethodCallExpression extensionMethodCall, WhereExpression whereExpr, InExpression inExpr) {
      QueryIdent queryIdent = inExpr.QueryIdent;
      // Unlike the skip-while and take-while rules, a missing range variable adds no argument at
      // all, because the filter is only ever passed inside a lambda.
      if (queryIdent == null)
        return;
      LambdaExpression lambda = CreateLambdaExpression(queryIdent.MemberTypeReference, queryIdent.Name, queryIdent.NameRange, whereExpr.WhereClause);
      extensionMethodCall.AddArgument(lambda);
    }
    public override bool Supports(LanguageElement element) {
      QueryExpression queryExpression = element as QueryExpression;
      if (queryExpression == null || queryExpression.DetailNodeCount < 2)
        return false;
      FromExpression fromExpr = queryExpression.DetailNodes[0] as FromExpression;
      WhereExpression whereExpr = queryExpression.DetailNodes[1] as WhereExpression;
      // Any WhereExpression in the second slot qualifies; there is no extra element-type check.
      return FromExpressionIsValid(fromExpr) && whereExpr != null;
    }
    public override LanguageElement Execute(LanguageElement element) {
      QueryExpression queryExpression = element as QueryExpression;
      if (queryExpression == null || queryExpression.DetailNodeCount < 2)
        return element;
      FromExpression fromExpr = queryExpression.DetailNodes[0] as FromExpression;
      WhereExpression whereExpr = queryExpression.DetailNodes[1] as WhereExpression;
      // Execute needs Supports to have passed first, because fromExpr is dereferenced without a
      // null check; an empty in-expression list leaves the element unchanged.
      if (fromExpr.InExpressions == null || fromExpr.InExpressions.Count == 0)
        return element;
      InExpression inExpr = fromExpr.InExpressions[0] as InExpression;
      MethodCallExpression methodCall = CreateExtensionMethodCallExpression(inExpr, "Where", SourceRange.Empty);
      AddArgumentsIntoExtensionMethodCall(methodCall, whereExpr, inExpr);
      queryExpression.RemoveDetailNode(whereExpr);
      // For [from c, where c.Active, select c], two nodes remain, so the from clause ranges over
      // the Where call and the query is returned; for [from, where], the call alone is returned.
      if (queryExpression.DetailNodeCount > 1) {
        inExpr.Expression = methodCall;
        return queryExpression;
      }
      return methodCall;
    }
  }
}
