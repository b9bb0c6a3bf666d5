using System;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;

namespace Refactor_MoveToCodeBehind {
    /// <summary>
    /// Options page of Move to Code-behind (Editor\Refactoring\Move to Code-behind): the language
    /// of a code-behind file the refactoring creates.
    /// </summary>
    public class OptMoveToCodeBehind : OptionsPage {
        private RadioButton rbCSharp;
        private RadioButton rbVisualBasic;
        private Label lblLanguage;

        public OptMoveToCodeBehind() {
            InitializeComponent();
        }

        public static string GetCategory() { return @"Editor\Refactoring"; }
        public static string GetPageName() { return "Move to Code-behind"; }
        /// <summary>A new storage object on each access; callers dispose it.</summary>
        public static DecoupledStorage Storage { get { return CodeRush.Options.GetStorage(GetCategory(), GetPageName()); } }
        public override string Category { get { return GetCategory(); } }
        public override string PageName { get { return GetPageName(); } }

        private void InitializeComponent() {
            this.lblLanguage = new Label();
            this.rbCSharp = new RadioButton();
            this.rbVisualBasic = new RadioButton();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            this.lblLanguage.Text = "Language of new code-behind files:";
            this.lblLanguage.SetBounds(16, 16, 300, 20);
            this.rbCSharp.Text = "C#";
            this.rbCSharp.SetBounds(32, 40, 200, 20);
            this.rbVisualBasic.Text = "Visual Basic";
            this.rbVisualBasic.SetBounds(32, 64, 200, 20);
            this.Controls.Add(this.lblLanguage);
            this.Controls.Add(this.rbCSharp);
            this.Controls.Add(this.rbVisualBasic);
            this.Name = "OptMoveToCodeBehind";
            this.PreparePage += new OptionsPage.PreparePageEventHandler(this.OptMoveToCodeBehind_PreparePage);
            this.CommitChanges += new OptionsPage.CommitChangesEventHandler(this.OptMoveToCodeBehind_CommitChanges);
            this.RestoreDefaults += new OptionsPage.RestoreDefaultsEventHandler(this.OptMoveToCodeBehind_RestoreDefaults);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
        }

        public static MoveToCodeBehindOptions LoadOptions() {
            using (DecoupledStorage storage = Storage) {
                return MoveToCodeBehindOptions.LoadFrom(storage);
            }
        }

        void TransferOptionsToUI(MoveToCodeBehindOptions options) {
            rbCSharp.Checked = options.CodingLanguage == CodingLanguages.CSharp;
            rbVisualBasic.Checked = options.CodingLanguage == CodingLanguages.VisualBasic;
        }
        private void OptMoveToCodeBehind_PreparePage(object sender, OptionsPageStorageEventArgs ea) {
            TransferOptionsToUI(MoveToCodeBehindOptions.LoadFrom(ea.Storage));
        }
        private void OptMoveToCodeBehind_RestoreDefaults(object sender, OptionsPageEventArgs ea) {
            TransferOptionsToUI(MoveToCodeBehindOptions.Default);
        }
        private void OptMoveToCodeBehind_CommitChanges(object sender, OptionsPageStorageEventArgs ea) {
            MoveToCodeBehindOptions options = new MoveToCodeBehindOptions();
            options.CodingLanguage = rbVisualBasic.Checked ? CodingLanguages.VisualBasic : CodingLanguages.CSharp;
            options.Save(ea.Storage);
        }
    }
}
