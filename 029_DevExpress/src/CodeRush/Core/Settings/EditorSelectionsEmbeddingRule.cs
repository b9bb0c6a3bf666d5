/*
 * Configures BaseSettingsRule for the Editor\Selections\Embedding page, with Embeddings\Count to
 * change and the bare Embedding_ name, with no section, to count.
 */
namespace DevExpress.CodeRush.Core.Settings
{
    class EditorSelectionsEmbeddingRule : BaseSettingsRule
    {
        public override string PagePath
        {
            get { return @"Editor\Selections\Embedding"; }
        }
        public override string SettingToChange
        {
            get { return @"Embeddings\Count"; }
        }
        public override string SettingToCount
        {
            get { return "Embedding_"; }
        }
    }
}
