using System;
using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer {
  /// <summary>
  /// Used as default visitor, it follows any currently visited element until it reaches an element with children or it cannot continue (reached the end of code).
  /// </summary>
  public class SimpleStatementVisitor : INextStatementVisitor {
    /// <summary>
    /// Returns information about the next element to follow.
    /// </summary>
    /// <param name="startElement">The first element in the elements chain to follow. Since this is a linked list of elements, this param indicates the first of them.</param>
    /// <param name="visitedElement">The element currently being visited by this visitor (Visitors usually know how to handle only one type of element).</param>
    /// <param name="entryPoint">The location where visitor should start/continue its search. Usually LastResult.NextEntryPoint.</param>
    /// <param name="firstCheck">Indicates whether this is the first time this visitor is called for the 'startElement'</param>
    /// <returns>Information about the next element following this one.</returns>
    public NextStatementResult FindNextStatement(LanguageElement startElement, LanguageElement visitedElement, StatementEntryPoint entryPoint, bool firstCheck) {
      // On the first check the start element itself is the current statement, so the search moves
      // past it.
      if(firstCheck) {
        // Skip in the first check
        return NextStatementResult.SkipToNextElement();
      }
      if(visitedElement == null) {
        return NextStatementResult.CannotProcess();
      }
      // Any later element becomes the next statement at its start position.
      return NextStatementResult.Found(visitedElement, visitedElement.Range.Start);
    }
  }
}
