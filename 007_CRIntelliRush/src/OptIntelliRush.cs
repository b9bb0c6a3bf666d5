/*
 * Settings page that ties an IntelliRushOptions object to the controls on the page. When the page
 * is prepared, the options are loaded from the storage passed in, copied into the controls, and
 * the controls are then enabled or disabled. On commit, the controls are read back into the same
 * options object, which is then saved. Restore Defaults resets that object and refreshes the
 * controls. The Enabled box gates every feature control, and the highlight colour controls need
 * both Enabled and Highlight to be checked.
 */
namespace CR_IntelliRush {
	using System;
	using DevExpress.CodeRush.Core;
	using DevExpress.CodeRush.UserControls;
	using DevExpress.ZenmeRix.Controls.XtraEditors;
	using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
	using System.Windows.Forms;
	using System.Collections.Generic;

	/// <summary>
	/// Options page listed under the category and page name held as constants on
	/// IntelliRushOptions.
	/// </summary>
	[UserLevel(UserLevel.NewUsers)]
	public class OptIntelliRush : OptionsPage {
		/// <summary>
		/// Created on first use by the Options property and then reused, so Load, Save and
		/// SetDefault all act on one instance.
		/// </summary>
		private IntelliRushOptions _Options;

		protected override void Initialize() {
			base.Initialize();
		}

		public static string GetCategory() {
			return IntelliRushOptions.PageCategory;
		}

		public static string GetPageName() {
			return IntelliRushOptions.PageName;
		}

		IntelliRushOptions Options {
			get {
				if (_Options == null)
					_Options = new IntelliRushOptions();
				return _Options;
			}
		}
		/// <summary>
		/// The language list must be rebuilt before SetDisabledLanguages runs, because that method
		/// can only tick items that already exist. Setting chkEnabled here may raise
		/// CheckedChanged, but callers still call EnableControls in case the value did not change.
		/// </summary>
		void UpdateControls() {
			LoadAllKnownLanguages();
			SetDisabledLanguages(Options.DisabledLanguages);

			chkEnabled.Checked = Options.Enabled;

			chkInsertCharacter.Checked = Options.InsertCharacter;
			chkInsertArgumentList.Checked = Options.InsertArgumentList;
			SetTextFieldType(Options.TextFieldType);
			spinTapDelay.Value = Options.TapDelay;
			chkHighlightText.Checked = Options.HighlightText;
			chkHandleHomeEndCommands.Checked = Options.HandleHomeEnd;
			chkShowFullyQualifiedPathToTypes.Checked = Options.ShowFullyQualifiedPathToTypes;
			spinMaxLineCount.Value = Options.MaxLineCount;
			chkLimitLineCount.Checked = Options.LimitLineCount;
		}
		/// <summary>
		/// Copies the controls back into the options. The spin values are decimals and are
		/// converted with Convert.ToInt32, which rounds to the nearest integer.
		/// </summary>
		void UpdateOptions() {
			UpdateDisabledLanguages();
			Options.Enabled = chkEnabled.Checked;

			Options.InsertCharacter = chkInsertCharacter.Checked;
			Options.InsertArgumentList = chkInsertArgumentList.Checked;
			Options.TextFieldType = GetTextFieldType();
			Options.TapDelay = Convert.ToInt32(spinTapDelay.Value);
			Options.HighlightText = chkHighlightText.Checked;
			Options.HandleHomeEnd = chkHandleHomeEndCommands.Checked;
			Options.ShowFullyQualifiedPathToTypes = chkShowFullyQualifiedPathToTypes.Checked;
			Options.MaxLineCount = Convert.ToInt32(spinMaxLineCount.Value);
			Options.LimitLineCount = chkLimitLineCount.Checked;
		}
		/// <summary>
		/// The highlight colour controls are passed shouldEnable AND chkHighlightText, so turning
		/// Enabled on does not enable them while highlighting is off.
		/// </summary>
		void EnableControls(bool shouldEnable) {
			chkInsertCharacter.Enabled = shouldEnable;
			chkInsertArgumentList.Enabled = shouldEnable;
			lblTextFields.Enabled = shouldEnable;
			rbnUseNoFields.Enabled = shouldEnable;
			rbnUseCodeRushFields.Enabled = shouldEnable;
			rbnUseVSFields.Enabled = shouldEnable;

			lblTapDelayStart.Enabled = shouldEnable;
			spinTapDelay.Enabled = shouldEnable;
			lblTapDelayEnd.Enabled = shouldEnable;

			chkHighlightText.Enabled = shouldEnable;
			EnableHighlightControls(shouldEnable && chkHighlightText.Checked);
			lblDisabledLanguages.Enabled = shouldEnable;
			clbDisabledLanguages.Enabled = shouldEnable;
			chkHandleHomeEndCommands.Enabled = shouldEnable;
			chkShowFullyQualifiedPathToTypes.Enabled = shouldEnable;

			chkLimitLineCount.Enabled = shouldEnable;
			spinMaxLineCount.Enabled = shouldEnable;
		}
		void EnableHighlightControls(bool shouldEnable) {
			lblFilterHighlightForeground.Enabled = shouldEnable;
			clrFilterHighlight.Enabled = shouldEnable;
		}
		void LoadAllKnownLanguages() {
			clbDisabledLanguages.Items.Clear();
			foreach (string language in CodeRush.Language.AllKnownLanguages) {
				clbDisabledLanguages.Items.Add(language);
			}
		}
		/// <summary>
		/// A null or empty list leaves every item unticked. Each name is matched with an ordinal,
		/// case-sensitive string comparison against the item values, and the scan stops at the
		/// first hit. A name that is not among the known languages is ignored.
		/// </summary>
		void SetDisabledLanguages(List<string> disabledLanguages) {
			if (disabledLanguages == null || disabledLanguages.Count == 0)
				return;
			foreach (string language in disabledLanguages) {
				for (int i = 0; i < clbDisabledLanguages.Items.Count; i++) {
					if (clbDisabledLanguages.Items[i].Value as string == language) {
						clbDisabledLanguages.Items[i].CheckState = CheckState.Checked;
						break;
					}
				}				
			}			 
		}
		/// <summary>
		/// The stored list is cleared and rebuilt from the ticked items only, so an unticked
		/// language is removed. This also drops any saved name that is no longer listed.
		/// </summary>
		void UpdateDisabledLanguages() {
			Options.DisabledLanguages.Clear();
			for (int i = 0; i < clbDisabledLanguages.CheckedItems.Count; i++) {
				string value = clbDisabledLanguages.CheckedItems[i].ToString();
				Options.DisabledLanguages.Add(value);
			}
		}

		/// <summary>
		/// The buttons are checked in order, and None is also the fallback when no radio button is
		/// checked.
		/// </summary>
		IntelliRushTextFieldType GetTextFieldType() {
			if (rbnUseNoFields.Checked)
				return IntelliRushTextFieldType.None;
			if (rbnUseCodeRushFields.Checked)
				return IntelliRushTextFieldType.CodeRush;
			if (rbnUseVSFields.Checked)
				return IntelliRushTextFieldType.VisualStudio;
			return IntelliRushTextFieldType.None;
		}

		/// <summary>
		/// Each button gets the result of its own comparison. A value equal to none of the three
		/// cases unchecks all three buttons, so GetTextFieldType would then read back None.
		/// </summary>
		void SetTextFieldType(IntelliRushTextFieldType type) {
			rbnUseNoFields.Checked = type == IntelliRushTextFieldType.None;
			rbnUseCodeRushFields.Checked = type == IntelliRushTextFieldType.CodeRush;
			rbnUseVSFields.Checked = type == IntelliRushTextFieldType.VisualStudio;
		}

		/// <summary>
		/// Load has to happen before UpdateControls, because UpdateControls reads from Options.
		/// </summary>
		private void OptIntelliRush_PreparePage(object sender, OptionsPageStorageEventArgs ea) {
			Options.Load(ea.Storage);
			UpdateControls();
			EnableControls(chkEnabled.Checked);
		}

		/// <summary>
		/// UpdateOptions has to run first, or Save would write the values that were loaded rather
		/// than the edited ones.
		/// </summary>
		private void OptIntelliRush_CommitChanges(object sender, CommitChangesEventArgs ea) {
			UpdateOptions();
			Options.Save(ea.Storage);
		}

		private void OptIntelliRush_RestoreDefaults(object sender, OptionsPageEventArgs ea) {
			Options.SetDefault();
			UpdateControls();
			EnableControls(chkEnabled.Checked);
		}

		public  OptIntelliRush() {
			InitializeComponent();
		}

		protected override void Dispose(bool disposing) {
			if(disposing){
				if(components != null){
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		
		#region Designer generated code - ignore this.
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkEnabled;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkInsertCharacter;
		/// <summary>
		/// Bound through BindingGroup and BindingSetting, and never read or written by
		/// UpdateControls or UpdateOptions.
		/// </summary>
		private DevExpress.CodeRush.UserControls.ColorSettingSwatch clrFilterHighlight;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblFilterHighlightForeground;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbnUseCodeRushFields;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblTextFields;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbnUseVSFields;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblTapDelayStart;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblTapDelayEnd;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbnUseNoFields;
		private DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit spinTapDelay;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckedListBoxControl clbDisabledLanguages;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblDisabledLanguages;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkHighlightText;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkHandleHomeEndCommands;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkInsertArgumentList;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblMethodOverloads;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkShowFullyQualifiedPathToTypes;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkLimitLineCount;
		private DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit spinMaxLineCount;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// The initial values and ranges set here (tap delay 3000 within 100–9999, line count 10
		/// within 2–100) are replaced by the stored options when PreparePage runs. The three page
		/// events are wired here as well.
		/// </summary>
		private void InitializeComponent() {
			this.chkEnabled = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkInsertCharacter = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.clrFilterHighlight = new DevExpress.CodeRush.UserControls.ColorSettingSwatch();
			this.lblFilterHighlightForeground = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.rbnUseCodeRushFields = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.lblTextFields = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.rbnUseVSFields = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.lblTapDelayStart = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.lblTapDelayEnd = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.rbnUseNoFields = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.spinTapDelay = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
			this.clbDisabledLanguages = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckedListBoxControl();
			this.lblDisabledLanguages = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.chkHighlightText = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkHandleHomeEndCommands = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkInsertArgumentList = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.lblMethodOverloads = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.chkShowFullyQualifiedPathToTypes = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkLimitLineCount = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.spinMaxLineCount = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkInsertCharacter.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.clrFilterHighlight)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.clrFilterHighlight.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbnUseCodeRushFields.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbnUseVSFields.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbnUseNoFields.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spinTapDelay.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.clbDisabledLanguages)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkHighlightText.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkHandleHomeEndCommands.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkInsertArgumentList.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkShowFullyQualifiedPathToTypes.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkLimitLineCount.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spinMaxLineCount.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// chkEnabled
			// 
			this.chkEnabled.Location = new System.Drawing.Point(6, 6);
			this.chkEnabled.Name = "chkEnabled";
			this.chkEnabled.Properties.Caption = "&Enabled";
			this.chkEnabled.Size = new System.Drawing.Size(75, 18);
			this.chkEnabled.TabIndex = 0;
			this.chkEnabled.CheckedChanged += new System.EventHandler(this.chkEnabled_CheckedChanged);
			// 
			// chkInsertCharacter
			// 
			this.chkInsertCharacter.Location = new System.Drawing.Point(21, 205);
			this.chkInsertCharacter.Name = "chkInsertCharacter";
			this.chkInsertCharacter.Properties.Appearance.Options.UseTextOptions = true;
			this.chkInsertCharacter.Properties.Appearance.TextOptions.VAlignment = DevExpress.ZenmeRix.Controls.Utils.VertAlignment.Center;
			this.chkInsertCharacter.Properties.Appearance.TextOptions.WordWrap = DevExpress.ZenmeRix.Controls.Utils.WordWrap.NoWrap;
			this.chkInsertCharacter.Properties.AutoHeight = false;
			this.chkInsertCharacter.Properties.Caption = "&Insert a character if the overloads submenu item is accepted via Space or a punct" +
				"uation sign (except the \'(\' character)";
			this.chkInsertCharacter.Size = new System.Drawing.Size(466, 39);
			this.chkInsertCharacter.TabIndex = 10;
			// 
			// clrFilterHighlight
			// 
			this.clrFilterHighlight.BindingGroup = "IntelliRush";
			this.clrFilterHighlight.BindingSetting = "Matched Completion Color";
			this.clrFilterHighlight.Color = System.Drawing.SystemColors.Control;
			this.clrFilterHighlight.Cursor = System.Windows.Forms.Cursors.Hand;
			this.clrFilterHighlight.DropDownOnMouseHover = false;
			this.clrFilterHighlight.EditValue = "colorSwatch1";
			this.clrFilterHighlight.InternalCloseOnLostFocus = true;
			this.clrFilterHighlight.InternalCloseOnOuterMouseClick = true;
			this.clrFilterHighlight.Location = new System.Drawing.Point(125, 142);
			this.clrFilterHighlight.Name = "clrFilterHighlight";
			this.clrFilterHighlight.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
			new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.clrFilterHighlight.Properties.PopupSizeable = false;
			this.clrFilterHighlight.Properties.ShowPopupCloseButton = false;
			this.clrFilterHighlight.ShowColorName = false;
			this.clrFilterHighlight.Size = new System.Drawing.Size(152, 20);
			this.clrFilterHighlight.TabIndex = 7;
			this.clrFilterHighlight.ToolTip = null;
			// 
			// lblFilterHighlightForeground
			// 
			this.lblFilterHighlightForeground.Location = new System.Drawing.Point(54, 145);
			this.lblFilterHighlightForeground.Name = "lblFilterHighlightForeground";
			this.lblFilterHighlightForeground.Size = new System.Drawing.Size(60, 13);
			this.lblFilterHighlightForeground.TabIndex = 6;
			this.lblFilterHighlightForeground.Text = "Foreground:";
			// 
			// rbnUseCodeRushFields
			// 
			this.rbnUseCodeRushFields.EditValue = true;
			this.rbnUseCodeRushFields.Location = new System.Drawing.Point(52, 74);
			this.rbnUseCodeRushFields.Name = "rbnUseCodeRushFields";
			this.rbnUseCodeRushFields.Properties.Caption = "&CodeRush";
			this.rbnUseCodeRushFields.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
			this.rbnUseCodeRushFields.Properties.RadioGroupIndex = 0;
			this.rbnUseCodeRushFields.Size = new System.Drawing.Size(91, 18);
			this.rbnUseCodeRushFields.TabIndex = 3;
			// 
			// lblTextFields
			// 
			this.lblTextFields.Location = new System.Drawing.Point(23, 34);
			this.lblTextFields.Name = "lblTextFields";
			this.lblTextFields.Size = new System.Drawing.Size(125, 13);
			this.lblTextFields.TabIndex = 1;
			this.lblTextFields.Text = "Text fields for arguments:";
			// 
			// rbnUseVSFields
			// 
			this.rbnUseVSFields.Location = new System.Drawing.Point(52, 95);
			this.rbnUseVSFields.Name = "rbnUseVSFields";
			this.rbnUseVSFields.Properties.Caption = "&Visual Studio";
			this.rbnUseVSFields.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
			this.rbnUseVSFields.Properties.RadioGroupIndex = 0;
			this.rbnUseVSFields.Size = new System.Drawing.Size(91, 18);
			this.rbnUseVSFields.TabIndex = 4;
			this.rbnUseVSFields.TabStop = false;
			// 
			// lblTapDelayStart
			// 
			this.lblTapDelayStart.Location = new System.Drawing.Point(24, 318);
			this.lblTapDelayStart.Name = "lblTapDelayStart";
			this.lblTapDelayStart.Size = new System.Drawing.Size(190, 13);
			this.lblTapDelayStart.TabIndex = 13;
			this.lblTapDelayStart.Text = "Show options if Ctrl is pressed less than";
			// 
			// lblTapDelayEnd
			// 
			this.lblTapDelayEnd.Location = new System.Drawing.Point(293, 318);
			this.lblTapDelayEnd.Name = "lblTapDelayEnd";
			this.lblTapDelayEnd.Size = new System.Drawing.Size(78, 13);
			this.lblTapDelayEnd.TabIndex = 15;
			this.lblTapDelayEnd.Text = "milliseconds long";
			// 
			// rbnUseNoFields
			// 
			this.rbnUseNoFields.Location = new System.Drawing.Point(52, 53);
			this.rbnUseNoFields.Name = "rbnUseNoFields";
			this.rbnUseNoFields.Properties.Caption = "&None";
			this.rbnUseNoFields.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
			this.rbnUseNoFields.Properties.RadioGroupIndex = 0;
			this.rbnUseNoFields.Size = new System.Drawing.Size(91, 18);
			this.rbnUseNoFields.TabIndex = 2;
			this.rbnUseNoFields.TabStop = false;
			// 
			// spinTapDelay
			// 
			this.spinTapDelay.EditValue = new decimal(new int[] {
			3000,
			0,
			0,
			0});
			this.spinTapDelay.Location = new System.Drawing.Point(237, 315);
			this.spinTapDelay.Name = "spinTapDelay";
			this.spinTapDelay.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
			new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
			this.spinTapDelay.Properties.IsFloatValue = false;
			this.spinTapDelay.Properties.Mask.EditMask = "N00";
			this.spinTapDelay.Properties.MaxValue = new decimal(new int[] {
			9999,
			0,
			0,
			0});
			this.spinTapDelay.Properties.MinValue = new decimal(new int[] {
			100,
			0,
			0,
			0});
			this.spinTapDelay.Size = new System.Drawing.Size(50, 20);
			this.spinTapDelay.TabIndex = 14;
			// 
			// clbDisabledLanguages
			// 
			this.clbDisabledLanguages.CheckOnClick = true;
			this.clbDisabledLanguages.Location = new System.Drawing.Point(501, 53);
			this.clbDisabledLanguages.Name = "clbDisabledLanguages";
			this.clbDisabledLanguages.Size = new System.Drawing.Size(122, 84);
			this.clbDisabledLanguages.TabIndex = 17;
			// 
			// lblDisabledLanguages
			// 
			this.lblDisabledLanguages.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.lblDisabledLanguages.Location = new System.Drawing.Point(501, 34);
			this.lblDisabledLanguages.Name = "lblDisabledLanguages";
			this.lblDisabledLanguages.Size = new System.Drawing.Size(115, 13);
			this.lblDisabledLanguages.TabIndex = 16;
			this.lblDisabledLanguages.Text = "Disabled languages:";
			// 
			// chkHighlightText
			// 
			this.chkHighlightText.Location = new System.Drawing.Point(21, 120);
			this.chkHighlightText.Name = "chkHighlightText";
			this.chkHighlightText.Properties.Caption = "&Highlight matched completion text";
			this.chkHighlightText.Size = new System.Drawing.Size(192, 18);
			this.chkHighlightText.TabIndex = 5;
			this.chkHighlightText.CheckedChanged += new System.EventHandler(this.chkHighlightText_CheckedChanged);
			// 
			// chkHandleHomeEndCommands
			// 
			this.chkHandleHomeEndCommands.Location = new System.Drawing.Point(21, 270);
			this.chkHandleHomeEndCommands.Name = "chkHandleHomeEndCommands";
			this.chkHandleHomeEndCommands.Properties.Caption = "H&andle Home/End keys to move through the items ";
			this.chkHandleHomeEndCommands.Size = new System.Drawing.Size(466, 18);
			this.chkHandleHomeEndCommands.TabIndex = 12;
			// 
			// chkInsertArgumentList
			// 
			this.chkInsertArgumentList.Location = new System.Drawing.Point(21, 246);
			this.chkInsertArgumentList.Name = "chkInsertArgumentList";
			this.chkInsertArgumentList.Properties.Caption = "&Insert an argument list if the method without overloads is accepted";
			this.chkInsertArgumentList.Size = new System.Drawing.Size(466, 18);
			this.chkInsertArgumentList.TabIndex = 11;
			// 
			// lblMethodOverloads
			// 
			this.lblMethodOverloads.Location = new System.Drawing.Point(24, 166);
			this.lblMethodOverloads.Name = "lblMethodOverloads";
			this.lblMethodOverloads.Size = new System.Drawing.Size(260, 13);
			this.lblMethodOverloads.TabIndex = 8;
			this.lblMethodOverloads.Text = "Method Overloads (menu items and declaration hints):";
			// 
			// chkShowFullyQualifiedPathToTypes
			// 
			this.chkShowFullyQualifiedPathToTypes.Location = new System.Drawing.Point(52, 184);
			this.chkShowFullyQualifiedPathToTypes.Name = "chkShowFullyQualifiedPathToTypes";
			this.chkShowFullyQualifiedPathToTypes.Properties.Caption = "Show fully qualified path to types";
			this.chkShowFullyQualifiedPathToTypes.Size = new System.Drawing.Size(319, 18);
			this.chkShowFullyQualifiedPathToTypes.TabIndex = 9;
			// 
			// chkLimitLineCount
			// 
			this.chkLimitLineCount.Location = new System.Drawing.Point(21, 294);
			this.chkLimitLineCount.Name = "chkLimitLineCount";
			this.chkLimitLineCount.Properties.Caption = "Limit showed items count";
			this.chkLimitLineCount.Size = new System.Drawing.Size(210, 18);
			this.chkLimitLineCount.TabIndex = 18;
			// 
			// spinMaxLineCount
			// 
			this.spinMaxLineCount.EditValue = new decimal(new int[] {
			10,
			0,
			0,
			0});
			this.spinMaxLineCount.Location = new System.Drawing.Point(237, 293);
			this.spinMaxLineCount.Name = "spinMaxLineCount";
			this.spinMaxLineCount.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
			new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
			this.spinMaxLineCount.Properties.IsFloatValue = false;
			this.spinMaxLineCount.Properties.Mask.EditMask = "N00";
			this.spinMaxLineCount.Properties.MaxValue = new decimal(new int[] {
			100,
			0,
			0,
			0});
			this.spinMaxLineCount.Properties.MinValue = new decimal(new int[] {
			2,
			0,
			0,
			0});
			this.spinMaxLineCount.Size = new System.Drawing.Size(50, 20);
			this.spinMaxLineCount.TabIndex = 19;
			// 
			// OptIntelliRush
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Controls.Add(this.lblMethodOverloads);
			this.Controls.Add(this.chkInsertArgumentList);
			this.Controls.Add(this.chkHandleHomeEndCommands);
			this.Controls.Add(this.chkHighlightText);
			this.Controls.Add(this.lblDisabledLanguages);
			this.Controls.Add(this.spinTapDelay);
			this.Controls.Add(this.rbnUseNoFields);
			this.Controls.Add(this.lblTapDelayEnd);
			this.Controls.Add(this.lblTapDelayStart);
			this.Controls.Add(this.rbnUseVSFields);
			this.Controls.Add(this.lblTextFields);
			this.Controls.Add(this.rbnUseCodeRushFields);
			this.Controls.Add(this.lblFilterHighlightForeground);
			this.Controls.Add(this.chkEnabled);
			this.Controls.Add(this.chkInsertCharacter);
			this.Controls.Add(this.clrFilterHighlight);
			this.Controls.Add(this.clbDisabledLanguages);
			this.Controls.Add(this.chkLimitLineCount);
			this.Controls.Add(this.spinMaxLineCount);
			this.Controls.Add(this.chkShowFullyQualifiedPathToTypes);
			this.MinimumSize = new System.Drawing.Size(680, 0);
			this.Name = "OptIntelliRush";
			this.Size = new System.Drawing.Size(680, 480);
			this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptIntelliRush_CommitChanges);
			this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptIntelliRush_PreparePage);
			this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptIntelliRush_RestoreDefaults);
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkInsertCharacter.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.clrFilterHighlight.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.clrFilterHighlight)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbnUseCodeRushFields.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbnUseVSFields.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbnUseNoFields.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spinTapDelay.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.clbDisabledLanguages)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkHighlightText.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkHandleHomeEndCommands.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkInsertArgumentList.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkShowFullyQualifiedPathToTypes.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkLimitLineCount.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spinMaxLineCount.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private void chkEnabled_CheckedChanged(object sender, EventArgs e) {
			EnableControls(chkEnabled.Checked);
		}

		/// <summary>
		/// Looked up again on every access, using the same category and page name the page reports.
		/// </summary>
		public static DecoupledStorage Storage {
			get {
				return CodeRush.Options.GetStorage(GetCategory(), GetPageName());
			}
		}
		public override string Category {
			get { return GetCategory(); }
		}

		public override string PageName {
			get { return GetPageName(); }
		}	

		/// <summary>
		/// Joins category and page name with a backslash, for example "A" and "B" give "A\B".
		/// </summary>
		public static string FullPath {
			get { return OptIntelliRush.GetCategory() + @"\" + OptIntelliRush.GetPageName(); }
		}

		/// <summary>
		/// Runs the Options command with FullPath as its argument.
		/// </summary>
		public static void Show() {
			CodeRush.Command.Execute("Options", FullPath);
		}

		/// <summary>
		/// Also checks chkEnabled, so ticking Highlight while the page is disabled keeps the colour
		/// controls disabled.
		/// </summary>
		private void chkHighlightText_CheckedChanged(object sender, EventArgs e) {
			EnableHighlightControls(chkEnabled.Checked && chkHighlightText.Checked);
		}
	}
}
