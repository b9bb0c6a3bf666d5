/*
 * Registers two refactoring providers: an ordinary "Promote to Parameter" and an
 * optional-parameter variant. InitializeComponent wires each one's availability, language, apply
 * and preview events to the handlers here. Every apply or preview handler builds a
 * PromoteToParameterInstruction for the element and passes it, with its ActiveMethod, to the
 * cascade manager, which either applies the changes or collects them for the preview. Availability
 * is delegated to AvailabilityHelper with the matching RefactoringType. Language support requires
 * ProductManager approval and excludes JavaScript, and the optional variant also requires Visual
 * Studio 2010 or later.
 */
using System.Text;
using System.Windows.Forms;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.Refactor.Core;
using System.ComponentModel;
using RefactoringUI = DevExpress.Refactor.Core.UI;

using Refactor_PromoteToParameter;

namespace Refactor_PromoteToParameter
{
    class PromoteToParameterPlugIn : StandardPlugIn
    {
        private DevExpress.Refactor.Core.RefactoringProvider rpPromoteToParameter;
        private System.ComponentModel.IContainer components;
        private DevExpress.Refactor.Core.RefactoringProvider rpPromoteToParameterOptional;

        public PromoteToParameterPlugIn()
        {
            InitializeComponent();
            LoadUserInterfaceText();
        }

        /// <summary>
        /// Sets texts only for the ordinary provider; the optional one keeps its designer
        /// description.
        /// </summary>
        public void LoadUserInterfaceText()
        {
            rpPromoteToParameter.DisplayName = RefactoringUI.PromoteToParameter.Name;
            rpPromoteToParameter.Description = RefactoringUI.PromoteToParameter.Description;
            rpPromoteToParameter.ActionHintText = RefactoringUI.PromoteToParameter.Name;
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        #region Component Designer generated code
        /// <summary>
        /// Designer code: both providers are configured and their handlers attached between
        /// BeginInit and EndInit.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PromoteToParameterPlugIn));
            this.rpPromoteToParameter = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            this.rpPromoteToParameterOptional = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpPromoteToParameter)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpPromoteToParameterOptional)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpPromoteToParameter
            // 
            this.rpPromoteToParameter.ActionHintText = "";
            this.rpPromoteToParameter.ApplicationSphere.MemberSignature = true;
            this.rpPromoteToParameter.AutoActivate = true;
            this.rpPromoteToParameter.AutoUndo = false;
            this.rpPromoteToParameter.CodeIssueMessage = null;
            this.rpPromoteToParameter.Description = resources.GetString("rpPromoteToParameter.Description");
            this.rpPromoteToParameter.NeedsSelection = false;
            this.rpPromoteToParameter.ParentMenu = null;
            this.rpPromoteToParameter.ProviderName = "Promote to Parameter";
            this.rpPromoteToParameter.Register = true;
            this.rpPromoteToParameter.RequiresSubMenuChoice = false;
            this.rpPromoteToParameter.SupportsAsyncMode = false;
            this.rpPromoteToParameter.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpPromoteToParameter_CheckAvailability);
            this.rpPromoteToParameter.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpPromoteToParameter_LanguageSupported);
            this.rpPromoteToParameter.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpPromoteToParameter_Apply);
            this.rpPromoteToParameter.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpPromoteToParameter_PreparePreview);
            // 
            // rpPromoteToParameterOptional
            // 
            this.rpPromoteToParameterOptional.ActionHintText = "";
            this.rpPromoteToParameterOptional.ApplicationSphere.MemberSignature = true;
            this.rpPromoteToParameterOptional.AutoActivate = true;
            this.rpPromoteToParameterOptional.AutoUndo = false;
            this.rpPromoteToParameterOptional.CodeIssueMessage = null;
            this.rpPromoteToParameterOptional.Description = resources.GetString("rpPromoteToParameterOptional.Description");
            this.rpPromoteToParameterOptional.NeedsSelection = false;
            this.rpPromoteToParameterOptional.ParentMenu = null;
            this.rpPromoteToParameterOptional.ProviderName = "Promote to Parameter (optional)";
            this.rpPromoteToParameterOptional.Register = true;
            this.rpPromoteToParameterOptional.RequiresSubMenuChoice = false;
            this.rpPromoteToParameterOptional.SupportsAsyncMode = false;
            this.rpPromoteToParameterOptional.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpPromoteToParameterOptional_CheckAvailability);
            this.rpPromoteToParameterOptional.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpPromoteToParameterOptional_LanguageSupported);
            this.rpPromoteToParameterOptional.VisualStudioSupported += new DevExpress.CodeRush.Core.VisualStudioSupportedEventHandler(this.rpPromoteToParameterOptional_VisualStudioSupported);
            this.rpPromoteToParameterOptional.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpPromoteToParameterOptional_Apply);
            this.rpPromoteToParameterOptional.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpPromoteToParameterOptional_PreparePreview);
            ((System.ComponentModel.ISupportInitialize)(this.rpPromoteToParameter)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpPromoteToParameterOptional)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion

        #region Support handling for all of the specific languages

        /// <summary>
        /// Both providers check ProductManager support under the ordinary provider's name, and
        /// JavaScript languages are always rejected.
        /// </summary>
        private bool LanguageSupported(string languageID)
        {
            return (ProductManager.IsLanguageSupported(this.rpPromoteToParameter.ProviderName, languageID))
                   && !CodeRush.Language.IsJavaScriptLanguage(languageID);
        }

        private void rpPromoteToParameter_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            ea.Handled = LanguageSupported(ea.LanguageID);
        }

        #endregion Support handling for all of the specific languages

        /// <summary>
        /// Marks the refactoring Available only when the helper agrees; otherwise availability is
        /// left as it was.
        /// </summary>
        private void rpPromoteToParameter_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            if (AvailabilityHelper.IsAvailable(ea, RefactoringType.Usial))
                ea.Availability = RefactoringAvailability.Available;
        }

        /// <summary>
        /// Builds a non-preview instruction and applies it through the cascade manager, doing
        /// nothing when there is no manager.
        /// </summary>
        private void rpPromoteToParameter_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            CascadeReplacementManager manager = ea.GetCascadeManager();
            if (manager == null)
                return;
            PromoteToParameterInstruction instruction = new PromoteToParameterInstruction(ea.Element, RefactoringType.Usial, false);
            manager.ApplyProcessInstruction(this.rpPromoteToParameter, instruction.ActiveMethod, instruction, this.rpPromoteToParameter.DisplayName, true, true);
        }

        /// <summary>
        /// Builds a preview instruction and only gathers its changes for display, without applying
        /// them.
        /// </summary>
        private void rpPromoteToParameter_PreparePreview(object sender, PrepareContentPreviewEventArgs eventArgs)
        {
            CascadeReplacementManager manager = eventArgs.GetCascadeManager();
            if (manager == null)
                return;
            PromoteToParameterInstruction instruction = new PromoteToParameterInstruction(eventArgs.Element, RefactoringType.Usial, true);
            FileChangeCollection changes = manager.GetChanges(instruction.ActiveMethod, instruction);
            eventArgs.AddPreviewForChanges(changes);
        }

        private void rpPromoteToParameterOptional_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            // Disable "Promote to Parameter" refactoring for current IDE's JavaScript code
            if (ea.LanguageID == "JavaScript")
            {
                ea.Handled = false;
                return;
            }
            ea.Handled = LanguageSupported(ea.LanguageID);
        }

        private void rpPromoteToParameterOptional_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            if (AvailabilityHelper.IsAvailable(ea, RefactoringType.OptionalParam))
                ea.Availability = RefactoringAvailability.Available;
        }

        /// <summary>
        /// Passes replaceReferences false, and the OptionalParam type would turn reference
        /// processing off in any case.
        /// </summary>
        private void rpPromoteToParameterOptional_Apply(object sender, ApplyContentEventArgs ea)
        {
            CascadeReplacementManager manager = ea.GetCascadeManager();
            if (manager == null)
                return;
            PromoteToParameterInstruction instruction = new PromoteToParameterInstruction(ea.Element, RefactoringType.OptionalParam, false, false);
            manager.ApplyProcessInstruction(instruction.ActiveMethod, instruction, this.rpPromoteToParameter.DisplayName, true, true);
        }

        private void rpPromoteToParameterOptional_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            // The instruction is built before the manager check, so it is constructed even when no
            // preview follows.
            PromoteToParameterInstruction instruction = new PromoteToParameterInstruction(ea.Element, RefactoringType.OptionalParam, true, false);
            CascadeReplacementManager manager = ea.GetCascadeManager();
            if (manager == null)
                return;
            FileChangeCollection changes = manager.GetChanges(instruction.ActiveMethod, instruction);
            ea.AddPreviewForChanges(changes);
        }

        /// <summary>
        /// The optional variant is offered only when the running Visual Studio is version 2010 or
        /// later.
        /// </summary>
        private void rpPromoteToParameterOptional_VisualStudioSupported(VisualStudioSupportedEventArgs ea)
        {
            ea.Handled = CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VS2010);
        }
    }
}
