using System;

namespace DevExpress.CodeRush.Core {
  [Flags]
  public enum LinkedIdentifierFindOptions {
    /// <summary>
    /// None is 0, which makes this the default option.
    /// </summary>
    None = 0,
    IncludeIntersecting = 1,
  }
}
