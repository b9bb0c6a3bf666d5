namespace ObreRio.Searchers {
    partial class MvcSearcherPlugIn {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.spMvcAction = new DevExpress.CodeRush.Core.SearchProvider();
            this.spMvcController = new DevExpress.CodeRush.Core.SearchProvider();
            this.spRazorSection = new DevExpress.CodeRush.Core.SearchProvider();
            ((System.ComponentModel.ISupportInitialize)(this.spMvcAction)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spMvcController)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spRazorSection)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // spMvcAction
            // 
            this.spMvcAction.ActiveFileOnly = false;
            this.spMvcAction.AffectProjectItems = true;
            this.spMvcAction.Description = "";
            this.spMvcAction.ProviderName = "MVC Action References Searcher";
            this.spMvcAction.Register = true;
            this.spMvcAction.UseForNavigation = true;
            this.spMvcAction.UseForRenaming = true;
            this.spMvcAction.CheckAvailability += new DevExpress.CodeRush.Core.CheckSearchAvailabilityEventHandler(this.spMvcAction_CheckAvailability);
            this.spMvcAction.SearchReferences += new DevExpress.CodeRush.Core.SearchReferencesEventHandler(this.spMvcAction_SearchReferences);
            this.spMvcAction.CollectAffectedProjectItems += new DevExpress.CodeRush.Core.GetAffectedProjectItemsEventHandler(this.spMvcAction_CollectAffectedProjectItems);
            // 
            // spMvcController
            // 
            this.spMvcController.ActiveFileOnly = false;
            this.spMvcController.AffectProjectItems = true;
            this.spMvcController.Description = "";
            this.spMvcController.ProviderName = "MVC Controller References Searcher";
            this.spMvcController.Register = true;
            this.spMvcController.UseForNavigation = true;
            this.spMvcController.UseForRenaming = true;
            this.spMvcController.CheckAvailability += new DevExpress.CodeRush.Core.CheckSearchAvailabilityEventHandler(this.spMvcController_CheckAvailability);
            this.spMvcController.SearchReferences += new DevExpress.CodeRush.Core.SearchReferencesEventHandler(this.spMvcController_SearchReferences);
            this.spMvcController.CollectAffectedProjectItems += new DevExpress.CodeRush.Core.GetAffectedProjectItemsEventHandler(this.spMvcController_CollectAffectedProjectItems);
            // 
            // spRazorSection
            // 
            this.spRazorSection.ActiveFileOnly = false;
            this.spRazorSection.AffectProjectItems = false;
            this.spRazorSection.Description = "Searching for references of the Razor Section";
            this.spRazorSection.ProviderName = "Razor Section Searcher";
            this.spRazorSection.Register = true;
            this.spRazorSection.UseForNavigation = true;
            this.spRazorSection.UseForRenaming = true;
            this.spRazorSection.CheckAvailability += new DevExpress.CodeRush.Core.CheckSearchAvailabilityEventHandler(this.spRazorSection_CheckAvailability);
            this.spRazorSection.SearchReferences += new DevExpress.CodeRush.Core.SearchReferencesEventHandler(this.spRazorSection_SearchReferences);
            ((System.ComponentModel.ISupportInitialize)(this.spMvcAction)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spMvcController)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spRazorSection)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

        #endregion

        private DevExpress.CodeRush.Core.SearchProvider spMvcAction;
        private DevExpress.CodeRush.Core.SearchProvider spMvcController;
        private DevExpress.CodeRush.Core.SearchProvider spRazorSection;
    }
}
