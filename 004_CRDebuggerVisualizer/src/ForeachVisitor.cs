/*
 * Walks a foreach loop through StatementEntryPoint stages and returns the next position to follow:
 * the statement start, the collection expression, the in keyword, the loop variable, the braces
 * and the first body statement. Stages with nothing to show (no braces or an empty body) rewrite
 * entryPoint inside the while loop and fall through to later stages in the same call. The in
 * keyword has no element of its own. Its position is found by searching the document text between
 * the loop variable and the expression, then mapping the match back to a source point. Matches
 * that fall inside one of the statement's detail nodes are rejected.
 */
using System;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;

namespace CR_DebuggerVisualizer {
  class ForeachVisitor : INextStatementVisitor {
    #region INextStatementVisitor Members

    /// <summary>
    /// Search the actual statements in a "foreach" iteration loop.
    /// </summary>
    /// <param name="startElement">The element at which the visit started</param>
    /// <param name="visitedElement">The element to visit</param>
    /// <param name="entryPoint">The location to start visiting</param>
    /// <param name="firstCheck">Indicates whether this is the first time this visitor is called for the 'startElement'</param>
    /// <returns>Information about the next point to visit and an indication of whether an actual statement was found or not</returns>
    public NextStatementResult FindNextStatement(LanguageElement startElement, LanguageElement visitedElement, StatementEntryPoint entryPoint, bool firstCheck) {
      // Any other element type is left to other visitors through CannotProcess.
      ForEach foreachStatement = visitedElement as ForEach;
      if(foreachStatement == null) {
        return NextStatementResult.CannotProcess();
      }
      while(true) {
        if(entryPoint == StatementEntryPoint.Keyword) {
          return NextStatementResult.Found(foreachStatement, foreachStatement.Range.Start);
        }
        // After the keyword comes the collection expression, reported at its own start.
        if(entryPoint == StatementEntryPoint.Initializer) {
          return NextStatementResult.Found(foreachStatement.Expression, foreachStatement.Expression.Range.Start);
        }
        // Both Initializer2 and CloseBrace lead to the in keyword, so the end of every pass
        // through the body comes back to it.
        if(entryPoint == StatementEntryPoint.Initializer2 || entryPoint == StatementEntryPoint.CloseBrace) {
          SourcePoint searchFrom = foreachStatement.LoopVariable.Range.End;
          SourcePoint searchTo = foreachStatement.Expression.Range.Start;
          // The text runs from the end of the loop variable to the start of the expression. For
          // foreach(var x in items), this is the text between x and items.
          string textBetweenLoopVariableAndExpression = foreachStatement.Document.GetText(new SourceRange(searchFrom, searchTo));
          SourcePoint inKeywordStart = FindStartSourcePointOfInKeyword(foreachStatement, textBetweenLoopVariableAndExpression, "in");
          // If every match lies inside a detail node, or there is none at all, Unknown stops the
          // walk.
          if(inKeywordStart.IsEmpty) {
            return NextStatementResult.Unknown();
          }
          return NextStatementResult.Found(foreachStatement, inKeywordStart);
        }

        if(entryPoint == StatementEntryPoint.FailedCondition) {
          return NextStatementResult.SkipToNextElement();
        }
        if(entryPoint == StatementEntryPoint.UnknownCondition) {
          return NextStatementResult.Unknown();
        }
        // A passed condition stops at the loop variable. The Variable entry then goes on to the
        // braces and the body.
        if(entryPoint == StatementEntryPoint.PassedCondition) {
          return NextStatementResult.Found(foreachStatement.LoopVariable, foreachStatement.LoopVariable.Range.Start);
        }
        if(entryPoint == StatementEntryPoint.Variable) {
          // An empty BlockStart means the body has no braces, so the walk goes straight to the
          // body's first statement.
          if(!foreachStatement.BlockStart.IsEmpty) {
            return NextStatementResult.Found(foreachStatement, foreachStatement.BlockStart.Start);
          }
          else {
            entryPoint = StatementEntryPoint.OpenBrace;
          }
        }
        if(entryPoint == StatementEntryPoint.OpenBrace) {
          if(foreachStatement.FirstChild != null) {
            // SkipTo hands the first body statement to the caller with the PreviousStatement entry
            // point.
            return NextStatementResult.SkipTo(foreachStatement.FirstChild);
          }
          else {
            entryPoint = StatementEntryPoint.LastChild;
          }
        }
        if(entryPoint == StatementEntryPoint.LastChild) {
          // The closing brace is a stop of its own. Without braces, the walk goes straight on to
          // CloseBrace and back to the in keyword.
          if(!foreachStatement.BlockEnd.IsEmpty) {
            return NextStatementResult.Found(foreachStatement, foreachStatement.BlockEnd.Start);
          }
          else {
            entryPoint = StatementEntryPoint.CloseBrace;
          }
        }
      }
    }
    #endregion
    
    /// <summary>
    /// Returns SourcePoint.Empty when no acceptable match exists. The search ignores case, so "In"
    /// or "IN" also match.
    /// </summary>
    private SourcePoint FindStartSourcePointOfInKeyword(ForEach forEachStatement, String textBetweenLoopVariableAndExpression, string inKeyword) {
      var searchFrom = textBetweenLoopVariableAndExpression;
      SourcePoint result = SourcePoint.Empty;
      int searchOffset = 0;
      int foundInKeywordIndex = -1;
      do {
        // searchOffset begins at 0 and moves past each rejected match, so each pass looks at the
        // next occurrence.
        foundInKeywordIndex = searchFrom.IndexOf(inKeyword, searchOffset, StringComparison.InvariantCultureIgnoreCase);
        if(foundInKeywordIndex == -1) {
          // continue jumps to the loop condition. Since foundInKeywordIndex is -1 there, the
          // search ends with result still empty.
          continue;
        }
        // The text before the match gives the match's line count and end position relative to the
        // start of the searched text.
        var textBetweenBeginAndInKeyword = searchFrom.Substring(0, foundInKeywordIndex);
        int lineCount = CodeRush.StrUtil.CountLines(textBetweenBeginAndInKeyword);
        SourcePoint endPoint = CodeRush.StrUtil.GetLineEndPoint(textBetweenBeginAndInKeyword, lineCount);
        SourceRange loopVariableRange = forEachStatement.LoopVariable.Range;
        // Shifts the loop variable's end by the match's line and column within the searched text,
        // less one on each.
        result = loopVariableRange.End.OffsetPoint(endPoint.Line - 1, endPoint.Offset - 1);
        // When the match lies on a later line, its column no longer counts from the loop
        // variable's end, so the offset is set directly from endPoint.
        if(lineCount > 1) {
          result.SetOffset(endPoint.Offset);
        }
        // A match inside a detail node does not belong to the keyword, so it is discarded and the
        // search resumes just after it.
        if(ContainsSourcePoint(forEachStatement.DetailNodes, result)) {
          result = SourcePoint.Empty;
          searchOffset = foundInKeywordIndex + inKeyword.Length;
        }
      } while(foundInKeywordIndex != -1 && result.IsEmpty);
      return result;
    }


    /// <summary>
    /// True when any detail node's range contains the point. An empty list gives false.
    /// </summary>
    private bool ContainsSourcePoint(NodeList detailNodes, SourcePoint point) {
      foreach(LanguageElement element in detailNodes) {
        if(element.Range.Contains(point))
          return true;
      }
      return false;
      
    }
  }
}
