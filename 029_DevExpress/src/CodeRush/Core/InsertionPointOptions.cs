using System;

namespace DevExpress.CodeRush.Core {
  [Flags]
  public enum InsertionPointOptions {
    /// <summary>
    /// The values are bit flags, so 3 means both options; None is neither.
    /// </summary>
    None = 0,
    Pushable = 1,
    Anchorable = 2,
    /// <summary>
    /// Several expansions are written at the point one after another: it moves past what is inserted at it (as
    /// Pushable), so each lands after the one before.
    /// </summary>
    MultipleExpansion = 4
  }
}
