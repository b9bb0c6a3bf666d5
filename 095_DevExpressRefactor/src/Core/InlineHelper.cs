/*
 * Two helpers support inlining a local variable through the CodeRush structural parser.
 * InlineHelper finds the method call that assigns the variable and reports whether any
 * uninitialized local passed to that call as an out argument would be read, unassigned, in a later
 * statement of the enclosing member that also references the variable. InlineTempHelper works on
 * the source text around a reference inside a binary expression. It decides whether the inlined
 * expression needs parentheses by comparing the priority of the adjacent operators with the
 * inlined expression's own priority, using the table in GetOperationPriority.
 */
namespace DevExpress.Refactor.Core 
{
  using DevExpress.CodeRush.Core;
  using DevExpress.CodeRush.StructuralParser;
  using System.Collections;
  using System.ComponentModel;

  [EditorBrowsable(EditorBrowsableState.Never)]
  public static class InlineHelper
  {
    /// <summary>
    /// Returns true only when a matching out local is neither assigned before the call nor assigned
    /// in a later statement that reads it; a null element, or no locatable method call, yields
    /// false.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static bool CheckUseUnassignedVariables(LanguageElement active)
    {
      if (active == null)
        return false;
      // The enclosing method, property or event bounds every search, and the references of the
      // variable's declaration decide which later statements get inspected.
      LanguageElement parentScope = active.GetParentMethodOrPropertyOrEvent();
      LanguageElement declaration = active.GetDeclaration() as LanguageElement;
      ArrayList activeReferences = CodeRush.Refactoring.FindAllLocalReferences(parentScope, declaration);

      MethodCallExpression parentCallExp;
      LanguageElement parentCallExpParent;
      if (!GetMethodCallExpression(active, parentScope, declaration, out parentCallExp, out parentCallExpParent))
        return false;

      LanguageElementCollection outParameters = (LanguageElementCollection)CodeRush.Refactoring.FindAllLocalDeclarations(parentScope);
      foreach (LanguageElement item in outParameters)
      {
        // A local declared with an initializer is always assigned, so only plain declarations can
        // be read unassigned.
        if (item is InitializedVariable)
          continue;
        foreach (IExpression exp in parentCallExp.Arguments)
        {
          IArgumentDirectionExpression argExp = exp as IArgumentDirectionExpression;
          if (argExp == null)
            continue;
          if ((IElement)argExp.Expression == null)
            continue;
          if (argExp.Direction != ArgumentDirection.Out)
            continue;
          if (item.Name != ((IElement)argExp.Expression).Name)
            continue;

          ArrayList sameOutReferences = CodeRush.Refactoring.FindAllLocalReferences(parentScope, item);
          ArrayList betweenTargetNodes = NearestElementDetection.GetNodesBetweenTarget(parentScope, item, parentCallExp);

          // The negation makes this true when no assignment of the local is found among the nodes
          // returned for the stretch between its declaration and the call.
          bool isFirstReferenceAssingn = !NearestElementDetection.AnalyzeElementReferencesAssign(betweenTargetNodes, sameOutReferences);
          if (isFirstReferenceAssingn && UseUnassignReferenceInNextNodes(parentScope, activeReferences, 
              item.Name, parentCallExpParent))
            return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Tries four sources in order and stops at the first whose value is a MethodCallExpression:
    /// the assignment enclosing the element, the element as an initialized variable, the
    /// declaration as an initialized variable, then the statement holding the declaration's first
    /// reference.
    /// </summary>
    private static bool GetMethodCallExpression(LanguageElement active, LanguageElement scope, LanguageElement declaration,
      out MethodCallExpression callExp, out LanguageElement callExpParent)
    {
      callExp = null;
      callExpParent = null;
      if (active == null || declaration == null || scope == null)
        return false;

      // Try to get method call expression
      callExpParent = active.GetParent(LanguageElementType.Assignment) as Assignment;
      if (callExpParent != null && ((Assignment)callExpParent).Expression is MethodCallExpression)
        callExp = ((Assignment)callExpParent).Expression as MethodCallExpression;
      if (callExp == null)
      {
        callExpParent = active as InitializedVariable;
        if (callExpParent != null && ((InitializedVariable)callExpParent).Expression is MethodCallExpression)
          callExp = ((InitializedVariable)callExpParent).Expression as MethodCallExpression;
      }
      if (callExp == null)
      {
        callExpParent = declaration as InitializedVariable;
        if (callExpParent != null && ((InitializedVariable)callExpParent).Expression is MethodCallExpression)
          callExp = ((InitializedVariable)callExpParent).Expression as MethodCallExpression;
      }
      if (callExp == null)
      {
        // The first reference is used as a fallback for a declaration without an initializer that
        // is assigned later, as in "int x; x = Calc(out y);".
        ArrayList refs = CodeRush.Refactoring.FindAllLocalReferences(scope, declaration);
        if (refs != null && refs.Count > 0)
        {
          LanguageElement refElement = refs[0] as LanguageElement;
          if (refElement != null)
          {
            callExpParent = refElement.GetParentStatementOrVariable() as Assignment;
            if (callExpParent != null && ((Assignment)callExpParent).Expression is MethodCallExpression)
              callExp = ((Assignment)callExpParent).Expression as MethodCallExpression;
          }
        }
      }

      if (callExp == null)
        return false;
      return true;
    }

    /// <summary>
    /// Only direct children of the scope are searched, so a node nested in a block yields false at
    /// the IndexOf check.
    /// </summary>
    private static bool UseUnassignReferenceInNextNodes(LanguageElement scope, ArrayList activeReferences, 
      string referenceName, LanguageElement currentNode)
    {
      if (scope == null || currentNode == null)
        return false;
      int idxCurrentNode = scope.Nodes.IndexOf(currentNode);
      if (idxCurrentNode < 0)
        return false;

      ArrayList checkedNodes = new ArrayList(1);
      // Scans only the siblings after the call's statement, which are the statements that would
      // run after it.
      for (int i = idxCurrentNode + 1; i < scope.Nodes.Count; i++)
      {
        LanguageElement itrNode = scope.Nodes[i] as LanguageElement;
        if (itrNode == null)
          continue;

        if (!IsNodeHasReferences(itrNode, activeReferences))
          continue;

        // One single-element list is reused, so each statement is analyzed on its own: a read with
        // no assignment in that same statement counts as an unassigned use.
        checkedNodes.Clear();
        checkedNodes.Add(itrNode);
        bool useRefInNextScope = NearestElementDetection.AnalyzeElementReferenceUse(checkedNodes, referenceName);
        bool attributionInNextScope = NearestElementDetection.AnalyzeElementReferenceAssign(checkedNodes, referenceName);
        if (useRefInNextScope && !attributionInNextScope)
          return true;
      }

      return false;
    }

    /// <summary>
    /// Matches when a reference's enclosing statement or variable is this exact node, compared by
    /// reference equality.
    /// </summary>
    private static bool IsNodeHasReferences(LanguageElement node, ArrayList activeReferences)
    {
      foreach (LanguageElement itr in activeReferences)
      {
        LanguageElement nodeRef = itr.GetParentStatementOrVariable();
        if (nodeRef == node)
          return true;
      }
      return false;
    }
  }

  /// <summary>
  /// Hidden from IntelliSense and marked obsolete; decides parenthesization purely from document
  /// text.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  [System.Obsolete("Do not use. Use SimplificationEngine instead.")]
  public class InlineTempHelper
  {
    /// <summary>
    /// Overwritten on each call to ValueNeedsModification and read only during that call.
    /// </summary>
    private int _ExpressionOperationPriority;

    private bool IsSingleCharOperation(char operation)
    {
      switch (operation)
      {
        case '*':
        case '/':
        case '+':
        case '-':
        case '%':
        case '^':
          return true;
        default:
          return false;
      }
    }

    /// <summary>
    /// An empty input returns an empty string; otherwise characters are appended from last to
    /// first.
    /// </summary>
    private string ReverseString(string text)
    {
      string result = string.Empty;
      if (text == string.Empty)
        return result;

      for (int i = text.Length - 1; i >= 0; i--)
        result += text[i].ToString();

      return result;
    }

    /// <summary>
    /// Takes the last non-space character of the left text and the first of the right text. A
    /// recognized single-character operator is rated directly; otherwise the adjacent word is
    /// rated, so "x And " gives "And" and priority 2, and text that is empty or all spaces gives
    /// -1.
    /// </summary>
    private void GetOperationsPriority(string expressionLeft, string expressionRight, out int leftOperationPriority, out int rightOperationPriority)
    {
      leftOperationPriority = -1;
      rightOperationPriority = -1;

      char leftExp = '\0';
      char rightExp = '\0';
      for (int i = expressionLeft.Length - 1; i >= 0; i--)
      {
        char _char = expressionLeft[i];
        if (!char.IsWhiteSpace(_char))
        {
          leftExp = _char;
          break;
        }
      }

      for (int i = 0; i < expressionRight.Length; i++)
      {
        char _char = expressionRight[i];
        if (!char.IsWhiteSpace(_char))
        {
          rightExp = _char;
          break;
        }
      }

      string leftWordOperation = string.Empty;
      if (IsSingleCharOperation(leftExp))
      {
        leftOperationPriority = GetOperationPriority(leftExp.ToString());
      }
      else
      {
        leftWordOperation = GetLeftWordOperation(expressionLeft);
        leftOperationPriority = GetOperationPriority(leftWordOperation);
      }

      if (IsSingleCharOperation(rightExp))
      {
        rightOperationPriority = GetOperationPriority(rightExp.ToString());
      }
      else
      {
        string _rightWordOperation = GetRightWordOperation(expressionRight);
        rightOperationPriority = GetOperationPriority(_rightWordOperation);
      }
    }

    private char GetLeftOperation(string expressionLeft)
    {
      for (int i = expressionLeft.Length - 1; i >= 0; i--)
      {
        char _char = expressionLeft[i];
        if (!char.IsWhiteSpace(_char))
          return _char;
      }
      return '\0';
    }

    private string GetLeftWordOperation(string expressionLeft)
    {
      string _tmp = string.Empty;
      // An empty separator array makes TrimEnd strip white space, so the loop collects the
      // trailing non-space run, which ReverseString restores to reading order.
      string _currentExp = expressionLeft.TrimEnd(new char[] { });
      for (int i = _currentExp.Length - 1; i >= 0; i--)
      {
        char _newChar = _currentExp[i];

        if (char.IsWhiteSpace(_newChar))
          break;

        _tmp += _newChar.ToString();
      }
      return ReverseString(_tmp);
    }

    private string GetRightWordOperation(string expressionRight)
    {
      string result = string.Empty;
      // As on the left side, an empty array makes TrimStart strip leading white space before the
      // first word is collected.
      string _currentExp = expressionRight.TrimStart(new char[] { });
      for (int i = 0; i < _currentExp.Length; i++)
      {
        char _newChar = _currentExp[i];

        if (char.IsWhiteSpace(_newChar))
          break;

        result += _newChar.ToString();
      }
      return result;
    }

    /// <summary>
    /// Left text runs from the expression's start to the reference, and right text runs from the
    /// reference's end to the expression's end. Example: in "a * t + b" with t inlined as "x - y"
    /// at priority 0, the left "*" rates 1, 0 &lt; 1, so the result is true, giving "a * (x - y) +
    /// b".
    /// </summary>
    public bool ValueNeedsModification(LanguageElement binaryExpression, LanguageElement reference, int expressionOperationPriority)
    {
      if (binaryExpression == null || reference == null)
        return false;

      _ExpressionOperationPriority = expressionOperationPriority;
      string leftExpression = CodeRush.Documents.ActiveTextDocument.GetText(binaryExpression.Range.Start, reference.Range.Start);
      string rightExpression = CodeRush.Documents.ActiveTextDocument.GetText(reference.Range.End, binaryExpression.Range.End);

      int leftOpPriority = -1;
      int rightOpPriority = -1;
      GetOperationsPriority(leftExpression, rightExpression, out leftOpPriority, out rightOpPriority);
      if (_ExpressionOperationPriority < leftOpPriority || _ExpressionOperationPriority < rightOpPriority)
        return true;

      char leftChar = GetLeftOperation(leftExpression);
      string leftWordOperation = GetLeftWordOperation(leftExpression);
      // A subtraction on the left flips the sign of an inlined sum, as in "a - (b + c)".
      if (leftChar == '-' && _ExpressionOperationPriority == 0)
        return true;

      if (_ExpressionOperationPriority == 2 && (leftOpPriority == 2 || rightOpPriority == 2))
        return true;

      // "!" is not a single-character operator here, so it is caught by character or word for both
      // C# and Visual Basic negation.
      if (leftChar == '!' || leftWordOperation.ToLower() == "not")
        return true;

      // With no text on the left, the reference begins the expression, and a logical inversion
      // parent would otherwise apply only to that first operand.
      if (leftExpression.Length == 0)
      {
        LanguageElement parentNode = binaryExpression.Parent;
        if (parentNode is DevExpress.CodeRush.StructuralParser.LogicalInversion)
          return true;
      }

      // Division on the left is not associative with an inlined product, as in "a / (b * c)".
      if(_ExpressionOperationPriority == 1 && leftOpPriority == 1 && leftChar == '/')
        return true;

      // Priority 2 operators such as modulo do not bind tighter than "*" or "/" on their left, so
      // "x * (a % b)" must keep its parentheses.
      if (_ExpressionOperationPriority == 2 && leftOpPriority == 1)
        return true;

      return false;
    }

    /// <summary>
    /// Matching ignores case, so "And" and "MOD" rate 2; any unlisted text, including an empty
    /// string, returns -1, which never forces parentheses.
    /// </summary>
    public static int GetOperationPriority(string operation)
    {
      switch (operation.ToLower())
      {
        case "*":
        case "/":
          return 1;
        case "+":
        case "-":
          return 0;
        case "and":
        case "or":
        case "xor":
        case "not":
        case "mod":
        case "&":
        case "%":
        case "!":
        case "^":
          return 2;
        default:
          return -1;
      }
    }
  }
}
