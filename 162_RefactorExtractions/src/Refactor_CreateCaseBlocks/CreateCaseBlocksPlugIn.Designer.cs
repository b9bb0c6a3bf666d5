using DevExpress.CodeRush.Core;
using System.CodeDom;
using System.ComponentModel;

namespace Refactor_CreateCaseBlocks
{
    partial class CreateCaseBlocksPlugIn
    {
        private IContainer components;
        private CodeProvider rpCreateCaseBlocks;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required by the Component Designer.
        /// Do not modify the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CreateCaseBlocksPlugIn));

            #region CODE PROVIDERS...
            rpCreateCaseBlocks = new CodeProvider(components);
            ((ISupportInitialize)(rpCreateCaseBlocks)).BeginInit();
            ((ISupportInitialize)(this)).BeginInit();

            // 
            // rpCreateCaseBlocks
            // 
            rpCreateCaseBlocks.ActionHintText = "Create Case Blocks";
            rpCreateCaseBlocks.AutoActivate = true;
            rpCreateCaseBlocks.AutoUndo = true;
            rpCreateCaseBlocks.Description = "Generates case statements for each element in the Enum identifier at the caret.";
            rpCreateCaseBlocks.NeedsSelection = false;
            rpCreateCaseBlocks.ProviderName = "Create Case Blocks from Enum";
            rpCreateCaseBlocks.Register = true;
            rpCreateCaseBlocks.SupportsAsyncMode = false;
            rpCreateCaseBlocks.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(rpCreateCaseBlocks_Apply);
            rpCreateCaseBlocks.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(rpCreateCaseBlocks_CheckAvailability);
            rpCreateCaseBlocks.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(rpCreateCaseBlocks_PreparePreview);
            #endregion CODE PROVIDERS

            OptionsChanged += new OptionsChangedEventHandler(CreateCaseBlocksPlugIn_OptionsChanged);

            ((ISupportInitialize)(rpCreateCaseBlocks)).EndInit();
            ((ISupportInitialize)(this)).EndInit();
        }

        #region Properties...
        #endregion Properties
        #endregion Component Designer generated code
    }
}
