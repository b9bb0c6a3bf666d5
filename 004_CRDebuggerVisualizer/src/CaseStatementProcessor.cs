/*
 * Shows whether the case the debugger has stopped on matches the value of its enclosing switch
 * expression, and fades the code that will not run. ProcessContext acts only at the
 * current-statement stage, and only for a Case inside a Switch that has an expression.
 * ProcessCaseStatement handles only cases written as clause lists. FindMatchingClause tests those
 * clauses in order through CheckExpression, which builds and evaluates one relational expression
 * for each comparison.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer {
  class CaseStatementProcessor : DebuggerContextProcessorBase {
    public override string Name => "Case";

    public override DebugContextProcessorResult ProcessContext(ProcessingStage stage, IDebuggerContext context, bool contextChanged, bool scopeChanged) {
      if (stage != ProcessingStage.CurrentStatement)
        return null;
      var caseStatement = context.ActiveElement as Case;
      if (caseStatement == null)
        return null;
      var switchStatement = caseStatement.Parent as Switch;
      if (switchStatement == null || switchStatement.Expression == null)
        return null;
      ElementVisualInfo visualInfo = ProcessCaseStatement(caseStatement, switchStatement, context);
      DebugContextProcessorResult result = null;
      if (visualInfo != null) {
        result = new DebugContextProcessorResult();
        result.AddElementVisualInfo(visualInfo);
      }
      return result;
    }

    ElementVisualInfo ProcessCaseStatement(Case caseStatement, Switch switchStatement, IDebuggerContext context) {
      // Cases with a single plain expression are left out here, so only clause lists go on to the
      // tests below.
      if (caseStatement.Expression != null)
        return null;
      // The true or false adornment is anchored at the end of the last clause. This point is
      // SourcePoint.Empty when the case has no clauses.
      SourcePoint lastClauseEnd = GetLastClauseEnd(caseStatement);
      SourceRange codeStart = caseStatement.HasDelimitedBlock ? caseStatement.BlockStart : SourceRange.Empty;
      SourceRange codeEnd = caseStatement.HasDelimitedBlock ? caseStatement.BlockEnd : SourceRange.Empty;
      SourcePoint caseGatewayCall = caseStatement.FirstNode != null ? caseStatement.FirstNode.Range.Start : SourcePoint.Empty;
      // When there is a second detail node, its start is passed as the condition position of the
      // adornment.
      SourcePoint caseGatewayCallCondition = caseStatement.DetailNodeCount > 1 ? ((LanguageElement)caseStatement.DetailNodes[1]).Range.Start : SourcePoint.Empty;
      CaseClause matchingClause;
      bool allClausesEvaluated;
      FindMatchingClause(context, caseStatement, switchStatement, out matchingClause, out allClausesEvaluated);
      // There are three outcomes. A match gives true and fades the later cases. No match with
      // every clause evaluated gives false and fades this case's body. No match with any clause
      // still unknown gives null, since the case might still match.
      if (matchingClause == null) {
        return allClausesEvaluated
          ? new ElementVisualInfo(new LanguageElementLocation(caseStatement), GetBooleanConditionAdornment(false, lastClauseEnd, codeStart, codeEnd, caseGatewayCall, caseGatewayCallCondition), GetDeadClassificationForCaseCode(caseStatement))
          : null;
      }
      else {
        return new ElementVisualInfo(new LanguageElementLocation(caseStatement), GetBooleanConditionAdornment(true, lastClauseEnd, codeStart, codeEnd, caseGatewayCall, caseGatewayCallCondition), GetDeadClassificationForFollowingCases(caseStatement));
      }
    }

    /// <summary>
    /// Clauses are tried in source order, and the first one that evaluates true wins.
    /// allClausesEvaluated stays true only if every clause gave a definite boolean. A default case
    /// sets it to false, so a default case never gets an adornment. Example: the value 7 against
    /// the clauses 1 To 5 and Is &gt; 6 tests 7 &gt;= 1 (true) and 7 &lt;= 5 (false), then 7 &gt; 6
    /// (true), and returns the second clause.
    /// </summary>
    static void FindMatchingClause(IDebuggerContext context, Case caseStatement, Switch switchStatement, out CaseClause matchingClause, out bool allClausesEvaluated) {
      allClausesEvaluated = true;
      matchingClause = null;
      if (caseStatement.IsDefault) {
        allClausesEvaluated = false;
        return;
      }
      if (caseStatement.CaseClauses != null && caseStatement.CaseClauses.Clauses != null) {
        foreach (CaseClause clause in caseStatement.CaseClauses.Clauses) {
          if (clause.IsRangeCheckClause) {
            // A range clause needs both bounds. If either comparison is unknown, the clause counts
            // as unevaluated and the loop moves on to the next clause.
            bool? first = CheckExpression(context, clause.Range, switchStatement.Expression, RelationalOperator.GreaterOrEqual, clause.StartExpression);
            if (!first.HasValue) {
              allClausesEvaluated = false;
              continue;
            }
            bool? second = CheckExpression(context, clause.Range, switchStatement.Expression, RelationalOperator.LessOrEqual, clause.EndExpression);
            if (!second.HasValue) {
              allClausesEvaluated = false;
              continue;
            }
            if (first.Value && second.Value) {
              matchingClause = clause;
              return;
            }
          }
          else {
            if (clause.IsComparisonClause) {
              RelationalOperator comparisonOperator = GetRelationalOperator(clause.ComparisonOperator);
              // Operator text that GetRelationalOperator does not recognise cannot be evaluated.
              // The set is therefore marked incomplete instead of being treated as a non-match.
              if (comparisonOperator == RelationalOperator.None) {
                allClausesEvaluated = false;
                continue;
              }
              bool? matchingComparison = CheckExpression(context, clause.Range, switchStatement.Expression, comparisonOperator, clause.StartExpression);
              if (!matchingComparison.HasValue) {
                allClausesEvaluated = false;
                continue;
              }
              if (matchingComparison.Value) {
                matchingClause = clause;
                return;
              }
            }
            else {
              bool? comparisonResult = CheckExpression(context, clause.Range, switchStatement.Expression, RelationalOperator.Equality, clause.StartExpression);
              if (!comparisonResult.HasValue) {
                allClausesEvaluated = false;
              }
              else {
                if (comparisonResult.Value) {
                  matchingClause = clause;
                  return;
                }
              }
            }
          }
        }
      }
      matchingClause = null;
    }
    /// <summary>
    /// Returns true or false when the comparison evaluates to a boolean. Returns null when the tree
    /// cannot be built, the top node is not evaluated, or the value is not a boolean. Only the top
    /// node is built, within the clause's range.
    /// </summary>
    static bool? CheckExpression(IDebuggerContext context, SourceRange clauseRange, Expression leftSide, RelationalOperator relationalOperator, Expression rightSide) {
      RelationalOperation relationalOperation = ElementBuilderFactory.CreateElementBuilder().BuildRelationalOperation(
          (Expression)leftSide.Clone(), relationalOperator, rightSide);
      ExpressionTree expressionTree = ExpressionTreeBuilder.BuildExpressionTree(context, relationalOperation,
          clauseRange, SourceRange.Empty, context.GetDeclarationCache(), SimpleExpressionResultFactory.Instance, TreeBuilderOptions.TopNodeOnly);
      if (expressionTree == null)
        return null;
      expressionTree.Evaluate(context.StackFrame, context.VSDebugger, context.GetDeclarationCache(), EvaluateExpressionReason.CurrentStatementEnter);

      var node = expressionTree.TopNode;
      if (!node.IsEvaluated)
        return null;
      if (node.IsBooleanTrueValue)
        return true;
      else if (node.IsBooleanFalseValue)
        return false;
      return null;
    }
    /// <summary>
    /// Maps the comparison text to an operator: = gives equality and &lt;&gt; gives inequality. Any
    /// other text gives None.
    /// </summary>
    static RelationalOperator GetRelationalOperator(string comparisonOperator) {
      switch (comparisonOperator) {
        case ">=": return RelationalOperator.GreaterOrEqual;
        case ">": return RelationalOperator.GreaterThan;
        case "<=": return RelationalOperator.LessOrEqual;
        case "<": return RelationalOperator.LessThan;
        case "<>": return RelationalOperator.Inequality;
        case "=": return RelationalOperator.Equality;
        default: return RelationalOperator.None;
      }
    }
    SourcePoint GetLastClauseEnd(Case caseStatement) {
      if (caseStatement.CaseClauses == null || caseStatement.CaseClauses.Clauses == null || caseStatement.CaseClauses.Clauses.Count == 0)
        return SourcePoint.Empty;
      return ((CaseClause)caseStatement.CaseClauses.Clauses[caseStatement.CaseClauses.Clauses.Count - 1]).Range.End;
    }

    /// <summary>
    /// Returns null when the case has an empty block, because there is nothing to fade.
    /// </summary>
    TextClassification GetDeadClassificationForCaseCode(Case caseStatement) {
      if (caseStatement.BlockRange.IsEmpty)
        return null;
      return new DeadCodeTextClassification(caseStatement.BlockRange);
    }

    /// <summary>
    /// Fades everything from the next sibling to the last sibling as one range. When the matching
    /// case is the last one, NextSibling is null and nothing is faded.
    /// </summary>
    TextClassification GetDeadClassificationForFollowingCases(Case caseStatement) {
      LanguageElement firstCase = caseStatement.NextSibling;
      LanguageElement lastCase = caseStatement.LastSibling;
      if (firstCase == null || lastCase == null)
        return null;
      return new DeadCodeTextClassification(new SourceRange(firstCase.Range.Start, lastCase.Range.End));
    }
  }
}
