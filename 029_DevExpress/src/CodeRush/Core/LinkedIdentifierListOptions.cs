using System;

namespace DevExpress.CodeRush.Core {
  [Flags]
  public enum LinkedIdentifierListOptions{
    /// <summary>
    /// None is 0, which makes this the default option.
    /// </summary>
    None=0,
    AllowsOne=1
  }
}
