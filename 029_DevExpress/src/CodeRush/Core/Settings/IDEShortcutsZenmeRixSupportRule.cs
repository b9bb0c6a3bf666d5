namespace DevExpress.CodeRush.Core.Settings
{
    /// <summary>
    /// Rule for ZenmeRix support shortcuts: Command entries are counted against Header\Count on this
    /// page.
    /// </summary>
    class IDEShortcutsZenmeRixSupportRule : BaseSettingsRule
    {
        public override string PagePath
        {
            get { return @"IDE\Shortcuts_ZenmeRix_Support"; }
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
