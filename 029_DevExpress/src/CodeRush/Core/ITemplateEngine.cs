/*
 * Programmatic access to code templates. Templates sit in categories named together with a parent
 * and, optionally, a language. They can be added, found, renamed and removed. Expansion runs by
 * template name, at the cursor, or into a string through GetExpansion. Expansion and lookup calls
 * take an isSecondaryTrigger flag, beside the separate Primary and Secondary template lists.
 * Reload, Save and TemplateStoragePath cover the stored set.
 */
using System.Collections.Specialized;
using System.ComponentModel;
namespace DevExpress.CodeRush.Core{
  /// <summary>
  /// Interface that enables working with CodeRush code templates programmatically.
  /// </summary>
  public interface ITemplateEngine{
    /// <summary>
    /// ExpandTemplate returns nothing, whereas ExpandAtCursor returns a bool that tells the caller
    /// the outcome.
    /// </summary>
    void ExpandTemplate(string name);
    void ExpandTemplate(string name, bool isSecondaryTrigger);
    bool ExpandAtCursor(bool isSecondaryTrigger);
    void FilterTemplates(string language);
    string GetExpansion(TemplateData templateData, string templateName, bool isSecondaryTrigger);
    /// <summary>
    /// Each category and template operation comes in a pair, one without a language argument and
    /// one with it; the shorter form leaves the language to the implementation.
    /// </summary>
    TemplateCategory AddCategory(string name, string parent);
    TemplateCategory AddCategory(string name, string parent, string language);
    void RemoveCategory(string name, string parent);
    void RemoveCategory(string name, string parent, string language);
    void RenameCategory(string name, string newName, string parent);
    void RenameCategory(string name, string newName, string parent, string language);
    TemplateCategoryCollection GetCategories();
    TemplateCategoryCollection GetCategories(string language);
    Template AddTemplate(string name, string category);
    Template AddTemplate(string name, string category, string language);
    void RemoveTemplate(string name, string category);
    void RemoveTemplate(string name, string category, string language);
    void RenameTemplate(string name, string newName, string category);
    void RenameTemplate(string name, string newName, string category, string language);
    Template FindTemplate(string name, string category);
    Template FindTemplate(string name, string category, string language);
    [EditorBrowsable(EditorBrowsableState.Never)]
    LiteTemplateList GetTemplatesContentAtCursor();
    [EditorBrowsable(EditorBrowsableState.Never)]
    TemplatesByRootCategoryList GetTemplatesRootCategories();
    [EditorBrowsable(EditorBrowsableState.Never)]
    void ResetPartialTemplates();
    TemplateCategory FindCategory(string name);
    TemplateCategory FindCategory(string name, string language);
    TemplateList Find(string name, bool isSecondaryTrigger);
    /// <summary>
    /// Both the template and its TemplateData come back through out parameters rather than a return
    /// value.
    /// </summary>
    void GetTemplateAtCursor(bool isSecondaryTrigger, out Template template, out TemplateData item);
    StringCollection GetPossibleTemplateNames(string text);
    void Reload();
    bool ExpandingOnEmptyLine { get; }
    bool PossibleTemplateAtCursor { get; }
    string LeftText { get; }
    TemplateList Primary { get; }
    string RightText { get; }
    TemplateList Secondary { get; }
    string TemplateStoragePath { get; }
    void Save();
  }
}
