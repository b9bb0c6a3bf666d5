namespace CR_CodeIssueUI
{
    partial class IssueSuppressionPlugIn
    {
        public IssueSuppressionPlugIn()
        {
            InitializeComponent();
        }

        private System.ComponentModel.IContainer components;
        private DevExpress.CodeRush.Core.SmartTagProvider stpSuppression;
        private DevExpress.CodeRush.Core.Action actShowIssueSuppressionOptions;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IssueSuppressionPlugIn));
            this.stpSuppression = new DevExpress.CodeRush.Core.SmartTagProvider(this.components);
            this.actShowIssueSuppressionOptions = new DevExpress.CodeRush.Core.Action(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.stpSuppression)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actShowIssueSuppressionOptions)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // stpSuppression
            // 
            this.stpSuppression.Description = "";
            this.stpSuppression.ImageBackColor = System.Drawing.Color.FromArgb(0, 254, 0);
            this.stpSuppression.MenuOrder = 3;
            this.stpSuppression.ProviderName = "Suppress Issue";
            this.stpSuppression.Register = true;
            this.stpSuppression.ShowInContextMenu = false;
            this.stpSuppression.ShowInPopupMenu = false;
            this.stpSuppression.GetSmartTagItems += new DevExpress.CodeRush.Core.GetSmartTagItemsEventHandler(this.stpSuppression_GetSmartTagItems);
            this.stpSuppression.GetSmartTagItemColors += new DevExpress.CodeRush.Core.GetSmartTagItemColorsEventHandler(this.stpSuppression_GetSmartTagItemColors);
            // 
            // actShowIssueSuppressionOptions
            // 
            this.actShowIssueSuppressionOptions.ActionName = "ShowIssueSuppressionOptions";
            this.actShowIssueSuppressionOptions.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actShowIssueSuppressionOptions.Description = "Shows context menu with issue suppression options.";
            this.actShowIssueSuppressionOptions.Image = null;
            this.actShowIssueSuppressionOptions.ImageBackColor = System.Drawing.Color.FromArgb(0, 254, 0);
            this.actShowIssueSuppressionOptions.ToolbarItem.ButtonIsPressed = false;
            this.actShowIssueSuppressionOptions.ToolbarItem.Image = null;
            this.actShowIssueSuppressionOptions.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actShowIssueSuppressionOptions_Execute);
            this.actShowIssueSuppressionOptions.CheckAvailability += new DevExpress.CodeRush.Core.CheckActionAvailabilityEventHandler(this.actShowIssueSuppressionOptions_CheckAvailability);
            ((System.ComponentModel.ISupportInitialize)(this.stpSuppression)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actShowIssueSuppressionOptions)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
    }
}
