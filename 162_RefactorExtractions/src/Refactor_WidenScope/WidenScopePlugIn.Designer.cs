using System.ComponentModel;
using System.Drawing;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;

namespace Refactor_WidenScope {
    partial class WidenScopePlugIn {
        private IContainer components;
        private RefactoringProvider rpWidenScope;
        private BlockTargetPicker btpWidenScope;

        #region Component Designer generated code
        private void InitializeComponent() {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(WidenScopePlugIn));
            InsertionPoint insertionPoint1 = new InsertionPoint();
            this.rpWidenScope = new RefactoringProvider(this.components);
            this.btpWidenScope = new BlockTargetPicker(this.components);
            ((ISupportInitialize)(this.rpWidenScope)).BeginInit();
            ((ISupportInitialize)(this.btpWidenScope)).BeginInit();
            ((ISupportInitialize)(this)).BeginInit();
            // 
            // rpWidenScope
            // 
            this.rpWidenScope.ActionHintText = "$Widen Scope";
            this.rpWidenScope.ApplicationSphere.CodeMoving = true;
            this.rpWidenScope.ApplicationSphere.CodeSimplification = false;
            this.rpWidenScope.ApplicationSphere.MemberSignature = false;
            this.rpWidenScope.AutoActivate = true;
            this.rpWidenScope.AutoUndo = true;
            this.rpWidenScope.CodeIssueMessage = null;
            this.rpWidenScope.Description = "$Moves the declaration for this variable outside the current scope block.";
            this.rpWidenScope.NeedsSelection = false;
            this.rpWidenScope.ParentMenu = null;
            this.rpWidenScope.ProviderName = "Widen Scope";
            this.rpWidenScope.Register = true;
            this.rpWidenScope.RequiresSubMenuChoice = false;
            this.rpWidenScope.SupportsAsyncMode = false;
            this.rpWidenScope.CheckAvailability += this.rpWidenScope_CheckAvailability;
            this.rpWidenScope.LanguageSupported += this.rpWidenScope_LanguageSupported;
            this.rpWidenScope.Apply += this.rpWidenScope_Apply;
            this.rpWidenScope.PreparePreview += this.rpWidenScope_PreparePreview;
            // 
            // btpWidenScope
            // 
            this.btpWidenScope.BigHint = null;
            this.btpWidenScope.Code = null;
            this.btpWidenScope.ConstraintRange = ((SourceRange)(resources.GetObject("btpWidenScope.ConstraintRange")));
            insertionPoint1.ArrowFillColor = Color.Red;
            insertionPoint1.ArrowFillOpacity = 30;
            insertionPoint1.ArrowLineColor = Color.Red;
            insertionPoint1.LineColor = Color.Red;
            insertionPoint1.LineOpacity = 200;
            this.btpWidenScope.InsertionPoint = insertionPoint1;
            this.btpWidenScope.IsModalMode = false;
            this.btpWidenScope.IterationMode = IterationMode.Custom;
            this.btpWidenScope.ShortcutsHint = null;
            this.btpWidenScope.IterateElement += this.btpWidenScope_IterateElement;
            this.btpWidenScope.TargetSelected += this.btpWidenScope_TargetSelected;
            // 
            // WidenScopePlugIn
            // 
            this.OptionsChanged += this.WidenScopePlugIn_OptionsChanged;
            ((ISupportInitialize)(this.rpWidenScope)).EndInit();
            ((ISupportInitialize)(this.btpWidenScope)).EndInit();
            ((ISupportInitialize)(this)).EndInit();
        }
        #endregion
    }
}
