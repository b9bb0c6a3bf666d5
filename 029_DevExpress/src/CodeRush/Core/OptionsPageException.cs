namespace DevExpress.CodeRush.Core {
  using System;
  using DevExpress.CodeRush.Common;

  /// <summary>
  /// Thrown when a type is used as an options page but is not registered as one.
  /// </summary>
  [Serializable]
  public class OptionsPageException : ZenmeRixException
  {
    public OptionsPageException(string message) : base(message) {
    }
  }
}
