namespace Refactor_RemoveAttributeWithDefaultValue {
    partial class RemoveAttributeWithDefaultValuePlugIn {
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
			this.components = new System.ComponentModel.Container();
			this.rpRemoveAttributeWithDefaultValue = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            this.rpRemoveAttributeWithDefaultValueRemoveAll = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpRemoveAttributeWithDefaultValue)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpRemoveAttributeWithDefaultValueRemoveAll)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            //
            // rpRemoveAttributeWithDefaultValue
            //
            this.rpRemoveAttributeWithDefaultValue.ActionHintText = "";
			this.rpRemoveAttributeWithDefaultValue.AutoActivate = true;
			this.rpRemoveAttributeWithDefaultValue.AutoUndo = true;
			this.rpRemoveAttributeWithDefaultValue.Description = "Removes a potentially redundant property assignment from the XAML. Before removing" +
    ", you should verify that the default value being assigned to this property is in" +
    " fact redundant, and is not needed to override a style or runtime initialization" +
    ".";
            this.rpRemoveAttributeWithDefaultValue.ProviderName = "Remove potentially redundant assignment";
			this.rpRemoveAttributeWithDefaultValue.DisplayName = "Remove potentially redundant assignment";
            this.rpRemoveAttributeWithDefaultValue.Register = true;
            this.rpRemoveAttributeWithDefaultValue.SupportsAsyncMode = false;
            this.rpRemoveAttributeWithDefaultValue.LanguageSupported += rpRemoveUnusedAttribute_LanguageSupported;
            this.rpRemoveAttributeWithDefaultValue.PreparePreview += rpRemoveUnusedAttribute_PreparePreview;
            this.rpRemoveAttributeWithDefaultValue.Apply += rpRemoveUnusedAttribute_Apply;
            this.rpRemoveAttributeWithDefaultValue.CheckAvailability += rpRemoveUnusedAttribute_CheckAvailability;

            //
            // rpRemoveAttributeWithDefaultValueRemoveAll
            //
            this.rpRemoveAttributeWithDefaultValueRemoveAll.ActionHintText = "";
			this.rpRemoveAttributeWithDefaultValueRemoveAll.AutoActivate = true;
			this.rpRemoveAttributeWithDefaultValueRemoveAll.AutoUndo = true;
			this.rpRemoveAttributeWithDefaultValueRemoveAll.Description = "Removes all potentially redundant property assignments from the XAML file.";
			this.rpRemoveAttributeWithDefaultValueRemoveAll.ProviderName = "Remove potentially redundant assignment (remove all)";
			this.rpRemoveAttributeWithDefaultValueRemoveAll.Register = true;
			this.rpRemoveAttributeWithDefaultValueRemoveAll.SupportsAsyncMode = false;
			this.rpRemoveAttributeWithDefaultValueRemoveAll.LanguageSupported += rpRemoveUnusedAttribute_LanguageSupported;
			this.rpRemoveAttributeWithDefaultValueRemoveAll.PreparePreview += rpRemoveUnusedAttributeRemoveAll_PreparePreview;
			this.rpRemoveAttributeWithDefaultValueRemoveAll.Apply += rpRemoveUnusedAttributeRemoveAll_Apply;
			this.rpRemoveAttributeWithDefaultValueRemoveAll.CheckAvailability += rpRemoveUnusedAttributeRemoveAll_CheckAvailability;
            ((System.ComponentModel.ISupportInitialize)(this.rpRemoveAttributeWithDefaultValue)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpRemoveAttributeWithDefaultValueRemoveAll)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}

		#endregion

		private DevExpress.CodeRush.Core.CodeProvider rpRemoveAttributeWithDefaultValue;
		private DevExpress.CodeRush.Core.CodeProvider rpRemoveAttributeWithDefaultValueRemoveAll;
	}
}
