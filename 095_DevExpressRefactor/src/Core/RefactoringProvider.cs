using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;

namespace DevExpress.Refactor.Core {
	///<summary>
	///	An extension that represents simple refactoring operation 
	///</summary>
	public class RefactoringProvider : DevExpress.CodeRush.Core.ContentProvider, IComparable
    {
        private System.ComponentModel.Container components = null;
        public RefactoringProvider() {
            InitializeComponent();
        }
        /// <summary>
        /// The container must not be null: Add is called on it directly.
        /// </summary>
        public RefactoringProvider(System.ComponentModel.IContainer container) {
            ///
            /// Required for Windows.Forms Class Composition Designer support
            ///
            container.Add(this);
            InitializeComponent();
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        protected override string ExtensionCategory {
            get { return "Refactoring"; }
        }

        /// <summary>
        /// Unavailable whenever edits while debugging are not allowed, before any base availability
        /// checks run.
        /// </summary>
        public override RefactoringAvailability GetAvailability() {
            if (!ContentProvider.AllowEditsWhileDebugging)
                return RefactoringAvailability.Unavailable;
            return base.GetAvailability();
        }

        /// <summary>
        /// Both gates must pass. The refactoring must be enabled by name in the options, and
        /// early-experience refactorings must also have that option switched on.
        /// </summary>
        protected override bool GetAdditionalAvailability() {
            if (!ProvidersListOptions.IsRefactoringEnabled(ProviderName))
                return false;
            if (EarlyExperience && !EarlyExperienceOptions.Enabled)
                return false;
            return true;
        }
	}
}
