/*
 * Configures BaseSettingsRule for the IDE\Shortcuts_Navigation_Markers_Bookmarks page, with
 * Header\Count as the setting to change and Command as the setting to count.
 */
namespace DevExpress.CodeRush.Core.Settings
{
    class IDEShortcutsNavigationMarkersBookmarksRule : BaseSettingsRule
    {
        public override string PagePath
        {
            get { return @"IDE\Shortcuts_Navigation_Markers_Bookmarks"; }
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
