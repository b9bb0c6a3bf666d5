/*
 * Configures BaseSettingsRule for the Editor\Painting\Structural Highlighting page, with
 * StructuralHighlighting\Count as the setting to change and StructuralHighlighting\Item as the
 * setting to count.
 */
namespace DevExpress.CodeRush.Core.Settings
{
    class EditorPaintingStructuralHighlightingRule : BaseSettingsRule
    {
        public override string PagePath
        {
            get { return @"Editor\Painting\Structural Highlighting"; }
        }
        public override string SettingToChange
        {
            get { return @"StructuralHighlighting\Count"; }
        }
        public override string SettingToCount
        {
            get { return @"StructuralHighlighting\Item"; }
        }
    }
}
