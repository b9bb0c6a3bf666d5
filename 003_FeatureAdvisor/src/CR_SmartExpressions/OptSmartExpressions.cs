/*
 * Shows and edits the smart parentheses, brackets and curly brackets settings as a CodeRush
 * options page. When the page is prepared or its options change, a SmartExpressionsSettings is
 * loaded into the lazily created Settings object. UpdateControls then copies it into the check
 * boxes and runs the three Enable*Options passes, which gray out dependent choices. CommitChanges
 * copies every check box back into Settings and stores it. A quick-setting provider reuses the
 * hidden pnlSettingsHolder with two check boxes, and its handlers each load their own settings
 * object from storage instead of sharing Settings. The Visual Studio brace button toggles a global
 * option whose state, through Settings, can disable each "use smart" box.
 */
using System;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace CR_SmartExpressions
{
    using DevExpress.CodeRush.Core.BubbleHints;

    using CR_SmartExpressions.Controls;

    /// <summary>
    /// Marked for advanced users and for quick settings; the quick-setting side is wired in
    /// Initialize through InitializeQuickSettingProvider.
    /// </summary>
    [UserLevel(UserLevel.Advanced), QuickSettingsSupported]
    public class OptSmartExpressions : OptionsPage
    {
        private BorderedPanel pnlSmartParens;
        private BorderedPanel pnlSmartBrackets;
        private CheckEdit chkUseSmartParens;
        private CheckEdit chkUseSmartBrackets;
        private CheckEdit chkAutoParens;
        private CheckEdit chkAutoBrackets;
        private CheckEdit chkAllowTypecaseParens;
        private CheckEdit chkEasyDeleteParens;
        private CheckEdit chkEasyDeleteBrackets;
        private CheckEdit chkIgnoreClosingParen;
        private CheckEdit chkIgnoreClosingBracket;
        private CheckEdit chkSmartParensSemiColon;
        private CheckEdit chkSmartBracketsSemiColon;
        private BubbleHintController bubbleHints;
        private System.ComponentModel.IContainer components;
        private CheckEdit chkPadParensWithSpaces;
        private CheckEdit chkPadBracketsWithSpaces;
        private CheckEdit chkParensUseTextFields;
        private CheckEdit chkBracketsUseTextFields;
        /// <summary>
        /// Hidden on the page and handed to the quick-setting provider as its visualizer. The
        /// quick-setting handlers find its boxes by position: Controls[0] is the brackets box and
        /// Controls[1] the parens box, because that is the order of the Controls.Add calls.
        /// Reordering those calls swaps the two settings.
        /// </summary>
        private System.Windows.Forms.Panel pnlSettingsHolder;
        private CheckEdit chkSmartParensQuickEnable;
        private CheckEdit chkSmartBracketsQuickEnable;
        private CheckEdit chkSmartCurlyBracketsSemiColon;
        private CheckEdit chkIgnoreClosingCurlyBrackets;
        private BorderedPanel borderedPanel1;
        private CheckEdit chkCurlyBracketsUseTextFields;
        private CheckEdit chkPadCurlyBracketsWithSpaces;
        private CheckEdit chkEasyDeleteCurlyBrackets;
        private CheckEdit chkAutoCurlyBrackets;
        private CheckEdit chkUseSmartCurlyBrackets;
        /// <summary>
        /// Besides its click action, its Enabled state tells the Enable*Options passes whether the
        /// Visual Studio brace option applies at all; UpdateControls sets it from the Visual Studio
        /// version.
        /// </summary>
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnVSAutoBraceCompletion;

        #region Class Implementation

        public OptSmartExpressions()
        {
            // This call is required by the DevExpress.CodeRush.Core.CodeRushOptionsPage Designer.
            InitializeComponent();
        }

        /// <summary>
        /// The base class is initialized first, then the quick-setting provider is created and
        /// hooked to this page's handlers.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            InitializeQuickSettingProvider();
        }

        public static string GetCategory()
        {
            return @"Editor\Auto Complete";
        }

        public static string GetPageName()
        {
            return "Parens & Brackets";
        }

        /// <summary>
        /// Opens storage by the same category and page name that the instance properties report, so
        /// static callers read the same stored values as the page.
        /// </summary>
        public static DevExpress.CodeRush.Core.DecoupledStorage Storage
        {
            get
            { return CodeRush.Options.GetStorage(OptSmartExpressions.GetCategory(), OptSmartExpressions.GetPageName()); }
        }

        public override string Category
        {
            get { return OptSmartExpressions.GetCategory(); }
        }

        public override string PageName
        {
            get { return OptSmartExpressions.GetPageName(); }
        }

        #endregion Class Implementation

        #region InitializeComponent
        /// <summary>
        /// Only the "use smart" and "auto-complete" boxes get CheckedChanged handlers, since they
        /// are the only boxes that gate others. The page-level CommitChanges, PreparePage and
        /// RestoreDefaults events are hooked at the end.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo1 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
            DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo2 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
            DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo3 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
            DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo4 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
            DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo5 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
            DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo6 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
            DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo7 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
            DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo8 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
            DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo9 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
            DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo10 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
            DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo11 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
            DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo12 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
            DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo13 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
            DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo14 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
            DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo15 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
            DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo16 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
            DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo17 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
            DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo18 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
            DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo19 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
            DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo20 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
            DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo21 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
            DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo22 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
            DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo23 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
            DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo24 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
            DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo25 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
            DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo26 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
            DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo27 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
            DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo28 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
            DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo29 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
            DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo30 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
            this.chkUseSmartParens = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkUseSmartBrackets = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.bubbleHints = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintController(this.components);
            this.chkSmartBracketsSemiColon = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkSmartParensSemiColon = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkSmartCurlyBracketsSemiColon = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkUseSmartCurlyBrackets = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.borderedPanel1 = new CR_SmartExpressions.Controls.BorderedPanel();
            this.chkCurlyBracketsUseTextFields = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkPadCurlyBracketsWithSpaces = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkIgnoreClosingCurlyBrackets = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkEasyDeleteCurlyBrackets = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkAutoCurlyBrackets = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.pnlSmartBrackets = new CR_SmartExpressions.Controls.BorderedPanel();
            this.pnlSettingsHolder = new System.Windows.Forms.Panel();
            this.chkSmartBracketsQuickEnable = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkSmartParensQuickEnable = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkBracketsUseTextFields = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkPadBracketsWithSpaces = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkIgnoreClosingBracket = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkEasyDeleteBrackets = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkAutoBrackets = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.pnlSmartParens = new CR_SmartExpressions.Controls.BorderedPanel();
            this.chkParensUseTextFields = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkPadParensWithSpaces = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkIgnoreClosingParen = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkEasyDeleteParens = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkAllowTypecaseParens = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkAutoParens = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.btnVSAutoBraceCompletion = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkUseSmartParens.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkUseSmartBrackets.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bubbleHints)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkSmartBracketsSemiColon.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkSmartParensSemiColon.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkSmartCurlyBracketsSemiColon.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkUseSmartCurlyBrackets.Properties)).BeginInit();
            this.borderedPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkCurlyBracketsUseTextFields.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkPadCurlyBracketsWithSpaces.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkIgnoreClosingCurlyBrackets.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEasyDeleteCurlyBrackets.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkAutoCurlyBrackets.Properties)).BeginInit();
            this.pnlSmartBrackets.SuspendLayout();
            this.pnlSettingsHolder.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkSmartBracketsQuickEnable.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkSmartParensQuickEnable.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkBracketsUseTextFields.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkPadBracketsWithSpaces.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkIgnoreClosingBracket.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEasyDeleteBrackets.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkAutoBrackets.Properties)).BeginInit();
            this.pnlSmartParens.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkParensUseTextFields.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkPadParensWithSpaces.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkIgnoreClosingParen.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEasyDeleteParens.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkAllowTypecaseParens.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkAutoParens.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // chkUseSmartParens
            // 
            bubbleHintInfo1.Caption = "Smart Parentheses";
            bubbleHintInfo1.DisplayTime = 500;
            bubbleHintInfo1.Text = "Enables or disables all smart parentheses features.";
            this.bubbleHints.SetBubbleHint(this.chkUseSmartParens, bubbleHintInfo1);
            this.chkUseSmartParens.Location = new System.Drawing.Point(24, 28);
            this.chkUseSmartParens.Name = "chkUseSmartParens";
            this.chkUseSmartParens.Properties.Caption = "Use Smart &Parentheses";
            this.chkUseSmartParens.Size = new System.Drawing.Size(208, 19);
            this.chkUseSmartParens.TabIndex = 1;
            this.chkUseSmartParens.CheckedChanged += new System.EventHandler(this.chkUseSmartParens_CheckedChanged);
            // 
            // chkUseSmartBrackets
            // 
            bubbleHintInfo2.Caption = "Smart Brackets";
            bubbleHintInfo2.DisplayTime = 500;
            bubbleHintInfo2.Text = "Enables or disables all smart brackets features.";
            this.bubbleHints.SetBubbleHint(this.chkUseSmartBrackets, bubbleHintInfo2);
            this.chkUseSmartBrackets.Location = new System.Drawing.Point(24, 256);
            this.chkUseSmartBrackets.Name = "chkUseSmartBrackets";
            this.chkUseSmartBrackets.Properties.Caption = "Use Smart &Brackets";
            this.chkUseSmartBrackets.Size = new System.Drawing.Size(204, 19);
            this.chkUseSmartBrackets.TabIndex = 3;
            this.chkUseSmartBrackets.CheckedChanged += new System.EventHandler(this.chkUseSmartBrackets_CheckedChanged);
            // 
            // bubbleHints
            // 
            this.bubbleHints.DisplayTime = 500;
            this.bubbleHints.Enabled = false;
            // 
            // chkSmartBracketsSemiColon
            // 
            this.chkSmartBracketsSemiColon.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            bubbleHintInfo3.Caption = "Smart Semi-colon";
            bubbleHintInfo3.DisplayTime = 500;
            bubbleHintInfo3.Text = "When a semi-colon is typed in the editor next to a closing bracket, it is pushed" +
                " to the right of the bracket.";
            this.bubbleHints.SetBubbleHint(this.chkSmartBracketsSemiColon, bubbleHintInfo3);
            this.chkSmartBracketsSemiColon.Location = new System.Drawing.Point(24, 408);
            this.chkSmartBracketsSemiColon.Name = "chkSmartBracketsSemiColon";
            this.chkSmartBracketsSemiColon.Properties.Caption = "Smart semi-colon for brackets";
            this.chkSmartBracketsSemiColon.Size = new System.Drawing.Size(464, 19);
            this.chkSmartBracketsSemiColon.TabIndex = 5;
            // 
            // chkSmartParensSemiColon
            // 
            this.chkSmartParensSemiColon.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            bubbleHintInfo4.Caption = "Smart Semi-colon";
            bubbleHintInfo4.DisplayTime = 500;
            bubbleHintInfo4.Text = "When a semi-colon is typed in the editor next to a closing parenthesis, it is pus" +
                "hed to the right of the parenthesis.";
            this.bubbleHints.SetBubbleHint(this.chkSmartParensSemiColon, bubbleHintInfo4);
            this.chkSmartParensSemiColon.Location = new System.Drawing.Point(24, 204);
            this.chkSmartParensSemiColon.Name = "chkSmartParensSemiColon";
            this.chkSmartParensSemiColon.Properties.Caption = "Smart semi-colon for parentheses";
            this.chkSmartParensSemiColon.Size = new System.Drawing.Size(464, 19);
            this.chkSmartParensSemiColon.TabIndex = 2;
            // 
            // chkSmartCurlyBracketsSemiColon
            // 
            this.chkSmartCurlyBracketsSemiColon.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            bubbleHintInfo5.Caption = "Smart Semi-colon";
            bubbleHintInfo5.DisplayTime = 500;
            bubbleHintInfo5.Text = "When a semi-colon is typed in the editor next to a closing parenthesis, it is pus" +
                "hed to the right of the parenthesis.";
            this.bubbleHints.SetBubbleHint(this.chkSmartCurlyBracketsSemiColon, bubbleHintInfo5);
            this.chkSmartCurlyBracketsSemiColon.Location = new System.Drawing.Point(24, 607);
            this.chkSmartCurlyBracketsSemiColon.Name = "chkSmartCurlyBracketsSemiColon";
            this.chkSmartCurlyBracketsSemiColon.Properties.Caption = "Smart semi-colon for curly brackets";
            this.chkSmartCurlyBracketsSemiColon.Size = new System.Drawing.Size(464, 19);
            this.chkSmartCurlyBracketsSemiColon.TabIndex = 8;
            // 
            // chkUseSmartCurlyBrackets
            // 
            bubbleHintInfo6.Caption = "Smart Parentheses";
            bubbleHintInfo6.DisplayTime = 500;
            bubbleHintInfo6.Text = "Enables or disables all smart parentheses features.";
            this.bubbleHints.SetBubbleHint(this.chkUseSmartCurlyBrackets, bubbleHintInfo6);
            this.chkUseSmartCurlyBrackets.Location = new System.Drawing.Point(24, 455);
            this.chkUseSmartCurlyBrackets.Name = "chkUseSmartCurlyBrackets";
            this.chkUseSmartCurlyBrackets.Properties.Caption = "Use Smart &Curly Brackets";
            this.chkUseSmartCurlyBrackets.Size = new System.Drawing.Size(208, 19);
            this.chkUseSmartCurlyBrackets.TabIndex = 10;
            this.chkUseSmartCurlyBrackets.CheckedChanged += new System.EventHandler(this.chkUseSmartCurlyBrackets_CheckedChanged);
            // 
            // borderedPanel1
            // 
            this.borderedPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.borderedPanel1.BorderColor = System.Drawing.SystemColors.ControlDark;
            this.borderedPanel1.BorderTransparency = 50F;
            bubbleHintInfo7.DisplayTime = 500;
            this.bubbleHints.SetBubbleHint(this.borderedPanel1, bubbleHintInfo7);
            this.borderedPanel1.Controls.Add(this.chkCurlyBracketsUseTextFields);
            this.borderedPanel1.Controls.Add(this.chkPadCurlyBracketsWithSpaces);
            this.borderedPanel1.Controls.Add(this.chkIgnoreClosingCurlyBrackets);
            this.borderedPanel1.Controls.Add(this.chkEasyDeleteCurlyBrackets);
            this.borderedPanel1.Controls.Add(this.chkAutoCurlyBrackets);
            this.borderedPanel1.Location = new System.Drawing.Point(17, 463);
            this.borderedPanel1.Name = "borderedPanel1";
            this.borderedPanel1.Rounded = false;
            this.borderedPanel1.RoundRadius = 10F;
            this.borderedPanel1.Size = new System.Drawing.Size(496, 141);
            this.borderedPanel1.TabIndex = 6;
            // 
            // chkCurlyBracketsUseTextFields
            // 
            this.chkCurlyBracketsUseTextFields.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            bubbleHintInfo8.Caption = "Smart Semi-colon";
            bubbleHintInfo8.DisplayTime = 500;
            bubbleHintInfo8.Text = "When a semi-colon is typed in the editor next to a closing parenthesis, it is pus" +
                "hed to the right of the parenthesis.";
            this.bubbleHints.SetBubbleHint(this.chkCurlyBracketsUseTextFields, bubbleHintInfo8);
            this.chkCurlyBracketsUseTextFields.Location = new System.Drawing.Point(27, 64);
            this.chkCurlyBracketsUseTextFields.Name = "chkCurlyBracketsUseTextFields";
            this.chkCurlyBracketsUseTextFields.Properties.Caption = "Use text fields";
            this.chkCurlyBracketsUseTextFields.Size = new System.Drawing.Size(464, 19);
            this.chkCurlyBracketsUseTextFields.TabIndex = 5;
            // 
            // chkPadCurlyBracketsWithSpaces
            // 
            this.chkPadCurlyBracketsWithSpaces.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            bubbleHintInfo9.DisplayTime = 500;
            bubbleHintInfo9.Text = "If disabled, parentheses auto-completion will not happen when the word to the rig" +
                "ht of the caret is an identifier.";
            this.bubbleHints.SetBubbleHint(this.chkPadCurlyBracketsWithSpaces, bubbleHintInfo9);
            this.chkPadCurlyBracketsWithSpaces.Location = new System.Drawing.Point(27, 40);
            this.chkPadCurlyBracketsWithSpaces.Name = "chkPadCurlyBracketsWithSpaces";
            this.chkPadCurlyBracketsWithSpaces.Properties.Caption = "Add spaces inside curly brackets { | }";
            this.chkPadCurlyBracketsWithSpaces.Size = new System.Drawing.Size(452, 19);
            this.chkPadCurlyBracketsWithSpaces.TabIndex = 4;
            // 
            // chkIgnoreClosingCurlyBrackets
            // 
            this.chkIgnoreClosingCurlyBrackets.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            bubbleHintInfo10.Caption = "Ignore Closing Parenthesis";
            bubbleHintInfo10.DisplayTime = 500;
            bubbleHintInfo10.Text = "Checking this causes smart parentheses to ignore any closing parentheses that ar" +
                "e typed inside of empty parentheses. This helps avoid typing mistakes when smart" +
                " parentheses is enabled.";
            this.bubbleHints.SetBubbleHint(this.chkIgnoreClosingCurlyBrackets, bubbleHintInfo10);
            this.chkIgnoreClosingCurlyBrackets.Location = new System.Drawing.Point(15, 116);
            this.chkIgnoreClosingCurlyBrackets.Name = "chkIgnoreClosingCurlyBrackets";
            this.chkIgnoreClosingCurlyBrackets.Properties.Caption = "Ignore closing curly bracket typed inside of empty curly brackets";
            this.chkIgnoreClosingCurlyBrackets.Size = new System.Drawing.Size(464, 19);
            this.chkIgnoreClosingCurlyBrackets.TabIndex = 7;
            // 
            // chkEasyDeleteCurlyBrackets
            // 
            this.chkEasyDeleteCurlyBrackets.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            bubbleHintInfo11.Caption = "Easy-delete";
            bubbleHintInfo11.DisplayTime = 500;
            bubbleHintInfo11.Text = "When enabled, pressing delete or backspace inside of empty parentheses will dele" +
                "te both parentheses.";
            this.bubbleHints.SetBubbleHint(this.chkEasyDeleteCurlyBrackets, bubbleHintInfo11);
            this.chkEasyDeleteCurlyBrackets.Location = new System.Drawing.Point(15, 92);
            this.chkEasyDeleteCurlyBrackets.Name = "chkEasyDeleteCurlyBrackets";
            this.chkEasyDeleteCurlyBrackets.Properties.Caption = "Easy-delete empty curly brackets";
            this.chkEasyDeleteCurlyBrackets.Size = new System.Drawing.Size(464, 19);
            this.chkEasyDeleteCurlyBrackets.TabIndex = 6;
            // 
            // chkAutoCurlyBrackets
            // 
            this.chkAutoCurlyBrackets.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            bubbleHintInfo12.Caption = "Auto-complete";
            bubbleHintInfo12.DisplayTime = 500;
            bubbleHintInfo12.Text = "Enabling this option automatically adds a closing parenthesis when an opening pa" +
                "renthesis is typed in the editor. ";
            this.bubbleHints.SetBubbleHint(this.chkAutoCurlyBrackets, bubbleHintInfo12);
            this.chkAutoCurlyBrackets.Location = new System.Drawing.Point(16, 16);
            this.chkAutoCurlyBrackets.Name = "chkAutoCurlyBrackets";
            this.chkAutoCurlyBrackets.Properties.Caption = "Auto-complete curly brackets";
            this.chkAutoCurlyBrackets.Size = new System.Drawing.Size(464, 19);
            this.chkAutoCurlyBrackets.TabIndex = 2;
            this.chkAutoCurlyBrackets.CheckedChanged += new System.EventHandler(this.chkAutoCurlyBrackets_CheckedChanged);
            // 
            // pnlSmartBrackets
            // 
            this.pnlSmartBrackets.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.pnlSmartBrackets.BorderColor = System.Drawing.SystemColors.ControlDark;
            this.pnlSmartBrackets.BorderTransparency = 50F;
            bubbleHintInfo13.DisplayTime = 500;
            this.bubbleHints.SetBubbleHint(this.pnlSmartBrackets, bubbleHintInfo13);
            this.pnlSmartBrackets.Controls.Add(this.pnlSettingsHolder);
            this.pnlSmartBrackets.Controls.Add(this.chkBracketsUseTextFields);
            this.pnlSmartBrackets.Controls.Add(this.chkPadBracketsWithSpaces);
            this.pnlSmartBrackets.Controls.Add(this.chkIgnoreClosingBracket);
            this.pnlSmartBrackets.Controls.Add(this.chkEasyDeleteBrackets);
            this.pnlSmartBrackets.Controls.Add(this.chkAutoBrackets);
            this.pnlSmartBrackets.Location = new System.Drawing.Point(16, 264);
            this.pnlSmartBrackets.Name = "pnlSmartBrackets";
            this.pnlSmartBrackets.Rounded = false;
            this.pnlSmartBrackets.RoundRadius = 10F;
            this.pnlSmartBrackets.Size = new System.Drawing.Size(496, 141);
            this.pnlSmartBrackets.TabIndex = 4;
            // 
            // pnlSettingsHolder
            // 
            this.pnlSettingsHolder.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            bubbleHintInfo14.DisplayTime = 500;
            this.bubbleHints.SetBubbleHint(this.pnlSettingsHolder, bubbleHintInfo14);
            this.pnlSettingsHolder.Controls.Add(this.chkSmartBracketsQuickEnable);
            this.pnlSettingsHolder.Controls.Add(this.chkSmartParensQuickEnable);
            this.pnlSettingsHolder.Location = new System.Drawing.Point(258, 17);
            this.pnlSettingsHolder.Margin = new System.Windows.Forms.Padding(0);
            this.pnlSettingsHolder.Name = "pnlSettingsHolder";
            this.pnlSettingsHolder.Size = new System.Drawing.Size(120, 39);
            this.pnlSettingsHolder.TabIndex = 4;
            this.pnlSettingsHolder.Visible = false;
            // 
            // chkSmartBracketsQuickEnable
            // 
            bubbleHintInfo15.DisplayTime = 500;
            this.bubbleHints.SetBubbleHint(this.chkSmartBracketsQuickEnable, bubbleHintInfo15);
            this.chkSmartBracketsQuickEnable.Location = new System.Drawing.Point(0, 22);
            this.chkSmartBracketsQuickEnable.Name = "chkSmartBracketsQuickEnable";
            this.chkSmartBracketsQuickEnable.Properties.Caption = "Smart brackets";
            this.chkSmartBracketsQuickEnable.Size = new System.Drawing.Size(98, 19);
            this.chkSmartBracketsQuickEnable.TabIndex = 1;
            // 
            // chkSmartParensQuickEnable
            // 
            bubbleHintInfo16.DisplayTime = 500;
            this.bubbleHints.SetBubbleHint(this.chkSmartParensQuickEnable, bubbleHintInfo16);
            this.chkSmartParensQuickEnable.Location = new System.Drawing.Point(0, 0);
            this.chkSmartParensQuickEnable.Name = "chkSmartParensQuickEnable";
            this.chkSmartParensQuickEnable.Properties.Caption = "Smart parentheses";
            this.chkSmartParensQuickEnable.Size = new System.Drawing.Size(117, 19);
            this.chkSmartParensQuickEnable.TabIndex = 0;
            // 
            // chkBracketsUseTextFields
            // 
            this.chkBracketsUseTextFields.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            bubbleHintInfo17.Caption = "Smart Semi-colon";
            bubbleHintInfo17.DisplayTime = 500;
            bubbleHintInfo17.Text = "When a semi-colon is typed in the editor next to a closing bracket, it is pushed" +
                " to the right of the bracket.";
            this.bubbleHints.SetBubbleHint(this.chkBracketsUseTextFields, bubbleHintInfo17);
            this.chkBracketsUseTextFields.Location = new System.Drawing.Point(28, 64);
            this.chkBracketsUseTextFields.Name = "chkBracketsUseTextFields";
            this.chkBracketsUseTextFields.Properties.Caption = "Use text fields";
            this.chkBracketsUseTextFields.Size = new System.Drawing.Size(456, 19);
            this.chkBracketsUseTextFields.TabIndex = 12;
            // 
            // chkPadBracketsWithSpaces
            // 
            this.chkPadBracketsWithSpaces.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            bubbleHintInfo18.DisplayTime = 500;
            bubbleHintInfo18.Text = "If disabled, parentheses auto-completion will not happen when the word to the rig" +
                "ht of the caret is an identifier.";
            this.bubbleHints.SetBubbleHint(this.chkPadBracketsWithSpaces, bubbleHintInfo18);
            this.chkPadBracketsWithSpaces.Location = new System.Drawing.Point(28, 40);
            this.chkPadBracketsWithSpaces.Name = "chkPadBracketsWithSpaces";
            this.chkPadBracketsWithSpaces.Properties.Caption = "Add spaces inside brackets [ | ]";
            this.chkPadBracketsWithSpaces.Size = new System.Drawing.Size(452, 19);
            this.chkPadBracketsWithSpaces.TabIndex = 11;
            // 
            // chkIgnoreClosingBracket
            // 
            this.chkIgnoreClosingBracket.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            bubbleHintInfo19.Caption = "Ignore Closing Brackets";
            bubbleHintInfo19.DisplayTime = 500;
            bubbleHintInfo19.Text = "Checking this causes smart brackets to ignore any closing brackets that are type" +
                "d inside of empty brackets. This helps avoid typing mistakes when smart brackets" +
                " is enabled.";
            this.bubbleHints.SetBubbleHint(this.chkIgnoreClosingBracket, bubbleHintInfo19);
            this.chkIgnoreClosingBracket.Location = new System.Drawing.Point(16, 116);
            this.chkIgnoreClosingBracket.Name = "chkIgnoreClosingBracket";
            this.chkIgnoreClosingBracket.Properties.Caption = "Ignore closing bracket typed inside of empty brackets";
            this.chkIgnoreClosingBracket.Size = new System.Drawing.Size(464, 19);
            this.chkIgnoreClosingBracket.TabIndex = 14;
            // 
            // chkEasyDeleteBrackets
            // 
            this.chkEasyDeleteBrackets.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            bubbleHintInfo20.Caption = "Easy-delete";
            bubbleHintInfo20.DisplayTime = 500;
            bubbleHintInfo20.Text = "When enabled, pressing delete or backspace inside of empty brackets will delete " +
                "both brackets.";
            this.bubbleHints.SetBubbleHint(this.chkEasyDeleteBrackets, bubbleHintInfo20);
            this.chkEasyDeleteBrackets.Location = new System.Drawing.Point(16, 92);
            this.chkEasyDeleteBrackets.Name = "chkEasyDeleteBrackets";
            this.chkEasyDeleteBrackets.Properties.Caption = "Easy-delete empty brackets";
            this.chkEasyDeleteBrackets.Size = new System.Drawing.Size(464, 19);
            this.chkEasyDeleteBrackets.TabIndex = 13;
            // 
            // chkAutoBrackets
            // 
            this.chkAutoBrackets.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            bubbleHintInfo21.Caption = "Auto-complete";
            bubbleHintInfo21.DisplayTime = 500;
            bubbleHintInfo21.Text = "Enabling this option automatically adds a closing bracket when an opening bracke" +
                "t is typed in the editor.";
            this.bubbleHints.SetBubbleHint(this.chkAutoBrackets, bubbleHintInfo21);
            this.chkAutoBrackets.Location = new System.Drawing.Point(16, 16);
            this.chkAutoBrackets.Name = "chkAutoBrackets";
            this.chkAutoBrackets.Properties.Caption = "Auto-complete brackets";
            this.chkAutoBrackets.Size = new System.Drawing.Size(464, 19);
            this.chkAutoBrackets.TabIndex = 10;
            this.chkAutoBrackets.CheckedChanged += new System.EventHandler(this.chkAutoBrackets_CheckedChanged);
            // 
            // pnlSmartParens
            // 
            this.pnlSmartParens.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.pnlSmartParens.BorderColor = System.Drawing.SystemColors.ControlDark;
            this.pnlSmartParens.BorderTransparency = 50F;
            bubbleHintInfo22.DisplayTime = 500;
            this.bubbleHints.SetBubbleHint(this.pnlSmartParens, bubbleHintInfo22);
            this.pnlSmartParens.Controls.Add(this.chkParensUseTextFields);
            this.pnlSmartParens.Controls.Add(this.chkPadParensWithSpaces);
            this.pnlSmartParens.Controls.Add(this.chkIgnoreClosingParen);
            this.pnlSmartParens.Controls.Add(this.chkEasyDeleteParens);
            this.pnlSmartParens.Controls.Add(this.chkAllowTypecaseParens);
            this.pnlSmartParens.Controls.Add(this.chkAutoParens);
            this.pnlSmartParens.Location = new System.Drawing.Point(16, 36);
            this.pnlSmartParens.Name = "pnlSmartParens";
            this.pnlSmartParens.Rounded = false;
            this.pnlSmartParens.RoundRadius = 10F;
            this.pnlSmartParens.Size = new System.Drawing.Size(496, 165);
            this.pnlSmartParens.TabIndex = 1;
            // 
            // chkParensUseTextFields
            // 
            this.chkParensUseTextFields.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            bubbleHintInfo23.Caption = "Smart Semi-colon";
            bubbleHintInfo23.DisplayTime = 500;
            bubbleHintInfo23.Text = "When a semi-colon is typed in the editor next to a closing parenthesis, it is pus" +
                "hed to the right of the parenthesis.";
            this.bubbleHints.SetBubbleHint(this.chkParensUseTextFields, bubbleHintInfo23);
            this.chkParensUseTextFields.Location = new System.Drawing.Point(28, 88);
            this.chkParensUseTextFields.Name = "chkParensUseTextFields";
            this.chkParensUseTextFields.Properties.Caption = "Use text fields";
            this.chkParensUseTextFields.Size = new System.Drawing.Size(464, 19);
            this.chkParensUseTextFields.TabIndex = 5;
            // 
            // chkPadParensWithSpaces
            // 
            this.chkPadParensWithSpaces.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            bubbleHintInfo24.DisplayTime = 500;
            bubbleHintInfo24.Text = "If disabled, parentheses auto-completion will not happen when the word to the rig" +
                "ht of the caret is an identifier.";
            this.bubbleHints.SetBubbleHint(this.chkPadParensWithSpaces, bubbleHintInfo24);
            this.chkPadParensWithSpaces.Location = new System.Drawing.Point(28, 64);
            this.chkPadParensWithSpaces.Name = "chkPadParensWithSpaces";
            this.chkPadParensWithSpaces.Properties.Caption = "Add spaces inside parens ( | )";
            this.chkPadParensWithSpaces.Size = new System.Drawing.Size(452, 19);
            this.chkPadParensWithSpaces.TabIndex = 4;
            // 
            // chkIgnoreClosingParen
            // 
            this.chkIgnoreClosingParen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            bubbleHintInfo25.Caption = "Ignore Closing Parenthesis";
            bubbleHintInfo25.DisplayTime = 500;
            bubbleHintInfo25.Text = "Checking this causes smart parentheses to ignore any closing parentheses that ar" +
                "e typed inside of empty parentheses. This helps avoid typing mistakes when smart" +
                " parentheses is enabled.";
            this.bubbleHints.SetBubbleHint(this.chkIgnoreClosingParen, bubbleHintInfo25);
            this.chkIgnoreClosingParen.Location = new System.Drawing.Point(16, 140);
            this.chkIgnoreClosingParen.Name = "chkIgnoreClosingParen";
            this.chkIgnoreClosingParen.Properties.Caption = "Ignore closing parenthesis typed inside of empty parentheses";
            this.chkIgnoreClosingParen.Size = new System.Drawing.Size(464, 19);
            this.chkIgnoreClosingParen.TabIndex = 7;
            // 
            // chkEasyDeleteParens
            // 
            this.chkEasyDeleteParens.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            bubbleHintInfo26.Caption = "Easy-delete";
            bubbleHintInfo26.DisplayTime = 500;
            bubbleHintInfo26.Text = "When enabled, pressing delete or backspace inside of empty parentheses will dele" +
                "te both parentheses.";
            this.bubbleHints.SetBubbleHint(this.chkEasyDeleteParens, bubbleHintInfo26);
            this.chkEasyDeleteParens.Location = new System.Drawing.Point(16, 116);
            this.chkEasyDeleteParens.Name = "chkEasyDeleteParens";
            this.chkEasyDeleteParens.Properties.Caption = "Easy-delete empty parentheses";
            this.chkEasyDeleteParens.Size = new System.Drawing.Size(464, 19);
            this.chkEasyDeleteParens.TabIndex = 6;
            // 
            // chkAllowTypecaseParens
            // 
            this.chkAllowTypecaseParens.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            bubbleHintInfo27.DisplayTime = 500;
            bubbleHintInfo27.Text = "If disabled, parentheses auto-completion will not happen when the word to the rig" +
                "ht of the caret is an identifier.";
            this.bubbleHints.SetBubbleHint(this.chkAllowTypecaseParens, bubbleHintInfo27);
            this.chkAllowTypecaseParens.Location = new System.Drawing.Point(28, 40);
            this.chkAllowTypecaseParens.Name = "chkAllowTypecaseParens";
            this.chkAllowTypecaseParens.Properties.Caption = "Auto-complete parentheses in front of identifiers (typecasting)";
            this.chkAllowTypecaseParens.Size = new System.Drawing.Size(452, 19);
            this.chkAllowTypecaseParens.TabIndex = 3;
            // 
            // chkAutoParens
            // 
            this.chkAutoParens.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            bubbleHintInfo28.Caption = "Auto-complete";
            bubbleHintInfo28.DisplayTime = 500;
            bubbleHintInfo28.Text = "Enabling this option automatically adds a closing parenthesis when an opening pa" +
                "renthesis is typed in the editor. ";
            this.bubbleHints.SetBubbleHint(this.chkAutoParens, bubbleHintInfo28);
            this.chkAutoParens.Location = new System.Drawing.Point(16, 16);
            this.chkAutoParens.Name = "chkAutoParens";
            this.chkAutoParens.Properties.Caption = "Auto-complete parentheses";
            this.chkAutoParens.Size = new System.Drawing.Size(464, 19);
            this.chkAutoParens.TabIndex = 2;
            this.chkAutoParens.CheckedChanged += new System.EventHandler(this.chkAutoParens_CheckedChanged);
            // 
            // btnVSAutoBraceCompletion
            // 
            this.btnVSAutoBraceCompletion.AutoSize = true;
            bubbleHintInfo29.DisplayTime = 500;
            this.bubbleHints.SetBubbleHint(this.btnVSAutoBraceCompletion, bubbleHintInfo29);
            this.btnVSAutoBraceCompletion.Location = new System.Drawing.Point(3, 3);
            this.btnVSAutoBraceCompletion.Name = "btnVSAutoBraceCompletion";
            this.btnVSAutoBraceCompletion.Size = new System.Drawing.Size(426, 23);
            this.btnVSAutoBraceCompletion.TabIndex = 11;
            this.btnVSAutoBraceCompletion.Text = "Disable the \"Automatic brace completion\" option in Visual Studio for C# and Basic";
            this.btnVSAutoBraceCompletion.Click += new System.EventHandler(this.btnVSAutoBraceCompletion_Click);
            // 
            // OptSmartExpressions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            bubbleHintInfo30.DisplayTime = 500;
            this.bubbleHints.SetBubbleHint(this, bubbleHintInfo30);
            this.Controls.Add(this.btnVSAutoBraceCompletion);
            this.Controls.Add(this.chkUseSmartCurlyBrackets);
            this.Controls.Add(this.chkSmartCurlyBracketsSemiColon);
            this.Controls.Add(this.borderedPanel1);
            this.Controls.Add(this.chkUseSmartBrackets);
            this.Controls.Add(this.pnlSmartBrackets);
            this.Controls.Add(this.chkSmartParensSemiColon);
            this.Controls.Add(this.chkUseSmartParens);
            this.Controls.Add(this.pnlSmartParens);
            this.Controls.Add(this.chkSmartBracketsSemiColon);
            this.Name = "OptSmartExpressions";
            this.Size = new System.Drawing.Size(530, 637);
            this.Title = "Auto Complete - Parens & Brackets";
            this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptSmartExpressions_CommitChanges);
            this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptSmartExpressions_PreparePage);
            this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptSmartExpressions_RestoreDefaults);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkUseSmartParens.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkUseSmartBrackets.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bubbleHints)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkSmartBracketsSemiColon.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkSmartParensSemiColon.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkSmartCurlyBracketsSemiColon.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkUseSmartCurlyBrackets.Properties)).EndInit();
            this.borderedPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.chkCurlyBracketsUseTextFields.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkPadCurlyBracketsWithSpaces.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkIgnoreClosingCurlyBrackets.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEasyDeleteCurlyBrackets.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkAutoCurlyBrackets.Properties)).EndInit();
            this.pnlSmartBrackets.ResumeLayout(false);
            this.pnlSettingsHolder.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.chkSmartBracketsQuickEnable.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkSmartParensQuickEnable.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkBracketsUseTextFields.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkPadBracketsWithSpaces.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkIgnoreClosingBracket.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEasyDeleteBrackets.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkAutoBrackets.Properties)).EndInit();
            this.pnlSmartParens.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.chkParensUseTextFields.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkPadParensWithSpaces.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkIgnoreClosingParen.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEasyDeleteParens.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkAllowTypecaseParens.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkAutoParens.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Load must come before UpdateControls, because UpdateControls reads every value from
        /// Settings; reversed, the boxes would show stale or default values.
        /// </summary>
        private void Reload(DevExpress.CodeRush.Core.DecoupledStorage storage)
        {
            Settings.Load(storage);
            UpdateControls();
        }

        protected override bool CanHandleOptionsChanged(OptionsChangedEventArgs ea)
        {
            if (base.CanHandleOptionsChanged(ea))
                return true;
            // The page reloads when it changes itself (the smart-quotes page it heard too,
            // CR_SmartQuotes.SmartQuoteOptions, is in no file).
            if (ea.OptionsPages.Contains(typeof(OptSmartExpressions)))
                return true;

            return false;
        }

        /// <summary>
        /// Rebuilds Settings and the controls from the storage in the event, so the page reflects
        /// values stored while it was open.
        /// </summary>
        protected override void HandleOptionsChanged(DevExpress.CodeRush.Core.OptionsPageStorageEventArgs ea)
        {
            Reload(ea.Storage);
        }

        /// <summary>
        /// Index 0 and the "Auto complete" category place this provider among the quick settings;
        /// the three handlers below supply its prepare, commit and restore steps.
        /// </summary>
        private void InitializeQuickSettingProvider()
        {
            QuickSettingProvider = new OptionsPageQuickSettingProvider();
            QuickSettingProvider.SettingVisualizer = pnlSettingsHolder;
            QuickSettingProvider.PrepareControls += ehPrepareQuickSettingControls;
            QuickSettingProvider.CommitChanges += ehQuickSettingProviderCommitChanges;
            QuickSettingProvider.RestoreDefaults += ehQuickSettingProviderRestoreDefaults;
            QuickSettingProvider.Category = "Auto complete";
            QuickSettingProvider.Index = 0;
        }

        /// <summary>
        /// Shows defaults in the two quick boxes without storing anything; storing happens only in
        /// the commit handler. It returns silently unless the visualizer is a panel holding exactly
        /// two CheckEdits.
        /// </summary>
        void ehQuickSettingProviderRestoreDefaults(object sender, QuickSettingProviderRestoreDefaultsEventArgs args)
        {
            var panel = args.Visualizer as System.Windows.Forms.Panel;
            if (panel == null || panel.Controls.Count != 2)
                return;

            var parenCheckEdit = panel.Controls[1] as CheckEdit;
            if (parenCheckEdit == null)
                return;

            var bracketsCheckEdit = panel.Controls[0] as CheckEdit;
            if (bracketsCheckEdit == null)
                return;

            // Stored values are loaded before ResetToDefaults, and only the two enabled flags are
            // read afterward.
            using (var storage = CodeRush.Options.GetStorage(this))
            {
                var settings = new SmartExpressionsSettings();
                settings.Load(storage);

                settings.ResetToDefaults();
                parenCheckEdit.Checked = settings.ParensEnabled;
                bracketsCheckEdit.Checked = settings.BracketsEnabled;
            }
        }

        /// <summary>
        /// The full settings are loaded first so that Store writes back every other stored value
        /// unchanged; only the parens and brackets enabled flags take values from the quick boxes.
        /// </summary>
        void ehQuickSettingProviderCommitChanges(object sender, QuickSettingProviderCommitChangesEventArgs args)
        {
            var panel = args.Visualizer as System.Windows.Forms.Panel;
            if (panel == null || panel.Controls.Count != 2)
                return;

            var parenCheckEdit = panel.Controls[1] as CheckEdit;
            if (parenCheckEdit == null)
                return;

            var bracketsCheckEdit = panel.Controls[0] as CheckEdit;
            if (bracketsCheckEdit == null)
                return;

            using (var storage = CodeRush.Options.GetStorage(this))
            {
                var settings = new SmartExpressionsSettings();
                settings.Load(storage);

                settings.ParensEnabled = parenCheckEdit.Checked;
                settings.BracketsEnabled = bracketsCheckEdit.Checked;

                settings.Store(storage);

                // This reads the settings just loaded from storage, not the page's Settings object.
                CodeRush.Options.SetDisableVSAutoBraceCompletion(settings.DisableVSAutoBraceCompletion);
            }
        }

        /// <summary>
        /// Reads from storage rather than from Settings, so the quick boxes show stored values even
        /// while the full page holds uncommitted edits.
        /// </summary>
        private void ehPrepareQuickSettingControls(object sender, EventArgs e)
        {
            using (var storage = CodeRush.Options.GetStorage(this))
            {
                var settings = new SmartExpressionsSettings();
                settings.Load(storage);

                chkSmartBracketsQuickEnable.Checked = settings.BracketsEnabled;
                chkSmartParensQuickEnable.Checked = settings.ParensEnabled;
            }
        }

        /// <summary>
        /// Each CheckedChanged handler below reruns the enable pass for its own group, so a gating
        /// box's state is reflected in its dependents at once.
        /// </summary>
        private void chkAutoBrackets_CheckedChanged(object sender, EventArgs e)
        {
            EnableBracketOptions();
        }

        private void chkAutoParens_CheckedChanged(object sender, EventArgs e)
        {
            EnableParenOptions();
        }

        private void chkUseSmartBrackets_CheckedChanged(object sender, EventArgs e)
        {
            EnableBracketOptions();
        }

        private void chkUseSmartParens_CheckedChanged(object sender, EventArgs e)
        {
            EnableParenOptions();
        }

        private void chkUseSmartCurlyBrackets_CheckedChanged(object sender, EventArgs e)
        {
            EnableCurlyBracketOptions();
        }

        private void chkAutoCurlyBrackets_CheckedChanged(object sender, EventArgs e)
        {
            EnableCurlyBracketOptions();
        }

        /// <summary>
        /// Toggles the global flag from its current value. For example, if it was false, disable
        /// becomes true. Reload(FullName) re-reads this page's options, and the next line reads
        /// Settings.DisableVSAutoBraceCompletion, not the local disable. The three enable passes
        /// rerun because each depends on that value.
        /// </summary>
        private void btnVSAutoBraceCompletion_Click(object sender, EventArgs e)
        {
            bool disable = !CodeRush.Options.GetDisableVSAutoBraceCompletion();
            CodeRush.Options.SetDisableVSAutoBraceCompletion(disable);
            CodeRush.Options.Reload(FullName);

            CodeRush.VSSettings.ChangeAutoBraceCompletion(!Settings.DisableVSAutoBraceCompletion);

            EnableParenOptions();
            EnableBracketOptions();
            EnableCurlyBracketOptions();
        }

        /// <summary>
        /// Every box is written regardless of whether it is enabled, so a disabled box still saves
        /// its checked state. DisableVSAutoBraceCompletion is not set here; it keeps whatever
        /// Settings already holds.
        /// </summary>
        private void OptSmartExpressions_CommitChanges(object sender, DevExpress.CodeRush.Core.OptionsPageStorageEventArgs e)
        {
            Settings.ParensEnabled = chkUseSmartParens.Checked;
            Settings.AutoParens = chkAutoParens.Checked;
            Settings.AllowTypecastParens = chkAllowTypecaseParens.Checked;
            Settings.ParensInsertExtraPadding = chkPadParensWithSpaces.Checked;
            Settings.ParensUseTextFields = chkParensUseTextFields.Checked;
            Settings.EasyDeleteParens = chkEasyDeleteParens.Checked;
            Settings.IgnoreClosingParen = chkIgnoreClosingParen.Checked;
            Settings.SmartParensSemiColon = chkSmartParensSemiColon.Checked;

            Settings.BracketsEnabled = chkUseSmartBrackets.Checked;
            Settings.AutoBrackets = chkAutoBrackets.Checked;
            Settings.BracketsInsertExtraPadding = chkPadBracketsWithSpaces.Checked;
            Settings.BracketsUseTextFields = chkBracketsUseTextFields.Checked;
            Settings.EasyDeleteBrackets = chkEasyDeleteBrackets.Checked;
            Settings.IgnoreClosingBracket = chkIgnoreClosingBracket.Checked;
            Settings.SmartBracketsSemiColon = chkSmartBracketsSemiColon.Checked;

            Settings.CurlyBracketsEnabled = chkUseSmartCurlyBrackets.Checked;
            Settings.AutoCurlyBrackets = chkAutoCurlyBrackets.Checked;
            Settings.CurlyBracketsInsertExtraPadding = chkPadCurlyBracketsWithSpaces.Checked;
            Settings.CurlyBracketsUseTextFields = chkCurlyBracketsUseTextFields.Checked;
            Settings.EasyDeleteCurlyBrackets = chkEasyDeleteCurlyBrackets.Checked;
            Settings.IgnoreClosingCurlyBracket = chkIgnoreClosingCurlyBrackets.Checked;
            Settings.SmartCurlyBracketsSemiColon = chkSmartCurlyBracketsSemiColon.Checked;

            // The using block disposes the event's storage once Store has written to it.
            using (var storage = e.Storage)
            {
                Settings.Store(storage);
            }
        }

        /// <summary>
        /// Fills the controls from the storage given for this page before it is shown.
        /// </summary>
        private void OptSmartExpressions_PreparePage(object sender, DevExpress.CodeRush.Core.OptionsPageStorageEventArgs e)
        {
            Reload(e.Storage);
        }

        /// <summary>
        /// Resets only the in-memory Settings and the controls; nothing reaches storage until
        /// CommitChanges runs.
        /// </summary>
        private void OptSmartExpressions_RestoreDefaults(object sender, OptionsPageEventArgs ea)
        {
            Settings.ResetToDefaults();
            UpdateControls();
        }

        /// <summary>
        /// The Visual Studio option counts as active only when the button is enabled and Settings
        /// does not disable it. For example, with the button enabled and
        /// DisableVSAutoBraceCompletion false, vsBraceOptionActive is true, so Use Smart
        /// Parentheses is disabled and every child below it is disabled. Their Checked values are
        /// kept. The typecast, padding and text-field boxes also need Auto-complete checked, while
        /// easy-delete and ignore-closing need only the group enabled. The semi-colon box is never
        /// touched.
        /// </summary>
        private void EnableParenOptions()
        {
            bool vsBraceOptionActive = btnVSAutoBraceCompletion.Enabled && !Settings.DisableVSAutoBraceCompletion;
            chkUseSmartParens.Enabled = !vsBraceOptionActive;
            bool enableChildren = chkUseSmartParens.Enabled && chkUseSmartParens.Checked;
            chkAutoParens.Enabled = enableChildren;
            chkAllowTypecaseParens.Enabled = enableChildren && chkAutoParens.Checked;
            chkPadParensWithSpaces.Enabled = enableChildren && chkAutoParens.Checked;
            chkParensUseTextFields.Enabled = enableChildren && chkAutoParens.Checked;
            chkEasyDeleteParens.Enabled = enableChildren;
            chkIgnoreClosingParen.Enabled = enableChildren;
        }

        /// <summary>
        /// Follows the same rules as the parentheses pass, without a typecast box. Each Enabled
        /// value is computed from Checked states that this pass never changes, so the order of the
        /// assignments has no effect.
        /// </summary>
        private void EnableBracketOptions()
        {
            bool vsBraceOptionActive = btnVSAutoBraceCompletion.Enabled && !Settings.DisableVSAutoBraceCompletion;
            chkUseSmartBrackets.Enabled = !vsBraceOptionActive;
            bool enableChildren = chkUseSmartBrackets.Enabled && chkUseSmartBrackets.Checked;
            chkPadBracketsWithSpaces.Enabled = enableChildren && chkAutoBrackets.Checked;
            chkBracketsUseTextFields.Enabled = enableChildren && chkAutoBrackets.Checked;
            chkAutoBrackets.Enabled = enableChildren;
            chkEasyDeleteBrackets.Enabled = enableChildren;
            chkIgnoreClosingBracket.Enabled = enableChildren;
        }

        /// <summary>
        /// Applies the same gating to the curly bracket group: the use box, then auto-complete for
        /// padding and text fields.
        /// </summary>
        private void EnableCurlyBracketOptions()
        {
            bool vsBraceOptionActive = btnVSAutoBraceCompletion.Enabled && !Settings.DisableVSAutoBraceCompletion;
            chkUseSmartCurlyBrackets.Enabled = !vsBraceOptionActive;
            bool enableChildren = chkUseSmartCurlyBrackets.Enabled && chkUseSmartCurlyBrackets.Checked;
            chkPadCurlyBracketsWithSpaces.Enabled = enableChildren && chkAutoCurlyBrackets.Checked;
            chkCurlyBracketsUseTextFields.Enabled = enableChildren && chkAutoCurlyBrackets.Checked;
            chkAutoCurlyBrackets.Enabled = enableChildren;
            chkEasyDeleteCurlyBrackets.Enabled = enableChildren;
            chkIgnoreClosingCurlyBrackets.Enabled = enableChildren;
        }

        /// <summary>
        /// The button is set first because the enable passes read its Enabled state. Its caption
        /// comes from the global flag, not from Settings. Any CheckedChanged handler raised by the
        /// assignments below runs an enable pass on a half-updated group, so the explicit call
        /// after each group leaves the final state.
        /// </summary>
        private void UpdateControls()
        {
            btnVSAutoBraceCompletion.Enabled = CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VS2013);
            string autoBraceText = CodeRush.Options.GetDisableVSAutoBraceCompletion() ? "Enable" : "Disable";
            btnVSAutoBraceCompletion.Text = autoBraceText + " the \"Automatic brace completion\" option in Visual Studio for C# and Basic";

            chkUseSmartParens.Checked = Settings.ParensEnabled;
            chkAutoParens.Checked = Settings.AutoParens;
            chkAllowTypecaseParens.Checked = Settings.AllowTypecastParens;
            chkPadParensWithSpaces.Checked = Settings.ParensInsertExtraPadding;
            chkParensUseTextFields.Checked = Settings.ParensUseTextFields;
            chkEasyDeleteParens.Checked = Settings.EasyDeleteParens;
            chkIgnoreClosingParen.Checked = Settings.IgnoreClosingParen;
            chkSmartParensSemiColon.Checked = Settings.SmartParensSemiColon;
            EnableParenOptions();

            chkUseSmartBrackets.Checked = Settings.BracketsEnabled;
            chkAutoBrackets.Checked = Settings.AutoBrackets;
            chkPadBracketsWithSpaces.Checked = Settings.BracketsInsertExtraPadding;
            chkBracketsUseTextFields.Checked = Settings.BracketsUseTextFields;
            chkEasyDeleteBrackets.Checked = Settings.EasyDeleteBrackets;
            chkIgnoreClosingBracket.Checked = Settings.IgnoreClosingBracket;
            chkSmartBracketsSemiColon.Checked = Settings.SmartBracketsSemiColon;
            EnableBracketOptions();

            chkUseSmartCurlyBrackets.Checked = Settings.CurlyBracketsEnabled;
            chkAutoCurlyBrackets.Checked = Settings.AutoCurlyBrackets;
            chkPadCurlyBracketsWithSpaces.Checked = Settings.CurlyBracketsInsertExtraPadding;
            chkCurlyBracketsUseTextFields.Checked = Settings.CurlyBracketsUseTextFields;
            chkEasyDeleteCurlyBrackets.Checked = Settings.EasyDeleteCurlyBrackets;
            chkIgnoreClosingCurlyBrackets.Checked = Settings.IgnoreClosingCurlyBracket;
            chkSmartCurlyBracketsSemiColon.Checked = Settings.SmartCurlyBracketsSemiColon;
            EnableCurlyBracketOptions();
        }

        /// <summary>
        /// Backing field for Settings, created on first access. It is the one settings object that
        /// the page handlers read and write; the quick-setting handlers use their own.
        /// </summary>
        private SmartExpressionsSettings _Settings;
        public SmartExpressionsSettings Settings
        {
            get
            {
                if (_Settings == null)
                    _Settings = new SmartExpressionsSettings();
                return _Settings;
            }
        }
    }
}
