/*
 * Configures BaseSettingsRule for the IDE\Shortcuts_Code_Intallassist page, with Header\Count as
 * the setting to change and Command as the setting to count, path spelled as given.
 */
namespace DevExpress.CodeRush.Core.Settings
{
    class IDEShortcutsCodeIntellassistRule : BaseSettingsRule
    {
        public override string PagePath
        {
            get { return @"IDE\Shortcuts_Code_Intallassist"; }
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
