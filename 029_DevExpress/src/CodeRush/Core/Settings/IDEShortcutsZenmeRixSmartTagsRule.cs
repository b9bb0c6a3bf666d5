namespace DevExpress.CodeRush.Core.Settings
{
    /// <summary>
    /// Rule for ZenmeRix smart tag shortcuts: Command entries are counted against Header\Count on
    /// this page.
    /// </summary>
    class IDEShortcutsZenmeRixSmartTagsRule : BaseSettingsRule
    {
        public override string PagePath
        {
            get { return @"IDE\Shortcuts_ZenmeRix_Smart Tags"; }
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
