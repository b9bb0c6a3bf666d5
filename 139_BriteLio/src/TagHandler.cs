/*
 * Defines the argument object a tag callback receives, and TagHandler, which binds a tag name and
 * regex pattern to that callback. Apply turns both an absent callback and any exception the
 * callback throws into a null result, which Replacer treats as leaving the tag as it was. The
 * exception is logged with the tag name, so one failing tag does not stop the rest of the text
 * from being processed.
 */
using System;

using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.General;
using BriteLio;


namespace BriteLio {
  public class TagArguments {
    /// <summary>
    /// Maps attribute names to values; NameValueCollection joins repeated names with commas when
    /// read by key.
    /// </summary>
    public System.Collections.Specialized.NameValueCollection Attributes =
      new System.Collections.Specialized.NameValueCollection();
    public string Contents = "";
  }

  // Tag handling function API
  // TagArguments - tag parameters
  // Returns a replacement result, or null to signify leaving the tag as is. 
  public delegate TagHandleResult HandleTagDelegate(TagArguments args);

  public class TagHandler {
    #region Members
    string _Name;
    string _Pattern;
    HandleTagDelegate _Delegate;
    #endregion Members

    public TagHandler(string name, string pattern, HandleTagDelegate tagDelegate) {
      _Name = name;
      _Pattern = pattern;
      _Delegate = tagDelegate;
    }

    public TagHandleResult Apply(TagArguments args) {
      try {
        if (Delegate != null)
          return Delegate(args);
      } catch (Exception e) {
        LogBase<Log>.SendException(
            string.Format("Exception has occured while trying to apply {0} tag.", Name), e);
      }
      return null;
    }

    #region Properties
    public string Name {
      get { return _Name; }
      set {
        if (_Name == value)
          return;
        _Name = value;
      }
    }

    public string Pattern {
      get { return _Pattern; }
    }

    public HandleTagDelegate Delegate {
      get { return _Delegate; }
      set {
        if (_Delegate == value)
          return;
        _Delegate = value;
      }
    }
    #endregion Properties
  }
}
