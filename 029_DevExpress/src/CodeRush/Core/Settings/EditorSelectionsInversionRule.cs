/*
 * Configures BaseSettingsRule for the Editor\Selections\Inversion page, with Header\Count as the
 * setting to change and the bare Inversion name to count.
 */
namespace DevExpress.CodeRush.Core.Settings
{
    class EditorSelectionsInversionRule : BaseSettingsRule
    {
        public override string PagePath
        {
            get { return @"Editor\Selections\Inversion"; }
        }
        public override string SettingToChange
        {
            get { return @"Header\Count"; }
        }
        public override string SettingToCount
        {
            get { return "Inversion"; }
        }
    }
}
