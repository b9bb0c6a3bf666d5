/*
 * Builds a small child hint window for one code issue. It shows a type icon, the message, a
 * suppress triangle, an optional description, a preview of the first lines of the issue's code,
 * and one link label for each available fix and its sub-items. The window size is not set
 * directly. Each added control raises the minimum width or height kept in _WindowWidth and
 * _WindowHeight, and InitializeWindow then applies that size, so the constructor's call order
 * matters. Hovering scrolls the editor to the issue, clicking moves the caret there, and entering
 * or leaving with the mouse turns a two-line colored border on or off.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.CodeRush.Core;

namespace CR_CodeIssueUI
{
    internal class DocumentBarIssueContainer : MessageHintBase
    {
        const int INT_LabelIssueMessageLeftOffset = 4;
        /// <summary>
        /// Fix labels start 23 px from the left; AddFixLinkLabelControl adds 15 px more for
        /// sub-menu items, so they sit at 38 px.
        /// </summary>
        const int INT_FixLinkLabelLeftOffset = 23;
        const int INT_FixLinkLabelMiddleOffset = 0;
        const int INT_FixLinkLabelTopOffset = 3;
        const int INT_WindowRightMinimalOffset = 14;
        const int INT_WindowBottomMinimalOffset = 5;
        const int INT_IconSize = 22;
        /// <summary>
        /// Limits how many sub-menu item labels are added for each fix; SetFixLinkLabels stops
        /// after the eighth.
        /// </summary>
        const int MAX_SUBMENUITEMS = 8;
        /// <summary>
        /// Three duplicate-code navigation buttons, each 16 px wide with a 5 px gap, take 63 px at
        /// the window's right edge.
        /// </summary>
        const int DupButtonOffset = 5;
        const int DupButtonSize = 16;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblIssueType;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblIssueMessage;

        /// <summary>
        /// These per-type colors are used as BorderColor in SetStandardControls and as the hover
        /// border in OnPaint, where a half-brightness copy forms the outer line.
        /// </summary>
        private Color Color_IssueLabel = Color.FromArgb(128, 128, 128);
        private Color Color_ErrorLabel = Color.FromArgb(205, 056, 059);
        private Color Color_WarningLabel = Color.FromArgb(220, 127, 0);
        private Color Color_HintLabel = Color.FromArgb(57, 94, 225);
        private Color Color_CodeSmellLabel = Color.FromArgb(0, 192, 8);
        private Color Color_CustomLabel = Color.FromArgb(115, 57, 255);
        private Color Color_DuplicateCodeLabel = Color.FromArgb(136, 6, 92);

        /// <summary>
        /// Lighter per-type shades, exposed through NarrowingColor.
        /// </summary>
        private Color Color_IssueContainerNarrowing = Color.FromArgb(201, 201, 201);
        private Color Color_ErrorContainerNarrowing = Color.FromArgb(246, 146, 146);
        private Color Color_WarningContainerNarrowing = Color.FromArgb(255, 196, 108);
        private Color Color_HintContainerNarrowing = Color.FromArgb(163, 183, 255);
        private Color Color_CodeSmellContainerNarrowing = Color.FromArgb(170, 255, 169);
        private Color Color_CustomContainerNarrowing = Color.FromArgb(199, 180, 255);
        private Color Color_DuplicateContainerNarrowing = Color.FromArgb(200, 80, 170);

        CodeIssue _Issue;
        /// <summary>
        /// Both start at 0 and only grow, through UpdateWindowWidth, UpdateWindowHeight and
        /// SetWindowWidthRequiredForDupButtons, until InitializeWindow turns them into Size.
        /// </summary>
        int _WindowWidth;
        int _WindowHeight;

        public DocumentBarIssueContainer(CodeIssue issue, TextView textView)
        {
            // _Issue must be set before InitializeControls, because SetStandardControls reads it
            // for the duplicate-code hover check.
            _Issue = issue;
            _TextView = textView;
            // Double buffering keeps the border drawn in OnPaint from flickering when the
            // container is invalidated on mouse enter or leave.
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            InitializeComponent();
            // Adds the controls and records the minimum size they need; this must come before the
            // size is applied.
            InitializeControls(issue);
            // Needs _SuppressTriangleLocation, which is set while the controls are created.
            SetWindowWidthRequiredForDupButtons();
            InitializeWindow();
            // Runs after InitializeWindow because the button position is computed from Width.
            AddDuplicateCodeNavButtons(issue);

            _SuppressionsHint = SuppressionsHint.Instance;
        }

        /// <summary>
        /// Reserves room for the triangle plus 14 px and the 63 px button strip; for example, a
        /// triangle at X 220 with default width 10 gives 220+10+14+63 = 307 px.
        /// </summary>
        private void SetWindowWidthRequiredForDupButtons()
        {
            int rightBorderX = _SuppressTriangleLocation.X + SuppressTriangle.DefaultSize.Width + INT_WindowRightMinimalOffset;
            int rightDupButtonX = DupButtonSize * 3 + DupButtonOffset * 3;
            int windowWidthMin = rightBorderX + rightDupButtonX;
            if (_WindowWidth < windowWidthMin)
                _WindowWidth = windowWidthMin;
        }

        private void AddDuplicateCodeNavButtons(CodeIssue issue)
        {
            // Only an issue whose message text is exactly "Duplicate code" gets navigation
            // buttons.
            if (issue.Message != "Duplicate code")
                return;

            // The buttons sit 2 px above the suppress triangle, in the same row as the message.
            int top = _SuppressTriangleLocation.Y - 2;
            int left = Width - DupButtonSize*3 - DupButtonOffset*3;
            var initialLocation = new Point(left, top);
            // The button index is passed by ref, so the factory can update the stored
            // _DupCodeButtonIndex.
            DuplicateCodeNavButtonFactory.AddButtons(this, issue, initialLocation, ref _DupCodeButtonIndex, true);
        }

        protected override void OnHintsAppearanceChanged(HintAppearance appearance)
        {
            base.OnHintsAppearanceChanged(appearance);
            lblIssueMessage.ForeColor = appearance.Messages.Foreground;
            lbDescription.ForeColor = appearance.Messages.Foreground;
        }

        protected override void Dispose(bool disposing)
        {
            // CleanUp runs whatever the disposing flag is, before the designer components and the
            // base are disposed.
            CleanUp();
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void CleanUp()
        {
            RemoveUnderline();

            if (_SuppressionsHint != null)
            {
                _SuppressionsHint.HideSupressionMenuIfNeeded();
                _SuppressionsHint = null;
            }

            // After this, _Issue is null, so NarrowingColor, GetBorderColor and ChangeViewPosition
            // cannot be used on a disposed container.
            _Issue = null;
            _TextView = null;

            // Stops any highlighting that hovering a duplicate-code message may have started.
            IssueHighlighter.Instance.Stop();
        }

        private FixLinkLabel AddFixLinkLabelControl(ContentProvider fixProvider, 
                                                    DevExpress.Refactor.Core.SubMenuItem subMenuItem,
                                                    CodeIssue issue,
                                                    int fixLabelYOffset)
        {
            // The provider and sub-item may both be null; SetFixLinkLabels does this when no fix
            // is available.
            FixLinkLabel fixLabel = new FixLinkLabel(this, fixProvider, subMenuItem, issue);
            fixLabel.Location = new Point(INT_FixLinkLabelLeftOffset + ((subMenuItem != null) ? 15 : 0), fixLabelYOffset);
            Controls.Add(fixLabel);

            // Widens the window minimum so the label's right edge plus 14 px fits.
            UpdateWindowWidth(fixLabel);

            // Add event handlers
            fixLabel.MouseHover += new EventHandler(DocumentBarIssueContainer_MouseHover);
            return fixLabel;
        }

        /// <summary>
        /// Reads at most the first two lines of the issue range's text. ReadLine drops the line
        /// terminators and returns null past the end, so "a\nb\nc" gives "ab" and a one-line range
        /// gives just that line.
        /// </summary>
        private string GetCodeViewCode(TextDocument doc, CodeIssue issue)
        {
            string result = String.Empty;
            if (doc == null || issue == null)
                return result;

            using (System.IO.StringReader reader = new System.IO.StringReader(doc.GetText(issue.Range)))
            {
                result += reader.ReadLine();
                result += reader.ReadLine();
                if (CodeRush.StrUtil.EndsWithLineTerminator(result))
                    result = CodeRush.StrUtil.RemoveLastLineTerminator(result);
            }      

            return result;
        }

        /// <summary>
        /// Standard controls must come first, because the fix labels are stacked below
        /// codeView.Bottom, and SetStandardControls moves and resizes codeView.
        /// </summary>
        private void InitializeControls(CodeIssue issue)
        {
            SetStandardControls(issue);
            SetFixLinkLabels(issue);
        }

        #region Component Designer generated code
        private System.Windows.Forms.ToolTip toolTip;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lblIssueType = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.lblIssueMessage = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.lbDescription = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.codeView = new DevExpress.CodeRush.UserControls.CodeView();
            ((System.ComponentModel.ISupportInitialize)(this.codeView)).BeginInit();
            this.SuspendLayout();
            // 
            // lblIssueType
            // 
            this.lblIssueType.Appearance.Font = new System.Drawing.Font("Arial Black", 12F, System.Drawing.FontStyle.Bold);
            this.lblIssueType.Appearance.ForeColor = System.Drawing.SystemColors.InfoText;
            this.lblIssueType.AutoSizeMode = DevExpress.ZenmeRix.Controls.XtraEditors.LabelAutoSizeMode.Vertical;
            this.lblIssueType.Location = new System.Drawing.Point(5, 5);
            this.lblIssueType.Name = "lblIssueType";
            this.lblIssueType.Size = new System.Drawing.Size(53, 23);
            this.lblIssueType.TabIndex = 0;
            this.lblIssueType.Text = "Icon";
            this.lblIssueType.Click += new System.EventHandler(this.DocumentBarIssueContainer_Click);
            this.lblIssueType.Paint += new System.Windows.Forms.PaintEventHandler(this.lblIssueType_Paint);
            this.lblIssueType.MouseHover += new System.EventHandler(this.DocumentBarIssueContainer_MouseHover);
            // 
            // lblIssueMessage
            // 
            this.lblIssueMessage.Appearance.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblIssueMessage.Appearance.ForeColor = System.Drawing.SystemColors.InfoText;
            this.lblIssueMessage.AutoSizeMode = DevExpress.ZenmeRix.Controls.XtraEditors.LabelAutoSizeMode.Both;
            this.lblIssueMessage.Location = new System.Drawing.Point(61, 8);
            this.lblIssueMessage.Name = "lblIssueMessage";
            this.lblIssueMessage.Size = new System.Drawing.Size(155, 15);
            this.lblIssueMessage.TabIndex = 1;
            this.lblIssueMessage.Text = "Issue message goes here...";
            this.lblIssueMessage.Click += new System.EventHandler(this.DocumentBarIssueContainer_Click);
            this.lblIssueMessage.MouseHover += new System.EventHandler(this.DocumentBarIssueContainer_MouseHover);
            // 
            // toolTip
            // 
            this.toolTip.ShowAlways = true;
            // 
            // lbDescription
            // 
            this.lbDescription.Appearance.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lbDescription.Appearance.ForeColor = System.Drawing.SystemColors.InfoText;
            this.lbDescription.AutoSizeMode = DevExpress.ZenmeRix.Controls.XtraEditors.LabelAutoSizeMode.Both;
            this.lbDescription.Location = new System.Drawing.Point(7, 34);
            this.lbDescription.Name = "lbDescription";
            this.lbDescription.Size = new System.Drawing.Size(163, 15);
            this.lbDescription.TabIndex = 5;
            this.lbDescription.Text = "Issue description goes here...";
            this.lbDescription.Visible = false;
            // 
            // codeView
            // 
            this.codeView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.codeView.AutoSize = true;
            this.codeView.BorderColor = System.Drawing.Color.Empty;
            this.codeView.LanguageID = "CSharp";
            this.codeView.LeftPixel = 0;
            this.codeView.Location = new System.Drawing.Point(7, 56);
            this.codeView.Name = "codeView";
            this.codeView.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.codeView.Size = new System.Drawing.Size(232, 20);
            this.codeView.TabIndex = 4;
            this.codeView.TabStop = false;
            this.codeView.TextChangeEffect = DevExpress.CodeRush.UserControls.TextChangeEffect.None;
            this.codeView.TopLine = 0;
            this.codeView.TransitionTime = 900;
            // 
            // DocumentBarIssueContainer
            // 
            this.ClientSize = new System.Drawing.Size(247, 115);
            this.Controls.Add(this.lbDescription);
            this.Controls.Add(this.codeView);
            this.Controls.Add(this.lblIssueMessage);
            this.Controls.Add(this.lblIssueType);
            this.Name = "DocumentBarIssueContainer";
            this.Click += new System.EventHandler(this.DocumentBarIssueContainer_Click);
            this.MouseEnter += new System.EventHandler(this.DocumentBarIssueContainer_MouseEnter);
            this.MouseLeave += new System.EventHandler(this.DocumentBarIssueContainer_MouseLeave);
            this.MouseHover += new System.EventHandler(this.DocumentBarIssueContainer_MouseHover);
            ((System.ComponentModel.ISupportInitialize)(this.codeView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private void InitializeWindow()
        {
            // With TopLevel off, the form is shown inside another window instead of as its own
            // top-level window.
            TopLevel = false;
            Visible = true;
            IsDragableByMouse = false;
            Size = new Size(_WindowWidth, _WindowHeight);
            // Leaves equal margins on both sides; with Left at 7, the code view is Width - 14
            // wide.
            codeView.Width = Width - codeView.Left * 2;
        }

        /// <summary>
        /// The shared smart tag context is refreshed for the range even when fixProvider is null.
        /// True is returned only when the provider reports Available.
        /// </summary>
        private bool IsAvailable(ContentProvider fixProvider, DevExpress.CodeRush.StructuralParser.SourceRange issueRange)
        {
            SmartTagContext ctx = GetSmartTagContext(issueRange);
            return fixProvider != null && fixProvider.GetAvailability(ctx) == RefactoringAvailability.Available;
        }

        /// <summary>
        /// Gets the pixel size of the label text in the label's own font, falling back to
        /// PreferredSize if no Graphics is available.
        /// </summary>
        private Size MeasureString(DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl control)
        {
            if (control == null)
                return Size.Empty;

            // The Graphics object from CreateGraphics is disposed after measuring.
            using (Graphics g = control.CreateGraphics())
                return (g != null) ? g.MeasureString(control.Text, control.Font).ToSize() : control.PreferredSize;
        }

        /// <summary>
        /// Stacks one label per available fix, each followed by its sub-items, starting 3 px below
        /// the code view. With codeView.Bottom at 76 and 15 px labels, they sit at 79, 94, 109 and
        /// so on, since the middle offset is 0.
        /// </summary>
        private void SetFixLinkLabels(CodeIssue issue)
        {
            bool foundAtLeastOneFix = false;
            int fixLabelYOffset = codeView.Bottom + 3;
            FixLinkLabel lastFixLabel = null;
            
            var fixes = CodeRush.Content.GetFixesForIssue(issue.Message);
            if (fixes == null)
                return;

            foreach (ContentProvider fix in fixes)
            {
                // Fixes that are not available for this issue's range get no label, and their
                // sub-items are skipped too.
                if (!IsAvailable(fix, issue.Range))
                    continue;
                
                foundAtLeastOneFix = true;
                lastFixLabel = AddFixLinkLabelControl(fix, null, issue, fixLabelYOffset);
                fixLabelYOffset += lastFixLabel.Height + INT_FixLinkLabelMiddleOffset;

                int submenuItemIndex = 0;
                if (fix.HasSubMenuItems)
                {
                    foreach (DevExpress.Refactor.Core.SubMenuItem subMenuItem in fix.GetSubMenuItems())
                    {
                        // The post-increment compares the old index, so items 0 to 7 get labels
                        // and the ninth item ends the loop.
                        if ((submenuItemIndex++) >= MAX_SUBMENUITEMS)
                            break;

                        lastFixLabel = AddFixLinkLabelControl(fix, subMenuItem, issue, fixLabelYOffset);
                        fixLabelYOffset += lastFixLabel.Height + INT_FixLinkLabelMiddleOffset;
                    }
                }
            }

            // When nothing is available, a single label with no provider is added, so there is
            // always a last label for the height calculation.
            if (!foundAtLeastOneFix)
                lastFixLabel = AddFixLinkLabelControl(null, null, issue, fixLabelYOffset);

            // Labels only stack downward, so the last one added is the lowest and sets the
            // required height.
            UpdateWindowHeight(lastFixLabel);
        }

        private void SetStandardControls(CodeIssue issue)
        {
            // Each issue type gets its own tooltip and border color. DeadCode and any unlisted
            // type share the gray issue color.
            switch (issue.Type)
            {
                case CodeIssueType.Error:
                    toolTip.SetToolTip(lblIssueType, "Error");
                    BorderColor = Color_ErrorLabel;
                    break;
                case CodeIssueType.Warning:
                    toolTip.SetToolTip(lblIssueType, "Warning");
                    BorderColor = Color_WarningLabel;
                    break;
                case CodeIssueType.Hint:
                    toolTip.SetToolTip(lblIssueType, "Code hint or suggestion");
                    BorderColor = Color_HintLabel;
                    break;
                case CodeIssueType.DeadCode:
                    toolTip.SetToolTip(lblIssueType, "Dead code or redundant code");
                    BorderColor = Color_IssueLabel;
                    break;
                case CodeIssueType.CodeSmell:
                    toolTip.SetToolTip(lblIssueType, "Code smell or questionable design practice");
                    BorderColor = Color_CodeSmellLabel;
                    break;
                case CodeIssueType.Custom:
                    toolTip.SetToolTip(lblIssueType, "Custom code issue");
                    BorderColor = Color_CustomLabel;
                    break;
                case CodeIssueType.DuplicateCode:
                    toolTip.SetToolTip(lblIssueType, "Duplicate code");
                    BorderColor = Color_DuplicateCodeLabel;
                    break;
                default:
                    toolTip.SetToolTip(lblIssueType, "Issue");
                    BorderColor = Color_IssueLabel;                   
                    break;
            }
            
            // The icon label's text is cleared and it becomes a 22 px square; lblIssueType_Paint
            // draws the actual icon.
            lblIssueType.Text = String.Empty;
            lblIssueType.Size = new Size(INT_IconSize, INT_IconSize);
            
            lblIssueMessage.Text = issue.Message;
            CodeIssueProvider provider = issue.Provider;
            if (provider != null)
                toolTip.SetToolTip(lblIssueMessage, provider.Description);

            // The message sits 4 px right of the icon and is sized to its measured text, so the
            // triangle placed after it follows the message's length.
            lblIssueMessage.Left = lblIssueType.Right + INT_LabelIssueMessageLeftOffset;
            lblIssueMessage.Size = MeasureString(lblIssueMessage);
            // Hover highlighting is wired only when the provider's name is exactly
            // "DuplicateCode".
            if (_Issue != null && _Issue.Provider != null && _Issue.Provider.ProviderName == "DuplicateCode")
            {
                lblIssueMessage.MouseHover += lblIssueMessage_MouseHover;
                lblIssueMessage.MouseLeave += lblIssueMessage_MouseLeave;
            }
            SuppressTriangle imgTriangle = new SuppressTriangle();
            // Placed 4 px after the message and centered on it vertically; a 15 px tall message at
            // top 8 with a 9 px triangle gives top 8 + 3 = 11.
            imgTriangle.Location = new Point(lblIssueMessage.Right + 4, lblIssueMessage.Top + (lblIssueMessage.Height - imgTriangle.Height) / 2);
            imgTriangle.Click += new EventHandler(imgTriangle_Click);
            imgTriangle.Tag = issue;
            Controls.Add(imgTriangle);
            // Saved for SetWindowWidthRequiredForDupButtons and for the top of the duplicate-code
            // buttons.
            _SuppressTriangleLocation = imgTriangle.Location;

            UpdateWindowWidth(imgTriangle);

            // set issue's description
            bool hasDescription = !String.IsNullOrEmpty(issue.Description);
            lbDescription.Visible = hasDescription;
            lbDescription.Text = issue.Description;
            // Without a description, the code view moves up into the description's slot (top 34
            // instead of 56).
            codeView.Top = (hasDescription) ? codeView.Top : lbDescription.Top;

            
            // The TextView property falls back to the active view when the constructor was given
            // null.
            TextDocument doc = TextView.TextDocument;
            if (doc != null)
            {
                string code = GetCodeViewCode(doc, issue);
                string languageID = doc.Language;
                codeView.ShowCode(code, languageID);

                // Fits the code view's height to the code it shows, which sets where the fix
                // labels start.
                Size size = codeView.GetIdealSize();
                codeView.Height = size.Height;
            }
        }

        /// <summary>
        /// Raises the height minimum to the control's bottom plus 5 px; the minimum never shrinks,
        /// and a null control changes nothing.
        /// </summary>
        private void UpdateWindowHeight(Control control)
        {
            if (control == null)
                return;

            int minimalHeight = (control.Bottom + INT_WindowBottomMinimalOffset);
            if (_WindowHeight < minimalHeight)
                _WindowHeight = minimalHeight;
        }

        private void UpdateWindowWidth(Control control)
        {
            if (control == null)
                return;

            // For example, a label at Left 61 that is 155 px wide needs 61 + 155 + 14 = 230 px.
            int minimalWidth = control.Left + control.Width + INT_WindowRightMinimalOffset;
            if (_WindowWidth < minimalWidth)
                _WindowWidth = minimalWidth;
        }
        private TextView _TextView;
        /// <summary>
        /// Set lazily to the active text view when no view was given or it was cleared.
        /// </summary>
        private TextView TextView
        {
            get
            {
                if (_TextView == null)
                    _TextView = CodeRush.TextViews.Active;

                return _TextView;
            }
        }

        bool _HasMousePointer;
        public bool HasMousePointer
        {
            get { return _HasMousePointer; }
            set { _HasMousePointer = value; }
        }

        /// <summary>
        /// Returns the lighter companion of the border color for the issue's type; unlisted types
        /// fall back to the gray shade.
        /// </summary>
        public Color NarrowingColor
        {
            get
            {
                switch (_Issue.Type)
                {
                    case CodeIssueType.Custom:
                        return Color_CustomContainerNarrowing;
                    case CodeIssueType.Hint:
                        return Color_HintContainerNarrowing;
                    case CodeIssueType.Warning:
                        return Color_WarningContainerNarrowing;
                    case CodeIssueType.DeadCode:
                        return Color_IssueContainerNarrowing;
                    case CodeIssueType.Error:
                        return Color_ErrorContainerNarrowing;
                    case CodeIssueType.CodeSmell:
                        return Color_CodeSmellContainerNarrowing;
                    case CodeIssueType.DuplicateCode:
                        return Color_DuplicateContainerNarrowing;
                    default:
                        return Color_IssueContainerNarrowing;
                }
            }
        }

        /// <summary>
        /// Draws a closed rectangle outline from four separate lines between the given corner
        /// coordinates.
        /// </summary>
        private void DrawBorderLines(Graphics g, Pen pen, int left, int top, int right, int bottom)
        {
            g.DrawLine(pen, new Point(left, top), new Point(right, top));
            g.DrawLine(pen, new Point(right, top), new Point(right, bottom));
            g.DrawLine(pen, new Point(left, bottom), new Point(right, bottom));
            g.DrawLine(pen, new Point(left, bottom), new Point(left, top));
        }

        /// <summary>
        /// Makes sure the editor paint handler is added only once and removed only when it was
        /// added.
        /// </summary>
        private bool _HandlingEditorPaint;
        private void DrawUnderline()
        {
            if (!_HandlingEditorPaint)
            {
                _HandlingEditorPaint = true;                
                EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);                
                InvalidateRange();
            }
        }

        /// <summary>
        /// Picks the same per-type color as SetStandardControls. The darker variant halves each
        /// channel with integer division, so the error color (205, 56, 59) becomes (102, 28, 29).
        /// </summary>
        private Color GetBorderColor(bool makeDarker)
        {
            Color labelColor;
            switch( _Issue.Type)
            {
                case CodeIssueType.Custom:
                    labelColor = Color_CustomLabel;
                    break;
                case CodeIssueType.Hint:
                    labelColor = Color_HintLabel;
                    break;
                case CodeIssueType.Warning:
                    labelColor = Color_WarningLabel;
                    break;
                case CodeIssueType.DeadCode:
                    labelColor = Color_IssueLabel;
                    break;
                case CodeIssueType.Error:
                    labelColor = Color_ErrorLabel;
                    break;
                case CodeIssueType.CodeSmell:
                    labelColor = Color_CodeSmellLabel;
                    break;
                case CodeIssueType.DuplicateCode:
                    labelColor = Color_DuplicateCodeLabel;
                    break;
                default:
                    labelColor = Color_IssueLabel;
                    break;
            }

            if (makeDarker)
            {
                byte red = labelColor.R;
                byte green = labelColor.G;
                byte blue = labelColor.B;
                labelColor = Color.FromArgb(red/2, green/2, blue/2);
            }

            return labelColor;
        }

        private void InvalidateRange()
        {
            int spaceWidth = TextView.SpaceWidth;
            int lineHeight = TextView.LineHeight;
        }

        private void RemoveUnderline()
        {
            if (_HandlingEditorPaint)
            {
                _HandlingEditorPaint = false;
                EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
                InvalidateRange();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // The border is drawn only while the mouse is over the container: a dark 1 px outline
            // at the edge and the full-color one 1 px inside it.
            if (_HasMousePointer)
            {
                Graphics g = e.Graphics;
                using (Pen blackPen = new Pen(GetBorderColor(true)))
                {
                    int bottom = Height - 1;
                    int right = Width - 1;
                    const int left = 0;
                    const int top = 0;
                    DrawBorderLines(g, blackPen, left, top, right, bottom);
                }
                using (Pen coloredPen = new Pen(GetBorderColor(false)))
                {
                    int bottom = Height - 2;
                    int right = Width - 2;
                    const int left = 1;
                    const int top = 1;
                    DrawBorderLines(g, coloredPen, left, top, right, bottom);
                }
            }
        }

        /// <summary>
        /// Lets outside code run the same mouse-leave handling; the handler still checks where the
        /// cursor is before clearing the hover state.
        /// </summary>
        public void RaiseMouseLeave()
        {
            OnMouseLeave(new EventArgs());
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            RepositionControls();
        }

        /// <summary>
        /// Keeps the duplicate-code buttons anchored to the right edge after a resize; multiplier 1
        /// puts a button at Width - 21, and multiplier 3 at Width - 63.
        /// </summary>
        private void RepositionControls()
        {
            foreach (object obj in Controls)
            {
                var btn = obj as DuplicateCodeNavButton;
                if (btn != null)
                {
                    int multiplier = btn.GetMiltiplierPosition();
                    btn.Left = Width - DupButtonSize * multiplier - DupButtonOffset * multiplier;
                }
            }
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            // Closing the container also hides the suppression menu and forces the zoom window to
            // close.
            _SuppressionsHint.HideSupressionMenuIfNeeded();
            DocumentBarZoomWindow.HideWindow(CloseHintMode.ForceClosing);            
        }

        #region Events
        Point _SuppressTriangleLocation;
        SuppressionsHint _SuppressionsHint;

        private void DocumentBarIssueContainer_MouseEnter(object sender, EventArgs e)
        {
            _HasMousePointer = true;
            // The owner repaints all containers so that another container still drawn as hovered
            // can update its border.
            DocumentBarZoomWindow owner = Owner as DocumentBarZoomWindow;
            if (owner != null)
                owner.InvalidateContainers();

            Invalidate();
        }

        private void DocumentBarIssueContainer_MouseHover(object sender, EventArgs e)
        {
            ChangeViewPosition(false);
        }

        private void DocumentBarIssueContainer_MouseLeave(object sender, EventArgs e)
        {
            // MouseLeave also fires when the pointer moves onto a child label. The hover state is
            // cleared only when the cursor is really outside, and the edges themselves count as
            // outside.
            Point pt = PointToClient(Cursor.Position);
            if (pt.X <= 0 || pt.X >= Width || pt.Y <= 0 || pt.Y >= Height)
            {  
                _HasMousePointer = false;
                Invalidate();
                RemoveUnderline();
            }
        }

        private void DocumentBarIssueContainer_Click(object sender, EventArgs e)
        {
            // Hides the suppression menu, then moves the caret to the issue.
            _SuppressionsHint.HideSupressionMenuIfNeeded();
            ChangeViewPosition(true);
        }

        private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea)
        {
        }

        private void lblIssueType_Paint(object sender, PaintEventArgs e)
        {
            // The icon is drawn in a fixed 22 px square that matches the label size set in
            // SetStandardControls.
            Rectangle bounds = new Rectangle(0,0,INT_IconSize,INT_IconSize);
            CodeRush.Issues.DrawIcon(e.Graphics, bounds, _Issue.Type);
        }

        private bool RangeIsVisible(DevExpress.CodeRush.StructuralParser.SourceRange range)
        {
            // The range counts as visible only when both its start and its end are on screen.
            return TextView.LineOffsetIsVisible(range.Start) && TextView.LineOffsetIsVisible(range.End);
        }

        /// <summary>
        /// Scrolls an off-screen issue into view and centers its first line, flagging the zoom
        /// window to restore the old view later. A click clears that flag so the new position stays
        /// and moves the caret; a hover draws the underline instead.
        /// </summary>
        private void ChangeViewPosition(bool moveCaret)
        {
            DevExpress.CodeRush.StructuralParser.SourceRange range = _Issue.Range;
            if (!RangeIsVisible(range))
            {
                DocumentBarZoomWindow.ShouldRestoreViewPosition = true;
                TextView.MakeVisible(range);
                TextView.CenterLine(range.Start.Line);
            }

            if (moveCaret)
            {
                DocumentBarZoomWindow.ShouldRestoreViewPosition = false;
                TextView.Caret.MoveTo(range.Start);
            }
            else
            {
                DrawUnderline();
            }
        }
        #endregion



        /// <summary>
        /// Refreshes the shared code-fix context for the range and returns it, so each call
        /// replaces the context from the last one.
        /// </summary>
        public SmartTagContext GetSmartTagContext(DevExpress.CodeRush.StructuralParser.SourceRange issueRange)
        {
            CodeRush.SmartTags.UpdateCodeFixContext(TextView, issueRange.Start, issueRange);
            return CodeRush.SmartTags.CodeFixContext;
        }

        private void imgTriangle_Click(object sender, EventArgs e)
        {
            // Opens the suppression menu at the triangle that was clicked, for this container's
            // issue.
            _SuppressionsHint.Show(sender as Control, _Issue);
        }

        private void lblIssueMessage_MouseLeave(object sender, EventArgs e)
        {
            IssueHighlighter.Instance.Stop();
        }

        private void lblIssueMessage_MouseHover(object sender, EventArgs e)
        {
            // Starts highlighting only when this issue is not already the active one, so repeated
            // hover events do not restart it.
            if(_Issue != null && IssueHighlighter.Instance.ActiveIssue != _Issue)
            {
                IssueHighlighter.Instance.Start(_Issue);
            }
        }
        #region Fields
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lbDescription;
        private DevExpress.CodeRush.UserControls.CodeView codeView;
        #endregion

        /// <summary>
        /// Passed by ref to the duplicate-code button factory when the buttons are added.
        /// </summary>
        int _DupCodeButtonIndex;
    }
}
