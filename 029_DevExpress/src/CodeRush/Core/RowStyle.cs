namespace DevExpress.CodeRush.Core {
  /// <summary>
  /// RowStyle values are used to specify the appearance of the row.
  /// </summary>
  public enum RowStyle {
    /// <summary>
    /// The conventional style is applied.
    /// </summary>
    Normal,

    /// <summary>
    /// The row appears as a group separator.
    /// </summary>
    GroupSeparator,

    /// <summary>
    /// The row is regared as the last row in a group.
    /// </summary>
    LastRow,
    Standard = Normal,
    // The text field engine's (138) names.
    Separator = GroupSeparator,
    GroupEnd = LastRow,
    /// <summary>
    /// Rows that the designer marks compact or minimal are drawn as normal rows.
    /// </summary>
    Compact = Normal,
    /// <summary>
    /// The last row of a group.
    /// </summary>
    EndOfGroup = LastRow,
    Minimal = Normal,
    /// <summary>A row of lesser weight (cancelling): drawn as a normal row.</summary>
    Dimmed = Normal,
    /// <summary>The extractions' designers' row styles (shaded, alternate, altered, required, warning, error): drawn as normal rows.</summary>
    Default = Normal,
    Alternate = Normal,
    Shaded = Normal,
    Altered = Normal,
    Required = Normal,
    Warning = Normal,
    Error = Normal,
    // The move members' hint rows: the rows of its keys, the last one ending the group.
    MoveFormats = Normal, Low = Normal, Cancel = LastRow, Lowest = LastRow,
    /// <summary>The last row of a group (the later linked-identifier engine's, 115, name).</summary>
    Last = LastRow,
    /// <summary>The parallel refactorings' target picker rows: a row ending a group of moves, and the row after it.</summary>
    Breaking = LastRow, PriorBreak = Normal,
    // Create method stub's hint rows: a row of its keys, and the cancelling one ending the group.
    Dark = Normal, Disabled = LastRow,
    /// <summary>Replace temp with query's hint rows: the alternate style.</summary>
    Alt = Alternate,
    /// <summary>The table picker's (011) cancelling row: drawn as a normal row.</summary>
    Normal2 = Normal,
    /// <summary>Create setter method's target picker rows: rows of its keys, the cancelling one set apart.</summary>
    NormalWithArrows = Normal, ContinuationWithArrows = Normal, SeparatedWithArrows = GroupSeparator,
    // reorder parameters' hint rows
    ZebraRow = Alternate, Footer = LastRow,
    // create overload's and encapsulate field's hint rows: the cancelling row ending the group, the keys' rows
    Alert = LastRow, Primary = Normal, Secondary = Alternate,
    // property to method's hint rows: a plain row, a shaded one, and the cancelling one ending the group
    Plain = Normal, PlainShaded = Alternate, PlainAlerting = LastRow
  }
}
