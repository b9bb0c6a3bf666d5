namespace DevExpress.CodeRush.Core.Replacement {
  /// <summary>
  /// Detect comes last; AlwaysInsert is the default. The other names are the ones the
  /// refactorings use for the same three choices: a terminator always written (AppendLineTerminator,
  /// WithNewStatement), never written (None, SpaceIfNeeded: the text stays on its line) or written
  /// where the text around needs it (the others).
  /// </summary>
  public enum LineTerminatorOptions {
    AlwaysInsert,
    NeverInsert,
    Detect,
    AppendLineTerminator = AlwaysInsert,
    WithNewStatement = AlwaysInsert,
    None = NeverInsert,
    SpaceIfNeeded = NeverInsert,
    NewlineIfNeeded = Detect,
    IndentFirstLine = Detect,
    RemoveIndentOnFirstLine = Detect,
    PrecededWithEmptyLineGetIndent = Detect
  }
}
