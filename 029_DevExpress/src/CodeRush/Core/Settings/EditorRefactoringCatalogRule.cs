/*
 * Configures BaseSettingsRule for the Editor\Refactoring\Catalog page, with General\Count as the
 * setting to change and RefactoringsList\ProviderName as the setting to count.
 */
namespace DevExpress.CodeRush.Core.Settings
{
    class EditorRefactoringCatalogRule : BaseSettingsRule
    {
        public override string PagePath
        {
            get { return @"Editor\Refactoring\Catalog"; }
        }
        public override string SettingToChange
        {
            get { return @"General\Count"; }
        }
        public override string SettingToCount
        {
            get { return @"RefactoringsList\ProviderName"; }
        }
    }
}
