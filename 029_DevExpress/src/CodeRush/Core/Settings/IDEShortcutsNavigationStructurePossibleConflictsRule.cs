/*
 * Configures BaseSettingsRule for the IDE\Shortcuts_Navigation_Structure_Possible Conflicts page,
 * with Header\Count as the setting to change and Command as the setting to count.
 */
namespace DevExpress.CodeRush.Core.Settings
{
    class IDEShortcutsNavigationStructurePossibleConflictsRule : BaseSettingsRule
    {
        public override string PagePath
        {
            get { return @"IDE\Shortcuts_Navigation_Structure_Possible Conflicts"; }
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
