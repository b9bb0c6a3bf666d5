/*
 * Reads and writes the per-language text editor options of the IDE through the VSSettings property
 * lookup, using "TextEditor" as category and the language name as page. The base class goes to the
 * IDE on every get and set. The derived Impl class keeps cached copies of InsertTabs and TabSize
 * that stay valid until Invalidate marks them stale, and it fills them lazily on the next read.
 * Callers that need fresh values after the IDE options change must call Invalidate first.
 */
using EnvDTE;
using vsIndentStyle = EnvDTE.vsIndentStyle;
namespace DevExpress.CodeRush.Core
{
  /// <summary>
  /// Every property here is virtual, so a subclass can cache a value while callers keep using the
  /// same property names.
  /// </summary>
  public class TextEditorLanguageSettings : VSSettings
  {
    private string _Language;
    
    /// <summary>
    /// The language string becomes the options page name, so it must match a page the IDE knows.
    /// </summary>
    internal TextEditorLanguageSettings(string language) { _Language = language; }

    protected override string Category { get { return "TextEditor"; } }
    protected override string Page { get { return _Language; } }

    /// <summary>
    /// Empty here because the base class caches nothing.
    /// </summary>
    protected internal virtual void Invalidate() { }

    public string Language
    {
      get { return _Language; }
    }

    /// <summary>
    /// When the property cannot be found, GetPropertyValue returns null and the unboxing cast to
    /// bool throws NullReferenceException; the same applies to each getter below.
    /// </summary>
    public virtual bool AutoListMembers { get { return (bool)GetPropertyValue("AutoListMembers"); } set { SetPropertyValue("AutoListMembers", value); } }
    public virtual bool AutoListParams { get { return (bool)GetPropertyValue("AutoListParams"); } set { SetPropertyValue("AutoListParams", value); } }
    public virtual bool BraceCompletion { get { return (bool)GetPropertyValue("BraceCompletion"); } set { SetPropertyValue("BraceCompletion", value); } }
    public virtual bool EnableLeftClickForURLs { get { return (bool)GetPropertyValue("EnableLeftClickForURLs"); } set { SetPropertyValue("EnableLeftClickForURLs", value); } }
    public virtual bool HideAdvancedMembers { get { return (bool)GetPropertyValue("HideAdvancedMembers"); } set { SetPropertyValue("HideAdvancedMembers", value); } }
    /// <summary>
    /// Unboxing with (short) requires the boxed value to be exactly a short; any other boxed
    /// numeric type throws InvalidCastException.
    /// </summary>
    public virtual short IndentSize { get { return (short)GetPropertyValue("IndentSize"); } set { SetPropertyValue("IndentSize", value); } }
    public virtual vsIndentStyle IndentStyle { get { return (vsIndentStyle)GetPropertyValue("IndentStyle"); } set { SetPropertyValue("IndentStyle", value); } }
    public virtual bool InsertTabs { get { return (bool)GetPropertyValue("InsertTabs"); } set { SetPropertyValue("InsertTabs", value); } }
    public virtual bool ShowLineNumbers { get { return (bool)GetPropertyValue("ShowLineNumbers"); } set { SetPropertyValue("ShowLineNumbers", value); } }
    public virtual bool ShowNavigationBar { get { return (bool)GetPropertyValue("ShowNavigationBar"); } set { SetPropertyValue("ShowNavigationBar", value); } }
    public virtual short TabSize { get { return (short)GetPropertyValue("TabSize"); } set { SetPropertyValue("TabSize", value); } }
    public virtual bool VirtualSpace { get { return (bool)GetPropertyValue("VirtualSpace"); } set { SetPropertyValue("VirtualSpace", value); } }
    public virtual bool WordWrap { get { return (bool)GetPropertyValue("WordWrap"); } set { SetPropertyValue("WordWrap", value); } }
  }

  /// <summary>
  /// Caches only InsertTabs and TabSize; every other property still goes to the IDE on each access.
  /// </summary>
  public class TextEditorLanguageSettingsImpl : TextEditorLanguageSettings
  {
    private bool _InsertTabs;
    private short _TabSize;
    /// <summary>
    /// Start as true so the first get reads from the IDE instead of returning the default false or
    /// 0.
    /// </summary>
    private bool _InsertTabsInvalid = true;
    private bool _TabSizeInvalid = true;

    internal TextEditorLanguageSettingsImpl(string language) : base(language) { }

    protected internal override void Invalidate()
    {
      // Marks both caches stale; nothing is read until the next get.
      _InsertTabsInvalid = _TabSizeInvalid = true;
    }
    public override bool InsertTabs 
    { 
      get
      {
        if (_InsertTabsInvalid)
        {
          // Fills the cache and clears the flag, so later gets skip the IDE until Invalidate runs.
          _InsertTabs = (bool)GetPropertyValue("InsertTabs");
          _InsertTabsInvalid = false;
        }
        return _InsertTabs;
      }
      set
      { 
        // Stores the value before writing but leaves the stale flag as it is; if no get has run
        // yet, the next get still reads the IDE. For example, setting InsertTabs to true before
        // any read is followed by a fresh read.
        _InsertTabs = value;
        SetPropertyValue("InsertTabs", _InsertTabs);
      } 
    }

    public override short TabSize 
    {
      get
      {
        if (_TabSizeInvalid)
        {
          _TabSize = (short)GetPropertyValue("TabSize");
          _TabSizeInvalid = false;
        }
        return _TabSize;
      }
      set
      { 
        // Same ordering as InsertTabs: cache first, then write to the IDE, with the stale flag
        // unchanged.
        _TabSize = value; 
        SetPropertyValue("TabSize", _TabSize);
      } 
    }
  }
}
