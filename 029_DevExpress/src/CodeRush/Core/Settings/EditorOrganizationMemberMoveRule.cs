/*
 * Configures BaseSettingsRule for the Editor\Organization\Member Move page, with
 * Preferences\FavoriteRegions_Count to change and the Preferences\FavoriteRegions_ prefix as the
 * setting to count.
 */
namespace DevExpress.CodeRush.Core.Settings
{
    class EditorOrganizationMemberMoveRule : BaseSettingsRule
    {
        public override string PagePath
        {
            get { return @"Editor\Organization\Member Move"; }
        }
        public override string SettingToChange
        {
            get { return @"Preferences\FavoriteRegions_Count"; }
        }
        public override string SettingToCount
        {
            get { return @"Preferences\FavoriteRegions_"; }
        }
    }
}
