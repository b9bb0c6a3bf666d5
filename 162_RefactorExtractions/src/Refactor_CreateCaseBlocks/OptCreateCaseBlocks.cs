/*
 * Options page named Create Case Blocks under Editor\Refactoring that shows the default-block
 * setting as a single checkbox. Preparing the page and an options change both reload the settings
 * from the storage they are given and copy the value to the checkbox. Restoring defaults sets only
 * the checkbox. Committing builds new settings from the checkbox state and saves them to storage
 * opened for this page type.
 */
using DevExpress.CodeRush.Core;
using System.Windows.Forms;

namespace Refactor_CreateCaseBlocks
{
    [UserLevel(UserLevel.NewUser)]
    public partial class OptCreateCaseBlocks : OptionsPage
    {
        public OptCreateCaseBlocks()
        {
            InitializeComponent();
        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Together with the page name, this category also forms the storage location that the
        /// plug-in reads its settings from.
        /// </summary>
        public static string GetCategory()
        {
            return @"Editor\Refactoring";
        }

        public static string GetPageName()
        {
            return "Create Case Blocks";
        }

        private void Reload(DecoupledStorage storage)
        {
            CreateCaseBlocksSettings settings = CreateCaseBlocksSettings.LoadFrom(storage);
            UpdateUI(settings);
        }

        protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
        {
            Reload(ea.Storage);
        }

        private void UpdateUI(CreateCaseBlocksSettings settings)
        {
            chkGenerateDefaultBlock.Checked = settings.GenerateDefaultBlock;
        }

        private void OptCreateCaseBlocks_PreparePage(object sender, OptionsPageStorageEventArgs ea)
        {
            Reload(ea.Storage);
        }

        private void OptCreateCaseBlocks_CommitChanges(object sender, CommitChangesEventArgs ea)
        {
            // The storage is disposed as soon as the value has been written.
            using (DecoupledStorage storage = new DecoupledStorage(typeof(OptCreateCaseBlocks)))
            {
                // Create settings instance
                CreateCaseBlocksSettings settings = new CreateCaseBlocksSettings();

                // Save to storage
                settings.GenerateDefaultBlock = chkGenerateDefaultBlock.Checked;

                settings.Save(storage);
            }
        }

        private void OptCreateCaseBlocks_RestoreDefaults(object sender, OptionsPageEventArgs ea)
        {
            // Only the checkbox changes here; storage keeps its stored value until changes are
            // committed.
            CreateCaseBlocksSettings settings = CreateCaseBlocksSettings.GetDefault();
            UpdateUI(settings);
        }
    }
}
