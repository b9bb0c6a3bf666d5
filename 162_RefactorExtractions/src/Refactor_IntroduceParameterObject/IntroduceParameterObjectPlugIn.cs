/*
 * Registers four refactoring providers that turn selected method parameters into a single object,
 * a Tuple, a Point or a Size. Each provider's check, apply and preview events pass a
 * TargetObjectType to the shared IsAvailable, ApplyRefactoring and PreparePreview. IsAvailable
 * runs the cascade analysis and caches it in _AnalyzeInstruction. Apply and preview reuse that
 * cache through VerifyAnalyzer. The cache is cleared after each apply, when the document is
 * deactivated and after every parse. Options are loaded lazily and reloaded when this plugin's
 * options page changes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.ComponentModel;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.Core.Replacement;

namespace Refactor_IntroduceParameterObject {
    public class IntroduceParameterObjectPlugIn : StandardPlugIn {
        #region InitializePlugIn\FinalizePlugIn
        // DesignerCodeStart
        #region PlugIn Designer generated code

        // required designer variable
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Stays null until the Options getter first needs it, and is replaced whenever the options
        /// page changes.
        /// </summary>
        private IntroduceParameterObjectOptions _Options;
        private RefactoringProvider rpIntroduceObject;
        private RefactoringProvider rpIntroduceTuple;
        private RefactoringProvider rpIntroducePoint;
        private RefactoringProvider rpIntroduceSize;
        /// <summary>
        /// Copied from the cached analysis in VerifyAnalyzer and passed into each instruction built
        /// for apply or preview.
        /// </summary>
        TargetOverloadType _TargetOverloadType;
        /// <summary>
        /// Shared between the availability check and the later apply or preview. It is reset at the
        /// start of every IsAvailable call that gets past the null check.
        /// </summary>
        private AnalyzeInstruction _AnalyzeInstruction;

        public IntroduceParameterObjectPlugIn()
            : base() {
            InitializeComponent();
            // Must run after InitializeComponent, because the providers do not exist before that.
            // It replaces the designer's "$" texts, but only on rpIntroduceObject. The other
            // providers keep their designer strings.
            LoadUserInterfaceText();
        }

        public void LoadUserInterfaceText() {
            this.rpIntroduceObject.DisplayName = DevExpress.Refactor.Core.UI.IntroduceParameterObject.Name;
            this.rpIntroduceObject.Description = DevExpress.Refactor.Core.UI.IntroduceParameterObject.Description;
            this.rpIntroduceObject.ActionHintText = DevExpress.Refactor.Core.UI.IntroduceParameterObject.ActionHintText;

        }

        // InitializePlugIn and FinalizePlugIn for PlugIn developers.
        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }
        #endregion
        // DesignerCodeEnd
        #endregion
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IntroduceParameterObjectPlugIn));
            this.rpIntroduceObject = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            this.rpIntroduceTuple = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            this.rpIntroducePoint = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            this.rpIntroduceSize = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpIntroduceObject)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpIntroduceTuple)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpIntroducePoint)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpIntroduceSize)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpIntroduceObject
            // 
            this.rpIntroduceObject.ActionHintText = "$Introduce Object";
            this.rpIntroduceObject.AutoActivate = true;
            this.rpIntroduceObject.AutoUndo = false;
            this.rpIntroduceObject.ApplicationSphere.MemberSignature = true;
            this.rpIntroduceObject.CodeIssueMessage = null;
            this.rpIntroduceObject.Description = "$Consolidates selected parameters into single object.";
            this.rpIntroduceObject.NeedsSelection = false;
            this.rpIntroduceObject.ParentMenu = null;
            this.rpIntroduceObject.ProviderName = "Introduce Parameter Object";
            this.rpIntroduceObject.Register = true;
            this.rpIntroduceObject.RequiresSubMenuChoice = false;
            this.rpIntroduceObject.SupportsAsyncMode = true;
            this.rpIntroduceObject.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpIntroduceObject_CheckAvailability);
            this.rpIntroduceObject.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpIntroduceObject_Apply);
            this.rpIntroduceObject.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpIntroduceObject_PreparePreview);
            // 
            // rpIntroduceTuple
            // 
            this.rpIntroduceTuple.ActionHintText = "";
            this.rpIntroduceTuple.AutoActivate = true;
            this.rpIntroduceTuple.AutoUndo = false;
            this.rpIntroduceTuple.ApplicationSphere.MemberSignature = true;
            this.rpIntroduceTuple.CodeIssueMessage = null;
            this.rpIntroduceTuple.Description = "Consolidates selected parameters into a Tuple object.";
            this.rpIntroduceTuple.NeedsSelection = false;
            this.rpIntroduceTuple.ParentMenu = null;
            this.rpIntroduceTuple.ProviderName = "Convert to Tuple";
            this.rpIntroduceTuple.Register = true;
            this.rpIntroduceTuple.RequiresSubMenuChoice = false;
            this.rpIntroduceTuple.SupportsAsyncMode = true;
            this.rpIntroduceTuple.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpIntroduceTuple_CheckAvailability);
            this.rpIntroduceTuple.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpIntroduceTuple_Apply);
            this.rpIntroduceTuple.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpIntroduceTuple_PreparePreview);
            // 
            // rpIntroducePoint
            // 
            this.rpIntroducePoint.ActionHintText = "";
            this.rpIntroducePoint.AutoActivate = true;
            this.rpIntroducePoint.AutoUndo = false;
            this.rpIntroducePoint.ApplicationSphere.MemberSignature = true;
            this.rpIntroducePoint.CodeIssueMessage = null;
            this.rpIntroducePoint.Description = "Consolidates selected numeric parameters into a Point object.";
            this.rpIntroducePoint.NeedsSelection = false;
            this.rpIntroducePoint.ParentMenu = null;
            this.rpIntroducePoint.ProviderName = "Convert to Point";
            this.rpIntroducePoint.Register = true;
            this.rpIntroducePoint.RequiresSubMenuChoice = false;
            this.rpIntroducePoint.SupportsAsyncMode = true;
            this.rpIntroducePoint.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpIntroducePoint_CheckAvailability);
            this.rpIntroducePoint.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpIntroducePoint_Apply);
            this.rpIntroducePoint.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpIntroducePoint_PreparePreview);
            // 
            // rpIntroduceSize
            // 
            this.rpIntroduceSize.ActionHintText = "";
            this.rpIntroduceSize.AutoActivate = true;
            this.rpIntroduceSize.AutoUndo = false;
            this.rpIntroduceSize.ApplicationSphere.MemberSignature = true;
            this.rpIntroduceSize.CodeIssueMessage = null;
            this.rpIntroduceSize.Description = "Consolidates selected numeric parameters into a Size or SizeF object.";
            this.rpIntroduceSize.NeedsSelection = false;
            this.rpIntroduceSize.ParentMenu = null;
            this.rpIntroduceSize.ProviderName = "Convert to Size";
            this.rpIntroduceSize.Register = true;
            this.rpIntroduceSize.RequiresSubMenuChoice = false;
            this.rpIntroduceSize.SupportsAsyncMode = true;
            this.rpIntroduceSize.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpIntroduceSize_CheckAvailability);
            this.rpIntroduceSize.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpIntroduceSize_Apply);
            this.rpIntroduceSize.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpIntroduceSize_PreparePreview);
            // 
            // IntroduceParameterObjectPlugIn
            // 
            this.TextDocumentDeactivated += new DevExpress.CodeRush.Core.TextDocumentEventHandler(this.IntroduceParameterObjectPlugIn_TextDocumentDeactivated);
            this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.IntroduceParameterObjectPlugIn_OptionsChanged);
            this.AfterParse += new DevExpress.CodeRush.Core.AfterParseEventHandler(this.IntroduceParameterObjectPlugIn_AfterParse);
            ((System.ComponentModel.ISupportInitialize)(this.rpIntroduceObject)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpIntroduceTuple)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpIntroducePoint)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpIntroduceSize)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #region Options
        /// <summary>
        /// Replaces any earlier options object with a freshly loaded one.
        /// </summary>
        private void LoadOptions() {
            _Options = OptIntroduceParameterObject.LoadOptions();
        }

        /// <summary>
        /// Loads on first use, so options are read only when a refactoring actually builds an
        /// instruction.
        /// </summary>
        private IntroduceParameterObjectOptions Options {
            get {
                if(_Options == null)
                    LoadOptions();
                return _Options;
            }
        }
        #endregion

        #region Availability
        /// <summary>
        /// JavaScript is rejected for every target. In C++ a project with native compile options is
        /// rejected, and Tuple is rejected for any C++ project. Every other language is accepted.
        /// It checks the active project, not the event's document.
        /// </summary>
        static bool AvailableForCurrentLanguage(TargetObjectType targetObjectType) {
            if(CodeRush.Language.IsJavaScript)
                return false;
            if(CodeRush.Language.IsCPlusPlus) {
                ProjectElement activeProject = CodeRush.Source.ActiveProject;
                if(activeProject != null && activeProject.HasNativeCompileOptions)
                    return false;
                if(targetObjectType == TargetObjectType.Tuple)
                    return false;
            }

            return true;
        }


        /// <summary>
        /// Only Point and Size need an assembly. A WPF project needs WindowsBase, and any other
        /// project needs System.Drawing. For example, Size in a WinForms project without
        /// System.Drawing returns false. A missing document or project falls through to the
        /// System.Drawing check.
        /// </summary>
        private bool IsAssemblyReferencesComplete(RefactoringEventArgs ea, TargetObjectType targetObjectType) {
            if(targetObjectType != TargetObjectType.Point && targetObjectType != TargetObjectType.Size)
                return true;
            ProjectElement project = ea.TextDocument != null ? ea.TextDocument.ProjectElement : null;
            if(project != null && project.IsWpfProject) {
                if(!CodeRush.Source.AssemblyReferenced("WindowsBase"))
                    return false;
            } else if(!CodeRush.Source.AssemblyReferenced("System.Drawing"))
                    return false;
            return true;
        }

        /// <summary>
        /// Reuses the analysis from the last availability check. When none is cached (a parse after
        /// the check, or the Point or Size check that follows it and fails, drops it), IsAvailable
        /// refills the cache and its result is used.
        /// </summary>
        bool VerifyAnalyzer(RefactoringEventArgs ea, TargetObjectType targetObjectType) {
            if(_AnalyzeInstruction == null)
                IsAvailable(ea, targetObjectType);
            if(_AnalyzeInstruction != null && _AnalyzeInstruction.IsParamReferencesValid()) {
                // The overload type is captured from the same analysis that apply or preview is
                // about to use, so the two stay consistent.
                _TargetOverloadType = _AnalyzeInstruction.TargetOverloadType;
                return true;
            }
            return false;
        }

        private bool IsAvailable(RefactoringEventArgs ea, TargetObjectType targetObjectType) {
            if(ea == null)
                return false;
            // Cleared before the remaining checks, so a failed check never leaves behind an
            // analysis from another provider or an earlier selection. A null ea returns before
            // this and keeps whatever was cached.
            _AnalyzeInstruction = null;
            if(!AvailableForCurrentLanguage(targetObjectType))
                return false;
            if(!IsAssemblyReferencesComplete(ea, targetObjectType))
                return false;
            int[] paramIndexes;
            // paramIndexes reports which parameters the selection covers. The apply and preview
            // paths call the overload without it and rely on the cached indexes.
            Method method = Utils.GetAffectedDeclaration(ea.Element, ea.SelectedNodes, ea.SelectionRange, out paramIndexes);
            if(method == null)
                return false;
            IList parameters = Utils.GetParameters(method, paramIndexes);
            if(parameters == null)
                return false;

            // Cached before the cascade manager works on it. ParamIndexes, MethodDeclarations and
            // MethodReferences are read from this object when the instruction is built. If the
            // cascade step fails, the false result still leaves this object in the cache.
            _AnalyzeInstruction = new AnalyzeInstruction(paramIndexes, targetObjectType);
            CascadeReplacementManager cascadeManager = ea.GetCascadeManager();
            if(cascadeManager == null || !cascadeManager.ApplyAnalyzeInstruction(method, _AnalyzeInstruction))
                return false;

            if(_AnalyzeInstruction == null)
                return false;
            return _AnalyzeInstruction.IsParamReferencesValid();
        }
        #endregion

        #region Apply
        /// <summary>
        /// Builds the real instruction from the cached analysis plus the method re-resolved from
        /// the apply event, then runs it through the cascade manager.
        /// </summary>
        private void ApplyRefactoring(RefactoringProviderBase provider, ApplyContentEventArgs ea, TargetObjectType targetObjectType) {
            try {
                // An early return here still passes through the finally block, so the cache is
                // cleared either way.
                if(!VerifyAnalyzer(ea, targetObjectType))
                    return;

                Method method = Utils.GetAffectedDeclaration(ea.Element, ea.SelectedNodes, ea.SelectionRange);

                if(method == null)
                {
                    DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Active method is null.");
                    return;
                }
                CascadeReplacementManager cascadeManager = ea.GetCascadeManager();
                if(cascadeManager == null)
                    return;

                IntroduceParameterObjectInstruction instruction = new IntroduceParameterObjectInstruction(method, _AnalyzeInstruction.ParamIndexes, _AnalyzeInstruction.MethodDeclarations, _AnalyzeInstruction.MethodReferences, targetObjectType, _TargetOverloadType, Options);
                // The change is rooted at instruction.ActiveMethod, and the cascade manager
                // carries it to the analysed declarations and references.
                cascadeManager.ApplyProcessInstruction(provider, instruction.ActiveMethod, instruction, rpIntroduceObject.DisplayName, true, true);
            } finally {
                // Runs on success, early return or exception, so the next apply always analyses
                // again.
                _AnalyzeInstruction = null;
            }
        }

        #endregion

        #region Preview
        /// <summary>
        /// Follows the same steps as apply but does not clear the cache, so an apply after a
        /// preview can reuse the analysis. The method is found from Selection.LogicalRange.
        /// </summary>
        private void PreparePreview(PrepareContentPreviewEventArgs ea, TargetObjectType targetObjectType) {
            if(!VerifyAnalyzer(ea, targetObjectType))
                return;
            Method method = Utils.GetAffectedDeclaration(ea.Element, ea.SelectedNodes, ea.Selection.LogicalRange);
            if(method == null)
            {
                DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Active method is null.");
                return;
            }

            CascadeReplacementManager cascadeManager = ea.GetCascadeManager();
            if(cascadeManager == null)
                return;

            // The trailing true is the only difference from the instruction built in
            // ApplyRefactoring.
            IntroduceParameterObjectInstruction instruction = new IntroduceParameterObjectInstruction(method, _AnalyzeInstruction.ParamIndexes, _AnalyzeInstruction.MethodDeclarations, _AnalyzeInstruction.MethodReferences, targetObjectType, _TargetOverloadType, Options, true);
            // The collected file changes go to the preview instead of being applied through
            // ApplyProcessInstruction.
            FileChangeCollection changes = cascadeManager.GetChanges(instruction.ActiveMethod, instruction);
            ea.AddPreviewForChanges(changes);
        }


        #endregion



        #region Eventhandlers
        #region IntroduceObject
        private void rpIntroduceObject_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
            ea.Available = IsAvailable(ea, TargetObjectType.Simple);
        }


        private void rpIntroduceObject_Apply(object sender, ApplyContentEventArgs ea) {
            ApplyRefactoring(rpIntroduceObject, ea, TargetObjectType.Simple);
        }

        /// <summary>
        /// Reloads only when this plugin's own page is among the changed pages. Changes on other
        /// pages leave _Options as it is.
        /// </summary>
        private void IntroduceParameterObjectPlugIn_OptionsChanged(OptionsChangedEventArgs ea) {
            if(ea.OptionsPages.Contains(typeof(OptIntroduceParameterObject)))
                LoadOptions();

        }

        private void rpIntroduceObject_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
            PreparePreview(ea, TargetObjectType.Simple);
        }
        #endregion

        #region IntroduceTuple
        private void rpIntroduceTuple_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
            // Tuple needs a known project that targets .NET Framework 4.0 or later. Otherwise the
            // handler returns without setting Available and without touching the cache.
            ProjectElement project = ea.TextDocument != null ? ea.TextDocument.ProjectElement : null;
            if(project == null)
                return;
            if(project.TargetFramework < FrameworkVersion.Framework40)
                return;
            ea.Available = IsAvailable(ea, TargetObjectType.Tuple);
        }

        private void rpIntroduceTuple_Apply(object sender, ApplyContentEventArgs ea) {
            ApplyRefactoring(rpIntroduceTuple, ea, TargetObjectType.Tuple);
        }

        private void rpIntroduceTuple_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
            PreparePreview(ea, TargetObjectType.Tuple);
        }
        #endregion

        #region IntroducePoint
        private void rpIntroducePoint_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
            ea.Available = IsAvailable(ea, TargetObjectType.Point);
        }

        private void rpIntroducePoint_Apply(object sender, ApplyContentEventArgs ea) {
            ApplyRefactoring(rpIntroducePoint, ea, TargetObjectType.Point);
        }

        private void rpIntroducePoint_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
            PreparePreview(ea, TargetObjectType.Point);
        }
        #endregion
        #region TextDocumentEvents

        /// <summary>
        /// The cached analysis belongs to one document, so it is dropped when the editor leaves
        /// that document.
        /// </summary>
        private void IntroduceParameterObjectPlugIn_TextDocumentDeactivated(TextDocumentEventArgs ea) {
            _AnalyzeInstruction = null;
        }

        /// <summary>
        /// A new parse can invalidate the cached method and references, so VerifyAnalyzer must
        /// analyse again.
        /// </summary>
        private void IntroduceParameterObjectPlugIn_AfterParse(AfterParseEventArgs ea) {
            _AnalyzeInstruction = null;
        }
        #endregion

        #region IntroduceSize
        private void rpIntroduceSize_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
            ea.Available = IsAvailable(ea, TargetObjectType.Size);
        }

        private void rpIntroduceSize_Apply(object sender, ApplyContentEventArgs ea) {
            ApplyRefactoring(rpIntroduceSize, ea, TargetObjectType.Size);
        }

        private void rpIntroduceSize_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
            PreparePreview(ea, TargetObjectType.Size);
        }
        #endregion

        #endregion
    }
}
