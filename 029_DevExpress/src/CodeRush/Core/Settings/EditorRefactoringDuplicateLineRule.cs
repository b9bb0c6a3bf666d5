/*
 * Configures BaseSettingsRule for the Editor\Refactoring\Duplicate Line page, with Header\Count to
 * change and a bare Regex name, with no section, to count.
 */
namespace DevExpress.CodeRush.Core.Settings
{
    class EditorRefactoringDuplicateLineRule : BaseSettingsRule
    {
        public override string PagePath
        {
            get { return @"Editor\Refactoring\Duplicate Line"; }
        }
        public override string SettingToChange
        {
            get { return @"Header\Count"; }
        }
        public override string SettingToCount
        {
            get { return @"Regex"; }
        }
    }
}
