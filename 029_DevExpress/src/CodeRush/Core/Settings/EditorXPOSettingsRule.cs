/*
 * Configures BaseSettingsRule for the Editor\XPO\Settings page, with Global\Exclusions_Count as
 * the setting to change and Exclusions_ as the setting to count.
 */
namespace DevExpress.CodeRush.Core.Settings
{
    class EditorXPOSettingsRule : BaseSettingsRule
    {
        public override string PagePath
        {
            get { return @"Editor\XPO\Settings"; }
        }
        public override string SettingToChange
        {
            get { return @"Global\Exclusions_Count"; }
        }
        public override string SettingToCount
        {
            get { return @"Exclusions_"; }
        }
    }
}
