using System;
using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer {
  /// <summary>
  /// Walks an "if" statement: the keyword, the true branch, then the else branch or the code after
  /// the statement.
  /// </summary>
  public class IfVisitor : INextStatementVisitor {
    #region INextStatementVisitor Members

    /// <summary>
    /// Search the actual statements in an "if" condition.
    /// </summary>
    /// <param name="startElement">The element at which the visit started</param>
    /// <param name="visitedElement">The element to visit</param>
    /// <param name="entryPoint">The location to start visiting</param>
    /// <param name="firstCheck">Indicates whether this is the first time this visitor is called for the 'startElement', this parameter should not be used in this visitor.</param>
    /// <returns>Information about the next point to visit and an indication of whether an actual statement was found or not</returns>
    public NextStatementResult FindNextStatement(LanguageElement startElement, LanguageElement visitedElement, StatementEntryPoint entryPoint, bool firstCheck) {
      If ifStatement = visitedElement as If;
      if (ifStatement == null) {
        return NextStatementResult.CannotProcess();
      }

      if (entryPoint == StatementEntryPoint.Keyword) {
        return NextStatementResult.Found(ifStatement, ifStatement.Range.Start);
      }
      if (entryPoint == StatementEntryPoint.PassedCondition) {
        if (!ifStatement.BlockStart.IsEmpty) {
          return NextStatementResult.Found(ifStatement, ifStatement.BlockStart.Start);
        }
        else
          entryPoint = StatementEntryPoint.OpenBrace;
      }
      if (entryPoint == StatementEntryPoint.OpenBrace) {
        if (ifStatement.FirstChild != null) {
          return NextStatementResult.SkipTo(ifStatement.FirstChild);
        }
        else
          entryPoint = StatementEntryPoint.LastChild;
      }
      if (entryPoint == StatementEntryPoint.LastChild) {
        if (!ifStatement.BlockEnd.IsEmpty) {
          return NextStatementResult.Found(ifStatement, ifStatement.BlockEnd.Start);
        }
        else
          entryPoint = StatementEntryPoint.CloseBrace;
      }
      // A false condition goes to the else branch if present, otherwise past the whole statement.
      if (entryPoint == StatementEntryPoint.FailedCondition) {
        if (ifStatement.HasElseStatement)
          return NextStatementResult.SkipTo(ifStatement.ElseStatement);
        else {
          // find next element
          return NextStatementResult.SkipToNextElement();
        }
      }
      // Leaving the true branch must still pass over the else branch, so it is entered at its
      // close brace rather than searched.
      if(entryPoint == StatementEntryPoint.CloseBrace) {
        if(ifStatement.HasElseStatement)
          return NextStatementResult.SkipTo(ifStatement.ElseStatement, StatementEntryPoint.CloseBrace);
      }


      // Any other entry point continues with the element after the statement.
      return NextStatementResult.SkipToNextElement();

    }
    #endregion
  }
}
