/*
 * Configures BaseSettingsRule for the IDE\Shortcuts_Code page, with Header\Count as the setting to
 * change and Command as the setting to count.
 */
namespace DevExpress.CodeRush.Core.Settings
{
    class IDEShortcutsCodeRule : BaseSettingsRule
    {
        public override string PagePath
        {
            get { return @"IDE\Shortcuts_Code"; }
        }
        public override string SettingToChange
        {
            get { return @"Header\Count"; }
        }
        public override string SettingToCount
        {
            get { return "Command"; }
        }
    }
}
