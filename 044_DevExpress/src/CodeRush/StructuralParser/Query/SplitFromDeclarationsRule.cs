/*
 * Breaks a from clause with several in-expressions into a list of single-step clauses, one per
 * in-expression, kept in source order. Each main in-expression gets its own from clause. Each
 * additional in-expression becomes a let clause that binds its range variable's name to its source
 * expression.
 */
namespace DevExpress.CodeRush.StructuralParser.Query {
  public class SplitFromDeclarationsRule : QueryTranslationRule {
    public SplitFromDeclarationsRule(QueryExpressionTranslator translator):
      base(translator) {
    }
    private ElementList SplitElement(FromExpression fromExpr) {
      int count = fromExpr.InExpressions.Count;
      ElementList list = new ElementList();
      for (int i = 0; i < count; i++) {
        InExpression inExpr = fromExpr.InExpressions[i] as InExpression;
        // Example: in-expressions [Main a, Additional b] give [from a, let b = source of b].
        if (inExpr.InExpressionType == InExpressionType.Main) {
          FromExpression fromExprCopy = new FromExpression();
          fromExprCopy.AddInExpression(inExpr);
          list.AddNode(fromExprCopy);
        } else {
          LetExpression letExpr = new LetExpression();
          QueryIdent queryIdent = new QueryIdent(inExpr.QueryIdent.Name);
          queryIdent.Expression = inExpr.Expression;
          letExpr.AddDeclaration(queryIdent);
          list.AddNode(letExpr);
        }
      }
      return list;
    }
    public override bool Supports(LanguageElement element) {
      FromExpression fromExpr = element as FromExpression;
      if (!FromExpressionIsValid(fromExpr))
        return false;
      // A lone in-expression still qualifies when it is additional, since it must turn into a let
      // clause; a lone main one needs no split.
      return fromExpr.InExpressions.Count > 1 || (fromExpr.InExpressions[0] as InExpression).InExpressionType == InExpressionType.Additional;
    }
    public override LanguageElement Execute(LanguageElement element) {
      FromExpression fromExpr = element as FromExpression;
      if (fromExpr == null)
        return element;
      return SplitElement(fromExpr);
    }
  }
}
