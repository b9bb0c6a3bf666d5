/*
 * Configures BaseSettingsRule for the Editor\Code Modification\Catalog page, with General\Count as
 * the setting to change and CodeModsList\ProviderName as the setting to count.
 */
namespace DevExpress.CodeRush.Core.Settings
{
    class EditorCodeModificationCatalogRule : BaseSettingsRule
    {
        public override string PagePath
        {
            get { return @"Editor\Code Modification\Catalog"; }
        }
        public override string SettingToChange
        {
            get { return @"General\Count"; }
        }
        public override string SettingToCount
        {
            get { return @"CodeModsList\ProviderName"; }
        }
    }
}
