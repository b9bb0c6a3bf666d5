/*
 * Configures BaseSettingsRule for the Editor\Navigation\Catalog page, with General\Count as the
 * setting to change and NavigationsList\Name as the setting to count.
 */
namespace DevExpress.CodeRush.Core.Settings
{
    class EditorNavigationCatalogRule : BaseSettingsRule
    {
        public override string PagePath
        {
            get { return @"Editor\Navigation\Catalog"; }
        }
        public override string SettingToChange
        {
            get { return @"General\Count"; }
        }
        public override string SettingToCount
        {
            get { return @"NavigationsList\Name"; }
        }
    }
}
