/*
 * Options page holding one check box that controls whether the generated contract gets a default
 * error message. Settings live in storage under the category Editor\Refactoring and page Add
 * Contract. When the page is prepared or its options change, the box is filled from
 * AddContractSettings loaded from storage. Restoring defaults shows AddContractSettings.GetDefault
 * without saving. Committing saves a new settings object built from the box.
 */
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;

namespace Refactor_CreateMethodContract
{
    [UserLevel(UserLevel.NewUser)]
    public partial class OptAddContract : OptionsPage
    {
        protected override void Initialize()
        {
            base.Initialize();
              
        }
        #region Framework
        public static string GetCategory()
        {
            return @"Editor\Refactoring";
        }

        public static string GetPageName()
        {
            return "Add Contract";
        }

        /// <summary>
        /// Storage for this page's category and name, fetched fresh on each access.
        /// </summary>
        public static DecoupledStorage Storage
        {
            get { return CodeRush.Options.GetStorage(GetCategory(), GetPageName()); }
        }
        #endregion

        #region Reload
        private void Reload(DecoupledStorage storage)
        {
            AddContractSettings settings = AddContractSettings.LoadFrom(storage);
            UpdateUI(settings);            
        }

        protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
        {
            Reload(ea.Storage);
        }

        /// <summary>
        /// The UI only shows ProvideDefaultContractMessage, so that is the only setting loaded or
        /// saved.
        /// </summary>
        private void UpdateUI(AddContractSettings settings)
        {
            chkProvideContractMessage.Checked = settings.ProvideDefaultContractMessage;
        }
        #endregion

        private void OptCreateCaseBlocks_PreparePage(object sender, OptionsPageStorageEventArgs ea)
        {
            Reload(ea.Storage);
        }

        private void OptCreateCaseBlocks_CommitChanges(object sender, CommitChangesEventArgs ea)
        {
            // Commit opens its own storage keyed by the OptAddContract type rather than using the
            // Storage property, and disposes it after Save.
            using (DecoupledStorage storage = new DecoupledStorage(typeof(OptAddContract)))
            {
                AddContractSettings SettingsNew = new AddContractSettings();
                SettingsNew.ProvideDefaultContractMessage = chkProvideContractMessage.Checked;
                #region write settings
                SettingsNew.Save(storage);
                #endregion  
            }           
        }                   

        /// <summary>
        /// Only changes the check box; nothing is stored until the page commits.
        /// </summary>
        private void OptCreateCaseBlocks_RestoreDefaults(object sender, OptionsPageEventArgs ea)
        {
            AddContractSettings settings = AddContractSettings.GetDefault();
            UpdateUI(settings);
        }

        public OptAddContract()
        {
            InitializeComponent();
        }

        public override string Category
        {
            get { return GetCategory(); }
        }

        public override string PageName
        {
            get { return GetPageName(); }
        }

        public static string FullPath
        {
            get { return GetCategory() + @"\" + GetPageName(); }
        }

        /// <summary>
        /// Opens the Options dialog at this page through FullPath, which is "Editor\Refactoring\Add
        /// Contract".
        /// </summary>
        public static void Show()
        {
            CodeRush.Command.Execute("Options", OptAddContract.FullPath);
        }
    }
}
