/*
 * Registers a Reverse Conditional refactoring provider and joins it to a
 * ReverseConditionalRefactoring through a BaseRefactoringWrapper. The constructor builds the
 * provider in InitializeComponent first and creates the wrapper after it. The LanguageSupported
 * handler limits the provider to the languages the product manager supports for its name.
 */
using System.ComponentModel;
using System.Drawing;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.Refactor.Core;

namespace Refactor_Conditionals
{
    public class ReverseConditionalPlugIn : StandardPlugIn
    {
        RefactoringProvider rpReverseConditional;
        private IContainer components;
        
        public ReverseConditionalPlugIn()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because the wrapper is given rpReverseConditional,
            // which is null until then.
            InitializeRefactoringWrappers();   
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
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        { 
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ReverseConditionalPlugIn));
            rpReverseConditional = new RefactoringProvider(this.components);
            ((ISupportInitialize)(this.rpReverseConditional)).BeginInit();
            ((ISupportInitialize)(this)).BeginInit();

            // 
            // rpReverseConditional
            // 
            this.rpReverseConditional.ActionHintText = "Reverse Conditional";
            this.rpReverseConditional.AutoActivate = true;
            this.rpReverseConditional.AutoUndo = true;
            this.rpReverseConditional.CodeIssueMessage = null;
            this.rpReverseConditional.Description = "Inverts the logic in this conditional statement and swaps the If and Else blocks" +
                ".";
            this.rpReverseConditional.Image = ((Bitmap)(resources.GetObject("rpReverseConditional.Image")));
            this.rpReverseConditional.NeedsSelection = false;
            this.rpReverseConditional.ProviderName = "Reverse Conditional";
            this.rpReverseConditional.Register = true;
            this.rpReverseConditional.RequiresSubMenuChoice = false;
            this.rpReverseConditional.SupportsAsyncMode = false;
            this.rpReverseConditional.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpReverseConditional_LanguageSupported);                   
            ((ISupportInitialize)(this.rpReverseConditional)).EndInit();
            ((ISupportInitialize)(this)).EndInit();
        }
        #endregion
        private void InitializeRefactoringWrappers()
        {
            _ReverseConditionalWrapper = new BaseRefactoringWrapper(rpReverseConditional, ReverseConditional, true);
        }

        void InitializeReverseConditionalRefactoring()
        {
            _ReverseConditional = new ReverseConditionalRefactoring();
        }
        /// <summary>
        /// Creates the refactoring on first read; the wrapper reads it in the constructor, so it
        /// already exists once construction ends.
        /// </summary>
        private ReverseConditionalRefactoring ReverseConditional
        {
            get
            {
                if (_ReverseConditional == null)
                    InitializeReverseConditionalRefactoring();
                return _ReverseConditional;
            }
        }
        private void rpReverseConditional_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            // Uses ProviderName as the lookup key, so renaming the provider changes which
            // languages it is offered in.
            ea.Handled = DevExpress.CodeRush.Common.ProductManager.IsLanguageSupported(rpReverseConditional.ProviderName, ea.LanguageID);   
        }
        private BaseRefactoringWrapper _ReverseConditionalWrapper;
        private ReverseConditionalRefactoring _ReverseConditional;
    }
}
