/*
 * Provides an options page where each language gets its own naming settings for fields, parameters
 * and local variables: a casing choice (camel or Pascal), a prefix and a suffix. Settings live in
 * an IdentifierLanguages collection keyed by language ID. The page events drive the data flow:
 * preparing the page or changing options rebuilds that collection from storage and fills the
 * controls. Switching language writes the controls back into the old language's records before
 * loading the new one. Committing writes the current controls and then persists the whole
 * collection. Every edit refreshes a sample label, so the user sees the resulting name at once.
 */
using System;
using DevExpress.CodeRush.Core;
using Label = System.Windows.Forms.Label;


namespace DorbeVia
{
	///<summary>
	/// Summary description for OptCodeStyleIdentifiers.
	///</summary>
	public class OptCodeStyleIdentifiers : DevExpress.CodeRush.Core.OptionsPage
	{
		/// <summary>
		/// Per-language identifier records that the controls are loaded from and stored into.
		/// Reload replaces it on each prepare or options change. The Collection property creates it
		/// on demand when it is still null.
		/// </summary>
		private IdentifierLanguages _Collection;

		/// <summary>
		/// Only builds the controls. No settings are read here; the controls show designer defaults
		/// until PreparePage or HandleOptionsChanged calls Reload.
		/// </summary>
		public OptCodeStyleIdentifiers() : base()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Place any component initialization here.  This method is called once when the options page is instantiated.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize ();
			//
			// Place any component initialization here.
			//
		}

		/// <summary>
		/// Static, so the Storage property and the instance Category override can use the same
		/// string without an instance. Together with GetPageName it forms the key for this page's
		/// storage.
		/// </summary>
		public static string GetCategory()
		{
			return @"Editor\Code Style";
		}

		public static string GetPageName()
		{
			return "Identifiers";
		}

		/// <summary>
		/// Looks up the storage through the options service on every access; nothing is cached, so
		/// each read gets whatever the service returns at that moment.
		/// </summary>
		public static DevExpress.CodeRush.Core.DecoupledStorage Storage
		{
			get { return DevExpress.CodeRush.Core.CodeRush.Options.GetStorage(GetCategory(), GetPageName()); }
		}

		/// <summary>
		/// Returns the same strings as the static helpers, so the page and its storage key always
		/// agree.
		/// </summary>
		public override string Category { get { return GetCategory(); }}

		public override string PageName { get { return GetPageName(); }}

				#region InitializeComponent
		/// <summary>
		/// This method is required by the Windows Form Designer.
		/// Do not modify the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent ()
		{
			// The layout has three bands of the same shape: a radio group for casing, prefix and
			// suffix edits with their labels, and a "Sample:" caption over a framed preview label.
			// Each band is 160 pixels below the previous one (Fields at 0, Parameters at 160,
			// Local Variables at 320).
			this.lblFields = new System.Windows.Forms.Label();
			this.lblParams = new System.Windows.Forms.Label();
			this.lblLocals = new System.Windows.Forms.Label();
			this.rgFields = new DevExpress.ZenmeRix.Controls.XtraEditors.RadioGroup();
			this.txtFieldPrefix = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
			this.txtParamPrefix = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
			this.rgParams = new DevExpress.ZenmeRix.Controls.XtraEditors.RadioGroup();
			this.txtLocalPrefix = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
			this.rgLocals = new DevExpress.ZenmeRix.Controls.XtraEditors.RadioGroup();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.txtFieldSuffix = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
			this.txtParamSuffix = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.txtLocalSuffix = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
			this.label5 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.lblFieldPreview = new System.Windows.Forms.Label();
			this.panel2 = new System.Windows.Forms.Panel();
			this.lblParameterPreview = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.panel3 = new System.Windows.Forms.Panel();
			this.lblLocalVariablePreview = new System.Windows.Forms.Label();
			this.label12 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.rgFields.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtFieldPrefix.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtParamPrefix.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rgParams.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtLocalPrefix.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rgLocals.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtFieldSuffix.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtParamSuffix.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtLocalSuffix.Properties)).BeginInit();
			// Layout is suspended while properties are set and resumed at the end of the method,
			// so the controls are not laid out once per property change.
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.panel3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// lblFields
			// 
			this.lblFields.AutoSize = true;
			this.lblFields.Location = new System.Drawing.Point(0, 5);
			this.lblFields.Name = "lblFields";
			this.lblFields.Size = new System.Drawing.Size(34, 13);
			this.lblFields.TabIndex = 0;
			this.lblFields.Text = "Fields";
			// 
			// lblParams
			// 
			this.lblParams.AutoSize = true;
			this.lblParams.Location = new System.Drawing.Point(0, 160);
			this.lblParams.Name = "lblParams";
			this.lblParams.Size = new System.Drawing.Size(62, 13);
			this.lblParams.TabIndex = 8;
			this.lblParams.Text = "Parameters";
			// 
			// lblLocals
			// 
			this.lblLocals.AutoSize = true;
			this.lblLocals.Location = new System.Drawing.Point(0, 320);
			this.lblLocals.Name = "lblLocals";
			this.lblLocals.Size = new System.Drawing.Size(77, 13);
			this.lblLocals.TabIndex = 16;
			this.lblLocals.Text = "Local Variables";
			// 
			// rgFields
			// 
			this.rgFields.Location = new System.Drawing.Point(12, 24);
			this.rgFields.Name = "rgFields";
			this.rgFields.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.rgFields.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
			this.rgFields.Properties.Appearance.Options.UseBackColor = true;
			this.rgFields.Properties.Appearance.Options.UseFont = true;
			this.rgFields.Properties.BorderStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles)(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder));
			// Item order matters: index 0 is camel case and index 1 is Pascal case. This must
			// match INT_CamelCase, INT_PascalCase and the numeric values of IdentiferStyle,
			// because LoadIdentifiers and StoreIdentifiers cast between style and index directly.
			this.rgFields.Properties.Items.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem[] {
																			  new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem(null, "camel Case"),
																			  new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem(null, "Pascal Case")});
			this.rgFields.Size = new System.Drawing.Size(134, 52);
			this.rgFields.TabIndex = 1;
			// In each band, the radio group and both text edits share one handler. Any change in a
			// band refreshes only that band's sample.
			this.rgFields.SelectedIndexChanged += new System.EventHandler(this.FieldValuesChanged);
			// 
			// txtFieldPrefix
			// 
			this.txtFieldPrefix.EditValue = "";
			this.txtFieldPrefix.Location = new System.Drawing.Point(76, 84);
			this.txtFieldPrefix.Name = "txtFieldPrefix";
			this.txtFieldPrefix.Size = new System.Drawing.Size(62, 20);
			this.txtFieldPrefix.TabIndex = 3;
			this.txtFieldPrefix.TextChanged += new System.EventHandler(this.FieldValuesChanged);
			// 
			// txtParamPrefix
			// 
			this.txtParamPrefix.EditValue = "";
			this.txtParamPrefix.Location = new System.Drawing.Point(76, 240);
			this.txtParamPrefix.Name = "txtParamPrefix";
			this.txtParamPrefix.Size = new System.Drawing.Size(62, 20);
			this.txtParamPrefix.TabIndex = 11;
			this.txtParamPrefix.TextChanged += new System.EventHandler(this.ParameterValuesChanged);
			// 
			// rgParams
			// 
			this.rgParams.Location = new System.Drawing.Point(12, 180);
			this.rgParams.Name = "rgParams";
			this.rgParams.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.rgParams.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
			this.rgParams.Properties.Appearance.Options.UseBackColor = true;
			this.rgParams.Properties.Appearance.Options.UseFont = true;
			this.rgParams.Properties.BorderStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles)(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder));
			this.rgParams.Properties.Items.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem[] {
																			  new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem(null, "camel Case"),
																			  new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem(null, "Pascal Case")});
			this.rgParams.Size = new System.Drawing.Size(134, 52);
			this.rgParams.TabIndex = 9;
			this.rgParams.SelectedIndexChanged += new System.EventHandler(this.ParameterValuesChanged);
			// 
			// txtLocalPrefix
			// 
			this.txtLocalPrefix.EditValue = "";
			this.txtLocalPrefix.Location = new System.Drawing.Point(76, 400);
			this.txtLocalPrefix.Name = "txtLocalPrefix";
			this.txtLocalPrefix.Size = new System.Drawing.Size(62, 20);
			this.txtLocalPrefix.TabIndex = 19;
			this.txtLocalPrefix.TextChanged += new System.EventHandler(this.LocalVariableValuesChanged);
			// 
			// rgLocals
			// 
			this.rgLocals.Location = new System.Drawing.Point(12, 340);
			this.rgLocals.Name = "rgLocals";
			this.rgLocals.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.rgLocals.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
			this.rgLocals.Properties.Appearance.Options.UseBackColor = true;
			this.rgLocals.Properties.Appearance.Options.UseFont = true;
			this.rgLocals.Properties.BorderStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles)(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder));
			this.rgLocals.Properties.Items.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem[] {
																			  new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem(null, "camel Case"),
																			  new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem(null, "Pascal Case")});
			this.rgLocals.Size = new System.Drawing.Size(134, 52);
			this.rgLocals.TabIndex = 17;
			this.rgLocals.SelectedIndexChanged += new System.EventHandler(this.LocalVariableValuesChanged);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 85);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(39, 13);
			this.label1.TabIndex = 2;
			this.label1.Text = "Prefix:";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(12, 113);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(39, 13);
			this.label2.TabIndex = 4;
			this.label2.Text = "Suffix:";
			// 
			// txtFieldSuffix
			// 
			this.txtFieldSuffix.EditValue = "";
			this.txtFieldSuffix.Location = new System.Drawing.Point(76, 112);
			this.txtFieldSuffix.Name = "txtFieldSuffix";
			this.txtFieldSuffix.Size = new System.Drawing.Size(62, 20);
			this.txtFieldSuffix.TabIndex = 5;
			this.txtFieldSuffix.TextChanged += new System.EventHandler(this.FieldValuesChanged);
			// 
			// txtParamSuffix
			// 
			this.txtParamSuffix.EditValue = "";
			this.txtParamSuffix.Location = new System.Drawing.Point(76, 264);
			this.txtParamSuffix.Name = "txtParamSuffix";
			this.txtParamSuffix.Size = new System.Drawing.Size(62, 20);
			this.txtParamSuffix.TabIndex = 13;
			this.txtParamSuffix.TextChanged += new System.EventHandler(this.ParameterValuesChanged);
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(12, 265);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(39, 13);
			this.label3.TabIndex = 12;
			this.label3.Text = "Suffix:";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(12, 241);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(39, 13);
			this.label4.TabIndex = 10;
			this.label4.Text = "Prefix:";
			// 
			// txtLocalSuffix
			// 
			this.txtLocalSuffix.EditValue = "";
			this.txtLocalSuffix.Location = new System.Drawing.Point(76, 424);
			this.txtLocalSuffix.Name = "txtLocalSuffix";
			this.txtLocalSuffix.Size = new System.Drawing.Size(62, 20);
			this.txtLocalSuffix.TabIndex = 21;
			this.txtLocalSuffix.TextChanged += new System.EventHandler(this.LocalVariableValuesChanged);
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(12, 425);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(39, 13);
			this.label5.TabIndex = 20;
			this.label5.Text = "Suffix:";
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(12, 401);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(39, 13);
			this.label6.TabIndex = 18;
			this.label6.Text = "Prefix:";
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(191, 82);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(45, 13);
			this.label7.TabIndex = 6;
			this.label7.Text = "Sample:";
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.SystemColors.ControlDark;
			// The dark panel acts as a border. The 207x29 label placed at (1,1) inside the 209x31
			// panel leaves a one-pixel dark frame on every side.
			this.panel1.Controls.Add(this.lblFieldPreview);
			this.panel1.Location = new System.Drawing.Point(192, 100);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(209, 31);
			this.panel1.TabIndex = 7;
			// 
			// lblFieldPreview
			// 
			this.lblFieldPreview.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			// The label is anchored on all four sides, so it resizes with its panel. These colors
			// are only initial values; UpdatePreview replaces them with the editor's colors.
			this.lblFieldPreview.BackColor = System.Drawing.SystemColors.Window;
			this.lblFieldPreview.Font = new System.Drawing.Font("Courier New", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblFieldPreview.ForeColor = System.Drawing.SystemColors.WindowText;
			this.lblFieldPreview.Location = new System.Drawing.Point(1, 1);
			this.lblFieldPreview.Name = "lblFieldPreview";
			this.lblFieldPreview.Size = new System.Drawing.Size(207, 29);
			this.lblFieldPreview.TabIndex = 0;
			// This is placeholder text. It is overwritten the first time UpdatePreviews runs after
			// Reload.
			this.lblFieldPreview.Text = " _MyField";
			this.lblFieldPreview.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.SystemColors.ControlDark;
			this.panel2.Controls.Add(this.lblParameterPreview);
			this.panel2.Location = new System.Drawing.Point(192, 252);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(209, 31);
			this.panel2.TabIndex = 15;
			// 
			// lblParameterPreview
			// 
			this.lblParameterPreview.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.lblParameterPreview.BackColor = System.Drawing.SystemColors.Window;
			this.lblParameterPreview.Font = new System.Drawing.Font("Courier New", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblParameterPreview.ForeColor = System.Drawing.SystemColors.WindowText;
			this.lblParameterPreview.Location = new System.Drawing.Point(1, 1);
			this.lblParameterPreview.Name = "lblParameterPreview";
			this.lblParameterPreview.Size = new System.Drawing.Size(207, 29);
			this.lblParameterPreview.TabIndex = 0;
			// Placeholder, replaced by UpdatePreview with prefix, "my" or "My", "Parameter" and
			// suffix.
			this.lblParameterPreview.Text = " _MyParameter";
			this.lblParameterPreview.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label10
			// 
			this.label10.AutoSize = true;
			this.label10.Location = new System.Drawing.Point(191, 236);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(45, 13);
			this.label10.TabIndex = 14;
			this.label10.Text = "Sample:";
			// 
			// panel3
			// 
			this.panel3.BackColor = System.Drawing.SystemColors.ControlDark;
			this.panel3.Controls.Add(this.lblLocalVariablePreview);
			this.panel3.Location = new System.Drawing.Point(192, 412);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(209, 31);
			this.panel3.TabIndex = 23;
			// 
			// lblLocalVariablePreview
			// 
			this.lblLocalVariablePreview.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.lblLocalVariablePreview.BackColor = System.Drawing.SystemColors.Window;
			this.lblLocalVariablePreview.Font = new System.Drawing.Font("Courier New", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblLocalVariablePreview.ForeColor = System.Drawing.SystemColors.WindowText;
			this.lblLocalVariablePreview.Location = new System.Drawing.Point(1, 1);
			this.lblLocalVariablePreview.Name = "lblLocalVariablePreview";
			this.lblLocalVariablePreview.Size = new System.Drawing.Size(207, 29);
			this.lblLocalVariablePreview.TabIndex = 0;
			// Placeholder, replaced by UpdatePreview with prefix, "my" or "My", "LocalVariable"
			// and suffix.
			this.lblLocalVariablePreview.Text = " _MyLocalVariable";
			this.lblLocalVariablePreview.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label12
			// 
			this.label12.AutoSize = true;
			this.label12.Location = new System.Drawing.Point(191, 395);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(45, 13);
			this.label12.TabIndex = 22;
			this.label12.Text = "Sample:";
			// 
			// OptCodeStyleIdentifiers
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			// Tab order comes from the TabIndex values set above, not from the order in which
			// controls are added here.
			this.Controls.Add(this.panel3);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.txtLocalSuffix);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.txtParamSuffix);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.txtFieldSuffix);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.lblFields);
			this.Controls.Add(this.lblParams);
			this.Controls.Add(this.lblLocals);
			this.Controls.Add(this.txtLocalPrefix);
			this.Controls.Add(this.rgLocals);
			this.Controls.Add(this.txtParamPrefix);
			this.Controls.Add(this.rgParams);
			this.Controls.Add(this.txtFieldPrefix);
			this.Controls.Add(this.rgFields);
			this.Controls.Add(this.label12);
			this.Controls.Add(this.label10);
			this.Controls.Add(this.label7);
			this.Name = "OptCodeStyleIdentifiers";
			// Connects the page lifecycle to the data flow. PreparePage loads from storage,
			// RestoreDefaults resets the controls, LanguageChange swaps the controls between
			// languages, and CommitChanges persists.
			this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptCodeStyleIdentifiers_PreparePage);
			this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptCodeStyleIdentifiers_RestoreDefaults);
			this.LanguageChange += new DevExpress.CodeRush.Core.OptionsPage.LanguageChangeEventHandler(this.OptCodeStyleIdentifiers_LanguageChange);
			this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptCodeStyleIdentifiers_CommitChanges);
			((System.ComponentModel.ISupportInitialize)(this.rgFields.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtFieldPrefix.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtParamPrefix.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rgParams.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtLocalPrefix.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rgLocals.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtFieldSuffix.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtParamSuffix.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtLocalSuffix.Properties)).EndInit();
			this.panel1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
			// ResumeLayout(false) defers layout, and this call then applies it once for the whole
			// page.
			this.PerformLayout();

		}
		#endregion

		private System.Windows.Forms.Label lblFields;
		private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit txtFieldPrefix;
		private DevExpress.ZenmeRix.Controls.XtraEditors.RadioGroup rgFields;
		private System.Windows.Forms.Label lblParams;
		private System.Windows.Forms.Label lblLocals;
		private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit txtParamPrefix;
		private DevExpress.ZenmeRix.Controls.XtraEditors.RadioGroup rgParams;
		private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit txtLocalPrefix;
		private DevExpress.ZenmeRix.Controls.XtraEditors.RadioGroup rgLocals;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit txtFieldSuffix;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.Label label12;
		private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit txtParamSuffix;
		private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit txtLocalSuffix;
		/// <summary>
		/// The three preview labels are written only by UpdatePreview.
		/// </summary>
		private System.Windows.Forms.Label lblFieldPreview;
		private System.Windows.Forms.Label lblParameterPreview;
		private System.Windows.Forms.Label lblLocalVariablePreview;

		/// <summary>
		/// Dispose only touches this when it is non-null.
		/// </summary>
		private System.ComponentModel.Container components;

		/// <summary>
		/// These are radio-group indexes. UpdatePreview compares only against INT_CamelCase, so any
		/// other index produces the Pascal form.
		/// </summary>
		const int INT_CamelCase = 0;
		const int INT_PascalCase = 1;

		/// <summary>
		/// Releases the component container when one exists, then lets the base class dispose the
		/// controls.
		/// </summary>
		protected override void Dispose(bool aDisposing)
		{
			if (aDisposing && components != null)
				components.Dispose();
			base.Dispose(aDisposing);
		}

		/// <summary>
		/// Rebuilds everything from the new storage. Unsaved control values, and records stored
		/// only in memory for other languages, are discarded with the old collection.
		/// </summary>
		protected override void HandleOptionsChanged(DevExpress.CodeRush.Core.OptionsPageStorageEventArgs ea)
		{
			Reload(ea.Storage);
		}
		
		/// <summary>
		/// Order matters. The collection must exist before LoadIdentifiers indexes it.
		/// UpdatePreviews runs last, so all three samples are correct even where loading left a
		/// control's value unchanged and no change event fired.
		/// </summary>
		private void Reload(DecoupledStorage storage)
		{
			_Collection = new IdentifierLanguages(this, storage);
			LoadIdentifiers(LanguageID);
			UpdatePreviews();
		}
		
		/// <summary>
		/// Resets only the controls; the collection is untouched. Reset values are kept only if a
		/// later commit or language switch stores them. Every band defaults to camel case with an
		/// empty suffix. The field prefix is "_" for the "Basic" language ID and empty otherwise.
		/// </summary>
		private void LoadDefaultIdentifiers()
		{
			rgFields.SelectedIndex = 0; // camelCase
			txtFieldPrefix.Text = "";
			// For example, with Basic defaults the field sample becomes " _myField"; for any other
			// language it becomes " myField".
			if (LanguageID == "Basic")
				txtFieldPrefix.Text = "_";
			txtFieldSuffix.Text = "";
			
			rgParams.SelectedIndex = 0; // camelCase
			txtParamPrefix.Text = "";
			txtParamSuffix.Text = "";
			
			rgLocals.SelectedIndex = 0; // camelCase
			txtLocalPrefix.Text = "";
			txtLocalSuffix.Text = "";
		}

		/// <summary>
		/// Defaults are applied first, so a kind with no stored record, or a language with no
		/// records at all (null collection), keeps its default values. If a language holds two
		/// records of the same kind, the later one wins because each match overwrites the controls.
		/// </summary>
		private void LoadIdentifiers(string aLanguageID)
		{
			LoadDefaultIdentifiers();
			
			IdentifierRecordCollection lIdentifiers = _Collection[aLanguageID];
			if (lIdentifiers != null)
			{
				for (int i = 0; i < lIdentifiers.Count; i++)
				{
					IdentifierRecord lIdentifier = lIdentifiers[i];
					switch (lIdentifier.Name)
					{
						case IdentifierName.Fields:
							// The stored style is used directly as the radio index, so its numeric
							// value must be 0 (camel) or 1 (Pascal) to select an item.
							rgFields.SelectedIndex = (int)lIdentifier.Style;
							txtFieldPrefix.Text = lIdentifier.Prefix;
							txtFieldSuffix.Text = lIdentifier.Suffix;
							break;
						case IdentifierName.Parameters:
							rgParams.SelectedIndex = (int)lIdentifier.Style;
							txtParamPrefix.Text = lIdentifier.Prefix;
							txtParamSuffix.Text = lIdentifier.Suffix;
							break;
						case IdentifierName.LocalVariables:
							rgLocals.SelectedIndex = (int)lIdentifier.Style;
							txtLocalPrefix.Text = lIdentifier.Prefix;
							txtLocalSuffix.Text = lIdentifier.Suffix;
							break;
					}
				}
			}
		}

		/// <summary>
		/// Copies the current control values into the given language's records, in memory only.
		/// Clearing first leaves exactly three records afterwards, in the order fields, parameters,
		/// local variables, so no stale or duplicate records remain. Persisting happens separately
		/// through Store.
		/// </summary>
		private void StoreIdentifiers(string aLanguageID)
		{
			IdentifierRecordCollection lIdentifiers = _Collection[aLanguageID];
			lIdentifiers.Clear(); // Remove obsolete identifiers
			
			IdentifierRecord lFieldIdentifier = new IdentifierRecord();
			lFieldIdentifier.Name = IdentifierName.Fields;
			// This is the reverse of the cast in LoadIdentifiers, so a round trip keeps the
			// selected index.
			lFieldIdentifier.Style = (IdentiferStyle)rgFields.SelectedIndex;
			lFieldIdentifier.Prefix = txtFieldPrefix.Text;
			lFieldIdentifier.Suffix = txtFieldSuffix.Text;
			lIdentifiers.Add(lFieldIdentifier);
			
			IdentifierRecord lParamIdentifier = new IdentifierRecord();
			lParamIdentifier.Name = IdentifierName.Parameters;
			lParamIdentifier.Style = (IdentiferStyle)rgParams.SelectedIndex;
			lParamIdentifier.Prefix = txtParamPrefix.Text;
			lParamIdentifier.Suffix = txtParamSuffix.Text;
			lIdentifiers.Add(lParamIdentifier);
			
			IdentifierRecord lLocalVarIdentifier = new IdentifierRecord();
			lLocalVarIdentifier.Name = IdentifierName.LocalVariables;
			lLocalVarIdentifier.Style = (IdentiferStyle)rgLocals.SelectedIndex;
			lLocalVarIdentifier.Prefix = txtLocalPrefix.Text;
			lLocalVarIdentifier.Suffix = txtLocalSuffix.Text;
			lIdentifiers.Add(lLocalVarIdentifier);
		}
		
		/// <summary>
		/// These overloads are thin wrappers that fix the identifier kind. The string form looks up
		/// the language first; the collection form searches a list the caller already holds.
		/// </summary>
		private IdentifierRecord GetFieldIdentifier(string languageID)
		{
			return GetIdentifier(languageID, IdentifierName.Fields);
		}
	
		private IdentifierRecord GetFieldIdentifier(IdentifierRecordCollection coll)
		{
			return GetIdentifier(coll, IdentifierName.Fields);
		}

		private IdentifierRecord GetVariableIdentifier(string languageID)
		{
			return GetIdentifier(languageID, IdentifierName.LocalVariables);
		}

		private IdentifierRecord GetVariableIdentifier(IdentifierRecordCollection coll)
		{
			return GetIdentifier(coll, IdentifierName.LocalVariables);
		}
	
		/// <summary>
		/// The indexer may yield null for a language with no records. The collection overload
		/// handles that by returning null.
		/// </summary>
		private IdentifierRecord GetIdentifier(string languageID, IdentifierName name)
		{
			IdentifierRecordCollection coll = _Collection[languageID];
			return GetIdentifier(coll, name);
		}

		/// <summary>
		/// Linear search that returns the first record with a matching name. It returns null when
		/// the collection is null or no record matches.
		/// </summary>
		private IdentifierRecord GetIdentifier(IdentifierRecordCollection coll, IdentifierName name)
		{
			if (coll == null)
				return null;
				
			for (int j = 0; j < coll.Count; j++)
			{
				IdentifierRecord lRecord = coll[j];
				if (lRecord.Name == name)
					return lRecord;
			}
			return null;
		}
		
		/// <summary>
		/// Runs each time the page is prepared, so the controls always start from what storage
		/// currently holds.
		/// </summary>
		private void OptCodeStyleIdentifiers_PreparePage(object sender, DevExpress.CodeRush.Core.OptionsPageStorageEventArgs e)
		{
			Reload(e.Storage);
		}

		/// <summary>
		/// The current language's controls must be written into the collection before Store.
		/// Otherwise edits made since the last language switch would not be persisted, because
		/// StoreIdentifiers is the only path from controls to records.
		/// </summary>
		private void OptCodeStyleIdentifiers_CommitChanges(object sender, DevExpress.CodeRush.Core.OptionsPageStorageEventArgs e)
		{
			StoreIdentifiers(LanguageID);
			_Collection.Store();
		}

		/// <summary>
		/// Order matters. At this point the controls still hold the old language's values. Storing
		/// them first keeps them in memory; loading the new language first would overwrite them.
		/// </summary>
		private void OptCodeStyleIdentifiers_LanguageChange(object sender, DevExpress.CodeRush.Core.LanguageChangedEventArgs ea)
		{
			StoreIdentifiers(ea.OldLanguageID);
			LoadIdentifiers(ea.LanguageID);
		}

		/// <summary>
		/// Resets the controls for the currently selected language only. Other languages' records
		/// are unaffected.
		/// </summary>
		private void OptCodeStyleIdentifiers_RestoreDefaults(object sender, DevExpress.CodeRush.Core.OptionsPageEventArgs ea)
		{
			LoadDefaultIdentifiers();
		}

		/// <summary>
		/// Builds the sample as a space, then prefix, then "my" or "My", then the variable name,
		/// then suffix. It then copies the editor's background and plain-text colors onto the
		/// label.
		/// </summary>
		private void UpdatePreview(System.Windows.Forms.Label previewLabel, 
			string variableName, 
			DevExpress.ZenmeRix.Controls.XtraEditors.RadioGroup radioGroup, 
			DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit prefixEdit, 
			DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit suffixEdit)
		{
			string lFirstLetter;
			if (radioGroup.SelectedIndex == INT_CamelCase)
				lFirstLetter = "my";
			else
				lFirstLetter = "My";
			// Worked example: prefix "m_", Pascal selected, name "Field", suffix "" gives "
			// m_MyField". With camel selected and suffix "Arg", parameters give "
			// m_myParameterArg".
			previewLabel.Text = " " + prefixEdit.Text + lFirstLetter + variableName + suffixEdit.Text;
			// These colors come from the editor settings, so the sample looks like text in the
			// code editor.
			previewLabel.BackColor = CodeRush.VSSettings.BackgroundColor;
			previewLabel.ForeColor = CodeRush.VSSettings.PlainText.ForegroundColor;
		}
		
		private void UpdateParameterPreview()
		{
			UpdatePreview(lblParameterPreview, "Parameter", rgParams, txtParamPrefix, txtParamSuffix);
		}
		
		private void UpdateFieldPreview()
		{
			UpdatePreview(lblFieldPreview, "Field", rgFields, txtFieldPrefix, txtFieldSuffix);
		}
		
		private void UpdateLocalPreview()
		{
			UpdatePreview(lblLocalVariablePreview, "LocalVariable", rgLocals, txtLocalPrefix, txtLocalSuffix);
		}
		
		/// <summary>
		/// Refreshes all three samples together. Reload uses this because loading values does not
		/// guarantee that every control raises a change event.
		/// </summary>
		private void UpdatePreviews()
		{
			UpdateLocalPreview();
			UpdateFieldPreview();
			UpdateParameterPreview();
		}

		/// <summary>
		/// Raised by the fields radio group and both field text edits.
		/// </summary>
		private void FieldValuesChanged(object sender, System.EventArgs e)
		{
			UpdateFieldPreview();				
		}

		/// <summary>
		/// Raised by the parameters radio group and both parameter text edits.
		/// </summary>
		private void ParameterValuesChanged(object sender, System.EventArgs e)
		{
			UpdateParameterPreview();				
		}

		/// <summary>
		/// Raised by the local-variables radio group and both local text edits.
		/// </summary>
		private void LocalVariableValuesChanged(object sender, System.EventArgs e)
		{
			UpdateLocalPreview();				
		}

		/// <summary>
		/// Replaces an existing record of the same kind for a language, persists immediately, and
		/// returns the record that was replaced. It returns null and changes nothing when the new
		/// record is null, when the language has no collection, or when no record of that kind
		/// exists yet, so it never adds a new kind. It goes through the Collection property, so it
		/// can be used before the page has been prepared.
		/// </summary>
		public IdentifierRecord SetIdentifier(string aLanguageID, IdentifierRecord newIdentifier)
		{
			if (newIdentifier == null)
				return null;

			IdentifierRecordCollection lIdentifiers = Collection[aLanguageID];
			IdentifierRecord lRecord = GetIdentifier(lIdentifiers, newIdentifier.Name);

			if (lIdentifiers == null || lRecord == null)
				return null;

			// Remove then Add moves the record to the end of the list. GetIdentifier still finds
			// it, because the record it replaced has been removed.
			lIdentifiers.Remove(lRecord);
			lIdentifiers.Add(newIdentifier);
			// Persists straight away, unlike edits made in the controls, which wait for
			// CommitChanges.
			Collection.Store();

			return lRecord;
		}
		
		/// <summary>
		/// Created on first use with only the page as argument when no Reload has run yet. After a
		/// Reload it returns the instance built from storage.
		/// </summary>
		private IdentifierLanguages Collection
		{
			get
			{
				if (_Collection == null)
					_Collection = new IdentifierLanguages(this);
				return _Collection;
			}
		}
	}
}
