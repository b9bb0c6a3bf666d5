using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using System.ComponentModel;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.StructuralParser;
using System.Windows.Forms;

namespace Refactor_Declarations
{
    public partial class ShadyBinaryOperatorPlugIn
    {
        private IContainer components;
        private DevExpress.CodeRush.Core.CodeProvider rpRemoveComparisonOperator;

        public ShadyBinaryOperatorPlugIn()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ShadyBinaryOperatorPlugIn));
            this.rpRemoveComparisonOperator = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpRemoveComparisonOperator)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpRemoveComparisonOperator
            // 
            this.rpRemoveComparisonOperator.ActionHintText = "Remove comparison operator";
            this.rpRemoveComparisonOperator.AutoActivate = true;
            this.rpRemoveComparisonOperator.AutoUndo = true;
            this.rpRemoveComparisonOperator.CodeIssueMessage = null;
            this.rpRemoveComparisonOperator.Description = "Removes the comparison operator";
            this.rpRemoveComparisonOperator.NeedsSelection = false;
            this.rpRemoveComparisonOperator.ProviderName = "Remove Comparison Operator";
            this.rpRemoveComparisonOperator.Register = true;
            this.rpRemoveComparisonOperator.RequiresSubMenuChoice = false;
            this.rpRemoveComparisonOperator.SupportsAsyncMode = false;
              this.rpRemoveComparisonOperator.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(rpRemoveExactComparisonOperator_CheckAvailability);
            this.rpRemoveComparisonOperator.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpRemoveExactComparisonOperator_LanguageSupported);
            this.rpRemoveComparisonOperator.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpRemoveExactComparisonOperator_Apply);
            this.rpRemoveComparisonOperator.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpRemoveExactComparisonOperator_PreparePreview);
            ((System.ComponentModel.ISupportInitialize)(this.rpRemoveComparisonOperator)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        #endregion
    }
}
