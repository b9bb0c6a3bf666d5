/*
 * Offers a CodeRush refactoring that rewrites an if / else-if chain, whose conditions all compare
 * one shared expression using "==", into a switch statement (Select Case in Basic). The
 * CheckAvailability handler resets the per-check fields and then GetAvailability runs. It checks
 * the caret position, collects the chain with CollectIfAndElseStatements, and validates the branch
 * counts, the condition shapes, the compared expression's type and any repeated case values. While
 * validating, it records the shared expression and the switch header text in fields. The Apply
 * handler collects the chain again and builds Switch and Case elements from each branch. It
 * generates their text, replaces the chain's range, formats the result and moves the caret to the
 * new switch. Because Apply reads the fields filled during validation, it relies on the
 * availability check having run for the same if.
 */
using System;
using System.Drawing;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using static DevExpress.Refactor.Core.UI;

namespace Refactor_SwitchStatementToConditionals
{
  /// <summary>
  /// The fields below the two components hold per-check state: InitializeFields clears them at
  /// every availability check, validation fills them, and the apply path reads them.
  /// </summary>
  public class ConditionalsToSwitchStatementPlugIn : StandardPlugIn
  {
    RefactoringProvider rpConditionalsToSwitch;
    ActionHint actConditionalsToSwitch;
    System.ComponentModel.IContainer components;
    /// <summary>
    /// Start of the formatted switch after replacement; ShowActionHint moves the caret here, and
    /// SourcePoint.Empty means nothing was inserted.
    /// </summary>
    SourcePoint _SwitchStartPoint;
    /// <summary>
    /// Text of the expression every comparison shares; the first SetSwitchExpressionValue call sets
    /// it, and later calls leave it as is. Case building uses it to decide which side of each "=="
    /// is the case value.
    /// </summary>
    String _SimilarExpression;
    /// <summary>
    /// Code generated for the switch header from the shared expression's element; like the shared
    /// text, only the first assignment sticks.
    /// </summary>
    String _SwitchExpression;
    /// <summary>
    /// The two sides of the first comparison met during validation. In C# they are swapped when the
    /// left side is constant, so this one holds the other side. Each later comparison must have one
    /// side whose text equals one of this pair.
    /// </summary>
    String _FirstLeftExpression;
    String _FirstRightExpression;
    /// <summary>
    /// Element behind the shared expression text, used by IsValidExpressionType to find the
    /// language and to resolve the type.
    /// </summary>
    Expression _SimilarExpressionElement;
    /// <summary>
    /// Cache for the TextDocument property; InitializeFields resets it to null.
    /// </summary>
    TextDocument _TextDocument;
    /// <summary>
    /// True when the chain holds only one if. In that case the shared expression must come from its
    /// single first comparison, because no later comparison exists to supply it.
    /// </summary>
    bool _IsSingleIfStatement;

    /// <summary>
    /// LoadUserInterfaceText must run after InitializeComponent, because it assigns to the provider
    /// and hint created there, replacing their designer text with UI strings.
    /// </summary>
    public ConditionalsToSwitchStatementPlugIn()
    {      
      //
      // required to support the VS Component Designer
      //
      InitializeComponent();
      LoadUserInterfaceText();
    }

    public void LoadUserInterfaceText()
    {
      rpConditionalsToSwitch.Description = DevExpress.Refactor.Core.UI.ConditionalsToSwitchStatement.Description;
      rpConditionalsToSwitch.DisplayName = DevExpress.Refactor.Core.UI.ConditionalsToSwitchStatement.Name;
      actConditionalsToSwitch.Feature = SharedText.Refactoring;
      actConditionalsToSwitch.Text = DevExpress.Refactor.Core.UI.ConditionalsToSwitchStatement.ActionHintText;       
    }

    #region InitializePlugIn
    public override void InitializePlugIn()
    {
      base.InitializePlugIn();
    }
    #endregion
    #region FinalizePlugIn
    public override void FinalizePlugIn()
    {
      base.FinalizePlugIn();
    }
    #endregion

    #region plugInFormat
    /// <summary>
    /// Creates the provider and hint inside the components container and wires the three provider
    /// events: CheckAvailability, LanguageSupported, and Apply, which goes to
    /// rpConditionalsToSwitch_Execute.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConditionalsToSwitchStatementPlugIn));
      this.rpConditionalsToSwitch = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
      this.actConditionalsToSwitch = new DevExpress.CodeRush.PlugInCore.ActionHint(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.rpConditionalsToSwitch)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.actConditionalsToSwitch)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      // 
      // rpConditionalsToSwitch
      // 
      this.rpConditionalsToSwitch.ActionHintText = "";
      this.rpConditionalsToSwitch.AutoActivate = true;
      this.rpConditionalsToSwitch.AutoUndo = true;
      this.rpConditionalsToSwitch.CodeIssueMessage = null;
      this.rpConditionalsToSwitch.Description = "$Converts conditionals to switch statement.";
      this.rpConditionalsToSwitch.Image = ((System.Drawing.Bitmap)(resources.GetObject("rpConditionalsToSwitch.Image")));
      this.rpConditionalsToSwitch.NeedsSelection = false;
      this.rpConditionalsToSwitch.ProviderName = "Conditional to Case";
      this.rpConditionalsToSwitch.Register = true;
      this.rpConditionalsToSwitch.RequiresSubMenuChoice = false;
      this.rpConditionalsToSwitch.SupportsAsyncMode = false;
      this.rpConditionalsToSwitch.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpConditionalsToSwitch_CheckAvailability);
      this.rpConditionalsToSwitch.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpConditionalsToSwitch_LanguageSupported);
      this.rpConditionalsToSwitch.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpConditionalsToSwitch_Execute);
      // 
      // actConditionalsToSwitch
      // 
      this.actConditionalsToSwitch.Color = System.Drawing.Color.Red;
      this.actConditionalsToSwitch.Feature = null;
      this.actConditionalsToSwitch.OptionsPath = null;
      this.actConditionalsToSwitch.ResetDisplayCountOnStartup = false;
      this.actConditionalsToSwitch.Text = "$Conditionals to Switch";
      ((System.ComponentModel.ISupportInitialize)(this.rpConditionalsToSwitch)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.actConditionalsToSwitch)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
    }
    #endregion

    #region Refactoring

    /// <summary>
    /// Offered only with no selection and the caret in the if header, which is the range from the
    /// if's start to the start of its condition.
    /// </summary>
    bool IsValidSelection(RefactoringContext context, If activeIf)
    {
      if (context == null || activeIf == null)
        return false;

      if (context.Selection.Exists)
        return false;

      if (activeIf.Expression == null)
        return false;

      SourcePoint cursorPosition = context.Caret.SourcePoint;
      SourcePoint start          = activeIf.Range.Start;
      SourcePoint expStart       = activeIf.Expression.Range.Start;
      SourceRange ifHeaderRange  = new SourceRange(start, expStart);

      // The point where the condition begins is excluded explicitly. For "if (x == 1)" a caret on
      // "if" or before "(" passes, but a caret placed right before "x" does not.
      if (ifHeaderRange.Contains(cursorPosition) && !(cursorPosition.Equals(expStart)))
        return true;

      return false;
    }

    /// <summary>
    /// Each field is filled only while it is still empty, so the first qualifying comparison wins.
    /// The shared text keeps the caller's text, while the switch header is regenerated from the
    /// element.
    /// </summary>
    private void SetSwitchExpressionValue(Expression expression, String expressionText)
    {
      if (expression == null || expressionText == null)
        return;

      if (CodeRush.StrUtil.IsNullOrEmpty(_SimilarExpression))
      {
        _SimilarExpression        = expressionText;
        _SimilarExpressionElement = expression;
      }

      if (CodeRush.StrUtil.IsNullOrEmpty(_SwitchExpression))      
        _SwitchExpression = CodeRush.Language.GenerateExpressionCode(expression);
    }

    /// <summary>
    /// Gathers every comparison from all conditions and takes from each the side that is not the
    /// shared expression, treating that side as the case label. A label text seen twice would give
    /// two identical cases, so true refuses the refactoring. For example, "x == 1" followed by
    /// "else if (1 == x)" yields "1" twice and returns true.
    /// </summary>
    bool AreDuplicateExpressionsExist(System.Collections.ArrayList ifStatements)
    {
      if (ifStatements == null)
        return false;

      System.Collections.Specialized.StringCollection expressionList = new System.Collections.Specialized.StringCollection();
      System.Collections.ArrayList relOps = new System.Collections.ArrayList();
      for (int i = 0; i < ifStatements.Count; i++)
      {
        If ifStatement = ifStatements[i] as If;
        if (ifStatement == null)
          continue;

        CollectRelationalOperations(ifStatement.Expression, relOps);
      }
      for (int i = 0; i < relOps.Count; i++)
      {
        RelationalOperation relOp = relOps[i] as RelationalOperation;
        if (relOp == null)
          continue;

        string leftExpression = CodeRush.Language.GenerateExpressionCode(relOp.LeftSide);
        string rightExpression = CodeRush.Language.GenerateExpressionCode(relOp.RightSide);

        bool hasLeft = expressionList.Contains(leftExpression);
        bool hasRight = expressionList.Contains(rightExpression);
        // When the left side is the shared expression, the right side is the label. Otherwise the
        // left side is taken, which covers forms like "1 == x".
        if (leftExpression == _SimilarExpression)
        {
          if (hasRight)
            return true;

          expressionList.Add(rightExpression);
          continue;
        }

        if (hasLeft)
          return true;

        expressionList.Add(leftExpression);
      }

      return false;
    }

    /// <summary>
    /// Descends through logical operations and parentheses, collecting comparisons in left-to-right
    /// order; any other expression kind adds nothing.
    /// </summary>
    private void CollectRelationalOperations(Expression expression, System.Collections.ArrayList relOps)
    {
      if (expression is RelationalOperation)
        relOps.Add(expression);
      else if (expression is LogicalOperation)
      {
        CollectRelationalOperations((expression as LogicalOperation).LeftSide, relOps);
        CollectRelationalOperations((expression as LogicalOperation).RightSide, relOps);
      }
      else if (expression is ParenthesizedExpression)
        CollectRelationalOperations((expression as ParenthesizedExpression).Expression, relOps);
    }

    /// <summary>
    /// Constant checks run only for C#; in other languages AreValidExpressionConditions accepts a
    /// comparison without checking which side is constant.
    /// </summary>
    bool CanCheckConstValue()
    {
      if (CodeRush.Language.IsCSharp)
        return true;

      return false;
    }

    /// <summary>
    /// A literal counts directly. Otherwise the resolver must find a declaration that is a const
    /// element, a const field, a const local or an enum member. A missing resolver or an unresolved
    /// declaration gives false.
    /// </summary>
    bool IsConstValue(Expression expr)
    {
      if (expr == null)
        return false;

      if (expr is PrimitiveExpression)
        return true;

      ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
      if (resolver == null)
        return false;

      IElement declaration = resolver.GetDeclaration(expr);
      if (declaration == null)
        return false;

      if (declaration is IConstElement)
        return true;

      IFieldElement fieldElem = declaration as IFieldElement;
      if (fieldElem != null && fieldElem.IsConst)
        return true;

      IVariableDeclarationStatement variableDeclStatement = declaration as IVariableDeclarationStatement;
      if (variableDeclStatement != null && variableDeclStatement.IsConst)
        return true;

      if (declaration is IEnumElement)
        return true;

      return false;
    }

    /// <summary>
    /// Validates one "==" comparison against the state gathered from earlier comparisons and fills
    /// that state on the first call. The call order follows the chain order, so the first
    /// comparison of the first if defines the pair that all later comparisons must match.
    /// </summary>
    bool AreValidExpressionConditions(Expression leftSide, Expression rightSide, String leftSideText, String rightSideText)
    {
      if (leftSide == null || rightSide == null || leftSideText == null || leftSideText.Length == 0 || rightSideText == null || rightSideText.Length == 0)
        return false;

      // First comparison: record both sides. Unless the chain has a single if, the shared
      // expression is not set here; it is picked from the next comparison that matches this pair.
      if (CodeRush.StrUtil.IsNullOrEmpty(_FirstLeftExpression) || CodeRush.StrUtil.IsNullOrEmpty(_FirstRightExpression))
      {
        _FirstLeftExpression = leftSideText;
        _FirstRightExpression = rightSideText;

        Expression variableExpr = rightSide;
        if (CanCheckConstValue())
        {
          // If the left side is constant, swap the pair so the first field holds the right side.
          // variableExpr then names the constant side, which must pass the check below. For "1 ==
          // x" this records ("x", "1").
          if (IsConstValue(leftSide))
          {
            _FirstLeftExpression = rightSideText;
            _FirstRightExpression = leftSideText;
            variableExpr = leftSide;
          }

          if (!IsConstValue(variableExpr))
            return false;
        }

        // With a single if, no later comparison will supply the shared expression, so the side
        // opposite variableExpr is stored now. For "x == 1" the stored value is "x".
        if (_IsSingleIfStatement)
        {
          if (variableExpr == leftSide)
            SetSwitchExpressionValue(rightSide, rightSideText);
          else
            SetSwitchExpressionValue(leftSide, leftSideText);
          if (CanCheckConstValue() && !IsConstValue(variableExpr))
            return false;
        }

        return true;
      }

      // Later comparisons: a side whose text matches either recorded side becomes the shared
      // expression (if none is set yet), and in C# the opposite side must be constant. For
      // example, "x == 1" then "x == 2" matches "x" and records it. For "x == y", y must resolve
      // to a constant.
      if (leftSideText == _FirstLeftExpression || leftSideText == _FirstRightExpression)
      {
        SetSwitchExpressionValue(leftSide, leftSideText);
        if (CanCheckConstValue() && !IsConstValue(rightSide))
          return false;

        return true;
      }
      if (rightSideText == _FirstLeftExpression || rightSideText == _FirstRightExpression)
      {
        SetSwitchExpressionValue(rightSide, rightSideText);
        if (CanCheckConstValue() && !IsConstValue(leftSide))
          return false;

        return true;
      }

      // Neither side matches the first comparison, so this condition compares some other
      // expression and cannot become a case of the same switch.
      return false;
    }

    /// <summary>
    /// Only "==" is accepted here, because the operator is not carried into the generated case,
    /// only the compared values are.
    /// </summary>
    bool IsValidRelationalOperationExpression(RelationalOperation expression)
    {
      if (expression == null)
        return false;

      if (expression.RelationalOperator != RelationalOperator.Equal)
        return false;

      Expression leftSide  = expression.LeftSide;
      Expression rightSide = expression.RightSide;
      if (leftSide == null || rightSide == null)
        return false;

      String leftSideText  = CodeRush.Language.GenerateExpressionCode(leftSide);
      String rightSideText = CodeRush.Language.GenerateExpressionCode(rightSide);

      return AreValidExpressionConditions(leftSide, rightSide, leftSideText, rightSideText);
    }

    /// <summary>
    /// Only "||" is accepted, since each alternative becomes its own case label. Both sides are
    /// always evaluated, so each one updates the validation state.
    /// </summary>
    bool IsValidLogicalOperationExpression(LogicalOperation expression)
    {
      if (expression == null)
        return false;

      if (expression.LogicalOperator != LogicalOperator.ConditionalOr)
        return false;

      Expression leftSide  = expression.LeftSide;
      Expression rightSide = expression.RightSide;
      if (leftSide == null || rightSide == null)
        return false;

      bool isValidLeftSide  = IsValidIfStatementExpression(leftSide);
      bool isValidRightSide = IsValidIfStatementExpression(rightSide);

      return isValidLeftSide && isValidRightSide;
    }

    /// <summary>
    /// Recognizes only comparisons, logical operations and parentheses; any other condition, such
    /// as a method call or a bare boolean, rejects the chain.
    /// </summary>
    bool IsValidIfStatementExpression(Expression expression)
    {
      if (expression == null)
        return false;

      if (expression is RelationalOperation)
        return IsValidRelationalOperationExpression(expression as RelationalOperation);

      if (expression is LogicalOperation)
        return IsValidLogicalOperationExpression(expression as LogicalOperation);

      if (expression is ParenthesizedExpression)
        return IsValidIfStatementExpression((expression as ParenthesizedExpression).Expression);
        
      return false;
    }

    /// <summary>
    /// The else list has one entry per else part. An equal count means the chain ends in a plain
    /// else, which later becomes the default case. One fewer means the chain ends in an else-if
    /// with no default. For example, "if / else if / else" gives 2 and 2, "if / else if" gives 2
    /// and 1, and "if / else" gives 1 and 1.
    /// </summary>
    bool IsValidStatementsCount(System.Collections.ArrayList ifStatements, System.Collections.ArrayList elseStatements)
    {
      if (ifStatements == null || elseStatements == null)
        return false;

      if ((ifStatements.Count != elseStatements.Count) && (ifStatements.Count - 1 != elseStatements.Count))
        return false;

      // Passes a single if only alongside exactly one else part; counts of two or more ifs are not
      // limited here.
      if (ifStatements.Count < 2 && ifStatements.Count != 1 && elseStatements.Count != 1)
        return false;

      return true;
    }

    /// <summary>
    /// Uses the shared expression's element to decide whether its type can be switched on.
    /// Languages without types accept any type.
    /// </summary>
    bool IsValidExpressionType()
    {
      if (CodeRush.StrUtil.IsNullOrEmpty(_SimilarExpression))
        return false;

      LanguageExtensionBase lang = CodeRush.Language.GetLanguageExtension(CodeRush.Language.GetLanguageID((IElement)_SimilarExpressionElement));
      if (lang != null && !lang.SupportsTypes)
        return true;

      // The type is found by name first, and otherwise by resolving the stored element. An
      // unresolved type refuses the refactoring.
      string similarExpressionType = CodeRush.Source.GetTypeName(_SimilarExpression);
      ITypeElement type = CodeRush.Source.FindType(similarExpressionType);
      if (type == null)
      {
        ISourceTreeResolver resolver = DevExpress.CodeRush.StructuralParser.ParserServices.SourceTreeResolver;
        type = _SimilarExpressionElement.Resolve(resolver) as ITypeElement;
      }
      if (type == null)
        return false;

      if (similarExpressionType.EndsWith("*")) // C++ pointers
        return false;

      // Single, Double and Void are refused; String, Char, any struct type (which includes the
      // numeric primitives) and enums are accepted; any other class or interface is refused.
      string fullTypeName = type.FullName;
      if (fullTypeName == "System.Single")
        return false;

      if (fullTypeName == "System.Double")
        return false;

      if (fullTypeName == "System.Void")
        return false;

      if (fullTypeName == "System.String")
        return true;

      if (fullTypeName == "System.Char")
        return true;

      if (type is IStructElement)
        return true;

      return type is IEnumerationElement;
    }

    /// <summary>
    /// Every entry must be an If whose whole condition passes the shape and value checks. Those
    /// checks also build the shared-expression state, so the entries are validated in chain order.
    /// </summary>
    bool AreValidIfStatementExpressions(System.Collections.ArrayList ifStatements)
    {
      if (ifStatements == null || ifStatements.Count == 0)
        return false;

      for (int i = 0; i < ifStatements.Count; i++)
      {
        If ifStatement = ifStatements[i] as If;
        if (ifStatement == null)
          return false;

        Expression expression = ifStatement.Expression;
        if (!IsValidIfStatementExpression(expression))
          return false;
      }

      return true;
    }

    /// <summary>
    /// The order of these checks matters. The single-if flag must be set before the conditions are
    /// validated. The type and duplicate checks read the shared expression that condition
    /// validation records.
    /// </summary>
    bool CanBeConvertedToSwitch(If activeIf)
    {
      if (activeIf == null)
        return false;

      System.Collections.ArrayList ifStatements, elseStatements;
      CollectIfAndElseStatements(activeIf, out ifStatements, out elseStatements);
      if (ifStatements == null || elseStatements == null || ifStatements.Count == 0)
        return false;

      if (ifStatements.Count == 1)
        _IsSingleIfStatement = true;

      if (!IsValidStatementsCount(ifStatements, elseStatements))
        return false;

      if (!AreValidIfStatementExpressions(ifStatements))
        return false;

      if (!IsValidExpressionType())
        return false;

      LanguageElement parent = activeIf.Parent;
      // In Basic, an if whose parent if starts on the same line is refused.
      if (CodeRush.Language.IsBasic && parent is If && parent.StartLine == activeIf.StartLine)
        return false;
      if (AreDuplicateExpressionsExist(ifStatements))
        return false;

      return true;
    }

    /// <summary>
    /// Requires the element under the caret to be an If with an else part that is not
    /// auto-completed, with a valid caret position, and with a chain that converts; any failure
    /// returns None.
    /// </summary>
    RefactoringAvailability GetAvailability(RefactoringContext context)
    {
      RefactoringAvailability result = RefactoringAvailability.None;

      if (context == null)
        return result;

      If activeIf = context.Element as If;
      if (activeIf == null)
        return result;

      if (!activeIf.HasElseStatement)
        return result;

      if (activeIf.ElementType == LanguageElementType.AutoCompleted)
        return result;

      if (!IsValidSelection(context, activeIf))
        return result;

      if (CanBeConvertedToSwitch(activeIf))
        return RefactoringAvailability.Available;

      return result;
    }

    string GetDocumentText(SourceRange range)
    {
      return TextDocument.GetText(range);
    }

    /// <summary>
    /// This walks the chain from the active if. An ElseIf continues through its next code sibling,
    /// while a plain else continues through its first child, so "else { if ... }" is followed as if
    /// it were "else if" when nothing else follows that if in the block. The walk stops at the first
    /// node that is neither If nor ElseIf. A plain else reached that way is kept as the final else.
    /// </summary>
    void CollectIfAndElseStatements(LanguageElement active, out System.Collections.ArrayList ifStatements, out System.Collections.ArrayList elseStatements)
    {
      ifStatements   = new System.Collections.ArrayList();
      elseStatements = new System.Collections.ArrayList();

      if (active == null)
        return;

      LanguageElement activeIf   = active as If;
      LanguageElement activeElse = (active as If).ElseStatement;
      if (activeIf == null || activeElse == null)
        return;

      ifStatements.Add(activeIf);
      elseStatements.Add(activeElse);

      // An else-if is both an else part of the previous branch and a branch with its own
      // condition, so it is added to both lists.
      if (activeElse is ElseIf)
        ifStatements.Add(activeElse);

      LanguageElement nextElement;
      while (true)
      {
        nextElement = activeElse is ElseIf ? activeElse.NextCodeSibling : activeElse.FirstChild;
        if (nextElement == null)
          return;

        if ((!(nextElement is If) && !(nextElement is ElseIf)) || (!(activeElse is ElseIf) && !IsLastInBlock(nextElement)))
          break;

        activeIf   = nextElement;
        // For an ElseIf the walk continues from the ElseIf itself to its next sibling. For an If
        // nested in a plain else, it continues from that If's own else part.
        activeElse = nextElement is ElseIf ? nextElement : (activeIf as If).ElseStatement;

        ifStatements.Add(activeIf);

        // A nested if without an else part ends the chain here, so no default case is produced.
        if (activeElse == null)
          return;

        if (activeElse == null || (!(activeElse is Else) && !(activeElse is ElseIf)))
          continue;

        elseStatements.Add(activeElse);
      }

      // Reached after the break when the node following an else-if is a plain else. That else
      // becomes the final entry, making both counts equal, so it turns into the default case. For
      // "if / else if / else" the lists end as [If, ElseIf] and [ElseIf, Else].
      if (nextElement is Else)
        elseStatements.Add(nextElement);
    }

    /// <summary>
    /// Whether nothing but the if's own else parts follows it in its block.
    /// </summary>
    bool IsLastInBlock(LanguageElement ifStatement)
    {
      LanguageElement next = ifStatement.NextCodeSibling;
      while (next is ElseIf)
        next = next.NextCodeSibling;
      if (next is Else)
        next = next.NextCodeSibling;
      return next == null;
    }

    /// <summary>
    /// Copies a node's source text and ends it with a line break if it lacks one. A null node gives
    /// an empty snippet, and a missing active document gives null.
    /// </summary>
    SnippetCodeElement GetSnippetCodeElement(LanguageElement node)
    {
      if (node == null)
        return new SnippetCodeElement(String.Empty);

      TextDocument document = CodeRush.Documents.ActiveTextDocument;
      if (document == null)
        return null;

      string nodeText = document.GetText(node.Range);

      if (!string.IsNullOrEmpty(nodeText) && !CodeRush.StrUtil.EndsWithLineTerminator(nodeText))
        nodeText += "\r\n";

      return new SnippetCodeElement(nodeText);
    }

    /// <summary>
    /// Builds the body of one case from a branch. The result is either the branch's child nodes or,
    /// for a braced block, the raw text between the braces, with a break added when the body needs
    /// one.
    /// </summary>
    LanguageElementCollectionBase GetStatementNodes(LanguageElement statement)
    {
      if (statement == null)
        return null;

      bool insertBreakStatement = true;
      LanguageElementCollectionBase statements = new LanguageElementCollectionBase();

      for (int i = 0; i < statement.NodeCount; i++)
      {
        LanguageElement element = statement.Nodes[i] as LanguageElement;        
        if (element == null)
          continue;

        // A direct child that already leaves the branch (return, throw, break, continue or goto)
        // means no break is added. Only top-level children are inspected, not nested statements.
        if (element is Return || element is Throw || element is Break || element is Continue || element is Goto)
          insertBreakStatement = false;
        
        statements.Add(element);
      }

      ParentingStatement parentStatement = statement as ParentingStatement;
      if (parentStatement != null)
      {
        // For a braced block, the child nodes are replaced by one snippet holding the trimmed
        // source text between the braces. This keeps the original text, including comments, as
        // written. In C# a line break is added at its end so the appended break starts on its own
        // line.
        if (parentStatement.BlockType == DelimiterBlockType.Brace)
        {
          SourceRange nodesRange = new SourceRange(parentStatement.BlockStart.End, parentStatement.BlockEnd.Start);
          string nodesText = TextDocument.GetText(nodesRange).Trim();
  
          statements.Clear();
          
          if (!String.IsNullOrEmpty(nodesText) && !CodeRush.StrUtil.EndsWithLineTerminator(nodesText) && CodeRush.Language.IsCSharp)
            nodesText += "\r\n";

          statements.Add(new SnippetCodeElement(nodesText));
        }
      }
      
      // Select Case branches in Basic need no break, so the break is only added for other
      // languages.
      if (insertBreakStatement && !CodeRush.Language.IsBasic)
      {
        Break breakStatement = new Break();
        statements.Add(breakStatement);
      }

      return statements;
    }

    /// <summary>
    /// Adds the side that is not the shared expression. It compares the left side's ToString text
    /// with the stored shared text.
    /// </summary>
    void AddExpressionFromRelationalOperation(LanguageElementCollectionBase allCases, RelationalOperation expression)
    {
      if (allCases == null || expression == null)
        return;

      Expression leftSide  = expression.LeftSide;
      Expression rightSide = expression.RightSide;
      if (leftSide == null || rightSide == null)
        return;

      if (leftSide.ToString() == _SimilarExpression)
        allCases.Add(rightSide);
      else
        allCases.Add(leftSide);
    }

    void AddExpressionFromLogicalOperation(LanguageElementCollectionBase allCases, LogicalOperation expression)
    {
      if (allCases == null || expression == null)
        return;

      Expression leftSide  = expression.LeftSide;
      Expression rightSide = expression.RightSide;
      if (leftSide == null || rightSide == null)
        return;

      GetAllCasesExpressions(allCases, leftSide);
      GetAllCasesExpressions(allCases, rightSide);
    }

    /// <summary>
    /// Flattens an "||" tree into its case values in left-to-right order. For example, "x == 1 ||
    /// (x == 2)" yields [1, 2].
    /// </summary>
    private void GetAllCasesExpressions(LanguageElementCollectionBase allCases, Expression expression)
    {
      if (allCases == null || expression == null)
        return;

      if (expression is RelationalOperation)
        AddExpressionFromRelationalOperation(allCases, expression as RelationalOperation);
      else if (expression is LogicalOperation)
        AddExpressionFromLogicalOperation(allCases, expression as LogicalOperation);
      else if (expression is ParenthesizedExpression)
        GetAllCasesExpressions(allCases, (expression as ParenthesizedExpression).Expression);
    }    

    /// <summary>
    /// With addNodes false, the case gets only its label and no body, so in C# it falls through to
    /// the next label.
    /// </summary>
    Case GetCaseStatementFromExpression(If ifStatement, Expression expression, bool addNodes)
    {
      Case caseStatement = null;
      if (ifStatement == null || expression == null)
        return caseStatement;

      caseStatement            = new Case();
      caseStatement.Expression = expression;

      if (addNodes)
      {
        LanguageElementCollectionBase statements = GetStatementNodes(ifStatement);
        caseStatement.AddNodes(statements);
      }

      return caseStatement;
    }

    /// <summary>
    /// Basic form: one Case holding one clause per value, each built from a clone of the value. For
    /// example, "x = 1 Or x = 2" gives one Case with 1 and 2 and the body once.
    /// </summary>
    LanguageElementCollectionBase GetMultiCaseStatementFromExpressionsVB(If ifStatement, LanguageElementCollectionBase allExpressions)
    {
      LanguageElementCollectionBase retValue = new LanguageElementCollectionBase();
      if (ifStatement == null || allExpressions == null)
        return retValue; 
      
      Case caseStatement = new Case();
      for (int i = 0; i < allExpressions.Count; i++)
      {
        Expression expression = allExpressions[i] as Expression;
        if (expression == null)
          continue;

        CaseClause clause               = new CaseClause();
        clause.StartExpression          = expression.Clone() as Expression;
        caseStatement.AddCaseClause(clause);
      }

      LanguageElementCollectionBase statements = GetStatementNodes(ifStatement);
      caseStatement.AddNodes(statements);

      retValue.Add(caseStatement);
      return retValue;
    }
    
    /// <summary>
    /// C-style form: one case per value, and only the last one gets the body. For example, "x == 1
    /// || x == 2" becomes "case 1: case 2:" followed by the body and a break.
    /// </summary>
    LanguageElementCollectionBase GetMultiCaseStatementFromExpressions(If ifStatement, LanguageElementCollectionBase allExpressions)
    {
      LanguageElementCollectionBase retValue = new LanguageElementCollectionBase();
      if (ifStatement == null || allExpressions == null)
        return retValue;

      if (CodeRush.Language.IsBasic)
        return GetMultiCaseStatementFromExpressionsVB(ifStatement, allExpressions);

      for (int i = 0; i < allExpressions.Count; i++)
      {
        Expression expression = allExpressions[i] as Expression;
        if (expression == null)
          continue;

        bool addNodes   = i == allExpressions.Count - 1;
        Case caseClause = GetCaseStatementFromExpression(ifStatement, expression, addNodes);
        if (caseClause != null)
          retValue.Add(caseClause);
      }

      return retValue;
    }
               
    LanguageElementCollectionBase GetMultiCaseStatement(If ifStatement, LogicalOperation expression)
    {
      LanguageElementCollectionBase retValue = new LanguageElementCollectionBase();

      if (ifStatement == null || expression == null)
        return retValue;

      LanguageElementCollectionBase allExpressions = new LanguageElementCollectionBase();
      GetAllCasesExpressions(allExpressions, expression);
      if (allExpressions == null || allExpressions.Count < 1)
        return retValue;

      return GetMultiCaseStatementFromExpressions(ifStatement, allExpressions);
    }

    /// <summary>
    /// Unwraps parentheses before choosing the form. An "||" condition yields several labels, and
    /// anything else yields a single case.
    /// </summary>
    LanguageElementCollectionBase GetComplexCaseStatement(If ifStatement, Expression expression)
    {
      LanguageElementCollectionBase retValue = new LanguageElementCollectionBase();
      if (ifStatement == null || expression == null)
        return retValue;

      if (expression is ParenthesizedExpression)
        return GetComplexCaseStatement(ifStatement, (expression as ParenthesizedExpression).Expression);

      if (expression is LogicalOperation)
        return GetMultiCaseStatement(ifStatement, expression as LogicalOperation);

      Case caseStatement = GetSingleCaseStatement(ifStatement, expression);
      if (caseStatement != null)
        retValue.Add(caseStatement);

      return retValue;
    }

    /// <summary>
    /// Returns the side that is not the shared expression as the label, or null when the expression
    /// is not a comparison. That null makes GetSingleCaseStatement return null as well.
    /// </summary>
    Expression GetCaseExpression(Expression expression)
    {
      if (expression == null)
        return null;

      RelationalOperation relOp = expression as RelationalOperation;
      if (relOp == null)
        return null;

      Expression leftSide  = relOp.LeftSide;
      Expression rightSide = relOp.RightSide;
      if (leftSide == null || rightSide == null)
        return null;

      String leftSideText = CodeRush.Language.GenerateExpressionCode(leftSide);
      if (leftSideText == _SimilarExpression)
        return rightSide;

      return leftSide;
    }

    Case GetSingleCaseStatement(If ifStatement, Expression expression)
    {
      if (ifStatement == null || expression == null)
        return null;

      Expression caseExpression = GetCaseExpression(expression);
      if (caseExpression == null)
        return null;

      Case caseStatement       = new Case();
      caseStatement.Expression = caseExpression;
      LanguageElementCollectionBase statements = GetStatementNodes(ifStatement);
      if (statements != null)
        caseStatement.AddNodes(statements);

      return caseStatement;
    }

    /// <summary>
    /// A bare comparison produces one case. Other conditions, meaning parenthesized or "||" forms,
    /// go through GetComplexCaseStatement and may produce several.
    /// </summary>
    LanguageElementCollectionBase GetIfStatementCases(If ifStatement)
    {
      LanguageElementCollectionBase retValue = new LanguageElementCollectionBase();
      if (ifStatement == null)
        return retValue;

      Expression ifExpression = ifStatement.Expression;
      if (ifExpression == null)
        return retValue;

      if (ifExpression is RelationalOperation)
      {
        Case singleCaseStatement = GetSingleCaseStatement(ifStatement, ifExpression);
        retValue.Add(singleCaseStatement);
      }
      else
      {
        LanguageElementCollectionBase caseCollection = GetComplexCaseStatement(ifStatement, ifExpression);
        retValue.AddRange(caseCollection);
      }

      return retValue;
    }

    /// <summary>
    /// Emits the case groups in chain order, then the default case if the chain ends in a plain
    /// else.
    /// </summary>
    LanguageElementCollectionBase GetCaseStatements(System.Collections.ArrayList ifStatements, System.Collections.ArrayList elseStatements)
    {
      LanguageElementCollectionBase retValue = new LanguageElementCollectionBase();
      if (ifStatements == null || elseStatements == null)
        return retValue;

      for (int i = 0; i < ifStatements.Count; i++)
      {
        If ifStatement                            = ifStatements[i] as If;
        LanguageElementCollectionBase caseClauses = GetIfStatementCases(ifStatement);
        retValue.AddRange(caseClauses);
      }

      LanguageElement defaultCase = GetSwitchDefaultCase(ifStatements, elseStatements);
      if (defaultCase != null)
        retValue.Add(defaultCase);

      return retValue;
    }

    Case GetDefaultCaseStatement(Else elseStatement)
    {
      if (elseStatement == null)
        return null;

      Case defaultCaseStatement    = new Case();
      defaultCaseStatement.IsDefault = true;

      LanguageElementCollectionBase statements = GetStatementNodes(elseStatement);
      if (statements != null)
        defaultCaseStatement.AddNodes(statements);

      return defaultCaseStatement;
    }

    /// <summary>
    /// Equal counts mark a chain ending in a plain else (see IsValidStatementsCount), so only then
    /// is a default case built from that else.
    /// </summary>
    LanguageElement GetSwitchDefaultCase(System.Collections.ArrayList ifStatements, System.Collections.ArrayList elseStatements)
    {
      if (ifStatements == null || elseStatements == null)
        return null;

      if (ifStatements.Count == elseStatements.Count)
      {
        Else lastElseStatement = GetLastElseElement(elseStatements);
        if (lastElseStatement != null)
          return (GetDefaultCaseStatement(lastElseStatement));
      }

      return null;
    }

    /// <summary>
    /// Returns the last collected else part when it is an Else, and null for an empty list.
    /// </summary>
    Else GetLastElseElement(System.Collections.ArrayList elseStatements)
    {
      if (elseStatements == null || elseStatements.Count == 0)
        return null;

      int lastElement              = elseStatements.Count - 1;
      LanguageElement elseStatement = elseStatements[lastElement] as LanguageElement;
      if (elseStatement == null)
        return null;

      return elseStatement as Else;
    }

    bool IsValidElseType(LanguageElement elseStatement)
    {
      if (elseStatement == null)
        return false;

      return elseStatement is Else && !(elseStatement is ElseIf);
    }

    /// <summary>
    /// Picks the first plain else (an Else that is not an ElseIf) in the list, falling back to the
    /// last entry when there is none.
    /// </summary>
    LanguageElement GetFirstElseStatement(System.Collections.ArrayList elseStatements)
    {
      if (elseStatements == null || elseStatements.Count == 0)
        return null;

      for (int i = 0; i < elseStatements.Count; i++)
      {
        LanguageElement elseStatement = elseStatements[i] as LanguageElement;
        if (IsValidElseType(elseStatement))
          return elseStatement;
      }

      int lastElement = elseStatements.Count - 1;
      return elseStatements[lastElement] as LanguageElement;
    }

    /// <summary>
    /// The replaced range runs from the active if's start to the later end of the first plain else
    /// and the last else part. This ensures the whole chain, including its final else, is replaced.
    /// </summary>
    SourceRange GetActiveStatementRange(If activeIf, System.Collections.ArrayList elseStatements)
    {
      if (activeIf == null || elseStatements == null || elseStatements.Count == 0)
        return SourceRange.Empty;

      SourcePoint rangeStart   = activeIf.Range.Start;
      LanguageElement firstElse = GetFirstElseStatement(elseStatements);
      LanguageElement lastElse  = GetLastElseElement(elseStatements);
      SourcePoint rangeEnd     = activeIf.Range.End;
      if (firstElse != null)
        rangeEnd = firstElse.Range.End;
      if (lastElse != null && lastElse.Range.End > rangeEnd)
        rangeEnd = lastElse.Range.End;

      return new SourceRange(rangeStart, rangeEnd);
    }

    /// <summary>
    /// The header is a snippet of the stored switch text rather than a parsed element. The
    /// generated text loses its final line terminator so that it ends where the replaced chain
    /// ended.
    /// </summary>
    string GetSwitchStatement(System.Collections.ArrayList ifStatements, System.Collections.ArrayList elseStatements)
    {
      if (ifStatements == null || elseStatements == null || ifStatements.Count == 0 || elseStatements.Count == 0)
        return string.Empty;

      Switch switchStatement    = new Switch();
      switchStatement.Expression = new SnippetExpression(_SwitchExpression);

      LanguageElementCollectionBase caseStatements = GetCaseStatements(ifStatements, elseStatements);
      switchStatement.AddNodes(caseStatements);

      string switchStatementText = CodeRush.Language.GenerateElement(switchStatement);
      return CodeRush.StrUtil.RemoveLastLineTerminator(switchStatementText);
    }

    /// <summary>
    /// Replaces the chain's text, formats the inserted range and records where the formatted switch
    /// begins. Empty inputs or no active document leave the document unchanged.
    /// </summary>
    void ReplaceToSwitchStatement(SourceRange activeRange, string switchStatement)
    {
      if (activeRange == SourceRange.Empty || switchStatement == string.Empty)
        return;

      TextDocument document = CodeRush.Documents.ActiveTextDocument;
      if (document == null)
        return;

      SourceRange newRange      = document.SetText(activeRange, switchStatement);
      SourceRange switchRange   = document.Format(newRange);
      _SwitchStartPoint          = switchRange.Start;
    }

    /// <summary>
    /// Collects the chain again from the If passed by the Apply event, and builds cases using the
    /// shared expression and switch header text stored during the availability check.
    /// </summary>
    void ApplyRefactoring(If activeIf)
    {
      if (activeIf == null)
        return;

      System.Collections.ArrayList ifStatements, elseStatements;
      CollectIfAndElseStatements(activeIf, out ifStatements, out elseStatements);
      if (ifStatements == null || elseStatements == null || ifStatements.Count == 0)
        return;

      String switchStatement         = GetSwitchStatement(ifStatements, elseStatements);
      SourceRange activeStatementRange = GetActiveStatementRange(activeIf, elseStatements);
      ReplaceToSwitchStatement(activeStatementRange, switchStatement);

      ShowActionHint();
    }

    #endregion

    /// <summary>
    /// Runs at the start of every availability check so that state from a previously examined if is
    /// not reused. Clearing the document cache makes the next access read the current active
    /// document.
    /// </summary>
    private void InitializeFields()
    {
      _TextDocument               = null;
      _IsSingleIfStatement        = false;
      _SimilarExpressionElement    = null;
      _SwitchExpression            = string.Empty;
      _SimilarExpression           = string.Empty;
      _FirstLeftExpression         = string.Empty;
      _FirstRightExpression        = string.Empty;
      _SwitchStartPoint = SourcePoint.Empty;
    }

    /// <summary>
    /// Moves the caret to the start of the new switch; nothing happens if no replacement was
    /// recorded.
    /// </summary>
    private void ShowActionHint()
    {
      if (_SwitchStartPoint == SourcePoint.Empty)
        return;

      CodeRush.Caret.MoveTo(_SwitchStartPoint);
    }

    /// <summary>
    /// Caches the active document on first access until InitializeFields clears it, so reads during
    /// one check or apply use the same document.
    /// </summary>
    TextDocument TextDocument
    {
      get 
      {
        if (_TextDocument == null)
          _TextDocument = CodeRush.Documents.ActiveTextDocument;

        return _TextDocument; 
      }
    }   

    #region Event Handlers

    /// <summary>
    /// Resets the per-check fields before evaluating, since validation fills them and the apply
    /// step reads them.
    /// </summary>
    private void rpConditionalsToSwitch_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
    {
      InitializeFields();

      RefactoringContext context = new RefactoringContext(ea);
      ea.Availability = GetAvailability(context);
    }

    private void rpConditionalsToSwitch_Execute(object sender, ApplyRefactoringEventArgs ea)
    {
      ApplyRefactoring(ea.Element as If);
    }

    /// <summary>
    /// Defers to the product manager, keyed by the provider name, to decide whether a language is
    /// supported.
    /// </summary>
    private void rpConditionalsToSwitch_LanguageSupported(LanguageSupportedEventArgs ea)
    {
      ea.Handled = ProductManager.IsLanguageSupported(rpConditionalsToSwitch.ProviderName, ea.LanguageID);
    }
    #endregion
  }
}
