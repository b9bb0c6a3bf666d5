/*
 * Read-only holder for a menu caption, a hint caption and a hint text. The values are set only
 * from within this assembly, and each setter turns null into an empty string, so the public
 * getters never return null.
 */
#region Using Directives


using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Localization;

#endregion // Using Directives

namespace DevExpress.Refactor.Core {
  public class UIStrings {
    string _MenuCaption;
    string _HintCaption;
    string _HintText;
    /// <summary>
    /// Goes through the setters so that the null rule also holds for the constructor's arguments.
    /// </summary>
    internal UIStrings(string menuCaption, string hintCaption, string hintText) {
      SetMenuCaption(menuCaption);
      SetHintCaption(hintCaption);
      SetHintText(hintText);
    }
    internal void SetMenuCaption(string value) {
      if (value == null)
        value = string.Empty;
      _MenuCaption = value;
    }
    internal void SetHintCaption(string value) {
      if (value == null)
        value = string.Empty;
      _HintCaption = value;
    }
    internal void SetHintText(string value) {
      if (value == null)
        value = string.Empty;
      _HintText = value;
    }
    public string MenuCaption {
      get { return _MenuCaption; }
    }
    public string HintCaption {
      get { return _HintCaption; }
    }
    public string HintText {
      get { return _HintText; }
    }
  }
} // End of namespace
