using System;

namespace DevExpress.CodeRush.Core {
  [Flags]
  public enum InsertionPointOptions {
    /// <summary>
    /// The values are bit flags, so 3 means both options. 0 is valid but has no name.
    /// </summary>
    Pushable = 1,
    Anchorable = 2
  }
}
