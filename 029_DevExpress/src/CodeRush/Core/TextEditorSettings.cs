/*
 * Exposes the general text editor options page and hands out per-language settings objects,
 * creating each one on first request and reusing it afterwards. The indexer is the single path for
 * the named language properties and ActiveLanguage, and it sends JavaScript and XAML to the HTML
 * options page. Invalidate passes a stale signal to every language object created so far, so their
 * cached values are read again from the IDE on the next access.
 */
using System.Collections.Generic;
using System.ComponentModel;
using EnvDTE;

namespace DevExpress.CodeRush.Core
{
  public class TextEditorSettings : VSSettings
  {
    /// <summary>
    /// Keyed by the requested name, not the page name: "JavaScript" and "XAML" get separate objects
    /// that both read the HTML page, each with its own cache.
    /// </summary>
    Dictionary<string, TextEditorLanguageSettings> _Languages;

    internal TextEditorSettings() { }

    protected override string Category { get { return "TextEditor"; } }
    protected override string Page { get { return "General"; } }
    /// <summary>
    /// Created on first use, so callers never see null; the collection is only added to, never
    /// cleared.
    /// </summary>
    protected Dictionary<string, TextEditorLanguageSettings> Languages
    {
      get
      {
        if (_Languages == null)
        {
          _Languages = new Dictionary<string, TextEditorLanguageSettings>();
        }
        return _Languages;
      }
    }

    public bool AutoDelimiterHighlighting { get { return (bool)GetPropertyValue("AutoDelimiterHighlighting"); } set { SetPropertyValue("AutoDelimiterHighlighting", value); } }
    public bool DragNDropTextEditing { get { return (bool)GetPropertyValue("DragNDropTextEditing"); } set { SetPropertyValue("DragNDropTextEditing", value); } }
    public bool GoToAnchorAfterEscape { get { return (bool)GetPropertyValue("GoToAnchorAfterEscape"); } set { SetPropertyValue("GoToAnchorAfterEscape", value); } }
    public bool HorizontalScrollBar { get { return (bool)GetPropertyValue("HorizontalScrollBar"); } set { SetPropertyValue("HorizontalScrollBar", value); } }
    public bool MarginIndicatorBar { get { return (bool)GetPropertyValue("MarginIndicatorBar"); } set { SetPropertyValue("MarginIndicatorBar", value); } }
    public bool SelectionMargin { get { return (bool)GetPropertyValue("SelectionMargin"); } set { SetPropertyValue("SelectionMargin", value); } }
    public bool UndoCaretActions { get { return (bool)GetPropertyValue("UndoCaretActions"); } set { SetPropertyValue("UndoCaretActions", value); } }
    public bool VerticalScrollBar { get { return (bool)GetPropertyValue("VerticalScrollBar"); } set { SetPropertyValue("VerticalScrollBar", value); } }

    /// <summary>
    /// The key is whatever CodeRush.Language.Active returns at call time, so the result follows the
    /// current language.
    /// </summary>
    public TextEditorLanguageSettings ActiveLanguage { get { return this[CodeRush.Language.Active]; } }
    public TextEditorLanguageSettings Basic { get { return this["Basic"]; } }
    public TextEditorLanguageSettings CPlusPlus { get { return this["C/C++"]; } }
    public TextEditorLanguageSettings CSharp { get { return this["CSharp"]; } }
    public TextEditorLanguageSettings HTML_XML { get { return this["HTML/XML"]; } }
    public TextEditorLanguageSettings PlainText { get { return this["PlainText"]; } }
    public TextEditorLanguageSettings HTML { get { return this["HTML"]; } }
    public TextEditorLanguageSettings VisualJSharp { get { return this["Visual JSharp"]; } }
    public TextEditorLanguageSettings this[string language]
    {
      get
      {
        // Dictionary lookups are case-sensitive, and a null language makes ContainsKey throw
        // ArgumentNullException.
        if (!Languages.ContainsKey(language))
        {
          // Passing false means a case-sensitive comparison, so "javascript" does not match here
          // and gets its own page named "javascript".
          if (string.Compare(language, "JavaScript", false) == 0)
            Languages.Add(language, new TextEditorLanguageSettingsImpl("HTML"));
          else if (string.Compare(language, "XAML", false) == 0)
            Languages.Add(language, new TextEditorLanguageSettingsImpl("HTML"));
          else
          Languages.Add(language, new TextEditorLanguageSettingsImpl(language));
        }
        return Languages[language];
      }
    }

    /// <summary>
    /// Reaches only entries already created; any language requested later starts stale anyway,
    /// because new Impl objects begin with both flags set.
    /// </summary>
    internal void Invalidate()
    {
      foreach (var each in Languages.Values)
      {
        each.Invalidate();
      }
    }
  }
}
