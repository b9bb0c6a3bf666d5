/*
 * Configures RegExAliasEntriesSettingsRule for the User regular-expression alias page with the
 * same values as the System rule, Alias as SectionToCountIn and Extra_Count as SettingToChangeIn.
 */
namespace DevExpress.CodeRush.Core.Settings
{
    class UserRegExAliasEntriesSettingsRule : RegExAliasEntriesSettingsRule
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
            get { return @"Core\Aliases\Regular Expressions\User"; }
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
