/*
 * Walks a for loop through StatementEntryPoint stages and returns the next position to follow, in
 * the loop's running order: first initializer, condition, opening brace, first body statement,
 * closing brace, first incrementor, then the condition again. A stage that has nothing to show (no
 * initializer, no condition, no braces, empty body, no incrementors) rewrites entryPoint to the
 * next stage inside the while loop, so one call may pass through several stages. The two fields
 * keep the loop and start element seen at the last Keyword entry. The Incrementor stage compares
 * against them to stop the walk from going round the same loop again.
 */
using System;
using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer {
  class ForVisitor : INextStatementVisitor {
    /// <summary>
    /// Set only on a Keyword entry. At the Incrementor stage a match on both values means the walk
    /// has come back to the loop it began from, for the same start element.
    /// </summary>
    private For lastVisitedLoop;
    private LanguageElement lastStartElement;

    #region INextStatementVisitor Members
    /// <summary>
    /// Search the actual statements in a "for" iteration loop.
    /// </summary>
    /// <param name="startElement">The element at which the visit started</param>
    /// <param name="visitedElement">The element to visit</param>
    /// <param name="entryPoint">The location to start visiting</param>
    /// <param name="firstCheck">Indicates whether this is the first time this visitor is called for the 'startElement'</param>
    /// <returns>Information about the next point to visit and an indication of whether an actual statement was found or not</returns>
    public NextStatementResult FindNextStatement(LanguageElement startElement, LanguageElement visitedElement, StatementEntryPoint entryPoint, bool firstCheck) {
      For forStatement = visitedElement as For;
      if(forStatement == null) {
        return NextStatementResult.CannotProcess();
      }
      // Recording only on Keyword means later entries into this loop, such as after its closing
      // brace, are checked against the pair from the first entry.
      if(entryPoint == StatementEntryPoint.Keyword) {
        lastStartElement = startElement;
        lastVisitedLoop = forStatement;
      }
      // Lets a stage that finds nothing fall through to later stages within one call, instead of
      // returning to the caller for each empty part.
      while(true) {
        if(entryPoint == StatementEntryPoint.Keyword) {
          // With initializers, the first one is the next stop. For example, in for(int i = 0; i <
          // n; i++) the point is the start of i = 0.
          if(forStatement.Initializers != null && forStatement.Initializers.Count > 0) {
            return NextStatementResult.Found(forStatement.Initializers[0], forStatement.Initializers[0].Range.Start);
          }
          else {
            entryPoint = StatementEntryPoint.Initializer;
          }
        }
        if(entryPoint == StatementEntryPoint.Initializer) {
          if(forStatement.Condition != null) {
            return NextStatementResult.Found(forStatement.Condition, forStatement.Condition.Range.Start);
          }
          else {
            entryPoint = StatementEntryPoint.PassedCondition;
          }
        }
        // A failed condition leaves the loop, so the caller moves on to the element after it. An
        // unknown condition gives Unknown, so this path is not followed.
        if(entryPoint == StatementEntryPoint.FailedCondition) {
          return NextStatementResult.SkipToNextElement();
        }
        if(entryPoint == StatementEntryPoint.UnknownCondition) {
          return NextStatementResult.Unknown();
        }
        if(entryPoint == StatementEntryPoint.PassedCondition) {
          // BlockStart is the opening brace. When it is empty (a body without braces), the walk
          // goes straight to the body's first statement.
          if(!forStatement.BlockStart.IsEmpty) {
            return NextStatementResult.Found(forStatement, forStatement.BlockStart.Start);
          }
          else {
            entryPoint = StatementEntryPoint.OpenBrace;
          }
        }
        if(entryPoint == StatementEntryPoint.OpenBrace) {
          // SkipTo gives the first body statement to the caller with the PreviousStatement entry
          // point. The visitor for that statement then carries the walk through the body.
          if(forStatement.FirstChild != null) {
            return NextStatementResult.SkipTo(forStatement.FirstChild);
          }
          else {
            entryPoint = StatementEntryPoint.LastChild;
          }
        }
        if(entryPoint == StatementEntryPoint.LastChild) {
          // The closing brace is reported as a stop of its own, before any incrementor.
          if(!forStatement.BlockEnd.IsEmpty) {
            return NextStatementResult.Found(forStatement, forStatement.BlockEnd.Start);
          }
          else {
            entryPoint = StatementEntryPoint.CloseBrace;
          }
        }
        if(entryPoint == StatementEntryPoint.CloseBrace) {
          // The point is the start of the first incrementor, but the element returned is the loop
          // itself, not the incrementor.
          if(forStatement.Incrementors != null && forStatement.Incrementors.Count > 0) {
            return NextStatementResult.Found(forStatement, forStatement.Incrementors[0].Range.Start);
          }
          else {
            entryPoint = StatementEntryPoint.Incrementor;
          }
        }
        if(entryPoint == StatementEntryPoint.Incrementor) {
          // Arriving here again for the same loop and start element means a full pass has been
          // walked. Unknown ends the walk rather than reporting the condition once more.
          if(lastVisitedLoop == forStatement && lastStartElement == startElement) {
            // Preventing cyclic visiting
            return NextStatementResult.Unknown();
          }
          // Otherwise the condition is the next stop. With no condition, as in for(;;), the loop
          // is treated as having passed it and goes back to the body.
          if(forStatement.Condition != null) {
            return NextStatementResult.Found(forStatement.Condition, forStatement.Condition.Range.Start);
          }
          else {
            entryPoint = StatementEntryPoint.PassedCondition;
          }
        }
      }
    }
    #endregion
  }
}
