/*
 * An options page that shows parser settings in editor controls and copies values between those
 * controls and a lazily created ParserSettings object. When the host raises PreparePage, the
 * settings load from the supplied storage and the controls are filled from them. On CommitChanges,
 * control values go back into the settings, which are then stored. RestoreDefaults resets the
 * settings and refills the controls. Committing also re-enables every language and then disables
 * each checked one through CodeRush.Language.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.UserControls;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;

namespace SolnoLia
{
    [UserLevel(UserLevel.NewUsers)]
    public class OptParserSetup : OptionsPage
    {
        /// <summary>
        /// Value of the radio group's Automatic item. It is not cast to ParsingMode; it stands for
        /// the AutomaticParsingMode flag, and UpdateControls and UpdateParsingMode translate it in
        /// both directions.
        /// </summary>
        private const int INT_AUTO_PARSING_MODE = 3;

        private System.ComponentModel.Container components;
        private CheckEdit chkFullParseOnSave;
        private LabelControl lblPainting;
        private LabelControl lblParsing;
        private RadioGroup rgpParsingMode;
        private CheckEdit chkPaintingEnabled;
        private LabelControl lblTextInsertions;
        private LabelControl lblParseRegions;
        private LabelControl lblNodesToBeReplaced;
        private ColorSwatch clrTextInsertions;
        private ColorSwatch clrParseRegions;
        private ColorSwatch clrNodesToBeReplaced;
        private CheckEdit chkParseOnDemand;
        private SpinEdit spnChangeIdle;
        private LabelControl lblChageIdle;
        private LabelControl lblChageIdleDesc;
        private SpinEdit spnLineChangeCommitIdle;
        private LabelControl lblLineChangeCommitIdle;
        private LabelControl lblLineChangeCommitDesc;
        private LabelControl lblParsingModeTreshold;
        private SpinEdit spnParsingModeThreshold;
        private LabelControl lblTreshold;
        private CheckEdit chkLogMessages;
        private CheckedListBoxControl clbDisabledLanguages;
        private LabelControl label1;
        private LabelControl label2;
        private CheckEdit chkUseDelayForLargeSolutions;
        private SpinEdit spnWaitTime;
        private LabelControl label3;
        private SpinEdit spnLargeSolutionSize;
        private LabelControl label4;
        private CheckEdit chkFullParseAfteTemplate;

        public OptParserSetup()
        {
            InitializeComponent();
        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        public static string GetCategory()
        {
            return "Core"; 
        }

        public static string GetPageName()
        {
            return "Parsing"; 
        }

        public static UserLevel GetLevel()
        {
            return CodeRush.Options.GetLevel(typeof(OptParserSetup));
        }

        /// <summary>
        /// Static, so it needs no page instance; it fetches the storage keyed by the same category
        /// and page name that the instance overrides report.
        /// </summary>
        public static DecoupledStorage Storage
        {
            get
            {
                return CodeRush.Options.GetStorage(GetCategory(), GetPageName());
            }
        }

        public override string Category
        {
            get { return GetCategory(); }
        }

        public override string PageName
        {
            get { return GetPageName(); }
        }

        /// <summary>
        /// Builds the layout. The painting, on-demand and log-message controls are hidden but are
        /// still read and written by UpdateControls and UpdateSettings, so their settings pass
        /// through unchanged. The wait-time and large-solution spinners start disabled until the
        /// delay checkbox enables them.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptParserSetup));
            lblParsing = new LabelControl();
            chkFullParseOnSave = new CheckEdit();
            lblPainting = new LabelControl();
            rgpParsingMode = new RadioGroup();
            chkPaintingEnabled = new CheckEdit();
            lblTextInsertions = new LabelControl();
            clrTextInsertions = new ColorSwatch();
            clrParseRegions = new ColorSwatch();
            lblParseRegions = new LabelControl();
            clrNodesToBeReplaced = new ColorSwatch();
            lblNodesToBeReplaced = new LabelControl();
            chkParseOnDemand = new CheckEdit();
            spnChangeIdle = new SpinEdit();
            lblChageIdle = new LabelControl();
            lblChageIdleDesc = new LabelControl();
            spnLineChangeCommitIdle = new SpinEdit();
            lblLineChangeCommitIdle = new LabelControl();
            lblLineChangeCommitDesc = new LabelControl();
            lblParsingModeTreshold = new LabelControl();
            spnParsingModeThreshold = new SpinEdit();
            lblTreshold = new LabelControl();
            chkLogMessages = new CheckEdit();
            clbDisabledLanguages = new CheckedListBoxControl();
            label1 = new LabelControl();
            label2 = new LabelControl();
            chkUseDelayForLargeSolutions = new CheckEdit();
            spnWaitTime = new SpinEdit();
            label3 = new LabelControl();
            spnLargeSolutionSize = new SpinEdit();
            label4 = new LabelControl();
            chkFullParseAfteTemplate = new CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(chkFullParseOnSave.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(rgpParsingMode.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(chkPaintingEnabled.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(((PopupContainerEdit)clrTextInsertions).Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(((PopupContainerEdit)clrParseRegions).Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(((PopupContainerEdit)clrNodesToBeReplaced).Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(chkParseOnDemand.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(spnChangeIdle.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(spnLineChangeCommitIdle.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(spnParsingModeThreshold.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(chkLogMessages.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(clbDisabledLanguages)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(chkUseDelayForLargeSolutions.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(spnWaitTime.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(spnLargeSolutionSize.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(chkFullParseAfteTemplate.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            SuspendLayout();
            // 
            // lblParsing
            // 
            lblParsing.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            lblParsing.Appearance.Options.UseFont = true;
            lblParsing.Location = new System.Drawing.Point(8, 5);
            lblParsing.Name = "lblParsing";
            lblParsing.Size = new System.Drawing.Size(42, 13);
            lblParsing.TabIndex = 0;
            lblParsing.Text = "Parsing";
            // 
            // chkFullParseOnSave
            // 
            chkFullParseOnSave.EditValue = true;
            chkFullParseOnSave.Location = new System.Drawing.Point(148, 32);
            chkFullParseOnSave.Name = "chkFullParseOnSave";
            chkFullParseOnSave.Properties.Caption = "&Perform a full parse on save";
            chkFullParseOnSave.Size = new System.Drawing.Size(265, 18);
            chkFullParseOnSave.TabIndex = 2;
            // 
            // lblPainting
            // 
            lblPainting.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            lblPainting.Appearance.Options.UseFont = true;
            lblPainting.Location = new System.Drawing.Point(7, 456);
            lblPainting.Name = "lblPainting";
            lblPainting.Size = new System.Drawing.Size(46, 13);
            lblPainting.TabIndex = 16;
            lblPainting.Text = "Painting";
            lblPainting.Visible = false;
            // 
            // rgpParsingMode
            // 
            rgpParsingMode.EditValue = 0;
            rgpParsingMode.Location = new System.Drawing.Point(16, 29);
            rgpParsingMode.Name = "rgpParsingMode";
            rgpParsingMode.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            rgpParsingMode.Properties.Appearance.Options.UseBackColor = true;
            rgpParsingMode.Properties.AppearanceFocused.BackColor = System.Drawing.Color.Transparent;
            rgpParsingMode.Properties.AppearanceFocused.Options.UseBackColor = true;
            rgpParsingMode.Properties.BorderStyle = BorderStyles.NoBorder;
            rgpParsingMode.Properties.Items.AddRange(new RadioGroupItem[] {
                new RadioGroupItem(3, "&Automatic"),
                new RadioGroupItem(0, "&Incremental"),
                new RadioGroupItem(1, "&Full"),
                new RadioGroupItem(2, "&None")});
            rgpParsingMode.Size = new System.Drawing.Size(126, 84);
            rgpParsingMode.TabIndex = 1;
            // 
            // chkPaintingEnabled
            // 
            chkPaintingEnabled.Location = new System.Drawing.Point(25, 480);
            chkPaintingEnabled.Name = "chkPaintingEnabled";
            chkPaintingEnabled.Properties.Caption = "&Enabled";
            chkPaintingEnabled.Size = new System.Drawing.Size(106, 18);
            chkPaintingEnabled.TabIndex = 11;
            chkPaintingEnabled.Visible = false;
            // 
            // lblTextInsertions
            // 
            lblTextInsertions.Location = new System.Drawing.Point(27, 512);
            lblTextInsertions.Name = "lblTextInsertions";
            lblTextInsertions.Size = new System.Drawing.Size(77, 13);
            lblTextInsertions.TabIndex = 18;
            lblTextInsertions.Text = "&Text Insertions:";
            lblTextInsertions.Visible = false;
            // 
            // clrTextInsertions
            // 
            clrTextInsertions.Color = System.Drawing.Color.Red;
            clrTextInsertions.Cursor = System.Windows.Forms.Cursors.Hand;
            clrTextInsertions.DropDownOnMouseHover = false;
            clrTextInsertions.EditValue = "";
            clrTextInsertions.InternalCloseOnLostFocus = true;
            clrTextInsertions.InternalCloseOnOuterMouseClick = true;
            clrTextInsertions.Location = new System.Drawing.Point(167, 508);
            clrTextInsertions.Name = "clrTextInsertions";
            ((PopupContainerEdit)clrTextInsertions).Properties.PopupSizeable = false;
            ((PopupContainerEdit)clrTextInsertions).Properties.ShowPopupCloseButton = false;
            clrTextInsertions.ShowColorName = false;
            clrTextInsertions.Size = new System.Drawing.Size(152, 20);
            clrTextInsertions.TabIndex = 12;
            clrTextInsertions.ToolTip = null;
            clrTextInsertions.Visible = false;
            // 
            // clrParseRegions
            // 
            clrParseRegions.Color = System.Drawing.Color.Blue;
            clrParseRegions.Cursor = System.Windows.Forms.Cursors.Hand;
            clrParseRegions.DropDownOnMouseHover = false;
            clrParseRegions.EditValue = "";
            clrParseRegions.InternalCloseOnLostFocus = true;
            clrParseRegions.InternalCloseOnOuterMouseClick = true;
            clrParseRegions.Location = new System.Drawing.Point(167, 536);
            clrParseRegions.Name = "clrParseRegions";
            ((PopupContainerEdit)clrParseRegions).Properties.PopupSizeable = false;
            ((PopupContainerEdit)clrParseRegions).Properties.ShowPopupCloseButton = false;
            clrParseRegions.ShowColorName = false;
            clrParseRegions.Size = new System.Drawing.Size(152, 20);
            clrParseRegions.TabIndex = 13;
            clrParseRegions.ToolTip = null;
            clrParseRegions.Visible = false;
            // 
            // lblParseRegions
            // 
            lblParseRegions.Location = new System.Drawing.Point(27, 540);
            lblParseRegions.Name = "lblParseRegions";
            lblParseRegions.Size = new System.Drawing.Size(72, 13);
            lblParseRegions.TabIndex = 20;
            lblParseRegions.Text = "Parse &Regions:";
            lblParseRegions.Visible = false;
            // 
            // clrNodesToBeReplaced
            // 
            clrNodesToBeReplaced.Color = System.Drawing.Color.Green;
            clrNodesToBeReplaced.Cursor = System.Windows.Forms.Cursors.Hand;
            clrNodesToBeReplaced.DropDownOnMouseHover = false;
            clrNodesToBeReplaced.EditValue = "";
            clrNodesToBeReplaced.InternalCloseOnLostFocus = true;
            clrNodesToBeReplaced.InternalCloseOnOuterMouseClick = true;
            clrNodesToBeReplaced.Location = new System.Drawing.Point(167, 564);
            clrNodesToBeReplaced.Name = "clrNodesToBeReplaced";
            ((PopupContainerEdit)clrNodesToBeReplaced).Properties.PopupSizeable = false;
            ((PopupContainerEdit)clrNodesToBeReplaced).Properties.ShowPopupCloseButton = false;
            clrNodesToBeReplaced.ShowColorName = false;
            clrNodesToBeReplaced.Size = new System.Drawing.Size(152, 20);
            clrNodesToBeReplaced.TabIndex = 14;
            clrNodesToBeReplaced.ToolTip = null;
            clrNodesToBeReplaced.Visible = false;
            // 
            // lblNodesToBeReplaced
            // 
            lblNodesToBeReplaced.Location = new System.Drawing.Point(27, 568);
            lblNodesToBeReplaced.Name = "lblNodesToBeReplaced";
            lblNodesToBeReplaced.Size = new System.Drawing.Size(109, 13);
            lblNodesToBeReplaced.TabIndex = 22;
            lblNodesToBeReplaced.Text = "N&odes to be Replaced:";
            lblNodesToBeReplaced.Visible = false;
            // 
            // chkParseOnDemand
            // 
            chkParseOnDemand.EditValue = true;
            chkParseOnDemand.Location = new System.Drawing.Point(148, 105);
            chkParseOnDemand.Name = "chkParseOnDemand";
            chkParseOnDemand.Properties.Caption = "P&arse code blocks on demand";
            chkParseOnDemand.Size = new System.Drawing.Size(265, 18);
            chkParseOnDemand.TabIndex = 4;
            chkParseOnDemand.Visible = false;
            // 
            // spnChangeIdle
            // 
            spnChangeIdle.EditValue = new decimal(new int[] { 1000, 0, 0, 0 });
            spnChangeIdle.Location = new System.Drawing.Point(304, 313);
            spnChangeIdle.Name = "spnChangeIdle";
            spnChangeIdle.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton() });
            spnChangeIdle.Properties.DisplayFormat.FormatString = "n0";
            spnChangeIdle.Properties.DisplayFormat.FormatType = DevExpress.ZenmeRix.Controls.Utils.FormatType.Numeric;
            spnChangeIdle.Properties.EditFormat.FormatType = DevExpress.ZenmeRix.Controls.Utils.FormatType.Numeric;
            spnChangeIdle.Properties.Increment = new decimal(new int[] { 10, 0, 0, 0 });
            spnChangeIdle.Properties.IsFloatValue = false;
            spnChangeIdle.Properties.Mask.EditMask = "n0";
            spnChangeIdle.Size = new System.Drawing.Size(75, 20);
            spnChangeIdle.TabIndex = 8;
            // 
            // lblChageIdle
            // 
            lblChageIdle.Appearance.Options.UseTextOptions = true;
            lblChageIdle.Appearance.TextOptions.HAlignment = DevExpress.ZenmeRix.Controls.Utils.HorzAlignment.Near;
            lblChageIdle.Appearance.TextOptions.VAlignment = DevExpress.ZenmeRix.Controls.Utils.VertAlignment.Center;
            lblChageIdle.Location = new System.Drawing.Point(24, 313);
            lblChageIdle.Name = "lblChageIdle";
            lblChageIdle.Size = new System.Drawing.Size(141, 13);
            lblChageIdle.TabIndex = 14;
            lblChageIdle.Text = "The idle time after a &change :";
            // 
            // lblChageIdleDesc
            // 
            lblChageIdleDesc.AutoSizeMode = LabelAutoSizeMode.Vertical;
            lblChageIdleDesc.Location = new System.Drawing.Point(16, 277);
            lblChageIdleDesc.Name = "lblChageIdleDesc";
            lblChageIdleDesc.Size = new System.Drawing.Size(501, 26);
            lblChageIdleDesc.TabIndex = 13;
            lblChageIdleDesc.Text = "Specify the amount of idle time (in milliseconds) that should pass before parsing uncommited line changes:";
            // 
            // spnLineChangeCommitIdle
            // 
            spnLineChangeCommitIdle.EditValue = new decimal(new int[] { 250, 0, 0, 0 });
            spnLineChangeCommitIdle.Location = new System.Drawing.Point(304, 245);
            spnLineChangeCommitIdle.Name = "spnLineChangeCommitIdle";
            spnLineChangeCommitIdle.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton() });
            spnLineChangeCommitIdle.Properties.DisplayFormat.FormatString = "n0";
            spnLineChangeCommitIdle.Properties.DisplayFormat.FormatType = DevExpress.ZenmeRix.Controls.Utils.FormatType.Numeric;
            spnLineChangeCommitIdle.Properties.EditFormat.FormatType = DevExpress.ZenmeRix.Controls.Utils.FormatType.Numeric;
            spnLineChangeCommitIdle.Properties.Increment = new decimal(new int[] { 10, 0, 0, 0 });
            spnLineChangeCommitIdle.Properties.IsFloatValue = false;
            spnLineChangeCommitIdle.Properties.Mask.EditMask = "n0";
            spnLineChangeCommitIdle.Size = new System.Drawing.Size(75, 20);
            spnLineChangeCommitIdle.TabIndex = 7;
            // 
            // lblLineChangeCommitIdle
            // 
            lblLineChangeCommitIdle.Appearance.Options.UseTextOptions = true;
            lblLineChangeCommitIdle.Appearance.TextOptions.HAlignment = DevExpress.ZenmeRix.Controls.Utils.HorzAlignment.Near;
            lblLineChangeCommitIdle.Appearance.TextOptions.VAlignment = DevExpress.ZenmeRix.Controls.Utils.VertAlignment.Center;
            lblLineChangeCommitIdle.Location = new System.Drawing.Point(24, 245);
            lblLineChangeCommitIdle.Name = "lblLineChangeCommitIdle";
            lblLineChangeCommitIdle.Size = new System.Drawing.Size(139, 13);
            lblLineChangeCommitIdle.TabIndex = 11;
            lblLineChangeCommitIdle.Text = "&Line change commit idle time:";
            // 
            // lblLineChangeCommitDesc
            // 
            lblLineChangeCommitDesc.AutoSizeMode = LabelAutoSizeMode.Vertical;
            lblLineChangeCommitDesc.Location = new System.Drawing.Point(16, 209);
            lblLineChangeCommitDesc.Name = "lblLineChangeCommitDesc";
            lblLineChangeCommitDesc.Size = new System.Drawing.Size(501, 26);
            lblLineChangeCommitDesc.TabIndex = 10;
            lblLineChangeCommitDesc.Text = "Specify the amount of idle time (in milliseconds) that should pass before parsing after line changes were commited:";
            // 
            // lblParsingModeTreshold
            // 
            lblParsingModeTreshold.Appearance.Options.UseTextOptions = true;
            lblParsingModeTreshold.Appearance.TextOptions.WordWrap = DevExpress.ZenmeRix.Controls.Utils.WordWrap.Wrap;
            lblParsingModeTreshold.AutoSizeMode = LabelAutoSizeMode.Vertical;
            lblParsingModeTreshold.Location = new System.Drawing.Point(16, 125);
            lblParsingModeTreshold.Name = "lblParsingModeTreshold";
            lblParsingModeTreshold.Size = new System.Drawing.Size(508, 39);
            lblParsingModeTreshold.TabIndex = 7;
            lblParsingModeTreshold.Text = resources.GetString("lblParsingModeTreshold.Text");
            // 
            // spnParsingModeThreshold
            // 
            spnParsingModeThreshold.EditValue = new decimal(new int[] { 1000, 0, 0, 0 });
            spnParsingModeThreshold.Location = new System.Drawing.Point(304, 177);
            spnParsingModeThreshold.Name = "spnParsingModeThreshold";
            spnParsingModeThreshold.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton() });
            spnParsingModeThreshold.Properties.DisplayFormat.FormatString = "n0";
            spnParsingModeThreshold.Properties.DisplayFormat.FormatType = DevExpress.ZenmeRix.Controls.Utils.FormatType.Numeric;
            spnParsingModeThreshold.Properties.EditFormat.FormatType = DevExpress.ZenmeRix.Controls.Utils.FormatType.Numeric;
            spnParsingModeThreshold.Properties.Increment = new decimal(new int[] { 10, 0, 0, 0 });
            spnParsingModeThreshold.Properties.IsFloatValue = false;
            spnParsingModeThreshold.Properties.Mask.EditMask = "n0";
            spnParsingModeThreshold.Size = new System.Drawing.Size(75, 20);
            spnParsingModeThreshold.TabIndex = 6;
            // 
            // lblTreshold
            // 
            lblTreshold.Appearance.Options.UseTextOptions = true;
            lblTreshold.Appearance.TextOptions.HAlignment = DevExpress.ZenmeRix.Controls.Utils.HorzAlignment.Near;
            lblTreshold.Appearance.TextOptions.VAlignment = DevExpress.ZenmeRix.Controls.Utils.VertAlignment.Center;
            lblTreshold.Location = new System.Drawing.Point(24, 177);
            lblTreshold.Name = "lblTreshold";
            lblTreshold.Size = new System.Drawing.Size(116, 13);
            lblTreshold.TabIndex = 8;
            lblTreshold.Text = "Parsing &mode threshold:";
            // 
            // chkLogMessages
            // 
            chkLogMessages.Location = new System.Drawing.Point(148, 95);
            chkLogMessages.Name = "chkLogMessages";
            chkLogMessages.Properties.Caption = "Log parsing messages";
            chkLogMessages.Size = new System.Drawing.Size(265, 18);
            chkLogMessages.TabIndex = 3;
            chkLogMessages.Visible = false;
            // 
            // clbDisabledLanguages
            // 
            clbDisabledLanguages.CheckOnClick = true;
            clbDisabledLanguages.Location = new System.Drawing.Point(351, 29);
            clbDisabledLanguages.Name = "clbDisabledLanguages";
            clbDisabledLanguages.Size = new System.Drawing.Size(173, 84);
            clbDisabledLanguages.TabIndex = 5;
            // 
            // label1
            // 
            label1.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            label1.Appearance.Options.UseFont = true;
            label1.Location = new System.Drawing.Point(348, 5);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(169, 13);
            label1.TabIndex = 25;
            label1.Text = "Disabled language extensions";
            // 
            // label2
            // 
            label2.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            label2.Appearance.Options.UseFont = true;
            label2.Location = new System.Drawing.Point(8, 343);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(252, 13);
            label2.TabIndex = 26;
            label2.Text = "Background parsing delay for large solutions";
            // 
            // chkUseDelayForLargeSolutions
            // 
            chkUseDelayForLargeSolutions.Location = new System.Drawing.Point(14, 366);
            chkUseDelayForLargeSolutions.Name = "chkUseDelayForLargeSolutions";
            chkUseDelayForLargeSolutions.Properties.Caption = "Wait before start background parsing for large solutions";
            chkUseDelayForLargeSolutions.Size = new System.Drawing.Size(305, 18);
            chkUseDelayForLargeSolutions.TabIndex = 27;
            chkUseDelayForLargeSolutions.CheckedChanged += new EventHandler(chkUseDelayForLargeSolutions_CheckedChanged);
            // 
            // spnWaitTime
            // 
            spnWaitTime.EditValue = new decimal(new int[] { 30, 0, 0, 0 });
            spnWaitTime.Enabled = false;
            spnWaitTime.Location = new System.Drawing.Point(304, 387);
            spnWaitTime.Name = "spnWaitTime";
            spnWaitTime.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton() });
            spnWaitTime.Properties.DisplayFormat.FormatString = "n0";
            spnWaitTime.Properties.DisplayFormat.FormatType = DevExpress.ZenmeRix.Controls.Utils.FormatType.Numeric;
            spnWaitTime.Properties.EditFormat.FormatType = DevExpress.ZenmeRix.Controls.Utils.FormatType.Numeric;
            spnWaitTime.Properties.IsFloatValue = false;
            spnWaitTime.Properties.Mask.EditMask = "n0";
            spnWaitTime.Size = new System.Drawing.Size(75, 20);
            spnWaitTime.TabIndex = 9;
            // 
            // label3
            // 
            label3.Appearance.Options.UseTextOptions = true;
            label3.Appearance.TextOptions.HAlignment = DevExpress.ZenmeRix.Controls.Utils.HorzAlignment.Near;
            label3.Appearance.TextOptions.VAlignment = DevExpress.ZenmeRix.Controls.Utils.VertAlignment.Center;
            label3.Location = new System.Drawing.Point(23, 390);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(234, 13);
            label3.TabIndex = 28;
            label3.Text = "The wait time before start parsing (in seconds) : ";
            // 
            // spnLargeSolutionSize
            // 
            spnLargeSolutionSize.EditValue = new decimal(new int[] { 300, 0, 0, 0 });
            spnLargeSolutionSize.Enabled = false;
            spnLargeSolutionSize.Location = new System.Drawing.Point(304, 414);
            spnLargeSolutionSize.Name = "spnLargeSolutionSize";
            spnLargeSolutionSize.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton() });
            spnLargeSolutionSize.Properties.DisplayFormat.FormatString = "n0";
            spnLargeSolutionSize.Properties.DisplayFormat.FormatType = DevExpress.ZenmeRix.Controls.Utils.FormatType.Numeric;
            spnLargeSolutionSize.Properties.EditFormat.FormatType = DevExpress.ZenmeRix.Controls.Utils.FormatType.Numeric;
            spnLargeSolutionSize.Properties.IsFloatValue = false;
            spnLargeSolutionSize.Properties.Mask.EditMask = "n0";
            spnLargeSolutionSize.Size = new System.Drawing.Size(75, 20);
            spnLargeSolutionSize.TabIndex = 10;
            // 
            // label4
            // 
            label4.Appearance.Options.UseTextOptions = true;
            label4.Appearance.TextOptions.HAlignment = DevExpress.ZenmeRix.Controls.Utils.HorzAlignment.Near;
            label4.Appearance.TextOptions.VAlignment = DevExpress.ZenmeRix.Controls.Utils.VertAlignment.Center;
            label4.Location = new System.Drawing.Point(24, 417);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(163, 13);
            label4.TabIndex = 30;
            label4.Text = "Large solution threshold (in files) :";
            // 
            // chkFullParseAfteTemplate
            // 
            chkFullParseAfteTemplate.Location = new System.Drawing.Point(148, 64);
            chkFullParseAfteTemplate.Name = "chkFullParseAfteTemplate";
            chkFullParseAfteTemplate.Properties.Appearance.Options.UseTextOptions = true;
            chkFullParseAfteTemplate.Properties.Appearance.TextOptions.WordWrap = DevExpress.ZenmeRix.Controls.Utils.WordWrap.Wrap;
            chkFullParseAfteTemplate.Properties.Caption = "Perform a full parse after template expansion";
            chkFullParseAfteTemplate.Size = new System.Drawing.Size(197, 31);
            chkFullParseAfteTemplate.TabIndex = 31;
            // 
            // OptParserSetup
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            Controls.Add(chkFullParseAfteTemplate);
            Controls.Add(clbDisabledLanguages);
            Controls.Add(chkLogMessages);
            Controls.Add(chkParseOnDemand);
            Controls.Add(chkFullParseOnSave);
            Controls.Add(spnLargeSolutionSize);
            Controls.Add(label4);
            Controls.Add(spnWaitTime);
            Controls.Add(label3);
            Controls.Add(chkUseDelayForLargeSolutions);
            Controls.Add(label2);
            Controls.Add(label1);
            Controls.Add(spnParsingModeThreshold);
            Controls.Add(lblTreshold);
            Controls.Add(lblParsingModeTreshold);
            Controls.Add(spnChangeIdle);
            Controls.Add(lblChageIdle);
            Controls.Add(lblChageIdleDesc);
            Controls.Add(spnLineChangeCommitIdle);
            Controls.Add(lblLineChangeCommitIdle);
            Controls.Add(lblLineChangeCommitDesc);
            Controls.Add(clrNodesToBeReplaced);
            Controls.Add(lblNodesToBeReplaced);
            Controls.Add(clrParseRegions);
            Controls.Add(lblParseRegions);
            Controls.Add(clrTextInsertions);
            Controls.Add(lblTextInsertions);
            Controls.Add(chkPaintingEnabled);
            Controls.Add(rgpParsingMode);
            Controls.Add(lblPainting);
            Controls.Add(lblParsing);
            Name = "OptParserSetup";
            Size = new System.Drawing.Size(530, 587);
            CommitChanges += new OptionsPage.CommitChangesEventHandler(OptParserSetup_CommitChanges);
            PreparePage += new OptionsPage.PreparePageEventHandler(OptParserSetup_PreparePage);
            RestoreDefaults += new OptionsPage.RestoreDefaultsEventHandler(OptParserSetup_RestoreDefaults);
            ((System.ComponentModel.ISupportInitialize)(chkFullParseOnSave.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(rgpParsingMode.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(chkPaintingEnabled.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(((PopupContainerEdit)clrTextInsertions).Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(((PopupContainerEdit)clrParseRegions).Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(((PopupContainerEdit)clrNodesToBeReplaced).Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(chkParseOnDemand.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(spnChangeIdle.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(spnLineChangeCommitIdle.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(spnParsingModeThreshold.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(chkLogMessages.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(clbDisabledLanguages)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(chkUseDelayForLargeSolutions.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(spnWaitTime.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(spnLargeSolutionSize.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(chkFullParseAfteTemplate.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// UpdateSettings must run first so that Store writes what the controls currently show
        /// rather than the values loaded at PreparePage.
        /// </summary>
        private void OptParserSetup_CommitChanges(object sender, OptionsPageStorageEventArgs e)
        {
            UpdateSettings();
            Settings.Store(e.Storage);
        }

        /// <summary>
        /// Load must precede UpdateControls, otherwise the controls would show whatever the cached
        /// settings object held before.
        /// </summary>
        private void OptParserSetup_PreparePage(object sender, OptionsPageStorageEventArgs e)
        {
            Settings.Load(e.Storage);
            UpdateControls();
        }

        /// <summary>
        /// Only the in-memory settings are reset here; nothing reaches storage until CommitChanges.
        /// </summary>
        private void OptParserSetup_RestoreDefaults(object sender, OptionsPageEventArgs e)
        {
            Settings.ResetToDefaults();
            UpdateControls();
        }

        private void UpdateControls()
        {
            // The list is rebuilt first so that repeated prepares don't duplicate items and
            // SetDisabledLanguages has items to check.
            LoadAllKnownLanguages();
            SetDisabledLanguages(Settings.DisabledLanguages);
            rgpParsingMode.EditValue = (int)Settings.ParsingMode;
            // The automatic flag wins over ParsingMode: with ParsingMode Full (1) and the flag
            // set, the group shows Automatic (3).
            if (Settings.AutomaticParsingMode)
                rgpParsingMode.EditValue = INT_AUTO_PARSING_MODE;

            chkFullParseOnSave.Checked = Settings.FullParseOnSave;
            chkFullParseAfteTemplate.Checked = Settings.FullParseAfterTemplateEpansion;
            chkParseOnDemand.Checked = Settings.ParseCodeBlocksOnDemand;
            spnLineChangeCommitIdle.Value = Settings.LineChangeCommitIdleTime;
            spnChangeIdle.Value = Settings.ChangeIdleTime;
            spnParsingModeThreshold.Value = Settings.ParsingModeThreshold;
            chkPaintingEnabled.Checked = Settings.PaintingEnabled;
            clrTextInsertions.Color = Settings.TextInsertionsColor;
            clrParseRegions.Color = Settings.ParseRegionsColor;
            clrNodesToBeReplaced.Color = Settings.NodesToBeReplacedColor;
            chkLogMessages.Checked = Settings.LogMessages;
            // Changing Checked raises CheckedChanged, which keeps the two spinners' Enabled state
            // in step with the loaded value.
            chkUseDelayForLargeSolutions.Checked = Settings.UseDelayForLargeSolutions;
            spnWaitTime.Value = Settings.WaitTime;
            spnLargeSolutionSize.Value = Settings.LargeSolutionSize;
        }        

        /// <summary>
        /// Only checks items and never unchecks them, so it relies on the list having just been
        /// rebuilt. A null or empty list leaves everything unchecked, and a name matching no item's
        /// Value is ignored.
        /// </summary>
        private void SetDisabledLanguages(System.Collections.Generic.List<string> disabledLanguages)
        {
            if (disabledLanguages == null || disabledLanguages.Count == 0)
                return;

            foreach (string disabledLanguage in disabledLanguages) 
            {
                for (int i = 0; i < clbDisabledLanguages.Items.Count; i++)
                {
                    if ((clbDisabledLanguages.Items[i].Value as string) == disabledLanguage) 
                    {
                        clbDisabledLanguages.Items[i].CheckState = System.Windows.Forms.CheckState.Checked;
                        break;
                    }
                }
            }
        }

        private void LoadAllKnownLanguages()
        {
            clbDisabledLanguages.Items.Clear();
            System.Collections.ArrayList allKnownLanguages = CodeRush.Language.AllKnownLanguages;

            foreach (string language in allKnownLanguages)
            {
                clbDisabledLanguages.Items.Add(language);   
            }
        }

        /// <summary>
        /// Parsing mode and languages are handled by helpers because they need translation, not a
        /// plain copy.
        /// </summary>
        private void UpdateSettings()
        {
            UpdateParsingMode();
            UpdateDisabledLanguages();

            Settings.FullParseOnSave = chkFullParseOnSave.Checked;
            Settings.FullParseAfterTemplateEpansion = chkFullParseAfteTemplate.Checked;
            
            // The cast from decimal truncates toward zero. The spinners disallow fractions, so in
            // practice the value is whole.
            Settings.LineChangeCommitIdleTime = (int)spnLineChangeCommitIdle.Value;
            Settings.ChangeIdleTime = (int)spnChangeIdle.Value;
            Settings.ParsingModeThreshold = (int)spnParsingModeThreshold.Value;
            Settings.PaintingEnabled = chkPaintingEnabled.Checked;
            Settings.TextInsertionsColor = clrTextInsertions.Color;
            Settings.ParseRegionsColor = clrParseRegions.Color;
            Settings.NodesToBeReplacedColor = clrNodesToBeReplaced.Color;
            Settings.LogMessages = chkLogMessages.Checked;
            Settings.UseDelayForLargeSolutions = chkUseDelayForLargeSolutions.Checked;
            // Convert.ToInt32 rounds to the nearest integer, ties to even, unlike the truncating
            // casts above.
            Settings.WaitTime = Convert.ToInt32(spnWaitTime.Value);
            Settings.LargeSolutionSize = Convert.ToInt32(spnLargeSolutionSize.Value);
        }

        private void UpdateDisabledLanguages()
        {
            // Clearing and re-enabling everything first makes the checked list the complete new
            // set: a language unchecked since the last commit becomes enabled again at once.
            Settings.DisabledLanguages.Clear();
            CodeRush.Language.EnableAllLanguages();
            for (int index = 0; index < clbDisabledLanguages.CheckedItems.Count; index++)
            {
                string language = clbDisabledLanguages.CheckedItems[index].ToString();
                Settings.DisabledLanguages.Add(language);
                CodeRush.Language.DisableLanguage(language);
            }
        }

        /// <summary>
        /// The cast of EditValue assumes it holds a boxed int, as the radio items and
        /// UpdateControls set. For example, 3 sets the flag and ParsingMode None, while 1 clears
        /// the flag and casts 1 to ParsingMode.
        /// </summary>
        private void UpdateParsingMode()
        {
            int parsingModeIndex = (int)rgpParsingMode.EditValue;
            if (parsingModeIndex == INT_AUTO_PARSING_MODE)
            {
                Settings.AutomaticParsingMode = true;
                Settings.ParsingMode = SolnoLia.ParsingMode.None;
            }
            else
            {
                Settings.AutomaticParsingMode = false;
                Settings.ParsingMode = (SolnoLia.ParsingMode)parsingModeIndex;
            }
        }

        /// <summary>
        /// Created on first use, so Load, Store and ResetToDefaults all act on the same instance
        /// for the page's lifetime.
        /// </summary>
        private ParserSettings Settings
        {
            get
            {
                if (_Settings == null)            
                    _Settings = new ParserSettings();
                return _Settings;
            }
        }

        private ParserSettings _Settings = null;

        /// <summary>
        /// Enables the wait-time and size spinners only while the delay option is checked.
        /// </summary>
        private void chkUseDelayForLargeSolutions_CheckedChanged(object sender, EventArgs e)
        {
            spnLargeSolutionSize.Enabled = chkUseDelayForLargeSolutions.Checked;
            spnWaitTime.Enabled = chkUseDelayForLargeSolutions.Checked;            
        }
    }
}
