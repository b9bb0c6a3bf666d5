using System.Windows.Forms;
using DevExpress.CodeRush.Core;

namespace Refactor_BreakApartLineUpAttributes {
	/// <summary>
	/// Options page of Break Apart / Line Up Attributes (Editor\Refactoring\Break Apart Attributes).
	/// </summary>
	public class OptBreakApartLineUpAttributes : OptionsPage {
		private CheckBox chkKeepFirstAttribute;
		private CheckBox chkSort;

		public OptBreakApartLineUpAttributes() {
			InitializeComponent();
		}

		public static string GetCategory() { return @"Editor\Refactoring"; }
		public static string GetPageName() { return "Break Apart Attributes"; }
		/// <summary>A new storage object on each access; callers dispose it.</summary>
		public static DecoupledStorage Storage { get { return CodeRush.Options.GetStorage(GetCategory(), GetPageName()); } }
		public override string Category { get { return GetCategory(); } }
		public override string PageName { get { return GetPageName(); } }

		private void InitializeComponent() {
			this.chkKeepFirstAttribute = new CheckBox();
			this.chkSort = new CheckBox();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			this.chkKeepFirstAttribute.Text = "Keep the first attribute on the line of the tag";
			this.chkKeepFirstAttribute.SetBounds(16, 16, 400, 20);
			this.chkSort.Text = "Sort attributes by name";
			this.chkSort.SetBounds(16, 40, 400, 20);
			this.Controls.Add(this.chkKeepFirstAttribute);
			this.Controls.Add(this.chkSort);
			this.Name = "OptBreakApartLineUpAttributes";
			this.PreparePage += new OptionsPage.PreparePageEventHandler(this.Opt_PreparePage);
			this.CommitChanges += new OptionsPage.CommitChangesEventHandler(this.Opt_CommitChanges);
			this.RestoreDefaults += new OptionsPage.RestoreDefaultsEventHandler(this.Opt_RestoreDefaults);
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
		}

		void TransferOptionsToUI(BreakApartLineUpAttributesOptions options) {
			chkKeepFirstAttribute.Checked = options.KeepFirstAttribute;
			chkSort.Checked = options.Sort;
		}
		private void Opt_PreparePage(object sender, OptionsPageStorageEventArgs ea) {
			BreakApartLineUpAttributesOptions options = BreakApartLineUpAttributesOptions.Default;
			options.Load(ea.Storage);
			TransferOptionsToUI(options);
		}
		private void Opt_RestoreDefaults(object sender, OptionsPageEventArgs ea) {
			TransferOptionsToUI(BreakApartLineUpAttributesOptions.Default);
		}
		private void Opt_CommitChanges(object sender, OptionsPageStorageEventArgs ea) {
			BreakApartLineUpAttributesOptions options = new BreakApartLineUpAttributesOptions();
			options.KeepFirstAttribute = chkKeepFirstAttribute.Checked;
			options.Sort = chkSort.Checked;
			options.Save(ea.Storage);
		}
	}
}
