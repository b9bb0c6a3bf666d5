using System;

namespace CR_NextReference
{
    [global::DevExpress.CodeRush.Core.UserLevel(global::DevExpress.CodeRush.Core.UserLevel.NewUser)]
    public class OptNextReference : global::DevExpress.CodeRush.Core.OptionsPage
    {
        protected override void Initialize()
        {
            base.Initialize();
        }
        public static string GetCategory()
        {
            return "Editor\\Navigation";
        }

        public static string GetPageName()
        {
            return "Tab to Next Reference";
        }

        void TransferToControls(NextReferenceOptions options)
        {
            chkStartOfFieldDeclarations.Checked = options.CheckStartOfFieldDeclarations;
            chkVisualizeProcessing.Checked = options.VisualizeReferenceSearch;
            chkNavigateIntoDesignerCode.Checked = options.NavigateIntoDesignerCode;
            chkDropMarkerBeforeJump.Checked = options.DropMarkerBeforeJump;
        }

        NextReferenceOptions GetFromControls()
        {
            NextReferenceOptions result = new NextReferenceOptions();
            result.CheckStartOfFieldDeclarations = chkStartOfFieldDeclarations.Checked;
            result.VisualizeReferenceSearch = chkVisualizeProcessing.Checked;
            result.NavigateIntoDesignerCode = chkNavigateIntoDesignerCode.Checked;
            result.DropMarkerBeforeJump = chkDropMarkerBeforeJump.Checked;
            return result;
        }

        static NextReferenceOptions LoadOptions(global::DevExpress.CodeRush.Core.DecoupledStorage storage)
        {
            return NextReferenceOptions.LoadFrom(storage);
        }

        protected override void HandleOptionsChanged(global::DevExpress.CodeRush.Core.OptionsPageStorageEventArgs ea)
        {
            TransferToControls(LoadOptions(ea.Storage));
        }

        public static NextReferenceOptions LoadOptions()
        {
            return LoadOptions(Storage);
        }

        private void OptNextReference_RestoreDefaults(object sender, global::DevExpress.CodeRush.Core.OptionsPageEventArgs ea)
        {
            TransferToControls(NextReferenceOptions.GetDefaults());
        }

        private void OptNextReference_PreparePage(object sender, global::DevExpress.CodeRush.Core.OptionsPageStorageEventArgs ea)
        {
            TransferToControls(LoadOptions(ea.Storage));
        }

        private void OptNextReference_CommitChanges(object sender, global::DevExpress.CodeRush.Core.CommitChangesEventArgs ea)
        {
            NextReferenceOptions options = GetFromControls();
            using (global::DevExpress.CodeRush.Core.DecoupledStorage ds = ea.Storage)
            {
                options.Save(ds);
            }
        }

        public OptNextReference()
        {
            InitializeComponent();
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.chkStartOfFieldDeclarations = new global::DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkVisualizeProcessing = new global::DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkNavigateIntoDesignerCode = new global::DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkDropMarkerBeforeJump = new global::DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.chkStartOfFieldDeclarations.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkVisualizeProcessing.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkNavigateIntoDesignerCode.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkDropMarkerBeforeJump.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // chkStartOfFieldDeclarations
            // 
            this.chkStartOfFieldDeclarations.EditValue = true;
            this.chkStartOfFieldDeclarations.Location = new System.Drawing.Point(17, 21);
            this.chkStartOfFieldDeclarations.Name = "chkStartOfFieldDeclarations";
            this.chkStartOfFieldDeclarations.Properties.Caption = "Suppress availability when the caret is at the start of field declarations";
            this.chkStartOfFieldDeclarations.Size = new System.Drawing.Size(486, 18);
            this.chkStartOfFieldDeclarations.TabIndex = 0;
            // 
            // chkVisualizeProcessing
            // 
            this.chkVisualizeProcessing.EditValue = true;
            this.chkVisualizeProcessing.Location = new System.Drawing.Point(17, 46);
            this.chkVisualizeProcessing.Name = "chkVisualizeProcessing";
            this.chkVisualizeProcessing.Properties.Caption = "Visualize references search";
            this.chkVisualizeProcessing.Size = new System.Drawing.Size(486, 18);
            this.chkVisualizeProcessing.TabIndex = 1;
            // 
            // chkNavigateIntoDesignerCode
            // 
            this.chkNavigateIntoDesignerCode.EditValue = true;
            this.chkNavigateIntoDesignerCode.Location = new System.Drawing.Point(17, 71);
            this.chkNavigateIntoDesignerCode.Name = "chkNavigateIntoDesignerCode";
            this.chkNavigateIntoDesignerCode.Properties.Caption = "Navigate into designer code";
            this.chkNavigateIntoDesignerCode.Size = new System.Drawing.Size(486, 18);
            this.chkNavigateIntoDesignerCode.TabIndex = 2;
            this.chkNavigateIntoDesignerCode.ToolTip = "Note if the option is cleared and the caret starts inside the designer file, then" +
    " in that case it will cycle through all of the references in the designer code." +
    "";
            // 
            // chkDropMarkerBeforeJump
            // 
            this.chkDropMarkerBeforeJump.EditValue = true;
            this.chkDropMarkerBeforeJump.Location = new System.Drawing.Point(17, 95);
            this.chkDropMarkerBeforeJump.Name = "chkDropMarkerBeforeJump";
            this.chkDropMarkerBeforeJump.Properties.Caption = "Drop marker before jump";
            this.chkDropMarkerBeforeJump.Size = new System.Drawing.Size(486, 18);
            this.chkDropMarkerBeforeJump.TabIndex = 3;
            // 
            // OptNextReference
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.chkDropMarkerBeforeJump);
            this.Controls.Add(this.chkNavigateIntoDesignerCode);
            this.Controls.Add(this.chkVisualizeProcessing);
            this.Controls.Add(this.chkStartOfFieldDeclarations);
            this.Name = "OptNextReference";
            this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptNextReference_CommitChanges);
            this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptNextReference_PreparePage);
            this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptNextReference_RestoreDefaults);
            ((System.ComponentModel.ISupportInitialize)(this.chkStartOfFieldDeclarations.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkVisualizeProcessing.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkNavigateIntoDesignerCode.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkDropMarkerBeforeJump.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private global::System.ComponentModel.IContainer components;
        private global::DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkStartOfFieldDeclarations;
        private global::DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkVisualizeProcessing;
        private global::DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkNavigateIntoDesignerCode;
        private global::DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkDropMarkerBeforeJump;
        public static global::DevExpress.CodeRush.Core.DecoupledStorage Storage
        {
            get
            {
                return global::DevExpress.CodeRush.Core.CodeRush.Options.GetStorage(GetCategory(), GetPageName());
            }
        }
        public override string Category
        {
            get
            {
                return GetCategory();
            }
        }

        public override string PageName
        {
            get
            {
                return GetPageName();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        public static string FullPath
        {
            get
            {
                return String.Concat(GetCategory(), "\\", GetPageName());
            }
        }

        public static void Show()
        {
            global::DevExpress.CodeRush.Core.CodeRush.Command.Execute("Options", FullPath);
        }
    }
}
