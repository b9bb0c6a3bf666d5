/*
 * Configures RegExAliasEntriesSettingsRule for the System regular-expression alias page:
 * Header\Count and Extra_ as the change and count settings, plus Alias as SectionToCountIn and
 * Extra_Count as SettingToChangeIn.
 */
namespace DevExpress.CodeRush.Core.Settings
{
    class SystemRegExAliasEntriesSettingsRule : RegExAliasEntriesSettingsRule
    {
        public override string SectionToCountIn
        {
            get { return "Alias"; }
        }

        public override string SettingToChangeIn
        {
            get { return "Extra_Count"; }
        }

        public override string PagePath
        {
            get { return @"Core\Aliases\Regular Expressions\System"; }
        }

        public override string SettingToChange
        {
            get { return @"Header\Count"; }
        }

        public override string SettingToCount
        {
            get { return "Extra_"; }
        }
    }
}
