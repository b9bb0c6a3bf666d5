using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer {
  /// <remarks>
  /// A visitor the avoids following skippable elements, like semicolons etc.
  /// Usually shouldn't be used directly.
  /// </remarks>
  class SkippableElementVisitor : INextStatementVisitor {
    #region INextStatementVisitor Members

    /// <summary>
    /// Returns information about the next element to follow.
    /// </summary>
    /// <param name="startElement">The first element in the elements chain to follow. Since this is a linked list of elements, this param indicates the first of them.</param>
    /// <param name="visitedElement">The element currently being visited by this visitor (Visitors usually know how to handle only one type of element).</param>
    /// <param name="entryPoint">The location where visitor should start/continue its search. Usually LastResult.NextEntryPoint.</param>
    /// <param name="firstCheck">Indicates whether this is the first time this visitor is called for the 'startElement'</param>
    /// <returns>Information about the next element following this one.</returns>
    public NextStatementResult FindNextStatement(LanguageElement startElement, LanguageElement visitedElement, StatementEntryPoint entryPoint, bool firstCheck) {
      // Each of the element kinds below never executes on its own, so the search passes over it.
      if (visitedElement is Comment) {
        return NextStatementResult.SkipToNextElement();
      }
      if (visitedElement is Const) {
        return NextStatementResult.SkipToNextElement();
      }
      if (visitedElement is Variable) {// Variable declarations without initializers shouldn't be followable
        // A Variable that is not an InitializedValue has no initializer and so runs no code.
        bool variableDeclarationWithoutInitializer = !(visitedElement is InitializedValue);
        if (variableDeclarationWithoutInitializer) {
          return NextStatementResult.SkipToNextElement();
        }
      }
      if (visitedElement is Label) {
        return NextStatementResult.SkipToNextElement();
      }
      var statement = visitedElement as Statement;
      if (statement != null) {
        if (statement.Name == ";") { // Empty statement, sometimes appears in code parsed by .NET 4.0 (in C# 3.0 & Lambda)
          return NextStatementResult.SkipToNextElement();
        }
      }
      // Anything else is left to other visitors.
      return NextStatementResult.CannotProcess();
    }
    #endregion
  }
}
