/*
 * Plug-in class that hosts the compress-to-ternary provider. The constructor builds the provider
 * through the designer's InitializeComponent, then replaces its description, display name and
 * action hint with shared UI text and sets its code-issue message. Initialization and finalization
 * only defer to the base plug-in.
 */
using System.ComponentModel;

using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;

namespace Refactor_Statements
{
    public partial class CreateTernaryIfPlugIn : StandardPlugIn
    {
        public CreateTernaryIfPlugIn()
        {
            InitializeComponent();
            // Must run after InitializeComponent, which creates the provider these texts are
            // written to.
            LoadUserInterfaceText();
        }

        private void LoadUserInterfaceText()
        {
            rpCreateTernaryIf.Description = DevExpress.Refactor.Core.UI.CompressToTernaryExpression.Description;
            rpCreateTernaryIf.DisplayName = DevExpress.Refactor.Core.UI.CompressToTernaryExpression.Name;
            rpCreateTernaryIf.ActionHintText = DevExpress.Refactor.Core.UI.CompressToTernaryExpression.ActionHintText;
            rpCreateTernaryIf.CodeIssueMessage = "Ternary expression can be used";
        }

        #region Initialization, Finalization

        public override void InitializePlugIn()
        {
            //
            // Initialize our base class.
            //
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            //
            // Finalize our base class.
            //
            base.FinalizePlugIn();
        }
        #endregion
    }
}
