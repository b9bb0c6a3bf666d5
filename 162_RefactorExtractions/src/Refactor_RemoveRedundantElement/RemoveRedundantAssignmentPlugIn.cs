/*
 * A CodeRush plug-in that hosts two refactoring providers. The constructor creates the providers
 * through InitializeComponent and then replaces their display text from the UI resources.
 * Initialization and finalization only defer to the base plug-in.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;

namespace Refactor_RemoveRedundantElement
{
    #region Provider

    public partial class RemoveRedundantAssignmentPlugIn : StandardPlugIn
    {
        public RemoveRedundantAssignmentPlugIn()
        {
            // ZenmeRix-generated code...
            InitializeComponent();
            // User-generated code...
            LoadUserInterfaceText();
        }

        /// <summary>
        /// Overwrites the names, descriptions and hints set in InitializeComponent with values from
        /// the UI resources, and sets the code issue messages. It must run after
        /// InitializeComponent, which creates both providers.
        /// </summary>
        public void LoadUserInterfaceText()
        {
            rpRemoveAssignment.DisplayName = UI.RemoveRedundantAssignment.Name;
            rpRemoveAssignment.Description = UI.RemoveRedundantAssignment.Description;
            rpRemoveAssignment.ActionHintText = UI.RemoveRedundantAssignment.ActionHintText;

            rpInitializeConditionally.DisplayName = UI.InitializeConditionally.Name;
            rpInitializeConditionally.Description = UI.InitializeConditionally.Description;
            rpInitializeConditionally.ActionHintText = UI.InitializeConditionally.ActionHintText;

            rpRemoveAssignment.CodeIssueMessage = "Redundant field initialization";
            rpInitializeConditionally.CodeIssueMessage = "Can initialize conditionally";
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }
        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
    }

    #endregion
}
