namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization {
  public partial class ExpandAssignmentNormalizationRule {
    /// <summary>
    /// Reads what "x op= expr", "x++" or "x--" is made of: the binary operator it stands for, the
    /// assigned reference and the right operand. False for a plain or event-handler assignment and
    /// for targets or right sides the rule leaves alone.
    /// </summary>
    private bool TryToGetAssignmentProperties(IElement element, out BinaryOperatorType binOpType, out IElementReferenceExpression elementRef, out IExpression expr) {
      elementRef = null;
      expr = null;
      binOpType = GetBinaryOperator(element);
      if (binOpType == BinaryOperatorType.None)
        return false;
      return TryToGetElementRef(element, out elementRef) && TryToGetExpression(element, out expr);
    }
    BinaryOperatorType GetBinaryOperator(IElement element) {
      if (GetUnaryIncrement(element) != null)
        return BinaryOperatorType.Add;
      if (GetUnaryDecrement(element) != null)
        return BinaryOperatorType.Subtract;
      switch (GetAssignmentOperator(element)) {
        case AssignmentOperatorType.PlusEquals: return BinaryOperatorType.Add;
        case AssignmentOperatorType.MinusEquals: return BinaryOperatorType.Subtract;
        case AssignmentOperatorType.StarEquals: return BinaryOperatorType.Multiply;
        case AssignmentOperatorType.SlashEquals: return BinaryOperatorType.Divide;
        case AssignmentOperatorType.BackSlashEquals: return BinaryOperatorType.IntegerDivision;
        case AssignmentOperatorType.PercentEquals: return BinaryOperatorType.Modulus;
        case AssignmentOperatorType.BitAndEquals: return BinaryOperatorType.BitwiseAnd;
        case AssignmentOperatorType.BitOrEquals: return BinaryOperatorType.BitwiseOr;
        case AssignmentOperatorType.XorEquals: return BinaryOperatorType.ExclusiveOr;
        case AssignmentOperatorType.ShiftLeftEquals: return BinaryOperatorType.ShiftLeft;
        case AssignmentOperatorType.ShiftRightEquals: return BinaryOperatorType.ShiftRight;
        case AssignmentOperatorType.ExponentiationAssign: return BinaryOperatorType.Exponentiation;
        case AssignmentOperatorType.ConcatenateAssign: return BinaryOperatorType.Concatenation;
      }
      return BinaryOperatorType.None;
    }
  }
}
