namespace Refactor_WidenScope {
    using System;
    using DevExpress.CodeRush.Core;
    using DevExpress.Refactor.Core;
    using DevExpress.CodeRush.StructuralParser;
    using DevExpress.CodeRush.PlugInCore;
    using DevExpress.ZenmeRix;
    using DevExpress.CodeRush.Common;
    
    public partial class PromoteToFieldPlugIn {
        
        private System.ComponentModel.IContainer components;

        private DevExpress.Refactor.Core.RefactoringProvider rpPromoteToField;
        private DevExpress.CodeRush.PlugInCore.TargetPicker tpPromoteToField;
        
        #region InitializationMethods

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            DevExpress.CodeRush.Core.InsertionPoint insertionPoint1 = new DevExpress.CodeRush.Core.InsertionPoint();
            this.rpPromoteToField = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            this.tpPromoteToField = new DevExpress.CodeRush.PlugInCore.TargetPicker(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpPromoteToField)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tpPromoteToField)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpPromoteToField
            // 
            this.rpPromoteToField.ActionHintText = "$Promote to Field";
            this.rpPromoteToField.ApplicationSphere.CodeMoving = true;
            this.rpPromoteToField.ApplicationSphere.CodeSimplification = false;
            this.rpPromoteToField.ApplicationSphere.MemberSignature = false;
            this.rpPromoteToField.AutoActivate = true;
            this.rpPromoteToField.AutoUndo = false;
            this.rpPromoteToField.CodeIssueMessage = null;
            this.rpPromoteToField.Description = "$Converts a local variable to a field variable.";
            this.rpPromoteToField.Image = null;
            this.rpPromoteToField.NeedsSelection = false;
            this.rpPromoteToField.ParentMenu = null;
            this.rpPromoteToField.ProviderName = "Widen Scope (promote to field)";
            this.rpPromoteToField.Register = true;
            this.rpPromoteToField.RequiresSubMenuChoice = false;
            this.rpPromoteToField.SupportsAsyncMode = false;
            this.rpPromoteToField.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpPromoteToField_CheckAvailability);
            this.rpPromoteToField.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpPromoteToField_LanguageSupported);
            this.rpPromoteToField.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpPromoteToField_Apply);
            this.rpPromoteToField.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpPromoteToField_ShowPreview);
            // 
            // tpPromoteToField
            // 
            this.tpPromoteToField.BigHint = null;
            this.tpPromoteToField.Code = null;
            insertionPoint1.ArrowFillColor = System.Drawing.Color.Red;
            insertionPoint1.ArrowFillOpacity = ((byte)(30));
            insertionPoint1.ArrowLineColor = System.Drawing.Color.Red;
            insertionPoint1.LineColor = System.Drawing.Color.Red;
            insertionPoint1.LineOpacity = ((byte)(200));
            this.tpPromoteToField.InsertionPoint = insertionPoint1;
            this.tpPromoteToField.IsModalMode = true;
            this.tpPromoteToField.ShortcutsHint = null;
            this.tpPromoteToField.TargetSelected += new DevExpress.CodeRush.PlugInCore.TargetSelectedEventHandler(this.tpPromoteToField_TargetSelected);
            this.tpPromoteToField.Canceled += new System.EventHandler(this.tpPromoteToField_Canceled);
            this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.PromoteToFieldPlugIn_OptionsChanged);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpPromoteToField)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tpPromoteToField)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion
    }
}
