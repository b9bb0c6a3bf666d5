/*
 * Sets up the plug-in: InitializeComponent creates the refactoring provider and the target picker
 * and wires their events to the handlers in the other partial file. The constructor then replaces
 * the provider's display name, description and hint with UI strings.
 */
namespace Refactor_NameAnonymousMethod {
    public partial class Refactor_NameAnonymousMethodPlugIn : DevExpress.CodeRush.PlugInCore.StandardPlugIn {
        /// <summary>
        /// Preview line limit above which the new method's body is replaced by STR_CodeGoesHere.
        /// </summary>
        private const int INT_MaxPreviewLineCount = 10;
        private const string STR_CodeGoesHere = "Code goes here...";
        private DevExpress.Refactor.Core.RefactoringProvider rpNameAnonymousMethod;
        private System.ComponentModel.IContainer components;
        public Refactor_NameAnonymousMethodPlugIn() {
            InitializeComponent();
            LoadUserInterfaceText();
        }
        public void LoadUserInterfaceText() {
            this.rpNameAnonymousMethod.DisplayName = DevExpress.Refactor.Core.UI.NameAnonymousMethod.Name;
            this.rpNameAnonymousMethod.Description = DevExpress.Refactor.Core.UI.NameAnonymousMethod.Description;
            this.rpNameAnonymousMethod.ActionHintText = DevExpress.Refactor.Core.UI.NameAnonymousMethod.ActionHintText;
        }
        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }
        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }
        #region Component Designer generated code
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.rpNameAnonymousMethod = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            this.tpPicker = new DevExpress.CodeRush.PlugInCore.BlockTargetPicker(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpNameAnonymousMethod)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tpPicker)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpNameAnonymousMethod
            // 
            this.rpNameAnonymousMethod.ActionHintText = "$";
            this.rpNameAnonymousMethod.AutoActivate = true;
            this.rpNameAnonymousMethod.AutoUndo = false;
            this.rpNameAnonymousMethod.Description = "$Creates a new delegate method from an anonymous method\r\nthat does not access an" +
    "y local variables from the parenting method body.";
            this.rpNameAnonymousMethod.ProviderName = "Name Anonymous Method";
            this.rpNameAnonymousMethod.Register = true;
            this.rpNameAnonymousMethod.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpNameAnonymousMethod_CheckAvailability);
            this.rpNameAnonymousMethod.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpNameAnonymousMethod_PreparePreview);
            this.rpNameAnonymousMethod.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpNameAnonymousMethod_HidePreview);
            this.rpNameAnonymousMethod.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpNameAnonymousMethod_LanguageSupported);
            this.rpNameAnonymousMethod.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpNameAnonymousMethod_Apply);
            // 
            // tpPicker
            // 
            this.tpPicker.AcceptOnAlphaChar = true;
            this.tpPicker.BigHint = null;
            this.tpPicker.IsModalMode = true;
            this.tpPicker.IterationMode = DevExpress.CodeRush.PlugInCore.IterationMode.None;
            this.tpPicker.ShortcutsHint = null;
            this.tpPicker.ShowHint = true;
            this.tpPicker.TargetSelected += new DevExpress.CodeRush.PlugInCore.TargetSelectedEventHandler(this.tpPicker_TargetSelected);
            this.tpPicker.Canceled += new System.EventHandler(this.tpPicker_Canceled);
            ((System.ComponentModel.ISupportInitialize)(this.rpNameAnonymousMethod)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tpPicker)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion
    }
}
