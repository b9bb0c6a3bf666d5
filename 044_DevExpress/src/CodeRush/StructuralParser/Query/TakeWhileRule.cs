/*
 * Rewrites a query that begins with a from clause followed by a take-while clause into a TakeWhile
 * extension method call. The call is built from the first in-expression, and the condition is
 * passed as a lambda over the range variable. Once the take-while clause is removed, the call
 * either replaces the query outright or becomes the from clause's source so later rules see a
 * shorter query.
 */
namespace DevExpress.CodeRush.StructuralParser.Query {
  public class TakeWhileRule : QueryTranslationRule {
    public TakeWhileRule(QueryExpressionTranslator translator):
      base(translator) {
    }
    /// <summary>
    /// With a range variable, the condition becomes a lambda whose single parameter carries that
    /// variable's name, type and range, so x &gt; 0 becomes x =&gt; x &gt; 0. Without one, the raw
    /// condition is passed, or nothing at all if it is null.
    /// </summary>
    private void AddArgumentsIntoExtensionMethodCall(MethodCallExpression extensionMethodCall, TakeWhileExpression takeExpr, InExpression inExpr) {
      QueryIdent queryIdent = inExpr.QueryIdent;
      if (queryIdent != null) {
        LambdaExpression lambda = CreateLambdaExpression(queryIdent.MemberTypeReference, queryIdent.Name, queryIdent.NameRange, takeExpr.Expression);
        extensionMethodCall.AddArgument(lambda);
      } else {
        if (takeExpr.Expression != null)
          extensionMethodCall.AddArgument(takeExpr.Expression);
      }
    }
    public override bool Supports(LanguageElement element) {
      QueryExpression queryExpression = element as QueryExpression;
      if (queryExpression == null || queryExpression.DetailNodeCount < 2)
        return false;
      FromExpression fromExpr = queryExpression.DetailNodes[0] as FromExpression;
      TakeWhileExpression takeExpr = queryExpression.DetailNodes[1] as TakeWhileExpression;
      return FromExpressionIsValid(fromExpr) && takeExpr != null && takeExpr.ElementType == LanguageElementType.TakeWhileExpression;
    }
    public override LanguageElement Execute(LanguageElement element) {
      QueryExpression queryExpression = element as QueryExpression;
      if (queryExpression == null || queryExpression.DetailNodeCount < 2)
        return element;
      FromExpression fromExpr = queryExpression.DetailNodes[0] as FromExpression;
      TakeWhileExpression takeExpr = queryExpression.DetailNodes[1] as TakeWhileExpression;
      // Execute expects Supports to have passed, because fromExpr is used with no null check; an
      // empty in-expression list returns the element as is.
      if (fromExpr.InExpressions == null || fromExpr.InExpressions.Count == 0)
        return element;
      InExpression inExpr = fromExpr.InExpressions[0] as InExpression;
      MethodCallExpression methodCall = CreateExtensionMethodCallExpression(inExpr, "TakeWhile", SourceRange.Empty);
      AddArgumentsIntoExtensionMethodCall(methodCall, takeExpr, inExpr);
      queryExpression.RemoveDetailNode(takeExpr);
      // Detail nodes [from, take while] fall to one, so only the call is returned; with a further
      // clause, the in-expression's source is replaced by the call and the query is handed back.
      if (queryExpression.DetailNodeCount > 1) {
        inExpr.Expression = methodCall;
        return queryExpression;
      }
      return methodCall;
    }
  }
}
