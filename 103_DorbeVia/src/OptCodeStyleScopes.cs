/*
 * Provides an options page that edits the default scope for seven member kinds (fields, constants,
 * methods, properties, events, types and nested types), each through its own ScopeComboBox. Reload
 * reads a ScopeOptions from storage, copies it into the combos, and then sets the combos' language
 * from the page. The commit handler reverses this: it collects the combos into a ScopeOptions and
 * saves it. Both Reload and the commit handler dispose the storage they are given. RestoreDefaults
 * and the language-change handler only touch the combos and never touch storage.
 */
using System.ComponentModel;

using System.Windows.Forms;
using DevExpress.CodeRush.UserControls;

using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using Label = System.Windows.Forms.Label;

namespace DorbeVia
{
  public partial class OptCodeStyleScopes : OptionsPage
  {
    private System.Windows.Forms.Label lblRefactorResult;
    private System.Windows.Forms.Label lblNestedTypes;
    private System.Windows.Forms.Label lblTypes;
    private System.Windows.Forms.Label lblEvents;
    private System.Windows.Forms.Label lblProperties;
    private System.Windows.Forms.Label lblMethods;
    private System.Windows.Forms.Label lblFields;
    private ScopeComboBox cmbFieldScopes;
    private ScopeComboBox cmbMethodScopes;
    private ScopeComboBox cmbEventScopes;
    private ScopeComboBox cmbPropertyScopes;
    private ScopeComboBox cmbNestedTypeScopes;
    private ScopeComboBox cmbTypeScopes;
    private ScopeComboBox cmbConstantScopes;
    private Label lblConstants;
    private TableLayoutPanel tableLayoutPanel1;
    private System.ComponentModel.Container components = null;

    public OptCodeStyleScopes()
      : base()
    {
      InitializeComponent();
    }
    protected override void Initialize()
    {
      base.Initialize();
    }
    public static string GetCategory()
    {
      return "Editor\\Code Style";
    }
    public static string GetPageName()
    {
      return "Scope";
    }

    public static DecoupledStorage Storage
    {
      get
      {
        return CodeRush.Options.GetStorage(GetCategory(), GetPageName());
      }
    }
    
    public override string Category
    {
      get
      {
        return GetCategory();
      }
    }
    public override string PageName
    {
      get
      {
        return GetPageName();
      }
    }

    public static void Show()
    {
      CodeRush.Command.Execute("Options", FullPath);
    }


    public static string FullPath
    {
      get
      {
        return GetCategory() + @"\" + GetPageName();
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Pushes each scope into its matching combo; ControlsToOptions reads them back with the same
    /// pairing, so adding a member kind needs a line in both methods.
    /// </summary>
    private void UpdateControls(ScopeOptions options)
    {
      cmbFieldScopes.Scope = options.FieldScope;
      cmbConstantScopes.Scope = options.ConstantScope;
      cmbMethodScopes.Scope = options.MethodScope;
      cmbPropertyScopes.Scope = options.PropertyScope;
      cmbEventScopes.Scope = options.EventScope;
      cmbTypeScopes.Scope = options.TypeScope;
      cmbNestedTypeScopes.Scope = options.NestedTypeScope;
    }

    private ScopeOptions ControlsToOptions()
    {
      // Starting from Default gives a complete object, and each of the seven combos then
      // overwrites its own scope.
      ScopeOptions options = ScopeOptions.Default;
      options.FieldScope = cmbFieldScopes.Scope;
      options.ConstantScope = cmbConstantScopes.Scope;
      options.MethodScope = cmbMethodScopes.Scope;
      options.PropertyScope = cmbPropertyScopes.Scope;
      options.EventScope = cmbEventScopes.Scope;
      options.TypeScope = cmbTypeScopes.Scope;
      options.NestedTypeScope = cmbNestedTypeScopes.Scope;
      return options;
    }

    /// <summary>
    /// Every combo gets the same language id, so all seven always show one language.
    /// </summary>
    private void UpdateContolsLanguage(string language)
    {
      cmbFieldScopes.Language = language;
      cmbConstantScopes.Language = language;
      cmbMethodScopes.Language = language;
      cmbPropertyScopes.Language = language;
      cmbEventScopes.Language = language;
      cmbTypeScopes.Language = language;
      cmbNestedTypeScopes.Language = language;
    }

    /// <summary>
    /// The passed storage is disposed once the options are read, so it must not be used after this
    /// call.
    /// </summary>
    private void Reload(DecoupledStorage decoupledStorage)
    {
      using (decoupledStorage)
      {
        ScopeOptions options = ScopeOptions.LoadFrom(decoupledStorage);
        UpdateControls(options);
      }
      // Runs after the storage is disposed, because it depends only on the page's LanguageID and
      // not on stored data.
      UpdateContolsLanguage(this.LanguageID);
    }

    protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
    {
      Reload(ea.Storage);
    }

    private void OptCodeStypeScopes_RestoreDefaults(object sender,
      OptionsPageEventArgs ea)
    {
      // Only the combos' scopes change; their language stays as it is, and nothing is written
      // until commit.
      UpdateControls(ScopeOptions.Default);
    }

    private void OptCodeStypeScopes_PreparePage(object sender,
      OptionsPageStorageEventArgs ea)
    {
      Reload(ea.Storage);
    }

    private void OptCodeStypeScopes_CommitChanges(object sender,
      OptionsPageStorageEventArgs ea)
    {
      // Control values are collected first; the storage is then used for Save and disposed when
      // the block ends.
      ScopeOptions options = ControlsToOptions();
      using (ea.Storage)
      {
        options.Save(ea.Storage);
      }
    }

    private void OptCodeStypeScopes_LanguageChange(object sender, LanguageChangedEventArgs ea)
    {
      // Passes the newly chosen language id to all seven combos without reloading the stored
      // scopes.
      UpdateContolsLanguage(ea.LanguageID);
    }
    
  }
}
