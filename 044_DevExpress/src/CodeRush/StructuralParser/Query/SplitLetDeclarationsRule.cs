/*
 * Splits a let clause that declares several names into consecutive let clauses that each declare
 * one, keeping the declaration order.
 */
namespace DevExpress.CodeRush.StructuralParser.Query {
  public class SplitLetDeclarationsRule : QueryTranslationRule  {
    public SplitLetDeclarationsRule(QueryExpressionTranslator translator):
      base(translator) {
    }
    private ElementList SplitElement(LetExpression letExpr) {
      int count = letExpr.Declarations.Count;
      ElementList list = new ElementList();
      for (int i = 0; i < count; i++) {
        QueryIdent queryIdent = letExpr.Declarations[i] as QueryIdent;
        // Declarations that are not QueryIdent are dropped, so let a = 1, b = 2 becomes [let a =
        // 1, let b = 2] and anything else is lost from the list.
        if (queryIdent != null) {
          LetExpression nestedExpr = new LetExpression();
          nestedExpr.AddDeclaration(queryIdent);
          list.AddNode(nestedExpr);
        }
      }
      return list;
    }
    public override bool Supports(LanguageElement element) {
      LetExpression letExpr = element as LetExpression;
      if (letExpr == null)
        return false;
      // A single declaration is already in the split form, so only counts above one qualify.
      return letExpr.Declarations != null && letExpr.Declarations.Count > 1;
    }
    public override LanguageElement Execute(LanguageElement element) {
      LetExpression letExpr = element as LetExpression;
      if (letExpr == null)
        return element;
      return SplitElement(letExpr);
    }
  }
}
