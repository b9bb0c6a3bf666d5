/*
 * Rewrites a query that begins with a from clause followed by a skip-while clause into a SkipWhile
 * extension method call. Supports checks that shape, and Execute builds the call from the first
 * in-expression, adds the condition and detaches the skip-while clause, either returning the call
 * alone or leaving the query shortened for further rules.
 */
namespace DevExpress.CodeRush.StructuralParser.Query {
  public class SkipWhileRule : QueryTranslationRule {
    public SkipWhileRule(QueryExpressionTranslator translator):
      base(translator) {
    }
    /// <summary>
    /// If the in-expression has a range variable, the condition is wrapped in a lambda whose single
    /// parameter takes that variable's name, type and range, so x &lt; 3 becomes x =&gt; x &lt; 3.
    /// Without one, the bare condition is passed, and a null condition adds no argument.
    /// </summary>
    private void AddArgumentsIntoExtensionMethodCall(MethodCallExpression extensionMethodCall, SkipWhileExpression skipExpr, InExpression inExpr) {
      QueryIdent queryIdent = inExpr.QueryIdent;
      if (queryIdent != null) {
        LambdaExpression lambda = CreateLambdaExpression(queryIdent.MemberTypeReference, queryIdent.Name, queryIdent.NameRange, skipExpr.Expression);
        extensionMethodCall.AddArgument(lambda);
      } else {
        if (skipExpr.Expression != null)
          extensionMethodCall.AddArgument(skipExpr.Expression);
      }
    }
    public override bool Supports(LanguageElement element) {
      QueryExpression queryExpression = element as QueryExpression;
      if (queryExpression == null || queryExpression.DetailNodeCount < 2)
        return false;
      FromExpression fromExpr = queryExpression.DetailNodes[0] as FromExpression;
      SkipWhileExpression skipExpr = queryExpression.DetailNodes[1] as SkipWhileExpression;
      return FromExpressionIsValid(fromExpr) && skipExpr != null && skipExpr.ElementType == LanguageElementType.SkipWhileExpression;
    }
    public override LanguageElement Execute(LanguageElement element) {
      QueryExpression queryExpression = element as QueryExpression;
      if (queryExpression == null || queryExpression.DetailNodeCount < 2)
        return element;
      FromExpression fromExpr = queryExpression.DetailNodes[0] as FromExpression;
      SkipWhileExpression skipExpr = queryExpression.DetailNodes[1] as SkipWhileExpression;
      // Execute relies on Supports having passed, because fromExpr is dereferenced with no null
      // check; an empty in-expression list returns the element untouched.
      if (fromExpr.InExpressions == null || fromExpr.InExpressions.Count == 0)
        return element;
      InExpression inExpr = fromExpr.InExpressions[0] as InExpression;
      MethodCallExpression methodCall = CreateExtensionMethodCallExpression(inExpr, "SkipWhile", SourceRange.Empty);
      AddArgumentsIntoExtensionMethodCall(methodCall, skipExpr, inExpr);
      queryExpression.RemoveDetailNode(skipExpr);
      // Worked case: nodes [from, skip while] drop to one, so the call replaces the whole query;
      // [from, skip while, select] keep two, so the from clause now ranges over the call.
      if (queryExpression.DetailNodeCount > 1) {
        inExpr.Expression = methodCall;
        return queryExpression;
      }
      return methodCall;
    }
  }
}
