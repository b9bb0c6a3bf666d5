/*
 * Configures BaseSettingsRule for the IDE\Shortcuts_Code_Expansion page, with Header\Count as the
 * setting to change and Command as the setting to count, like other shortcut pages.
 */
namespace DevExpress.CodeRush.Core.Settings
{
    class IDEShortcutsCodeExpansionRule : BaseSettingsRule
    {
        public override string PagePath
        {
            get { return @"IDE\Shortcuts_Code_Expansion"; }
        }
        public override string SettingToChange
        {
            get { return @"Header\Count"; }
        }
        public override string SettingToCount
        {
            get { return @"Command"; }
        }
    }
}
