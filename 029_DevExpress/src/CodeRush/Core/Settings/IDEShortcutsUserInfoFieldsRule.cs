/*
 * Configures BaseSettingsRule for the IDE\User Info page, with Options\Fields_Count to change and
 * Fields_ to count; the Keys rule shares this page.
 */
namespace DevExpress.CodeRush.Core.Settings
{
    class IDEShortcutsUserInfoFieldsRule : BaseSettingsRule
    {
        public override string PagePath
        {
            get { return @"IDE\User Info"; }
        }
        public override string SettingToChange
        {
            get { return @"Options\Fields_Count"; }
        }
        public override string SettingToCount
        {
            get { return @"Fields_"; }
        }
    }
}
