/*
 * Marks the lines of read-only code the debugger stops in, giving each line one visual info per
 * scope. _ProcessedLines remembers the lines already marked. A scope change clears it, so the
 * lines are marked again.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer {
  class ReadOnlyCodeProcessor : DebuggerContextProcessorBase {
    List<int> _ProcessedLines = new List<int>();
    public override string Name => "Read Only Code";

    public override DebugContextProcessorResult ProcessContext(ProcessingStage stage, IDebuggerContext context, bool contextChanged, bool scopeChanged) {
      if (stage != ProcessingStage.CurrentStatement)
        return null;
      // Nothing is recomputed when neither the context nor the scope has changed.
      if (!contextChanged && !scopeChanged)
        return null;
      if (scopeChanged)
        _ProcessedLines.Clear();
      LanguageElement activeElement = context.ActiveElement;
      if (activeElement == null)
        return null;
      if (!activeElement.IsInReadOnlyCode())
        return null;
      var statementRange = context.StatementRange;
      if (statementRange.IsEmpty)
        return null;
      var newLines = new List<int>((int)statementRange.LineCount);
      for (int i = statementRange.Start.Line; i <= statementRange.End.Line; i++) {
        if (!_ProcessedLines.Contains(i))
          newLines.Add(i);
      }
      if (newLines.Count == 0)
        return null;
      var result = new DebugContextProcessorResult();
      foreach (var i in newLines)
        result.AddElementVisualInfo(VisualInfoFactory.CreateReadOnlyCodeVisualInfo(new WholeLineLocation(i, context.TextDocument), context.TextDocument));
      _ProcessedLines.AddRange(newLines);
      return result;
    }
  }
}
