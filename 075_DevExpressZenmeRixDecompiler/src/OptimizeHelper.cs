using DevExpress.CodeRush.StructuralParser;
using System.Collections.Generic;
using DevExpress.ZenmeRix.MetaData;
namespace DevExpress.ZenmeRix.Decompiler {
  /// <summary>
  /// Shared helpers for rebuilding conditions and flow; per-run state comes from a stack of
  /// contexts pushed by BeginOptimize, so nested optimizations each see their own cache and
  /// processor.
  /// </summary>
  static class OptimizeHelper {
    internal class CacheStackItem {
      public List<Variable> _Variables;
      public DeclarationCache _Cache;
      public Dictionary<Expression, ITypeInfo> _ElementReferenceTypeInfo;
      public InstructionProcessor _Processor;

      public CacheStackItem(List<Variable> variables, DeclarationCache cache, Dictionary<Expression, ITypeInfo> elementRefTypeInfo, InstructionProcessor processor) {
        _Variables = variables;
        _Cache = cache;
        _ElementReferenceTypeInfo = elementRefTypeInfo;
        _Processor = processor;
      }
    }

    /// <summary>
    /// Created lazily on first access; static, so all callers in the process share one stack.
    /// </summary>
    static Stack<CacheStackItem> _CacheStack;
    static Stack<CacheStackItem> CacheStack {
      get {
        if(_CacheStack == null) {
          _CacheStack = new Stack<CacheStackItem>();
        }
        return _CacheStack;
      }
    }
    /// <summary>
    /// Null when no BeginOptimize is active, which makes Variables, Cache, ElementReferenceTypeInfo
    /// and Processor return null too.
    /// </summary>
    static CacheStackItem CurrentItem {
      get {
        if(CacheStack.Count == 0) return null;
        return CacheStack.Peek();
      }
    }

    /// <summary>
    /// Returns the logical complement, not the mirrored operator: "a &lt; b" becomes "a &gt;= b".
    /// Any other operator gives None, which callers treat as "cannot reverse".
    /// </summary>
    static RelationalOperator ReverseRelationalOperator(RelationalOperator relationalOperator) {
      switch(relationalOperator) {
        case RelationalOperator.LessThan: {
            return RelationalOperator.MoreThanOrEqualTo;
          }
        case RelationalOperator.MoreThan: {
            return RelationalOperator.LessThanOrEqualTo;
          }
        case RelationalOperator.MoreThanOrEqualTo: {
            return RelationalOperator.LessThan;
          }
        case RelationalOperator.LessThanOrEqualTo: {
            return RelationalOperator.MoreThan;
          }
        case RelationalOperator.EqualTo: {
            return RelationalOperator.NotEqualTo;
          }
        case RelationalOperator.NotEqualTo: {
            return RelationalOperator.EqualTo;
          }
      }
      return RelationalOperator.None;
    }

    /// <summary>
    /// De Morgan pairing: And becomes Or and Or becomes And; operands must be negated separately by
    /// the caller.
    /// </summary>
    static LogicalOperator ReverseLogicalOperator(LogicalOperator logicalOperator) {
      switch(logicalOperator) {
        case LogicalOperator.And: {
            return LogicalOperator.Or;
          }
        case LogicalOperator.Or: {
            return LogicalOperator.And;
          }
      }
      return LogicalOperator.None;
    }

    /// <summary>
    /// Strips every nesting level, so "((x))" yields "x".
    /// </summary>
    static Expression RemoveParens(Expression expression) {
      if(expression is ParenthesizedExpression) {
        return RemoveParens((expression as ParenthesizedExpression).Expression);
      }
      return expression;
    }
    static Expression WrapToParens(Expression expression) {
      if(expression == null) return null;
      return new ParenthesizedExpression(expression);
    }
    /// <summary>
    /// Stops at a parenthesized node with no child instead of returning null.
    /// </summary>
    public static LanguageElement ExtractFromParens(LanguageElement expression) {
      while (expression is ParenthesizedExpression) {
        if (expression.FirstChild == null) break;
        expression = expression.FirstChild;
      }
      return expression;
    }

    static LanguageElementCollection OptimizeLoops(LanguageElementCollection tree, DeclarationCache cache) {
      return new LoopOptimizer(cache).Optimize(tree);
    }
    static LanguageElementCollection OptimizeIfs(LanguageElementCollection tree, DeclarationCache cache) {
      return new IfOptimizer(cache).Optimize(tree);
    }
    static LanguageElementCollection OptimizeSwitchs(LanguageElementCollection tree, DeclarationCache cache) {
      return new SwitchOptimizer(cache).Optimize(tree);
    }
    static LanguageElementCollection OptimizeTryCatch(LanguageElementCollection tree, DeclarationCache cache) {
      return new TryCatchOptimizer(cache).Optimize(tree);
    }

    static PrimitiveExpression GetBooleanExpression(bool value) {
      return new PrimitiveExpression(value.ToString()) {
        PrimitiveType = PrimitiveType.Boolean,
        PrimitiveValue = value,
      };
    }
    /// <summary>
    /// Builds a leaf for the short-circuit tree from the node at index, or from the trailing
    /// expression once index has run past the last node. A literal true or false is kept as is; any
    /// other boolean node becomes an If whose branches lead to true and false. A non-boolean node
    /// gives null, which aborts the tree.
    /// </summary>
    static ConditionTree GetFictiveTree(int index, LanguageElementCollection nodes, Expression expression, InstructionProcessor processor) {
      LanguageElement node = index < nodes.Count && index >= 0 ? (nodes[index] as Expression) : null;
      if(node == null && index >= nodes.Count - 1) {
        node = expression;
      }
      if(node == null) return null;
      PrimitiveExpression tv = GetBooleanExpression(true);
      PrimitiveExpression fv = GetBooleanExpression(false);
      bool createExpression = !ConditionTree.TargetsAreEqual(node, tv) && !ConditionTree.TargetsAreEqual(node, fv);
      // A non-boolean value cannot sit in a short-circuit chain.
      if(createExpression && !processor.IsBooleanExpression(node as Expression)) return null;
      if(createExpression) {
        node = new If(processor.SmartClone(node) as Expression, LanguageElementCollection.Empty);
      }
      return new ConditionTree(node) {
        IfBranchTarget = createExpression ? new ConditionTree(tv) : null,
        ElseBranchTarget = createExpression ? new ConditionTree(fv) : null,
      };
    }
    static ConditionTree CreateConditionTree(If ifStatement, InstructionProcessor processor) {
      return new ConditionTree(new If(processor.SmartClone(ifStatement.Condition) as Expression, LanguageElementCollection.Empty));
    }
    /// <summary>
    /// Walks the If/goto sequence recursively: the jump target continues the if-branch and the next
    /// node continues the else-branch. Null anywhere means the nodes do not form a recognizable
    /// short-circuit pattern.
    /// </summary>
    static ConditionTree BuildShortCircuitTree(int index, LanguageElementCollection nodes, Expression expression, InstructionProcessor processor) {
      // Labels only mark jump targets, so they are skipped before reading the next condition.
      while(index < nodes.Count && index >= 0 && nodes[index] is Label) {
        index++;
      }
      If ifStatement = index < nodes.Count && index >= 0 ? (nodes[index] as If) : null;
      if(ifStatement == null) {
        return GetFictiveTree(index, nodes, expression, processor);
      }
      LanguageElement target = IfOptimizer.GetIfTarget(ifStatement, nodes);
      if(target == null) return null;
      ConditionTree result = CreateConditionTree(ifStatement, processor);
      // The target must lie in this same node list, otherwise the pattern cannot be resolved here.
      int targetIndex = nodes.IndexOf(target);
      if(targetIndex < 0) return null;
      result.IfBranchTarget = BuildShortCircuitTree(targetIndex + 1, nodes, expression, processor);
      result.ElseBranchTarget = BuildShortCircuitTree(index + 1, nodes, expression, processor);
      return result;
    }
    /// <summary>
    /// Only expressions, Ifs, labels and gotos can take part in a short-circuit pattern; an empty
    /// or null list is rejected.
    /// </summary>
    static bool NodesIsValid(LanguageElementCollection nodes) {
      if(nodes == null || nodes.Count == 0) return false;
      foreach(LanguageElement n in nodes) {
        if(!(n is Expression || n is If || n is Label || n is Goto)) return false;
      }
      return true;
    }

    public static bool IsEqual(Expression src, Expression dest) {
      // Uses the current context's Processor, so it depends on an active BeginOptimize.
      LogicalExpressionSimplifier simplifier = new LogicalExpressionSimplifier(Processor, SimplifierOptions.Default);
      return simplifier.IsEqual(src, dest);
    }
    public static LanguageElement GetGotoTarget(Goto gotoStatement, LanguageElementCollection nodes) {
      int index;
      return GetGotoTarget(gotoStatement, nodes, out index);
    }
    public static LanguageElement GetGotoTarget(Goto gotoStatement, LanguageElementCollection nodes, out int targetIndex) {
      return FindLabelByName(gotoStatement.Label, nodes, out targetIndex);
    }
    public static LanguageElement FindLabelByName(string labelName, LanguageElementCollection nodes) {
      int index;
      return FindLabelByName(labelName, nodes, out index);
    }
    /// <summary>
    /// Finds the first label with that name; targetIndex stays -1 when none is found.
    /// </summary>
    public static LanguageElement FindLabelByName(string labelName, LanguageElementCollection nodes, out int targetIndex) {
      targetIndex = -1;
      for(int i = 0; i < nodes.Count; i++) {
        LanguageElement element = nodes[i];
        if(element.ElementType == LanguageElementType.Label && element.Name == labelName) {
          targetIndex = i;
          return element;
        }
      }
      return null;
    }
    /// <summary>
    /// Negates, then simplifies only the parentheses, with absorption disabled so the negated shape
    /// is kept.
    /// </summary>
    public static Expression ReverseCondition(Expression expression, InstructionProcessor processor) {
      expression = ReverseConditionUnsimplified(expression);
      return LogicalExpressionSimplifier.Simplify(expression, processor, new SimplifierOptions() {
        OnlyParens = true,
        EnableAbsorptionRule = false,
      });
    }
    /// <summary>
    /// Negates structurally: a boolean literal flips, "!x" becomes "x", a relational operator swaps
    /// to its complement, and And/Or follow De Morgan. Anything else is wrapped in "!".
    /// </summary>
    public static Expression ReverseConditionUnsimplified(this Expression expression) {
      if(expression == null) return null;
      PrimitiveExpression constant = expression as PrimitiveExpression;
      if(constant != null && constant.PrimitiveType == PrimitiveType.Boolean) {
        return GetBooleanExpression(!(bool)constant.PrimitiveValue);
      }
      ParenthesizedExpression pe = expression as ParenthesizedExpression;
      // Keeps the existing parentheses around the negated inner expression.
      if(pe != null) {
        return WrapToParens(ReverseConditionUnsimplified(pe.Expression));
      }
      LogicalInversion logicalInversion = expression as LogicalInversion;
      if(logicalInversion != null) {
        return RemoveParens(logicalInversion.Expression);
      }
      RelationalOperation relOp = expression as RelationalOperation;
      if(relOp != null) {
        RelationalOperator relationalOperator = ReverseRelationalOperator(relOp.RelationalOperator);
        if(relationalOperator != RelationalOperator.None)
          return new RelationalOperation(relOp.LeftSide, relationalOperator, relOp.RightSide);
      }
      LogicalOperation logOp = expression as LogicalOperation;
      if(logOp != null) {
        LogicalOperator logicalOperator = ReverseLogicalOperator(logOp.LogicalOperator);
        if(logicalOperator != LogicalOperator.None) {
          Expression left = ReverseConditionUnsimplified(logOp.LeftSide);
          Expression right = ReverseConditionUnsimplified(logOp.RightSide);
          // After De Morgan the operator changes; when the enclosing logical operation uses a
          // different operator, the result is parenthesized so it keeps its grouping, e.g. "a &&
          // b" inside "|| c" becomes "(a || b)".
          LogicalOperation parentOp = logOp.GetParent(LanguageElementType.LogicalOperation) as LogicalOperation;
          Expression expr = new LogicalOperation(left, logicalOperator, right);
          if(parentOp == null || parentOp.LogicalOperator == logOp.LogicalOperator)
            return expr;
          return WrapToParens(expr);
        }
      }
      // Parenthesized first, because "!" applied directly would bind only to the condition of the
      // ternary.
      if(expression is ConditionalExpression) {
        return new LogicalInversion(WrapToParens(expression));
      }
      return new LogicalInversion(expression);
    }
    /// <summary>
    /// Only BooleanAnd and BooleanOr map to logical operators; every other type returns null.
    /// </summary>
    public static Expression CreateLogicalOperation(Expression left, BinaryOperatorType logicalOperator, Expression right) {
      if(logicalOperator == BinaryOperatorType.BooleanAnd) {
        return CreateLogicalOperation(left, LogicalOperator.And, right);
      }
      if(logicalOperator == BinaryOperatorType.BooleanOr) {
        return CreateLogicalOperation(left, LogicalOperator.Or, right);
      }
      return null;
    }
    /// <summary>
    /// Binary and conditional operands are parenthesized and so is the whole result, so it nests
    /// safely whatever the operator precedence of the context.
    /// </summary>
    public static Expression CreateLogicalOperation(Expression left, LogicalOperator logicalOperator, Expression right) {
      if(left is BinaryOperatorExpression || left is ConditionalExpression) {
        left = WrapToParens(left);
      }
      if(right is BinaryOperatorExpression || right is ConditionalExpression) {
        right = WrapToParens(right);
      }
      return WrapToParens(new LogicalOperation(left, logicalOperator, right));
    }
    public static bool IsFlowBreakNode(LanguageElement element) {
      return element is Goto || element is Return || element is Throw || element is Break || element is Continue;
    }
    public static bool OnlyLabelsInTheBranch(LanguageElementCollection branch) {
      // An empty branch yields true, because the loop never runs.
      return OnlyLabelsInTheBranch(0, branch.Count - 1, branch);
    }
    public static bool OnlyLabelsInTheBranch(int start, int end, LanguageElementCollection branch) {
      for(int i = start; i <= end; i++) {
        if(!(branch[i] is Label)) return false;
      }
      return true;
    }
    /// <summary>
    /// Matches a plain goto, or an If whose first child is a goto, within the inclusive range
    /// startindex..endindex. Exception block labels are never matched.
    /// </summary>
    public static LanguageElement FindJumpForLabel(Label label, LanguageElementCollection nodes, int startindex, int endindex) {
      if(label is ExceptionBlockLabel) return null;
      for(int i = startindex; i <= endindex; i++) {
        LanguageElement node = nodes[i];
        Goto gt = node as Goto;
        if(gt == null) {
          var statement = node as If;
          if(statement != null) {
            gt = statement.Nodes[0] as Goto;
          }
        }
        if(gt != null && gt.Label == label.Name) {
          return node;
        }
      }
      return null;
    }

    public static LanguageElementCollection GetNodes(LanguageElement element) {
      LanguageElementCollection result = new LanguageElementCollection();
      for(int i = 0; i < element.NodeCount; i++) {
        result.Add(element.Nodes[i] as LanguageElement);
      }
      return result;
    }
    public static LanguageElement SmartClone(LanguageElement element) {
      // With no active context the element is returned uncloned.
      if(Processor == null) return element;
      return Processor.SmartClone(element);
    }
    public static Expression BuildShortCircuitExpression(LanguageElementCollection nodes, Expression expression, InstructionProcessor processor) {
      if(!NodesIsValid(nodes)) return null;
      return ConditionTree.GetConditionSimplified(BuildShortCircuitTree(0, nodes, expression, processor), GetBooleanExpression(true), GetBooleanExpression(false), processor);
    }

    /// <summary>
    /// Order matters: switches first, then loops, try/catch and ifs last, each pass working on the
    /// output of the one before.
    /// </summary>
    public static LanguageElementCollection OptimizeTree(LanguageElementCollection tree, DeclarationCache cache) {
      return OptimizeIfs(OptimizeTryCatch(OptimizeLoops(OptimizeSwitchs(tree, cache), cache), cache), cache);
    }
    /// <summary>
    /// Each call must be paired with EndOptimize; the pushed context applies until then.
    /// </summary>
    public static void BeginOptimize(List<Variable> variables, DeclarationCache cache, Dictionary<Expression, ITypeInfo> elementRefTypeInfo, InstructionProcessor processor) {
      CacheStackItem item = new CacheStackItem(variables, cache, elementRefTypeInfo, processor);
      CacheStack.Push(item);
    }
    public static void EndOptimize() {
      // Throws InvalidOperationException when called without a matching BeginOptimize.
      CacheStack.Pop();
    }

    public static List<Variable> Variables {
      get {
        if(CurrentItem == null) return null;
        return CurrentItem._Variables;
      }
    }
    public static DeclarationCache Cache {
      get {
        if(CurrentItem == null) return null;
        return CurrentItem._Cache;
      }
    }
    public static Dictionary<Expression, ITypeInfo> ElementReferenceTypeInfo {
      get {
        if(CurrentItem == null) return null;
        return CurrentItem._ElementReferenceTypeInfo;
      }
    }
    public static InstructionProcessor Processor {
      get {
        if(CurrentItem == null) return null;
        return CurrentItem._Processor;
      }
    }
  }
}
