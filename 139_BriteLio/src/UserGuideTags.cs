/*
 * Keeps an ordered list of tag handlers, each built from a name, a syntax chosen by the Add method
 * used, and a callback. Process runs every handler over the text in registration order, each
 * working on the previous one's output. Text inserted by one handler can therefore be matched by
 * handlers added after it, but not by earlier ones. Null or empty input returns an empty string.
 */
using System.Collections;
using System.Diagnostics;
using System.Web;

using DevExpress.CodeRush.Diagnostics;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;

namespace BriteLio {
  /// <summary>
  /// Substitude patterns in user guide html files.
  /// </summary>
  public class UserGuideTags {
    // array of TagHandler elements.
    #region Members
    ArrayList _Handlers;
    #endregion Members

    public UserGuideTags() {
      _Handlers = new ArrayList();
    }

    public void AddTag(string name, HandleTagDelegate tagDelegate) {
      TagHandler handler = KnownUserGudeTags.CreateTagHandler(name, tagDelegate);
      _Handlers.Add(handler);
    }

    public void AddContentTag(string name, HandleTagDelegate tagDelegate) {
      TagHandler handler = KnownUserGudeTags.CreateContentTagHandler(name, tagDelegate);
      _Handlers.Add(handler);
    }

    public void AddHtmlTag(string name, HandleTagDelegate tagDelegate) {
      TagHandler handler = KnownUserGudeTags.CreateHtmlTagHandler(name, tagDelegate);
      _Handlers.Add(handler);
    }

    public string Process(string content) {
      if (content == null || content.Length == 0)
        return string.Empty;
      string text = content;
      for (int i = 0, count = _Handlers.Count; i < count; i++) {
        TagHandler handler = (TagHandler)_Handlers[i];
        text = Replacer.Run(text, handler);
      }
      return text;
    }
  }
}
