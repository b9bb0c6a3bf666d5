namespace CR_XamlPaste
{
    partial class PlugIn1
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.cdePasteAsXaml = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            this.cdePasteAsSVG = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            this.cdePasteAsCodeGdi = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            this.actCreatePasteAsXamlTest = new DevExpress.CodeRush.Core.Action(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.cdePasteAsXaml)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cdePasteAsSVG)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cdePasteAsCodeGdi)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actCreatePasteAsXamlTest)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // cdePasteAsXaml
            // 
            this.cdePasteAsXaml.ActionHintText = "Paste as XAML";
            this.cdePasteAsXaml.ApplicationSphere.CodeMoving = false;
            this.cdePasteAsXaml.ApplicationSphere.CodeSimplification = false;
            this.cdePasteAsXaml.ApplicationSphere.MemberSignature = false;
            this.cdePasteAsXaml.AutoActivate = true;
            this.cdePasteAsXaml.AutoUndo = false;
            this.cdePasteAsXaml.BeginGroup = false;
            this.cdePasteAsXaml.CodeIssueMessage = null;
            this.cdePasteAsXaml.Description = "Pastes the shape data on the clipboard as converted XAML.";
            this.cdePasteAsXaml.DisplayName = "Paste as XAML";
            this.cdePasteAsXaml.Image = null;
            this.cdePasteAsXaml.NeedsSelection = false;
            this.cdePasteAsXaml.ParentMenu = null;
            this.cdePasteAsXaml.ProviderName = "PasteAsXaml";
            this.cdePasteAsXaml.Register = true;
            this.cdePasteAsXaml.RequiresSubMenuChoice = false;
            this.cdePasteAsXaml.SupportsAsyncMode = false;
            this.cdePasteAsXaml.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cdePasteAsXaml_CheckAvailability);
            this.cdePasteAsXaml.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cdePasteAsXaml_Apply);
            // 
            // cdePasteAsSVG
            // 
            this.cdePasteAsSVG.ActionHintText = "Paste as SVG";
            this.cdePasteAsSVG.ApplicationSphere.CodeMoving = false;
            this.cdePasteAsSVG.ApplicationSphere.CodeSimplification = false;
            this.cdePasteAsSVG.ApplicationSphere.MemberSignature = false;
            this.cdePasteAsSVG.AutoActivate = true;
            this.cdePasteAsSVG.AutoUndo = false;
            this.cdePasteAsSVG.BeginGroup = false;
            this.cdePasteAsSVG.CodeIssueMessage = null;
            this.cdePasteAsSVG.Description = "Pastes the shape data on the clipboard as converted SVG.";
            this.cdePasteAsSVG.DisplayName = "Paste as SVG";
            this.cdePasteAsSVG.Image = null;
            this.cdePasteAsSVG.NeedsSelection = false;
            this.cdePasteAsSVG.ParentMenu = null;
            this.cdePasteAsSVG.ProviderName = "PasteAsSvg";
            this.cdePasteAsSVG.Register = true;
            this.cdePasteAsSVG.RequiresSubMenuChoice = false;
            this.cdePasteAsSVG.SupportsAsyncMode = false;
            this.cdePasteAsSVG.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cdePasteAsSVG_CheckAvailability);
            this.cdePasteAsSVG.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cdePasteAsSVG_Apply);
            // 
            // cdePasteAsCodeGdi
            // 
            this.cdePasteAsCodeGdi.ActionHintText = "Paste as Code (GDI+)";
            this.cdePasteAsCodeGdi.ApplicationSphere.CodeMoving = false;
            this.cdePasteAsCodeGdi.ApplicationSphere.CodeSimplification = false;
            this.cdePasteAsCodeGdi.ApplicationSphere.MemberSignature = false;
            this.cdePasteAsCodeGdi.AutoActivate = true;
            this.cdePasteAsCodeGdi.AutoUndo = false;
            this.cdePasteAsCodeGdi.BeginGroup = false;
            this.cdePasteAsCodeGdi.CodeIssueMessage = null;
            this.cdePasteAsCodeGdi.Description = "Pastes the shape data on the clipboard as converted source code using GDI+ to re" +
                "create the shape.";
            this.cdePasteAsCodeGdi.DisplayName = "Paste as Code (GDI+) - Beta";
            this.cdePasteAsCodeGdi.Image = null;
            this.cdePasteAsCodeGdi.NeedsSelection = false;
            this.cdePasteAsCodeGdi.ParentMenu = null;
            this.cdePasteAsCodeGdi.ProviderName = "PasteAsCodeGdi";
            this.cdePasteAsCodeGdi.Register = true;
            this.cdePasteAsCodeGdi.RequiresSubMenuChoice = false;
            this.cdePasteAsCodeGdi.SupportsAsyncMode = false;
            this.cdePasteAsCodeGdi.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cdePasteAsCodeGdi_CheckAvailability);
            this.cdePasteAsCodeGdi.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cdePasteAsCodeGdi_Apply);
            // 
            // actCreatePasteAsXamlTest
            // 
            this.actCreatePasteAsXamlTest.ActionName = "CreatePasteAsXamlTest";
            this.actCreatePasteAsXamlTest.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actCreatePasteAsXamlTest.Description = "Creates a new test case for the Paste as Xaml plug-in.";
            this.actCreatePasteAsXamlTest.ImageBackColor = System.Drawing.Color.Empty;
            this.actCreatePasteAsXamlTest.RegisterInCR = false;
            this.actCreatePasteAsXamlTest.ToolbarItem.ButtonIsPressed = false;
            this.actCreatePasteAsXamlTest.ToolbarItem.Caption = null;
            this.actCreatePasteAsXamlTest.ToolbarItem.Enabled = true;
            this.actCreatePasteAsXamlTest.ToolbarItem.Image = null;
            this.actCreatePasteAsXamlTest.ToolbarItem.ToolbarName = null;
            this.actCreatePasteAsXamlTest.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actCreatePasteAsXamlTest_Execute);
            // 
            // PlugIn1
            // 
            this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.PlugIn1_OptionsChanged);
            this.KeyPressed += new DevExpress.CodeRush.Core.KeyPressedEventHandler(this.PlugIn1_KeyPressed);
            ((System.ComponentModel.ISupportInitialize)(this.cdePasteAsXaml)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cdePasteAsSVG)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cdePasteAsCodeGdi)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actCreatePasteAsXamlTest)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

        #endregion

        private DevExpress.CodeRush.Core.CodeProvider cdePasteAsXaml;
        private DevExpress.CodeRush.Core.CodeProvider cdePasteAsSVG;
        private DevExpress.CodeRush.Core.CodeProvider cdePasteAsCodeGdi;
        private DevExpress.CodeRush.Core.Action actCreatePasteAsXamlTest;
    }
}
