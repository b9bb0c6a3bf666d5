using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;

namespace Refactor_Consolidation {
	public partial class ConsolidateCodePlugIn {
		private System.ComponentModel.IContainer components;
		private CodeProvider cpConsolidateCode;
        private TargetPicker targetPicker1;
        private BigHint bigHint1;
        private System.Windows.Forms.Timer TextFieldCommittedTimer;

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
            DevExpress.CodeRush.Core.InsertionPoint insertionPoint1 = new DevExpress.CodeRush.Core.InsertionPoint();
            this.cpConsolidateCode = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            this.targetPicker1 = new DevExpress.CodeRush.PlugInCore.TargetPicker(this.components);
            this.bigHint1 = new DevExpress.CodeRush.PlugInCore.BigHint(this.components);
            this.TextFieldCommittedTimer = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.cpConsolidateCode)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.targetPicker1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bigHint1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // cpConsolidateCode
            // 
            this.cpConsolidateCode.ActionHintText = "";
            this.cpConsolidateCode.ApplicationSphere.CodeMoving = false;
            this.cpConsolidateCode.ApplicationSphere.CodeSimplification = false;
            this.cpConsolidateCode.ApplicationSphere.MemberSignature = false;
            this.cpConsolidateCode.AutoActivate = true;
            this.cpConsolidateCode.AutoUndo = false;
            this.cpConsolidateCode.CodeIssueMessage = null;
            this.cpConsolidateCode.Description = "Consolidates duplicated code into the selected target.";
            this.cpConsolidateCode.Image = null;
            this.cpConsolidateCode.NeedsSelection = false;
            this.cpConsolidateCode.ParentMenu = null;
            this.cpConsolidateCode.ProviderName = "Consolidate duplicate code to:";
            this.cpConsolidateCode.Register = true;
            this.cpConsolidateCode.RequiresSubMenuChoice = false;
            this.cpConsolidateCode.SupportsAsyncMode = true;
            this.cpConsolidateCode.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpConsolidateCode_CheckAvailability);
            this.cpConsolidateCode.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.cpConsolidateCode_LanguageSupported);
            this.cpConsolidateCode.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpConsolidateCode_Apply);
            this.cpConsolidateCode.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.cpConsolidateCode_PreparePreview);
            this.cpConsolidateCode.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.cpConsolidateCode_HidePreview);
            // 
            // targetPicker1
            // 
            this.targetPicker1.BigHint = null;
            this.targetPicker1.Code = null;
            insertionPoint1.ArrowFillColor = System.Drawing.Color.Red;
            insertionPoint1.ArrowFillOpacity = 30;
            insertionPoint1.ArrowLineColor = System.Drawing.Color.Red;
            insertionPoint1.LineColor = System.Drawing.Color.Red;
            insertionPoint1.LineOpacity = ((byte)(200));
            this.targetPicker1.InsertionPoint = insertionPoint1;
            this.targetPicker1.IsModalMode = true;
            this.targetPicker1.ShortcutsHint = null;
            this.targetPicker1.TargetSelected += new DevExpress.CodeRush.PlugInCore.TargetSelectedEventHandler(this.targetPicker1_TargetSelected);
            this.targetPicker1.Canceled += new System.EventHandler(this.targetPicker1_Canceled);
            // 
            // bigHint1
            // 
            this.bigHint1.Color = System.Drawing.Color.DarkGray;
            this.bigHint1.Feature = null;
            this.bigHint1.IsSingleton = false;
            this.bigHint1.OptionsPath = null;
            this.bigHint1.ResetDisplayCountOnStartup = false;
            this.bigHint1.Text = null;
            this.bigHint1.Title = null;
            this.bigHint1.UserGuidePage = null;
            // 
            // TextFieldCommittedTimer
            // 
            this.TextFieldCommittedTimer.Interval = 120000;
            this.TextFieldCommittedTimer.Tick += new System.EventHandler(this.TextFieldCommittedTimer_Tick);
            // 
            // ConsolidateCodePlugIn
            // 
            this.ProjectRenamed += new DevExpress.CodeRush.Core.ProjectRenamedHandler(this.ConsolidateCodePlugIn_ProjectRenamed);
            this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.ConsolidateCodePlugIn_OptionsChanged);
            ((System.ComponentModel.ISupportInitialize)(this.cpConsolidateCode)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.targetPicker1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bigHint1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
	}
}
