namespace DevExpress.CodeRush.References {
	partial class NextReferencePlugIn {

		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.actCancelReferencesNav = new DevExpress.CodeRush.Engine.Action(this.components);
			this.actCommitReferencesNav = new DevExpress.CodeRush.Engine.Action(this.components);
			((System.ComponentModel.ISupportInitialize)(this.actCancelReferencesNav)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actCommitReferencesNav)).BeginInit();
			// 
			// actCancelReferencesNav
			// 
			this.actCancelReferencesNav.ActionName = "CancelReferencesNav";
			this.actCancelReferencesNav.ButtonText = "Cancel References Navigation";
			this.actCancelReferencesNav.CommonMenu = null;
			this.actCancelReferencesNav.Register = true;
			this.actCancelReferencesNav.RegisterMenuButton = false;
			this.actCancelReferencesNav.Execute += new DevExpress.CodeRush.Foundation.Actions.CommandExecuteEventHandler(this.actCancelReferencesNav_Execute);
			this.actCancelReferencesNav.CheckAvailability += new DevExpress.CodeRush.Foundation.Actions.CheckActionAvailabilityEventHandler(this.actCancelReferencesNav_CheckAvailability);
			
			// 
			// actCommitReferencesNav
			// 
			this.actCommitReferencesNav.ActionName = "CommitReferencesNav";
			this.actCommitReferencesNav.ButtonText = "Commit References Navigation";
			this.actCommitReferencesNav.CommonMenu = null;
			this.actCommitReferencesNav.Register = true;
			this.actCommitReferencesNav.RegisterMenuButton = false;
			this.actCommitReferencesNav.Execute += new DevExpress.CodeRush.Foundation.Actions.CommandExecuteEventHandler(this.actCommitReferencesNav_Execute);
			this.actCommitReferencesNav.CheckAvailability += new DevExpress.CodeRush.Foundation.Actions.CheckActionAvailabilityEventHandler(this.actCommitReferencesNav_CheckAvailability);
			
			((System.ComponentModel.ISupportInitialize)(this.actCancelReferencesNav)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actCommitReferencesNav)).EndInit();
		}
		#endregion

		private DevExpress.CodeRush.Engine.Action actCancelReferencesNav;
		private DevExpress.CodeRush.Engine.Action actCommitReferencesNav;
	}
}
