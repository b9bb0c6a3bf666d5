/*
 * Helpers for Quick Launch search results built from menu data sources. PropertyNames holds the
 * keys used to read DataSource properties. DataSourceWrapper reads Text, ShortcutText and Image
 * from its DataSource only on first access and caches them; Text is prefixed with the Parent
 * wrapper's text. SearchResult exposes a wrapper to the search UI, runs its Execute verb, and
 * clears its caches on Update. The static helpers check for a verb or property by name before it
 * is used.
 */
using Microsoft.Internal.VisualStudio.PlatformUI;
using Microsoft.VisualStudio.PlatformUI;
using Microsoft.VisualStudio.Shell.Interop;
using System.Globalization;

namespace DevExpress.CodeRush.VSCore12.QuickLaunchIntegration
{
  /// <summary>
  /// These are public static fields that are not read-only, so any code can reassign a key.
  /// </summary>
  internal static class PropertyNames
  {
    public static string DiscoveryOrder = "DiscoveryOrder";

    public static string Flags = "Flags";

    public static string Icon = "Icon";

    public static string Image = "Image";

    public static string IconId = "IconId";

    public static string KeyBinding = "KeyBinding";

    public static string ShortcutText = "ShortcutText";

    public static string ModelId = "ModelId";

    public static string Parent = "Parent";

    public static string Text = "Text";

    public static string Type = "Type";

    public static string Items = "Items";

    public static string IsEnabled = "IsEnabled";
  }
  
     
  /// <summary>
  /// Description shows the item's shortcut text and DisplayText its parent-prefixed text; Update
  /// always returns true after clearing the wrapper's cached values.
  /// </summary>
  public class SearchResult : IVsSearchItemDynamicResult
  {
    private CodeRushMenuSearchProvider provider;

    private DataSourceWrapper wrapper;

    public SearchResult(CodeRushMenuSearchProvider provider, DataSourceWrapper result)
    {
      this.wrapper = result;
      this.provider = provider;
    }

    public string Description
    {
      get
      {
        return this.wrapper.ShortcutText;
      }
    }

    public string DisplayText
    {
      get
      {
        return this.wrapper.Text;
      }
    }

    public IVsUIObject Icon
    {
      get
      {
        return (IVsUIObject)this.wrapper.Image;
      }
    }

    public string PersistenceData
    {
      get
      {
        return (string)null;
      }
    }

    public IVsSearchProvider SearchProvider
    {
      get
      {
        return (IVsSearchProvider)this.provider;
      }
    }

    public string Tooltip
    {
      get
      {
        return (string)null;
      }
    }

    public void InvokeAction()
    {
      this.wrapper.ExecuteCommand();
    }

    public bool Update()
    {
      this.wrapper.InvalidateCachedProperties();
      return true;
    }
  }

  public class DataSourceWrapper
  {
    /// <summary>
    /// For each cached value, a null flag means not yet looked up and false means looked up and
    /// absent, so a missing value is not queried again.
    /// </summary>
    private bool? hasImage;

    private bool? hasShortcutText;

    private IVsUIObject image;

    private string shortcutText;

    private string text;

    private bool? hasText;
    
    public DataSourceWrapper(DataSource dataSource)
    {
        this.DataSource = dataSource;
    }

    /// <summary>
    /// Prefixes the parent's text: parent "Edit" and item "Copy" give "Edit-&gt;Copy"; because the
    /// parent's Text is built the same way, a deeper chain gives "File-&gt;Recent-&gt;Copy". Null
    /// or empty item text is returned without a prefix.
    /// </summary>
    private string ExtractDisplayText()
    {
      string text = DataSourceWrapper.GetText(this.DataSource);
      if (string.IsNullOrEmpty(text))
        return text;
      string parentString = this.Parent == null ? null : this.Parent.Text;
      if (!string.IsNullOrEmpty(parentString))
        return string.Format("{0}->{1}", parentString, text);
      return text;
    }

    public void ExecuteCommand()
    {
        object ret;
        // Calls the Execute verb with no argument and discards the returned value.
        this.DataSource.Invoke(VerbNames.Execute, null, out ret);
    }
    
    public static void UpdateItems(DataSource dataSource)
    {
      if (dataSource == null)
        return;
      // The UpdateItems verb is invoked only when the data source lists it.
      if (!DataSourceWrapper.HasVerb(dataSource, VerbNames.UpdateItems))
        return;
      dataSource.Invoke(VerbNames.UpdateItems, (object) null);
    }

    public static bool HasVerb(DataSource dataSource, string name)
    {
      if (dataSource == null || string.IsNullOrEmpty(name))
        return false;

      foreach (IVerbDescription verb in dataSource.Verbs)
      {
        if (verb != null && verb.Name == name)
          return true;
      }

      return false;
    }

    public static bool HasProperty(DataSource dataSource, string name)
    {
      if (dataSource == null || string.IsNullOrEmpty(name))
        return false;

      foreach (IPropertyDescription property in dataSource.Properties)
      {
        if (property != null && property.Name == name)
          return true;
      }

      return false;
    }

    public static string GetText(DataSource dataSource)
    {
      if (dataSource == null)
        return (string) null;
      if (!DataSourceWrapper.HasProperty(dataSource, PropertyNames.Text))
        return (string) null;
      // The raw Text value is passed through AccessKeyRemovingConverter with the current UI
      // culture, so access-key markers are removed from the displayed text.
      return (string) new AccessKeyRemovingConverter().Convert((object) dataSource.GetTypedValue<string>(PropertyNames.Text), typeof (string), (object) null, CultureInfo.CurrentUICulture);
    }

    public static bool IsExecutable(DataSource dataSource)
    {
      if (dataSource == null)
        return false;

      foreach (var verb in dataSource.Verbs)
      {
        if (verb.Name == VerbNames.Execute)
          return true;
      }

      return false;
    }
    
    /// <summary>
    /// Returns false for a null data source, a missing IsEnabled property or a null value.
    /// </summary>
    public static bool IsEnabled(DataSource dataSource)
    {
      if (!DataSourceWrapper.HasProperty(dataSource, PropertyNames.IsEnabled))
        return false;
      
      object obj = dataSource.GetValue(PropertyNames.IsEnabled);
      return obj != null && (bool) obj;
    }
    
    /// <summary>
    /// Parent caches are cleared up the whole chain, because each Text includes its parent's text
    /// and would otherwise stay stale.
    /// </summary>
    public void InvalidateCachedProperties()
    {
      if (this.Parent != null)
        this.Parent.InvalidateCachedProperties();

      this.text = (string) null;
      this.shortcutText = (string) null;
      this.hasShortcutText = new bool?();
      this.image = (IVsUIObject) null;
      this.hasImage = new bool?();
      this.hasText = new bool?();
    }

    public IVsUIObject Image
    {
      get
      {
        if (image == null && !hasImage.HasValue)
        {
          // When the property is absent, image stays null and hasImage becomes false, so it is not
          // looked up again.
          if (HasProperty(DataSource, PropertyNames.Image))
            DataSource.GetValue(PropertyNames.Image, out image);
          hasImage = image != null;
        }
        return this.image;
      }
    }
    
    public string ShortcutText
    {
      get
      {
        if (this.shortcutText == null && !this.hasShortcutText.HasValue)
        {
          if (DataSourceWrapper.HasProperty(this.DataSource, PropertyNames.ShortcutText))
            this.shortcutText = this.DataSource.GetTypedValue<string>(PropertyNames.ShortcutText);
          this.hasShortcutText = new bool?(this.shortcutText != null);
        }
        return this.shortcutText;
      }
    }

    public string Text
    {
      get
      {
        // Once computed, even a null or empty result is returned from cache until
        // InvalidateCachedProperties runs.
        if (hasText.HasValue)
          return text;

        text = ExtractDisplayText();
        hasText = !string.IsNullOrEmpty(text);
        return text;
      }
    }

    /// <summary>
    /// Set by the caller; when null, Text has no prefix.
    /// </summary>
    public DataSourceWrapper Parent { get; set; }

    public DataSource DataSource { get; private set; }
  }
}
