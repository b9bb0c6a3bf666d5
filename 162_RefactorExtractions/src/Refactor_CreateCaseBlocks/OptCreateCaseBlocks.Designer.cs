using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using System.ComponentModel;
namespace Refactor_CreateCaseBlocks
{
    partial class OptCreateCaseBlocks
    {
        private IContainer components = null;
        private CheckEdit chkGenerateDefaultBlock;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.chkGenerateDefaultBlock = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // chkGenerateDefaultBlock
            // 
            this.chkGenerateDefaultBlock.AutoSize = true;
            this.chkGenerateDefaultBlock.Location = new System.Drawing.Point(14, 14);
            this.chkGenerateDefaultBlock.Name = "chkGenerateDefaultBlock";
            this.chkGenerateDefaultBlock.Size = new System.Drawing.Size(302, 17);
            this.chkGenerateDefaultBlock.TabIndex = 0;
            this.chkGenerateDefaultBlock.Text = "Generate a default case block for enums I have source to";
            // 
            // OptCreateCaseBlocks
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(chkGenerateDefaultBlock);
            this.Name = "OptCreateCaseBlocks";
            this.PreparePage += new PreparePageEventHandler(OptCreateCaseBlocks_PreparePage);
            this.RestoreDefaults += new RestoreDefaultsEventHandler(OptCreateCaseBlocks_RestoreDefaults);
            this.CommitChanges += new CommitChangesEventHandler(OptCreateCaseBlocks_CommitChanges);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #region Properties...
        public static DecoupledStorage Storage
        {
            get { return CodeRush.Options.GetStorage(OptCreateCaseBlocks.GetCategory(), OptCreateCaseBlocks.GetPageName()); }
        }

        public override string Category
        {
            get { return OptCreateCaseBlocks.GetCategory(); }
        }

        public override string PageName
        {
            get { return OptCreateCaseBlocks.GetPageName(); }
        }

        public static string FullPath
        {
            get { return OptCreateCaseBlocks.GetCategory() + "\\" + OptCreateCaseBlocks.GetPageName(); }
        }
        #endregion PageGroup

        public static void Show()
        {
            CodeRush.Command.Execute("Options", FullPath);
        }
    }
}
