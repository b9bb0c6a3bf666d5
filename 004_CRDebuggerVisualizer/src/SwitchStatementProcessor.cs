/*
 * Works out which case of a switch statement will run, from the debugger's value of the switch
 * expression, and fades the other cases. ProcessSwitchStatement gets the evaluated switch value.
 * FindMatchingCase evaluates each case label and compares its value text. FindMatchingCodeRange
 * follows empty fall-through cases to the code that will run. GetDeadCaseClassifications fades
 * every case but the match.
 */
using System.Linq;
using System.Collections;
using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer {
  class SwitchStatementProcessor : DebuggerContextProcessorBase {
    public override string Name => "Switch";

    public override DebugContextProcessorResult ProcessContext(ProcessingStage stage, IDebuggerContext context, bool contextChanged, bool scopeChanged) {
      if (stage != ProcessingStage.CurrentStatement)
        return null;
      var switchStatement = context.ActiveElement as Switch;
      if (switchStatement == null)
        return null;
      DebugContextProcessorResult result = null;
      ElementVisualInfo visualInfo = ProcessSwitchStatement(switchStatement, context);
      if (visualInfo != null) {
        result = new DebugContextProcessorResult();
        result.AddElementVisualInfo(visualInfo);
      }
      return result;
    }
    ElementVisualInfo ProcessSwitchStatement(Switch switchStatement, IDebuggerContext context) {
      Expression switchExpression = switchStatement.Expression;
      if (switchExpression == null)
        return null;
      var switchExpressionTree = context.GetKnownTopExpressionTree(switchExpression.Range, SimpleExpressionResultFactory.Instance);
      // Processing stops when the switch value is empty or unevaluated, because cases are matched
      // by comparing value text.
      if (switchExpressionTree == null || !switchExpressionTree.TopNode.IsEvaluated || string.IsNullOrEmpty(switchExpressionTree.TopNode.EvaluatedValue))
        return null;
      ICaseStatementCollection caseStatements = ((ISwitchStatement)switchStatement).CaseStatements;
      if (caseStatements == null || caseStatements.Count == 0)
        return null;
      // When the first case has a clause list, the whole switch returns null here.
      if (caseStatements[0].CaseClauses != null && caseStatements[0].CaseClauses.Clauses != null && caseStatements[0].CaseClauses.Clauses.Count > 0)
        return null;
      bool allCasesAreEvaluated;
      Case matchingCase = FindMatchingCase(context, caseStatements, switchExpressionTree.TopNode.EvaluatedValue, out allCasesAreEvaluated);
      // If no case matched but some label could not be evaluated, the outcome is unknown and
      // nothing is faded. If there is no match and no default case, every case is faded.
      if (matchingCase == null && !allCasesAreEvaluated)
        return null;
      SourceRange matchingCodeRange = FindMatchingCodeRange(matchingCase);
      return new ElementVisualInfo(new LanguageElementLocation(switchStatement), GetDeadCaseClassifications(caseStatements, matchingCase, matchingCodeRange));
    }
    /// <summary>
    /// Returns the first case whose evaluated label text equals the switch value, for example "5"
    /// against "5". The default case is returned only when no label matched and no evaluation came
    /// back unevaluated. Otherwise the result is null.
    /// </summary>
    static Case FindMatchingCase(IDebuggerContext context, ICaseStatementCollection caseStatements, string evaluatedValue, out bool allCasesAreEvaluated) {
      allCasesAreEvaluated = true;
      Case defaultCase = null;
      foreach (object obj in (IEnumerable)caseStatements) {
        Case caseStatement = obj as Case;
        if (caseStatement == null)
          continue;
        if (caseStatement.IsDefault)
          defaultCase = caseStatement;
        else if (caseStatement.Expression != null) {
          IDeclarationCache declarationCache = context.GetDeclarationCache();
          ExpressionTree expressionTree = ExpressionTreeBuilder.BuildExpressionTree(context, caseStatement.Expression, caseStatement.Range, SourceRange.Empty,
              declarationCache, SimpleExpressionResultFactory.Instance, TreeBuilderOptions.TopNodeOnly);
          if (expressionTree == null)
            continue;
          expressionTree.Evaluate(context.StackFrame, context.VSDebugger, declarationCache, EvaluateExpressionReason.CurrentStatementEnter);
          if (!expressionTree.TopNode.IsEvaluated) {
            allCasesAreEvaluated = false;
            continue;
          }
          if (expressionTree.TopNode.EvaluatedValue == evaluatedValue)
            return caseStatement;
        }
      }
      return allCasesAreEvaluated ? defaultCase : null;
    }

    SourceRange FindMatchingCodeRange(Case caseStatement) {
      // A case with no statements falls through, so the code that runs is the block of the next
      // non-empty case. For case 1: case 2: { ... } with 1 matching, the range is case 2's block.
      while (caseStatement != null && caseStatement.NodeCount == 0)
        caseStatement = FindNextCase(caseStatement);
      if (caseStatement == null)
        return SourceRange.Empty;
      return caseStatement.BlockRange;
    }
    Case FindNextCase(LanguageElement caseStatement) {
      if (caseStatement == null)
        return null;
      // Siblings that are not Case elements are skipped recursively. The result is null at the end
      // of the siblings.
      LanguageElement sibling = caseStatement.NextSibling;
      Case nextCase = sibling as Case;
      if (nextCase == null)
        return FindNextCase(sibling);
      return nextCase;
    }
    TextClassification[] GetDeadCaseClassifications(ICaseStatementCollection caseStatements, Case matchingCase, SourceRange matchingCodeRange) {
      return caseStatements.OfType<Case>().Where(c => c != matchingCase).
        Select(c => new DeadCodeTextClassification(GetDeadCodeRange(c, matchingCodeRange))).ToArray();
    }
    SourceRange GetDeadCodeRange(Case deadCase, SourceRange matchingCodeRange) {
      // A dead case that holds the running code, such as a fall-through target, is faded only from
      // its start to the start of that code. This leaves its body visible.
      if (deadCase.Range.Contains(matchingCodeRange))
        return new SourceRange(deadCase.Range.Start, matchingCodeRange.Start);
      return deadCase.Range;
    }
  }
}
