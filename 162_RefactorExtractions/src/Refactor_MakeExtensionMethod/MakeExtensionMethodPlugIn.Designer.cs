namespace Refactor_MakeExtensionMethod {
	using System;
	using System.ComponentModel;

	public partial class MakeExtensionMethodPlugIn {

		private System.ComponentModel.IContainer components;

		private DevExpress.Refactor.Core.RefactoringProvider rpMakeExtensionMethod;
		private DevExpress.CodeRush.PlugInCore.TargetPicker tpMakeExtensionMethod;

		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();

			DevExpress.CodeRush.Core.InsertionPoint insertionPoint1 = new DevExpress.CodeRush.Core.InsertionPoint();
			
			this.rpMakeExtensionMethod = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			this.tpMakeExtensionMethod = new DevExpress.CodeRush.PlugInCore.TargetPicker(this.components);

			((System.ComponentModel.ISupportInitialize)(this.rpMakeExtensionMethod)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.tpMakeExtensionMethod)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();

			this.rpMakeExtensionMethod.ActionHintText = "";
			this.rpMakeExtensionMethod.AutoActivate = true;
			this.rpMakeExtensionMethod.AutoUndo = false;
			this.rpMakeExtensionMethod.Description = "";
			this.rpMakeExtensionMethod.ProviderName = "Make Extension";
			this.rpMakeExtensionMethod.Register = true;
			this.rpMakeExtensionMethod.SupportsAsyncMode = false;
			this.rpMakeExtensionMethod.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpMakeExtensionMethod_LanguageSupported);
			this.rpMakeExtensionMethod.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpMakeExtensionMethod_Apply);
			this.rpMakeExtensionMethod.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpMakeExtensionMethod_CheckAvailability);

			this.tpMakeExtensionMethod.BigHint = null;
			insertionPoint1.ArrowFillColor = System.Drawing.Color.Red;
			insertionPoint1.ArrowFillOpacity = 30;
			insertionPoint1.ArrowLineColor = System.Drawing.Color.Red;
			insertionPoint1.LineColor = System.Drawing.Color.Red;
			insertionPoint1.LineOpacity = 200;
			this.tpMakeExtensionMethod.InsertionPoint = insertionPoint1;
			this.tpMakeExtensionMethod.IsModalMode = false;
			this.tpMakeExtensionMethod.ShortcutsHint = null;
			this.tpMakeExtensionMethod.Canceled += new System.EventHandler(this.tpMakeExtensionMethod_Canceled);
			this.tpMakeExtensionMethod.TargetSelected += new DevExpress.CodeRush.PlugInCore.TargetSelectedEventHandler(this.tpMakeExtensionMethod_TargetSelected);

			((System.ComponentModel.ISupportInitialize)(this.rpMakeExtensionMethod)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.tpMakeExtensionMethod)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}

		public MakeExtensionMethodPlugIn() {
			InitializeComponent();
		}

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
