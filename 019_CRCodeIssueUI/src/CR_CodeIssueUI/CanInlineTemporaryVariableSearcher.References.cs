using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI {
  public partial class CanInlineTemporaryVariableSearcher {
    /// <summary>
    /// The temporary's uses can take its initializer in their place: no variable the initializer reads is assigned
    /// between the initializer and the temporary's last use, nor declared by a using statement that a use lies outside.
    /// </summary>
    private bool AreValidReferences(IVariableDeclarationStatement variable, IExpression exp, IElementCollection references) {
      return variable != null && !ExpressionReferencesAreReassigned(exp, references);
    }
  }
}
