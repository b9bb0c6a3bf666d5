/*
 * A hint window that previews a declaration's code under a caption header holding the
 * declaration's name, its file path or assembly name, and its icon. The constructor stores the
 * declaration and source range and computes the caption and code text up front. ShowHint then
 * creates the controls, loads the code into the code view, sizes the window and places it above
 * the range on screen. Because InitializeComponent runs only from ShowHint, the panels and code
 * view do not exist until ShowHint is called. A click on the header or the code raises Navigate,
 * and the timer tick shows the hint once.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.UserControls;
using DevExpress.CodeRush.Diagnostics.UserInterface;
using DevExpress.CodeRush.Diagnostics;


namespace CR_ClickIdentifer
{
    public partial class DeclarationViewHint : MessageHintBase
    {
        /// <summary>
        /// Caps the number of lines RemoveExtraLines keeps; GetSize also adds this value as pixel
        /// padding to the caption width.
        /// </summary>
        const int INT_MaxNodesCountForCodePreview = 10;

        const int HintMaxWidth = 400;
        /// <summary>
        /// GetSize caps the code area's height, in pixels, at this value.
        /// </summary>
        const int HintMaxHeight = 400;
        /// <summary>
        /// The icon is drawn 5 pixels in from the header's top-left corner, and the caption is
        /// shifted right by IconSize plus IconOffset when an icon exists.
        /// </summary>
        const int IconOffset = 5;
        const int IconSize = 16;
        const int BaseLineLenght = 50;

        Color HintBorderColor = Color.FromArgb(205, 205, 175);
        Color HintCaptionColor = Color.FromArgb(111, 107, 71);     

        SourceRange _Range;
        IElement _Declaration;

        public DeclarationViewHint(IElement declaration, SourceRange range)
        {
            // A null declaration or an empty range leaves every field unset, so _DeclarationCode
            // stays null and ForceShowHint later shows nothing.
            if (declaration == null || range.IsEmpty)
                return;

            try
            {
                _Declaration = declaration;
                _Range = range;
                _DeclarationMessage = GetHintCaption();
                BuildDeclarationCode(ref _DeclarationCode);
            }
            catch
            { }
        }

        private string RemoveExtraLines(string declarationCode)
        {
            if (string.IsNullOrEmpty(declarationCode))
                return declarationCode;

            var lines = declarationCode.Split(new string[] { "\r\n" }, System.StringSplitOptions.None);
            if (lines == null)
                return declarationCode;

            string newDeclarationCode = string.Empty;
            // Example: with 12 lines, the first 10 are kept, each followed by CRLF, and "..." is
            // appended; with exactly 11 lines the last line is appended instead, so all 11 show.
            // Text of 10 lines or fewer is returned unchanged.
            if (lines.Length > INT_MaxNodesCountForCodePreview)
            {
                // remove declarion code extra lines
                for (int i = 0; i < INT_MaxNodesCountForCodePreview; i++)
                    newDeclarationCode += lines[i] + "\r\n";

                if (lines.Length - 1 == INT_MaxNodesCountForCodePreview)
                    newDeclarationCode += lines[lines.Length - 1];
                else
                    newDeclarationCode += "...";
            }
            else
                newDeclarationCode = declarationCode;

            return newDeclarationCode;
        }

        /// <summary>
        /// Builds a header docked at the top and 25 pixels tall (HintXOffset), a body filling the
        /// rest that hosts the code view, and a timer with a one-second interval.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.pnlHeader = new System.Windows.Forms.Panel();
            this.pnlBody = new System.Windows.Forms.Panel();
            this._CodeView = new HintCodeView();
            this.tmrShowDelay = new System.Windows.Forms.Timer(this.components);
            this.pnlBody.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._CodeView)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlHeader
            // 
            this.pnlHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlHeader.Location = new System.Drawing.Point(0, 0);
            this.pnlHeader.Name = "pnlHeader";
            this.pnlHeader.Size = new System.Drawing.Size(668, HintXOffset);
            this.pnlHeader.TabIndex = 0;
            this.pnlHeader.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlHeader_Paint);
            this.pnlHeader.MouseClick += new MouseEventHandler(ehMouseClick);
            // 
            // pnlBody
            // 
            this.pnlBody.Controls.Add(this._CodeView);
            this.pnlBody.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlBody.Location = new System.Drawing.Point(0, HintXOffset);
            this.pnlBody.Name = "pnlBody";
            this.pnlBody.Size = new System.Drawing.Size(668, 29);
            this.pnlBody.TabIndex = 1;
            // 
            // _CodeView
            // 
            this._CodeView.BorderColor = System.Drawing.Color.Empty;
            this._CodeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this._CodeView.DrawEllipses = false;
            this._CodeView.LanguageID = null;
            this._CodeView.LeftPixel = 0;
            this._CodeView.Location = new System.Drawing.Point(0, 0);
            this._CodeView.Name = "_CodeView";
            this._CodeView.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this._CodeView.Size = new System.Drawing.Size(668, 29);
            this._CodeView.TabIndex = 0;
            this._CodeView.TextChangeEffect = DevExpress.CodeRush.UserControls.TextChangeEffect.None;
            this._CodeView.TopLine = 0;
            this._CodeView.TransitionTime = 900;
            this._CodeView.MouseClick += new MouseEventHandler(ehMouseClick);
            // 
            // tmrShowDelay
            // 
            this.tmrShowDelay.Interval = 1000;
            this.tmrShowDelay.Tick += new System.EventHandler(this.tmrShowDelay_Tick);
            // 
            // DeclarationViewHint
            // 
            this.ClientSize = new System.Drawing.Size(668, 54);
            this.Controls.Add(this.pnlBody);
            this.Controls.Add(this.pnlHeader);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
            this.HasShadow = true;
            this.Name = "DeclarationViewHint";
            this.pnlBody.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._CodeView)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Runs after InitializeComponent and overrides its settings: it turns scrollbars off, sets
        /// the border color, then loads the stored code text in the active language.
        /// </summary>
        private void InitializeCodeView()
        {
            _CodeView.Parent = pnlBody;
            _CodeView.Dock = DockStyle.Fill;
            _CodeView.ScrollBars = ScrollBars.None;
            _CodeView.BorderColor = HintBorderColor;
            _CodeView.ShowCode(_DeclarationCode, CodeRush.Language.Active);

            pnlBody.Controls.Add(_CodeView);
        }

        private void DrawBorder(System.Drawing.Graphics g)
        {
            using (Pen pen = new Pen(HintBorderColor))
            {
                // The right and bottom edges sit at Width-1 and Height-1 so the lines stay inside
                // the panel.
                int ptRightX = pnlHeader.Width - 1;
                int ptRightY = pnlHeader.Height - 1;
                g.DrawLine(pen, 0, 0, ptRightX, 0);
                g.DrawLine(pen, ptRightX, 0, ptRightX, ptRightY);
                g.DrawLine(pen, 0, ptRightY, 0, ptRightY);
                g.DrawLine(pen, 0, 0, 0, ptRightY);
            }
        }

        private void DrawCaption(PaintEventArgs e)
        {
            string caption = _DeclarationMessage;
            using (Brush brushCaption = new SolidBrush(HintCaptionColor))
            {
                StringFormat stringFormatCaption = new StringFormat();
                stringFormatCaption.Trimming = StringTrimming.None;
                stringFormatCaption.Alignment = StringAlignment.Near;
                stringFormatCaption.LineAlignment = StringAlignment.Center;

                // The caption rectangle starts after the icon: 2+16+5 = 23 pixels when an icon
                // exists, otherwise 2.
                int captionXOffset = GetCaptionXOffset();
                Rectangle rectCaption = pnlHeader.Bounds;
                rectCaption.X = captionXOffset;
                rectCaption.Width = rectCaption.Width - captionXOffset;

                e.Graphics.DrawString(caption, this.Font, brushCaption, rectCaption, stringFormatCaption);
                stringFormatCaption.Dispose();
            }
        }

        private void DrawIcon(System.Drawing.Graphics g)
        {
            Rectangle rectIcon = new Rectangle(IconOffset, IconOffset, IconSize, IconSize);

            // The icon is looked up by the declaration's image index; a missing image skips
            // drawing.
            Image icoFile = CodeRush.Resources.SourceModelImages.Images[_Declaration.ImageIndex];
            if (icoFile == null)
                return;

            g.DrawImage(icoFile, rectIcon);
        }

        private int GetCaptionXOffset()
        {
            int captionXOffset = 2;
            if (CodeRush.Resources.SourceModelImages.Images[_Declaration.ImageIndex] != null)
                captionXOffset += IconSize + IconOffset;

            return captionXOffset;
        }

        string _DeclarationCode;
        string _DeclarationMessage;

        const int HintXOffset = 25;

        private string GetHintCaption()
        {
            try
            {
                string msg = string.Empty;
                // For a declaration from a referenced assembly, the caption is its name followed
                // by " - AssemblyName". Otherwise the full path of its first file is appended
                // directly after the name. Any exception yields an empty caption.
                if (_Declaration.InReferencedAssembly)
                    msg += string.Format(" - {0}", _Declaration.AssemblyModel.Assembly.Name);
                else
                    if (_Declaration.Files != null && _Declaration.Files.Count > 0)
                        msg += _Declaration.Files[0].FullName;

                return _Declaration.Name + msg;
            }
            catch
            {
                return string.Empty;
            }
        }

        private Point GetLocation(bool placeRight)
        {
            Point ptStart = CodeRush.TextViews.Active.ToScreenPoint(CodeRush.TextViews.Active.GetPoint(_Range.Start));
            Point ptEnd = CodeRush.TextViews.Active.ToScreenPoint(CodeRush.TextViews.Active.GetPoint(_Range.End));

            // Moves the window up by its own height so its bottom edge meets the top of the
            // range's first character, clamping to 0 at the top of the screen.
            ptStart.Y = ptStart.Y - Size.Height;
            if (ptStart.Y < 0)
                ptStart.Y = 0;

            return ptStart;
        }

        private Size GetSize()
        {
            if (_CodeView == null)
                return Size.Empty;

            Size sizeCode = _CodeView.GetIdealSize();

            int width = sizeCode.Width;
            int height = sizeCode.Height;

            // When the ideal height exceeds 400 pixels, it is cut down to a whole number of lines
            // and the code view is told to draw ellipses. Example: with a line height of 15,
            // 400/15 = 26 lines, so the height is 390.
            if (height > HintMaxHeight)
            {
                height = HintMaxHeight;
 
                int lineHeight = _CodeView.LineHeight;
                int linesNum = height / lineHeight;
                height = lineHeight * linesNum;

                _CodeView.DrawEllipses = true;
            }

            // The header height is added so the code area keeps its computed height.
            height = height + pnlHeader.Height;

            using (Graphics g = CreateGraphics())
            {
                string msg = _DeclarationMessage;
                SizeF sizeMsgString = g.MeasureString(msg, Font);

                // Widens the window so the caption fits: the measured text width plus the caption
                // offset plus 10.
                int minWidth = (int)(sizeMsgString.Width + GetCaptionXOffset() + INT_MaxNodesCountForCodePreview);
                if (width < minWidth)
                    width = minWidth;
            }

            return new Size(width, height);
        }

        private void ForceShowHint()
        {
            // With no code text the hint stays hidden.
            if (string.IsNullOrEmpty(_DeclarationCode))
                return;

            // Size is set before Location because GetLocation reads Size.Height.
            Size = GetSize();
            Location = GetLocation(false);
            Show();
        }

        #region Controls

        private System.Windows.Forms.Panel pnlHeader;
        private System.Windows.Forms.Panel pnlBody;
        private System.Windows.Forms.Timer tmrShowDelay;
        private System.ComponentModel.IContainer components;
        private HintCodeView _CodeView;

        #endregion

        #region Public Methods

        public void ShowHint()
        {
            // The option is checked before any control is created, so with hints off no controls
            // exist.
            if (!ClickWordOptions.ShowHint)
                return;

            InitializeComponent();
            InitializeCodeView();

            ForceShowHint();
        }

        public void HideHint()
        {
            this.Hide();
        }

        #endregion

        #region Events

        /// <summary>
        /// Exceptions thrown by Navigate handlers are logged rather than passed back to the mouse
        /// click handler.
        /// </summary>
        private void OnExecuteNavigation()
        {
            try
            {
                if (Navigate != null)
                    Navigate(this, System.EventArgs.Empty);
            }
            catch (Exception ex)
            {
                DevExpress.CodeRush.Diagnostics.UserInterface.Log.SendException(ex);
            }
        }

        public event EventHandler Navigate;

        #endregion

        #region Paint

        private void pnlHeader_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;

            DrawCaption(e);
            DrawBorder(g);
            DrawIcon(g);
        }

        #endregion

        #region Timer Events
        
        private void tmrShowDelay_Tick(object sender, EventArgs e)
        {
            // Stopping the timer first makes each Start produce a single show.
            tmrShowDelay.Stop();
            ForceShowHint();
        }
        #endregion

        #region Mouse Events
        /// <summary>
        /// Shared by clicks on the header and on the code view.
        /// </summary>
        private void ehMouseClick(object sender, MouseEventArgs e)
        {
            OnExecuteNavigation();
        }

        #endregion

    }
}
