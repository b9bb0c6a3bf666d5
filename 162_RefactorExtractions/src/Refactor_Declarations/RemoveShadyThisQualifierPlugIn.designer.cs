namespace Refactor_Declarations {
	partial class RemoveShadyThisQualifierPlugIn {
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private DevExpress.CodeRush.Core.CodeProvider rpRemoveShadyThisQualifier;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if(disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RemoveShadyThisQualifierPlugIn));
			this.rpRemoveShadyThisQualifier = new DevExpress.CodeRush.Core.CodeProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpRemoveShadyThisQualifier)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpRemoveShadyThisQualifier
			// 
			this.rpRemoveShadyThisQualifier.ActionHintText = "Replace �this� with Local Variable";
			this.rpRemoveShadyThisQualifier.AutoActivate = true;
			this.rpRemoveShadyThisQualifier.AutoUndo = true;
			this.rpRemoveShadyThisQualifier.CodeIssueMessage = null;
			this.rpRemoveShadyThisQualifier.Description = "Replaces the suspicious use of the �this� qualifier in the inner function with a " +
    "new local variable declared (and assigned) in the outer scope.";
			this.rpRemoveShadyThisQualifier.NeedsSelection = false;
			this.rpRemoveShadyThisQualifier.ProviderName = "Replace �this� with Local Variable";
			this.rpRemoveShadyThisQualifier.Register = true;
			this.rpRemoveShadyThisQualifier.RequiresSubMenuChoice = false;
			this.rpRemoveShadyThisQualifier.SupportsAsyncMode = false;
			this.rpRemoveShadyThisQualifier.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpRemoveShadyThisQualifier_CheckAvailability);
			this.rpRemoveShadyThisQualifier.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpRemoveShadyThisQualifier_LanguageSupported);
			this.rpRemoveShadyThisQualifier.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpRemoveShadyThisQualifier_Apply);
			this.rpRemoveShadyThisQualifier.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpRemoveShadyThisQualifier_PreparePreview);
			((System.ComponentModel.ISupportInitialize)(this.rpRemoveShadyThisQualifier)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
	}
}
