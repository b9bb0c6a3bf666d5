/*
 * Configures BaseSettingsRule for the IDE\Shortcuts_Selection_Embedding_HTML page, with
 * Header\Count as the setting to change and Command as the setting to count.
 */
namespace DevExpress.CodeRush.Core.Settings
{
    class IDEShortcutsSelectionEmbeddingHTMLRule : BaseSettingsRule
    {
        public override string PagePath
        {
            get { return @"IDE\Shortcuts_Selection_Embedding_HTML"; }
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
