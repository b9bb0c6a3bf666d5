/*
 * Shows and edits the Extract Method refactoring settings, which are stored under one category and
 * page name. When the page is prepared or the stored options change, the settings are loaded from
 * a DecoupledStorage into an ExtractMethodOptions object and pushed onto the editors. On commit,
 * the editors are read back into a new ExtractMethodOptions, which is then saved. Restore defaults
 * pushes ExtractMethodOptions.Default onto the editors without saving. CheckedChanged handlers
 * enable or disable the editors that depend on a check box.
 */
using System.Diagnostics.CodeAnalysis;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;

namespace Refactor_Extractions {
	public class OptExtractMethod : OptionsPage {
		#region Fields
		[SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification="Don't remove this. Used by architecture.")]
		private System.ComponentModel.Container components = null;
		private CheckEdit chkOneOutParam;
		private CheckEdit chkMoreThanOneOutParam;
		/// <summary>
		/// The four out-parameter radio editors share RadioGroupIndex 2, so checking one unchecks
		/// the others; GetReturnParamOptions maps the checked one to a ReturnParam.
		/// </summary>
		private CheckEdit rbFirstAssignOutParam;
		private CheckEdit rbLastAssignOutParam;
		private CheckEdit rbFirstOutParam;
		private CheckEdit rbLastOutParam;
		private CheckEdit chkAllowReturns;
		private ButtonEdit edReturnFlag;
		private LabelControl lblReturnFlag;
		private LabelControl lblInsertCode;
		/// <summary>
		/// rbBefore, rbAfter and rbUsePicker share RadioGroupIndex 0, so only one stays checked;
		/// GetInsertCodeOptions maps it to an InsertCode value.
		/// </summary>
		private CheckEdit rbBefore;
		private CheckEdit rbAfter;
		private CheckEdit rbUsePicker;
		private LabelControl lblMaxNameLength;
		private SpinEdit nudMaxNameLength;
		private LabelControl label1;
		private LabelControl lblNewLine;
		private ComboBoxEdit cmbNewLine;
		private LabelControl lblA;
		private LabelControl lblB;
		private LabelControl lblC;
		private LabelControl lblGenFunc;
		private LabelControl lblOut;
		private LabelControl label2;
		private LabelControl lblSelectTheOutParamToReturn;
		private CheckEdit chkIsStatic;
		private CheckEdit chkSmartPaste;
		#endregion Fields
		#region Constructor Overrides
		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		public OptExtractMethod() : base() {
			InitializeComponent();
		}
		protected override void Initialize() {
			base.Initialize();
		}
		#endregion Constructor Overrides
		#region OptionsPage Overrides
		public static string GetCategory() {
			return "Editor\\Refactoring";
		}
		public static string GetPageName() {
			return "Extract Method";
		}
		/// <summary>
		/// Each read asks CodeRush.Options for a new storage object keyed by the same category and
		/// page name that the page reports, so LoadOptions() reads the settings this page edits.
		/// </summary>
		public static DecoupledStorage Storage {
			get { return CodeRush.Options.GetStorage(GetCategory(), GetPageName()); }
		}
		public override string Category {
			get {
				return GetCategory();
			}
		}
		public override string PageName {
			get {
				return GetPageName();
			}
		}
		/// <summary>
		/// Builds and positions the editors with their designer defaults, holding initialization
		/// and layout until all properties are set, and then wires the PreparePage, CommitChanges
		/// and RestoreDefaults events.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptExtractMethod));
			this.chkOneOutParam = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkMoreThanOneOutParam = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.rbFirstAssignOutParam = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.rbLastAssignOutParam = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.rbFirstOutParam = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.rbLastOutParam = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkAllowReturns = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.edReturnFlag = new DevExpress.ZenmeRix.Controls.XtraEditors.ButtonEdit();
			this.lblReturnFlag = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.chkSmartPaste = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.lblInsertCode = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.rbBefore = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.rbAfter = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.rbUsePicker = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.lblMaxNameLength = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.nudMaxNameLength = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
			this.label1 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.lblNewLine = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.cmbNewLine = new DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit();
			this.lblA = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.lblB = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.lblC = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.lblGenFunc = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.lblOut = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.label2 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.lblSelectTheOutParamToReturn = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.chkIsStatic = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			((System.ComponentModel.ISupportInitialize)(this.chkOneOutParam.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkMoreThanOneOutParam.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbFirstAssignOutParam.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbLastAssignOutParam.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbFirstOutParam.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbLastOutParam.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkAllowReturns.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edReturnFlag.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkSmartPaste.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbBefore.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbAfter.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbUsePicker.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nudMaxNameLength.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cmbNewLine.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkIsStatic.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// chkOneOutParam
			// 
			this.chkOneOutParam.Location = new System.Drawing.Point(18, 228);
			this.chkOneOutParam.Name = "chkOneOutParam";
			this.chkOneOutParam.Properties.Caption = "When the extraction requires only one \"out\" parameter.";
			this.chkOneOutParam.Size = new System.Drawing.Size(452, 18);
			this.chkOneOutParam.TabIndex = 10;
			this.chkOneOutParam.TabStop = false;
			// 
			// chkMoreThanOneOutParam
			// 
			this.chkMoreThanOneOutParam.EditValue = true;
			this.chkMoreThanOneOutParam.Location = new System.Drawing.Point(18, 248);
			this.chkMoreThanOneOutParam.Name = "chkMoreThanOneOutParam";
			this.chkMoreThanOneOutParam.Properties.Caption = "When the extraction requires more than one \"out\" parameter.";
			this.chkMoreThanOneOutParam.Size = new System.Drawing.Size(452, 18);
			this.chkMoreThanOneOutParam.TabIndex = 11;
			this.chkMoreThanOneOutParam.CheckedChanged += new System.EventHandler(this.chkMoreThanOneOutParam_CheckedChanged);
			// 
			// rbFirstAssignOutParam
			// 
			this.rbFirstAssignOutParam.Location = new System.Drawing.Point(27, 284);
			this.rbFirstAssignOutParam.Name = "rbFirstAssignOutParam";
			this.rbFirstAssignOutParam.Properties.Caption = "The first out parameter receiving an assignment.";
			this.rbFirstAssignOutParam.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
			this.rbFirstAssignOutParam.Properties.RadioGroupIndex = 2;
			this.rbFirstAssignOutParam.Size = new System.Drawing.Size(326, 18);
			this.rbFirstAssignOutParam.TabIndex = 13;
			this.rbFirstAssignOutParam.TabStop = false;
			// 
			// rbLastAssignOutParam
			// 
			this.rbLastAssignOutParam.EditValue = true;
			this.rbLastAssignOutParam.Location = new System.Drawing.Point(27, 304);
			this.rbLastAssignOutParam.Name = "rbLastAssignOutParam";
			this.rbLastAssignOutParam.Properties.Caption = "The last out parameter receiving an assignment.";
			this.rbLastAssignOutParam.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
			this.rbLastAssignOutParam.Properties.RadioGroupIndex = 2;
			this.rbLastAssignOutParam.Size = new System.Drawing.Size(328, 18);
			this.rbLastAssignOutParam.TabIndex = 14;
			// 
			// rbFirstOutParam
			// 
			this.rbFirstOutParam.Location = new System.Drawing.Point(27, 324);
			this.rbFirstOutParam.Name = "rbFirstOutParam";
			this.rbFirstOutParam.Properties.Caption = "The first out parameter declared.";
			this.rbFirstOutParam.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
			this.rbFirstOutParam.Properties.RadioGroupIndex = 2;
			this.rbFirstOutParam.Size = new System.Drawing.Size(326, 18);
			this.rbFirstOutParam.TabIndex = 15;
			this.rbFirstOutParam.TabStop = false;
			// 
			// rbLastOutParam
			// 
			this.rbLastOutParam.Location = new System.Drawing.Point(27, 344);
			this.rbLastOutParam.Name = "rbLastOutParam";
			this.rbLastOutParam.Properties.Caption = "The last out parameter declared.";
			this.rbLastOutParam.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
			this.rbLastOutParam.Properties.RadioGroupIndex = 2;
			this.rbLastOutParam.Size = new System.Drawing.Size(320, 18);
			this.rbLastOutParam.TabIndex = 16;
			this.rbLastOutParam.TabStop = false;
			// 
			// chkAllowReturns
			// 
			this.chkAllowReturns.Location = new System.Drawing.Point(8, 412);
			this.chkAllowReturns.Name = "chkAllowReturns";
			this.chkAllowReturns.Properties.Caption = "Extract method should be available even when the selection contains return statem" +
				"ents.";
			this.chkAllowReturns.Size = new System.Drawing.Size(633, 18);
			this.chkAllowReturns.TabIndex = 22;
			this.chkAllowReturns.CheckedChanged += new System.EventHandler(this.chkAllowReturns_CheckedChanged);
			// 
			// edReturnFlag
			// 
			this.edReturnFlag.EditValue = "shouldReturn";
			this.edReturnFlag.Location = new System.Drawing.Point(286, 432);
			this.edReturnFlag.Name = "edReturnFlag";
			this.edReturnFlag.Size = new System.Drawing.Size(140, 20);
			this.edReturnFlag.TabIndex = 24;
			// 
			// lblReturnFlag
			// 
			this.lblReturnFlag.Location = new System.Drawing.Point(28, 432);
			this.lblReturnFlag.Name = "lblReturnFlag";
			this.lblReturnFlag.Size = new System.Drawing.Size(207, 13);
			this.lblReturnFlag.TabIndex = 23;
			this.lblReturnFlag.Text = "Name of variable to hold Return flag value:";
			// 
			// chkSmartPaste
			// 
			this.chkSmartPaste.Location = new System.Drawing.Point(8, 456);
			this.chkSmartPaste.Name = "chkSmartPaste";
			this.chkSmartPaste.Properties.Caption = "Enable Extract Method Smart Paste.";
			this.chkSmartPaste.Size = new System.Drawing.Size(242, 18);
			this.chkSmartPaste.TabIndex = 25;
			this.chkSmartPaste.CheckedChanged += new System.EventHandler(this.chkSmartPaste_CheckedChanged);
			// 
			// lblInsertCode
			// 
			this.lblInsertCode.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lblInsertCode.Appearance.Options.UseFont = true;
			this.lblInsertCode.Location = new System.Drawing.Point(8, 4);
			this.lblInsertCode.Name = "lblInsertCode";
			this.lblInsertCode.Size = new System.Drawing.Size(114, 13);
			this.lblInsertCode.TabIndex = 0;
			this.lblInsertCode.Text = "Insert new methods:";
			// 
			// rbBefore
			// 
			this.rbBefore.Location = new System.Drawing.Point(24, 24);
			this.rbBefore.Name = "rbBefore";
			this.rbBefore.Properties.Caption = "Above the source method or property.";
			this.rbBefore.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
			this.rbBefore.Properties.RadioGroupIndex = 0;
			this.rbBefore.Size = new System.Drawing.Size(340, 18);
			this.rbBefore.TabIndex = 1;
			this.rbBefore.TabStop = false;
			// 
			// rbAfter
			// 
			this.rbAfter.Location = new System.Drawing.Point(24, 43);
			this.rbAfter.Name = "rbAfter";
			this.rbAfter.Properties.Caption = "Below the source method or property.";
			this.rbAfter.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
			this.rbAfter.Properties.RadioGroupIndex = 0;
			this.rbAfter.Size = new System.Drawing.Size(344, 18);
			this.rbAfter.TabIndex = 2;
			this.rbAfter.TabStop = false;
			// 
			// rbUsePicker
			// 
			this.rbUsePicker.EditValue = true;
			this.rbUsePicker.Location = new System.Drawing.Point(24, 62);
			this.rbUsePicker.Name = "rbUsePicker";
			this.rbUsePicker.Properties.Caption = "At the location I choose with the target picker.";
			this.rbUsePicker.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
			this.rbUsePicker.Properties.RadioGroupIndex = 0;
			this.rbUsePicker.Size = new System.Drawing.Size(384, 18);
			this.rbUsePicker.TabIndex = 3;
			// 
			// lblMaxNameLength
			// 
			this.lblMaxNameLength.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lblMaxNameLength.Appearance.Options.UseFont = true;
			this.lblMaxNameLength.Location = new System.Drawing.Point(8, 384);
			this.lblMaxNameLength.Name = "lblMaxNameLength";
			this.lblMaxNameLength.Size = new System.Drawing.Size(195, 13);
			this.lblMaxNameLength.TabIndex = 17;
			this.lblMaxNameLength.Text = "Limit comment suggested name to:";
			// 
			// nudMaxNameLength
			// 
			this.nudMaxNameLength.EditValue = new decimal(new int[] {
            2,
            0,
            0,
            0});
			this.nudMaxNameLength.Location = new System.Drawing.Point(216, 380);
			this.nudMaxNameLength.Name = "nudMaxNameLength";
			this.nudMaxNameLength.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
			this.nudMaxNameLength.Properties.MaxValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.nudMaxNameLength.Properties.MinValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.nudMaxNameLength.Size = new System.Drawing.Size(54, 20);
			this.nudMaxNameLength.TabIndex = 18;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(276, 384);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(15, 13);
			this.label1.TabIndex = 19;
			this.label1.Text = "ch.";
			// 
			// lblNewLine
			// 
			this.lblNewLine.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lblNewLine.Appearance.Options.UseFont = true;
			this.lblNewLine.Location = new System.Drawing.Point(308, 384);
			this.lblNewLine.Name = "lblNewLine";
			this.lblNewLine.Size = new System.Drawing.Size(92, 13);
			this.lblNewLine.TabIndex = 20;
			this.lblNewLine.Text = "Add line breaks:";
			// 
			// cmbNewLine
			// 
			this.cmbNewLine.Location = new System.Drawing.Point(424, 380);
			this.cmbNewLine.Name = "cmbNewLine";
			this.cmbNewLine.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cmbNewLine.Properties.Items.AddRange(new object[] {
            "None",
            "Before",
            "After",
            "BeforeAndAfter"});
			this.cmbNewLine.Size = new System.Drawing.Size(103, 20);
			this.cmbNewLine.TabIndex = 21;
			// 
			// lblA
			// 
			this.lblA.Location = new System.Drawing.Point(23, 112);
			this.lblA.Name = "lblA";
			this.lblA.Size = new System.Drawing.Size(192, 13);
			this.lblA.TabIndex = 5;
			this.lblA.Text = "A. Uninitialized *before* the extraction,";
			// 
			// lblB
			// 
			this.lblB.Location = new System.Drawing.Point(23, 128);
			this.lblB.Name = "lblB";
			this.lblB.Size = new System.Drawing.Size(191, 13);
			this.lblB.TabIndex = 6;
			this.lblB.Text = "B. Modified *inside* the extraction, and";
			// 
			// lblC
			// 
			this.lblC.Location = new System.Drawing.Point(23, 148);
			this.lblC.Name = "lblC";
			this.lblC.Size = new System.Drawing.Size(184, 13);
			this.lblC.TabIndex = 7;
			this.lblC.Text = "C. Referenced *after* the extraction.";
			// 
			// lblGenFunc
			// 
			this.lblGenFunc.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lblGenFunc.Appearance.Options.UseFont = true;
			this.lblGenFunc.Location = new System.Drawing.Point(8, 212);
			this.lblGenFunc.Name = "lblGenFunc";
			this.lblGenFunc.Size = new System.Drawing.Size(303, 13);
			this.lblGenFunc.TabIndex = 9;
			this.lblGenFunc.Text = "Generate functions instead of void procs (Sub in VB):";
			// 
			// lblOut
			// 
			this.lblOut.Appearance.Options.UseTextOptions = true;
			this.lblOut.Appearance.TextOptions.WordWrap = DevExpress.ZenmeRix.Controls.Utils.WordWrap.Wrap;
			this.lblOut.AutoSizeMode = DevExpress.ZenmeRix.Controls.XtraEditors.LabelAutoSizeMode.Vertical;
			this.lblOut.Location = new System.Drawing.Point(11, 84);
			this.lblOut.Name = "lblOut";
			this.lblOut.Size = new System.Drawing.Size(509, 26);
			this.lblOut.TabIndex = 4;
			this.lblOut.Text = "When extracting new methods, local variables will become \"out\" parameters (pass " +
				"By Ref in VB) when they are:";
			// 
			// label2
			// 
			this.label2.Appearance.Options.UseTextOptions = true;
			this.label2.Appearance.TextOptions.WordWrap = DevExpress.ZenmeRix.Controls.Utils.WordWrap.Wrap;
			this.label2.AutoSizeMode = DevExpress.ZenmeRix.Controls.XtraEditors.LabelAutoSizeMode.Vertical;
			this.label2.Location = new System.Drawing.Point(13, 164);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(505, 39);
			this.label2.TabIndex = 8;
			this.label2.Text = resources.GetString("label2.Text");
			// 
			// lblSelectTheOutParamToReturn
			// 
			this.lblSelectTheOutParamToReturn.Location = new System.Drawing.Point(17, 268);
			this.lblSelectTheOutParamToReturn.Name = "lblSelectTheOutParamToReturn";
			this.lblSelectTheOutParamToReturn.Size = new System.Drawing.Size(286, 13);
			this.lblSelectTheOutParamToReturn.TabIndex = 26;
			this.lblSelectTheOutParamToReturn.Text = "Select the out param to return (when more than one exist):";
			// 
			// chkIsStatic
			// 
			this.chkIsStatic.Location = new System.Drawing.Point(267, 457);
			this.chkIsStatic.Name = "chkIsStatic";
			this.chkIsStatic.Properties.Caption = "Create shared/static method if possible.";
			this.chkIsStatic.Size = new System.Drawing.Size(251, 18);
			this.chkIsStatic.TabIndex = 27;
			this.chkIsStatic.CheckedChanged += new System.EventHandler(this.chkIsStatic_CheckedChanged);
			// 
			// OptExtractMethod
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.chkIsStatic);
			this.Controls.Add(this.lblSelectTheOutParamToReturn);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.lblGenFunc);
			this.Controls.Add(this.lblC);
			this.Controls.Add(this.lblB);
			this.Controls.Add(this.lblA);
			this.Controls.Add(this.cmbNewLine);
			this.Controls.Add(this.lblNewLine);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.nudMaxNameLength);
			this.Controls.Add(this.lblMaxNameLength);
			this.Controls.Add(this.chkSmartPaste);
			this.Controls.Add(this.edReturnFlag);
			this.Controls.Add(this.chkAllowReturns);
			this.Controls.Add(this.lblInsertCode);
			this.Controls.Add(this.rbBefore);
			this.Controls.Add(this.rbAfter);
			this.Controls.Add(this.rbUsePicker);
			this.Controls.Add(this.chkMoreThanOneOutParam);
			this.Controls.Add(this.chkOneOutParam);
			this.Controls.Add(this.rbFirstOutParam);
			this.Controls.Add(this.rbLastAssignOutParam);
			this.Controls.Add(this.rbFirstAssignOutParam);
			this.Controls.Add(this.rbLastOutParam);
			this.Controls.Add(this.lblReturnFlag);
			this.Controls.Add(this.lblOut);
			this.Name = "OptExtractMethod";
			this.Size = new System.Drawing.Size(536, 480);
			this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptExtractMethod_CommitChanges);
			this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptExtractMethod_PreparePage);
			this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptExtractMethod_RestoreDefaults);
			((System.ComponentModel.ISupportInitialize)(this.chkOneOutParam.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkMoreThanOneOutParam.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbFirstAssignOutParam.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbLastAssignOutParam.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbFirstOutParam.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbLastOutParam.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkAllowReturns.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edReturnFlag.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkSmartPaste.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbBefore.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbAfter.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbUsePicker.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nudMaxNameLength.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cmbNewLine.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkIsStatic.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// Reloads the editors from the changed storage, the same path PreparePage takes.
		/// </summary>
		protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea) {
			TransferToControls(LoadOptions(ea.Storage));
		}
		public void EnableReturnParamOptions(bool enable) {
			this.lblSelectTheOutParamToReturn.Enabled = enable;
			this.rbFirstAssignOutParam.Enabled = enable;
			this.rbLastAssignOutParam.Enabled = enable;
			this.rbFirstOutParam.Enabled = enable;
			this.rbLastOutParam.Enabled = enable;
		}
		/// <summary>
		/// The return-param radios are enabled only when enable is true and chkMoreThanOneOutParam
		/// is checked, because their label limits the choice to cases with more than one out
		/// parameter.
		/// </summary>
		public void EnableAllowFunctions(bool enable) {
			chkOneOutParam.Enabled = enable;
			chkMoreThanOneOutParam.Enabled = enable;
			EnableReturnParamOptions(enable && chkMoreThanOneOutParam.Checked);
		}
		public void EnableAllowReturns(bool enable) {
			edReturnFlag.Enabled = enable;
		}
		private void TransferInsertNewLineOption(ExtractMethodOptions options) {
			string setting = options.NewLine.ToString();
			int index = 0;
			// Matches the enum value's name against the combo items' text; for example,
			// BeforeAndAfter selects index 3. When nothing matches, the index stays 0, which is
			// "None".
			for (int i = 0; i < cmbNewLine.Properties.Items.Count; i++) {
				if (cmbNewLine.Properties.Items[i].ToString() == setting) {
					index = i;
					break;
				}
			}
			cmbNewLine.SelectedIndex = index;
		}
		private void TransferInsertCodeOptions(ExtractMethodOptions options) {
			// A value outside these three cases leaves the radio group as it was.
			switch (options.InsertCode) {
				case InsertCode.BeforeSourceMethod:
					rbBefore.Checked = true;
					break;
				case InsertCode.AfterSourceMethod:
					rbAfter.Checked = true;
					break;
				case InsertCode.UsePicker:
					rbUsePicker.Checked = true;
					break;
			}
		}
		private void TransferReturnParamOptions(ExtractMethodOptions options) {
			switch (options.ReturnParam) {
				case ReturnParam.FirstAssignOut:
					rbFirstAssignOutParam.Checked = true;
					break;
				case ReturnParam.LastAssignOut:
					rbLastAssignOutParam.Checked = true;
					break;
				case ReturnParam.FirstOut:
					rbFirstOutParam.Checked = true;
					break;
				case ReturnParam.LastOut:
					rbLastOutParam.Checked = true;
					break;
			}
		}
		private void TransferToControls(ExtractMethodOptions options) {
			// A null options object leaves the editors unchanged.
			if (options == null)
				return;
			TransferInsertCodeOptions(options);
			chkOneOutParam.Checked = options.ReturnIfOneOutParam;
			// Setting these check boxes raises their CheckedChanged handlers when the value
			// actually changes, which updates whether the return-param radios and edReturnFlag are
			// enabled.
			chkMoreThanOneOutParam.Checked = options.ReturnIfMoreThanOneOutParam;
			chkAllowReturns.Checked = options.AllowReturns;
			edReturnFlag.EditValue = options.ReturnFlagName;
			chkSmartPaste.Checked = options.SmartPasteIsEnabled;
			// The spin editor's MinValue and MaxValue are both 0, which leaves it unbounded, so a
			// stored length is shown as it is.
			nudMaxNameLength.Value = options.MaxNameLength;
			TransferReturnParamOptions(options);
			TransferInsertNewLineOption(options);
			chkIsStatic.Checked = options.IsStaticMethod;
		}
		private InsertNewLine GetInsertNewLineOption() {
			string setting = (string)cmbNewLine.SelectedItem;
			InsertNewLine result = InsertNewLine.None;
			// Parsing ignores case. If nothing is selected or the text is not an InsertNewLine
			// name, the exception is swallowed and None is returned.
			try {
				result = (InsertNewLine)System.Enum.Parse(typeof(InsertNewLine), setting, true);
			}
			catch {
			}
			return result;
		}
		private InsertCode GetInsertCodeOptions() {
			if (rbBefore.Checked) {
				return InsertCode.BeforeSourceMethod;
			} else if (rbAfter.Checked) {
				return InsertCode.AfterSourceMethod;
			} else if (rbUsePicker.Checked) {
				return InsertCode.UsePicker;
			}
			// When no radio in the group is checked, this falls back to AfterSourceMethod.
			return InsertCode.AfterSourceMethod;
		}
		private ReturnParam GetReturnParamOptions() {
			if (rbFirstAssignOutParam.Checked) {
				return ReturnParam.FirstAssignOut;
			} else if (rbLastAssignOutParam.Checked) {
				return ReturnParam.LastAssignOut;
			} else if (rbFirstOutParam.Checked) {
				return ReturnParam.FirstOut;
			} else if (rbLastOutParam.Checked) {
				return ReturnParam.LastOut;
			}
			// When no radio in the group is checked, this falls back to LastAssignOut.
			return ReturnParam.LastAssignOut;
		}
		private ExtractMethodOptions GetFromControls() {
			ExtractMethodOptions options = new ExtractMethodOptions();
			options.InsertCode = GetInsertCodeOptions();
			// AllowFunctions has no editor of its own. For example, chkOneOutParam unchecked and
			// chkMoreThanOneOutParam checked gives true; both unchecked gives false.
			options.AllowFunctions = chkOneOutParam.Checked || chkMoreThanOneOutParam.Checked;
			options.ReturnIfOneOutParam = chkOneOutParam.Checked;
			options.ReturnIfMoreThanOneOutParam = chkMoreThanOneOutParam.Checked;
			options.ReturnParam = GetReturnParamOptions();
			options.AllowReturns = chkAllowReturns.Checked;
			// The cast expects EditValue to hold a string or null.
			options.ReturnFlagName = (string)edReturnFlag.EditValue;
			options.SmartPasteIsEnabled = chkSmartPaste.Checked;
			// Converting the decimal to int drops any fractional part; for example, 2.7 becomes 2.
			options.MaxNameLength = (int)nudMaxNameLength.Value;
			options.NewLine = GetInsertNewLineOption();
			options.IsStaticMethod = chkIsStatic.Checked;
			return options;
		}
		private static ExtractMethodOptions LoadOptions(DecoupledStorage storage) {
			ExtractMethodOptions result = new ExtractMethodOptions();
			// The using block disposes the storage passed in, so callers give up the object and
			// must not use it afterwards.
			using (DecoupledStorage local = storage) {
				result = ExtractMethodOptions.LoadFrom(local);
			}
			return result;
		}
		public static ExtractMethodOptions LoadOptions() {
			return LoadOptions(Storage);
		}
		#endregion OptionsPage Overrides
		#region Event Handling Methods
		private void OptExtractMethod_PreparePage(object sender, OptionsPageStorageEventArgs ea) {
			TransferToControls(LoadOptions(ea.Storage));
		}
		private void OptExtractMethod_CommitChanges(object sender, OptionsPageStorageEventArgs ea) {
			ExtractMethodOptions options = GetFromControls();
			// The event's storage is disposed once the options are written to it.
			using (DecoupledStorage local = ea.Storage) {
				options.Save(local);
			}
		}
		private void OptExtractMethod_RestoreDefaults(object sender, OptionsPageEventArgs ea) {
			// Only the editors change here; nothing reaches storage until CommitChanges runs.
			TransferToControls(ExtractMethodOptions.Default);
		}
		/// <summary>
		/// Keeps the return-param radios in step with the more-than-one-out-parameter check box.
		/// </summary>
		private void chkMoreThanOneOutParam_CheckedChanged(object sender, System.EventArgs e) {
			EnableReturnParamOptions(chkMoreThanOneOutParam.Checked);
		}
		/// <summary>
		/// Keeps the return-flag name editor in step with the allow-returns check box.
		/// </summary>
		private void chkAllowReturns_CheckedChanged(object sender, System.EventArgs e) {
			EnableAllowReturns(chkAllowReturns.Checked);
		}
		private void chkSmartPaste_CheckedChanged(object sender, System.EventArgs e) {
		}
		private void chkIsStatic_CheckedChanged(object sender, System.EventArgs e) {
		}
		#endregion Event Handling Methods
	}
}
