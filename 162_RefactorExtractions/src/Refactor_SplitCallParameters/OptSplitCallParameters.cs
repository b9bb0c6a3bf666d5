/*
 * Declares the options page and where its settings are kept. The static category and page name let
 * Storage be opened without a page instance, and the Category and PageName overrides return the
 * same strings, so the page and static readers use one storage location.
 */
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;

namespace Refactor_SplitCallParameters
{
  public partial class OptSplitCallParameters : OptionsPage
  {
    public OptSplitCallParameters()
    {
      InitializeComponent();
    }

    protected override void Initialize()
    {
      base.Initialize();
    }

    // Persistence helpers/services
    public static string GetCategory() { return @"Editor\Refactoring"; }
    public static string GetPageName() { return "Break Apart Parameters/Arguments"; }
    public static DecoupledStorage Storage { get { return CodeRush.Options.GetStorage(GetCategory(), GetPageName()); } }

    public override string Category { get { return GetCategory(); } }
    public override string PageName { get { return GetPageName(); } }
  }
}
