/*
 * Annotates a catch clause the debugger has entered. It shows the current exception's details,
 * marks an exception filter as true or false, and fades catch clauses that are not taking this
 * exception. ProcessContext evaluates the exception info and the filter. GetFilterIconAdornment
 * and GetDeadCodeClassifications then turn the filter result into one adornment and up to two
 * faded ranges. A catch without a filter is treated like a filter that is true. A filter whose
 * value is unknown gets no adornment and fades only the earlier catches.
 */
using System.Linq;
using CR_DebuggerVisualizer.Options;
using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer {
  class CatchStatementProcessor : DebuggerContextProcessorBase {
    public override string Name => "Catch";

    public override DebugContextProcessorResult ProcessContext(ProcessingStage stage, IDebuggerContext context, bool contextChanged, bool scopeChanged) {
      if (stage != ProcessingStage.CurrentStatement)
        return null;
      var catchStatement = context.ActiveElement as Catch;
      if (catchStatement == null)
        return null;
      // Nothing is shown while the current statement's range contains the block's end.
      if (context.StatementRange.Contains(catchStatement.BlockEnd))
        return null;
      if (stage == ProcessingStage.CurrentStatement) {
        DebugExceptionInfo debugExceptionInfo = context.GetExceptionInfo();
        if (debugExceptionInfo == null)
          return null;
        var result = new DebugContextProcessorResult();
        debugExceptionInfo.Evaluate(context.StackFrame, context.VSDebugger, context.GetDeclarationCache(), EvaluateExpressionReason.CurrentStatementEnter);
        debugExceptionInfo.CreateVisualInfo();
        result.AddElementVisualInfo(debugExceptionInfo.VisualInfo);
        // The value starts as true, so a catch without a filter behaves like one whose filter
        // passes. IsBooleanConditionSatisfied can make it null when the filter cannot be
        // evaluated.
        bool? filterConditionValue = true;
        Expression filter = catchStatement.Condition as Expression;
        if (filter != null)
          filterConditionValue = IsBooleanConditionSatisfied(context, filter);
        ElementVisualInfo visualInfo = new ElementVisualInfo(new LanguageElementLocation(catchStatement), GetFilterIconAdornment(catchStatement, filterConditionValue), GetDeadCodeClassifications(catchStatement, filterConditionValue));
        result.AddElementVisualInfo(visualInfo);
        return result;
      }
      return null;
    }

    IAdornmentFactory GetFilterIconAdornment(Catch catchStatement, bool? filterConditionValue) {
      if (catchStatement.Condition == null || !filterConditionValue.HasValue)
        return null;
      SourcePoint catchGatewayCall = catchStatement.FirstNode != null ? catchStatement.FirstNode.Range.Start : SourcePoint.Empty;
      SourcePoint catchGatewayCondition = catchStatement.DetailNodeCount > 1 ? ((LanguageElement)catchStatement.DetailNodes[1]).Range.Start : SourcePoint.Empty;
      // The adornment is anchored after whichever ends later: the filter or the exception
      // variable.
      SourcePoint conditionEnd = GetConditionEnd(catchStatement);
      return GetBooleanConditionAdornment(filterConditionValue.Value, conditionEnd, catchStatement.BlockStart, catchStatement.BlockEnd, catchGatewayCall, catchGatewayCondition);
    }
    SourcePoint GetConditionEnd(Catch catchStatement) {
      SourcePoint conditionEnd = SourcePoint.Empty;
      if (catchStatement.Condition != null) {
        if (catchStatement.Condition.Range.EndsAfter(conditionEnd))
          conditionEnd = catchStatement.Condition.Range.End;
      }
      if (catchStatement.ExceptionVariable != null) {
        if (catchStatement.ExceptionVariable.Range.EndsAfter(conditionEnd))
          conditionEnd = catchStatement.ExceptionVariable.Range.End;
      }
      return conditionEnd;
    }
    /// <summary>
    /// Returns one or two classifications, or null when neither applies.
    /// </summary>
    TextClassification[] GetDeadCodeClassifications(Catch catchStatement, bool? filterConditionValue) {
      TextClassification deadClauseClassification = GetPreviousCatchDeadBranchClassification(catchStatement);
      // An unknown filter value fades nothing in the current clause.
      TextClassification currentClauseClassification = filterConditionValue.HasValue ? GetCurrentCatchDeadBranchClassification(filterConditionValue.Value, catchStatement) : null;
      if (deadClauseClassification != null && currentClauseClassification != null)
        return new TextClassification[] { deadClauseClassification, currentClauseClassification };
      if (deadClauseClassification != null)
        return new TextClassification[] { deadClauseClassification };
      if (currentClauseClassification != null)
        return new TextClassification[] { currentClauseClassification };
      return null;
    }
    TextClassification GetPreviousCatchDeadBranchClassification(Catch catchStatement) {
      if (!DebuggerVisualizerOptions.Current.FadeOutOtherCodePaths)
        return null;
      SourcePoint firstLinePoint = SourcePoint.Empty;
      SourcePoint lastLinePoint = SourcePoint.Empty;
      // Walks back over adjacent catch clauses only. The nearest one sets the end of the range and
      // the farthest one sets its start. Example: with catches A, B and C, and C active, the faded
      // range runs from A's start to B's end.
      for (Catch current = catchStatement.PreviousCodeSibling as Catch; current != null; current = current.PreviousCodeSibling as Catch) {
        if (lastLinePoint.IsEmpty)
          lastLinePoint = current.Range.End;
        firstLinePoint = current.Range.Start;
      }
      if (!firstLinePoint.IsEmpty && !lastLinePoint.IsEmpty)
        return new DeadCodeTextClassification(new SourceRange(firstLinePoint, lastLinePoint));
      return null;
    }
    TextClassification GetCurrentCatchDeadBranchClassification(bool filterResult, Catch catchStatement) {
      if (!DebuggerVisualizerOptions.Current.FadeOutOtherCodePaths)
        return null;
      // When the filter passes, the following catches are faded. When it fails, this catch's own
      // block is faded instead.
      if (filterResult) {
        SourcePoint firstLinePoint = SourcePoint.Empty;
        SourcePoint lastLinePoint = SourcePoint.Empty;
        // Walks forward with the roles reversed: the nearest next catch gives the start, and the
        // last one gives the end.
        for (Catch current = catchStatement.NextCodeSibling as Catch; current != null; current = current.NextCodeSibling as Catch) {
          if (firstLinePoint.IsEmpty)
            firstLinePoint = current.Range.Start;
          lastLinePoint = current.Range.End;
        }
        if (!firstLinePoint.IsEmpty && !lastLinePoint.IsEmpty)
          return new DeadCodeTextClassification(new SourceRange(firstLinePoint, lastLinePoint));
      }
      else {
        return new DeadCodeTextClassification(catchStatement.BlockRange);
      }
      return null;
    }
  }
}
