/*
 * Normalization rule that rewrites compound assignments and ++/-- into plain assignments of the
 * form x = x op e. Execute gets the operator, the assigned reference and the operand from
 * TryToGetAssignmentProperties. BuildNewAssignment then clones the operand, builds a binary
 * expression whose left side is a fresh reference to the same name, and wraps it in an assignment
 * statement or expression. ReduceToCommonType adapts that new assignment to the original element,
 * and the variables cache is then updated to follow the new nodes. The rule runs in one post-order
 * pass, so assignments nested in children are rewritten before their parents.
 */
using System;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization {
  public partial class ExpandAssignmentNormalizationRule : NormalizationRule {
    /// <summary>
    /// Accepts a bare increment expression, or a statement whose single child is one, such as i++
    /// written as a statement. Any other shape gives null.
    /// </summary>
    private IUnaryIncrementExpression GetUnaryIncrement(IElement element) {
      if (element == null)
        return null;
      if (element is IUnaryIncrementExpression)
        return element as IUnaryIncrementExpression;
      if (element is IStatement) {
        if (element.Children.Count != 1)
          return null;
        return element.Children[0] as IUnaryIncrementExpression;
      }
      return null;
    }
    /// <summary>
    /// Decrement counterpart of GetUnaryIncrement, with the same bare-or-single-child-statement
    /// rule.
    /// </summary>
    private IUnaryDecrementExpression GetUnaryDecrement(IElement element) {
      if (element == null)
        return null;
      if (element is IUnaryDecrementExpression)
        return element as IUnaryDecrementExpression;
      if (element is IStatement) {
        if (element.Children.Count != 1)
          return null;
        return element.Children[0] as IUnaryDecrementExpression;
      }
      return null;
    }
    /// <summary>
    /// Increment is checked first, and null means the element is neither shape.
    /// </summary>
    private IUnaryOperatorExpression GetUnaryOperator(IElement element) {
      IUnaryIncrementExpression unaryIncrement = GetUnaryIncrement(element);
      if (unaryIncrement != null)
        return unaryIncrement;
      IUnaryDecrementExpression unaryDecrement = GetUnaryDecrement(element);
      return unaryDecrement;
    }
    /// <summary>
    /// Every assignment passes, including a plain one. Execute returns the element unchanged when
    /// TryToGetAssignmentProperties cannot extract its parts.
    /// </summary>
    public override bool Supports(IElement element) {
      if (element == null)
        return false;
      if (element is IAssignmentExpression || element is IAssignmentStatement)
        return true;
      if (GetUnaryDecrement(element) != null)
        return true;
      if (GetUnaryIncrement(element) != null)
        return true;
      return false;
    }
    /// <summary>
    /// Returns null when the reference or operand is missing. In the post-order pass
    /// ApplyRuleRecursivelyInSinglePass then keeps the original node.
    /// </summary>
    IElement BuildNewAssignment(VariablesCache cache, BinaryOperatorType operatorType, IElementReferenceExpression elementReference, IExpression expression, bool createStatement) {
      if (elementReference == null || expression == null)
        return null;
      string refName = elementReference.Name;
      ElementReferenceExpression leftReference;
      BinaryOperatorExpression newExpression;
      // Both references are built from the name alone, so each side of the new assignment gets its
      // own new node rather than reusing the original reference.
      CalculateNewAssignmentProperties(operatorType, expression, refName, out leftReference, out newExpression);
      IExpression rightSide;
      IExpression rightSideReference;
      IExpression leftSide;
      IElement result = createStatement ? CreateNewAssignmentStatement(elementReference, leftReference, newExpression, out rightSide, out rightSideReference, out leftSide) :
      CreateNewAssignmentExpression(elementReference, leftReference, newExpression, out rightSide, out rightSideReference, out leftSide);
      // The cache is updated only after the final nodes exist, so it records the objects that end
      // up in the tree.
      if (cache != null)
        UpdateVariablesCache(cache, elementReference, expression, rightSide, rightSideReference, leftSide);
      return result;
    }
    private void CalculateNewAssignmentProperties(BinaryOperatorType operatorType, IExpression expression, string refName, out ElementReferenceExpression leftReference, out BinaryOperatorExpression binaryOp) {
      // The operand is cloned so the new tree shares no node with the original. It is converted to
      // a language Expression so it can be given a parent.
      IExpression expressionClone = Normalizer.CloneElement(expression) as IExpression;
      Expression exprClone = NormalizationUtils.ConvertToLanguageElement(expressionClone) as Expression;
      leftReference = new ElementReferenceExpression(refName);
      ElementReferenceExpression rightRefernce = new ElementReferenceExpression(refName);
      binaryOp = new BinaryOperatorExpression(rightRefernce, operatorType, exprClone as Expression);
      // Both operands are parented to the new binary expression, because the constructor alone is
      // not relied on for that link.
      rightRefernce.SetParent(binaryOp);
      exprClone.SetParent(binaryOp);
    }
    private IElement CreateNewAssignmentStatement(IElementReferenceExpression elementReference, ElementReferenceExpression leftReference, BinaryOperatorExpression binaryOp, out IExpression rightSide, out IExpression rightSideReference, out IExpression leftSide) {
      Assignment assignment = new Assignment();
      assignment.LeftSide = leftReference;
      assignment.Expression = binaryOp;
      assignment.AssignmentOperator = AssignmentOperatorType.Assignment;
      IAssignmentStatement statement = NormalizationUtils.ReduceToCommonType(elementReference, assignment) as IAssignmentStatement;
      // The out values are read back from the result of ReduceToCommonType rather than taken from
      // binaryOp, so the cache tracks the nodes actually returned.
      IBinaryOperatorExpression newBinaryOp = statement.Expression as IBinaryOperatorExpression;
      rightSide = newBinaryOp;
      rightSideReference = newBinaryOp.LeftSide;
      leftSide = statement.LeftSide;
      return statement;
    }
    private IElement CreateNewAssignmentExpression(IElementReferenceExpression elementReference, ElementReferenceExpression leftReference, BinaryOperatorExpression binaryOp, out IExpression rightSide, out IExpression rightSideReference, out IExpression leftSide) {
      AssignmentExpression assignmentExpression = new AssignmentExpression();
      assignmentExpression.LeftSide = leftReference;
      assignmentExpression.RightSide = binaryOp;
      assignmentExpression.AssignmentOperator = AssignmentOperatorType.Assignment;
      IAssignmentExpression newAssignmentExpr = NormalizationUtils.ReduceToCommonType(elementReference, assignmentExpression) as IAssignmentExpression;
      IBinaryOperatorExpression newBinaryOp = newAssignmentExpr.RightSide as IBinaryOperatorExpression;
      rightSide = newBinaryOp;
      rightSideReference = newBinaryOp.LeftSide;
      leftSide = newAssignmentExpr.LeftSide;
      return newAssignmentExpr;
    }
    private void UpdateVariablesCache(VariablesCache cache, IElementReferenceExpression elementReference,
      IExpression expression, IExpression rightSide, IExpression rightSideReference, IExpression leftSide) {
      // All cache steps use the declaration of the original reference. The new right-hand
      // reference is added, the old reference removed and the new left side added. References in
      // the old operand are then redirected to the new binary expression, and the normalization
      // context, when present, records the same replacement.
      IBaseVariable variable = cache.GetDeclaration(elementReference);
      cache.AddReference(variable, rightSideReference);
      cache.RemoveReference(variable, elementReference);
      cache.AddReference(variable, leftSide);
      cache.ReplaceReferences(expression, rightSide);
      if (Normalizer.Context != null)
        Normalizer.Context.ReplaceInlinedExpression(expression, rightSide);
    }
    public override IElement Execute(IElement element) {
      BinaryOperatorType binOpType;
      IElementReferenceExpression elementRef;
      IExpression expr;
      if (!TryToGetAssignmentProperties(element, out binOpType, out elementRef, out expr))
        return element;
      VariablesCache cache = Normalizer.RequestVariablesCache(element);
      // A statement is built when the original is a statement or a ++/-- expression whose parent
      // is a member. Otherwise an assignment expression is built so that it can still sit inside a
      // larger expression.
      bool createStatement = false;
      if ((element is IStatement) || ((element is IUnaryOperatorExpression) && (element.Parent != null) && element.Parent.IsMember))
        createStatement = true;
      return BuildNewAssignment(cache, binOpType, elementRef, expr, createStatement);
    }
    /// <summary>
    /// Returns None when the element is neither kind of assignment, and a statement match overrides
    /// an expression match.
    /// </summary>
    AssignmentOperatorType GetAssignmentOperator(IElement element) {
      AssignmentOperatorType operatorType = AssignmentOperatorType.None;
      IAssignmentExpression assignmentExpr = element as IAssignmentExpression;
      if (assignmentExpr != null)
        operatorType = assignmentExpr.AssignmentOperatorType;
      IAssignmentStatement assignmentStatement = element as IAssignmentStatement;
      if (assignmentStatement != null)
        operatorType = assignmentStatement.AssignmentOperator;
      return operatorType;
    }
    /// <summary>
    /// Takes the ++/-- operand, or failing that the assignment's left side. It fails when that
    /// target is anything other than an IElementReferenceExpression.
    /// </summary>
    private bool TryToGetElementRef(IElement element, out IElementReferenceExpression elementRef) {
      elementRef = null;
      IExpression leftSideOrIncrementExpr = null;
      IUnaryOperatorExpression unaryOp = GetUnaryOperator(element);
      if (unaryOp != null)
        leftSideOrIncrementExpr = unaryOp.Expression;
      else {
        IAssignmentExpression assignmentExpr = element as IAssignmentExpression;
        if (assignmentExpr != null)
          leftSideOrIncrementExpr = assignmentExpr.LeftSide;
        else {
          IAssignmentStatement assignmentStatement = element as IAssignmentStatement;
          if (assignmentStatement != null)
            leftSideOrIncrementExpr = assignmentStatement.LeftSide;
        }
      }
      elementRef = leftSideOrIncrementExpr as IElementReferenceExpression;
      if (elementRef == null)
        return false;
      return true;
    }
    /// <summary>
    /// Returns the right side of an assignment expression or statement, or null for any other
    /// element.
    /// </summary>
    IExpression GetExpressionFromAssignment(IElement element) {
      IAssignmentExpression assignmentExpr = element as IAssignmentExpression;
      if (assignmentExpr != null)
        return assignmentExpr.RightSide;
      IAssignmentStatement assignment = element as IAssignmentStatement;
      if (assignment != null)
        return assignment.Expression;
      return null;
    }
    /// <summary>
    /// For ++/-- the operand is a fresh Int32 literal 1 with text, value and type all set, so x++
    /// becomes x = x op 1. Other right sides are used only when ContainsOnlyPrimitives accepts
    /// them.
    /// </summary>
    private bool TryToGetExpression(IElement element, out IExpression expr) {
      expr = null;
      IUnaryOperatorExpression unaryOp = GetUnaryOperator(element);
      if (unaryOp != null) {
        PrimitiveExpression oneLiteral = new PrimitiveExpression("1");
        oneLiteral.PrimitiveValue = 1;
        oneLiteral.PrimitiveType = PrimitiveType.Int32;
        expr = oneLiteral;
        return true;
      }
      IExpression rightExpr = GetExpressionFromAssignment(element);
      if (rightExpr == null || !NormalizationUtils.ContainsOnlyPrimitives(rightExpr)) {
        return false;
      }
      expr = rightExpr;
      return true;
    }
    /// <summary>
    /// Post-order keeps children normalized before the parent that contains them.
    /// </summary>
    public override SourceTreeEnumerationMode EnumerationMode {
      get {
        return SourceTreeEnumerationMode.SingleRecursivePostOrderPass;
      }
    }
  }
}
