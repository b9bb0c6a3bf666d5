/*
 * Configures BaseSettingsRule for the top-level Options Services page, with
 * Registered\Categories_Count as the setting to change and Categories_ as the setting to count.
 */
namespace DevExpress.CodeRush.Core.Settings
{
    class RootOptionsServicesRule : BaseSettingsRule
    {
        public override string PagePath
        {
            get { return @"Options Services"; }
        }
        public override string SettingToChange
        {
            get { return @"Registered\Categories_Count"; }
        }
        public override string SettingToCount
        {
            get { return "Categories_"; }
        }
    }
}
