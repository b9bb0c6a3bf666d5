/*
 * Configures BaseSettingsRule for the IDE\User Info page, with Options\Keys_Count to change and
 * Keys_ to count; the Fields rule shares this page.
 */
namespace DevExpress.CodeRush.Core.Settings
{
    class IDEShortcutsUserInfoKeysRule : BaseSettingsRule
    {
        public override string PagePath
        {
            get { return @"IDE\User Info"; }
        }
        public override string SettingToChange
        {
            get { return @"Options\Keys_Count"; }
        }
        public override string SettingToCount
        {
            get { return @"Keys_"; }
        }
    }
}
