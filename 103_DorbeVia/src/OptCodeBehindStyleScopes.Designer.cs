using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.UserControls;
using Label = System.Windows.Forms.Label;

namespace DorbeVia
{
	// The page's layout: a label and a scope box for each
	// kind of member, under a heading, and the page's handlers joined to its events.
	partial class OptCodeBehindStyleScopes
	{
		private void InitializeComponent()
		{
			this.lblRefactorResult = new Label();
			this.tableLayoutPanel1 = new TableLayoutPanel();
			this.lblFields = new Label(); this.cmbFieldScopes = new ScopeComboBox();
			this.lblMethods = new Label(); this.cmbMethodScopes = new ScopeComboBox();
			this.lblProperties = new Label(); this.cmbPropertyScopes = new ScopeComboBox();
			this.lblEvents = new Label(); this.cmbEventScopes = new ScopeComboBox();
			this.lblTypes = new Label(); this.cmbTypeScopes = new ScopeComboBox();
			this.lblNestedTypes = new Label(); this.cmbNestedTypeScopes = new ScopeComboBox();
			this.lblConstants = new Label(); this.cmbConstantScopes = new ScopeComboBox();
			this.SuspendLayout();
			this.lblRefactorResult.Dock = DockStyle.Top;
			this.lblRefactorResult.Text = "Scopes of the members that refactorings declare:";
			this.tableLayoutPanel1.Dock = DockStyle.Fill;
			this.tableLayoutPanel1.ColumnCount = 2;
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			AddRow(this.lblFields, "Fields:", this.cmbFieldScopes);
			AddRow(this.lblMethods, "Methods:", this.cmbMethodScopes);
			AddRow(this.lblProperties, "Properties:", this.cmbPropertyScopes);
			AddRow(this.lblEvents, "Events:", this.cmbEventScopes);
			AddRow(this.lblTypes, "Types:", this.cmbTypeScopes);
			AddRow(this.lblNestedTypes, "Nested types:", this.cmbNestedTypeScopes);
			AddRow(this.lblConstants, "Constants:", this.cmbConstantScopes);
			this.Controls.Add(this.tableLayoutPanel1);
			this.Controls.Add(this.lblRefactorResult);
			this.Name = "OptCodeBehindStyleScopes";
			this.Padding = new Padding(8);
			this.Size = new System.Drawing.Size(504, 336);
			this.RestoreDefaults += new OptionsPage.RestoreDefaultsEventHandler(this.OptCodeBehindStyleScopes_RestoreDefaults);
			this.PreparePage += new OptionsPage.PreparePageEventHandler(this.OptCodeBehindStyleScopes_PreparePage);
			this.CommitChanges += new OptionsPage.CommitChangesEventHandler(this.OptCodeBehindStyleScopes_CommitChanges);
			this.LanguageChange += new OptionsPage.LanguageChangeEventHandler(this.OptCodeBehindStyleScopes_LanguageChange);
			this.ResumeLayout(false);
		}
		void AddRow(Label label, string text, ScopeComboBox scopes)
		{
			label.Text = text;
			label.AutoSize = true;
			label.Anchor = AnchorStyles.Left;
			scopes.Dock = DockStyle.Fill;
			this.tableLayoutPanel1.Controls.Add(label);
			this.tableLayoutPanel1.Controls.Add(scopes);
		}
	}
}
