using System;

namespace DevExpress.CodeRush.Core {
  [Flags]
  public enum InsertionPointOptions {
    /// <summary>
    /// The values are bit flags, so 3 means both options; None is neither.
    /// </summary>
    None = 0,
    Pushable = 1,
    Anchorable = 2
  }
}
