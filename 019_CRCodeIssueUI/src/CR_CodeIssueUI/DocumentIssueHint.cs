/*
 * Builds and shows a borderless hint window that previews the source text of one code issue or
 * code smell beneath a caption made of its type and message. The constructor copies the issue's
 * text from the active document. ShowHint then builds the controls, loads that text into the code
 * view, sizes the window from the code view's ideal size and the caption width, and places it
 * relative to a given point or the mouse cursor. The header panel's Paint handler draws the
 * caption, border and icon on each repaint.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StaticAnalysisTools;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.UserControls;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace CR_CodeIssueUI {
    public class DocumentIssueHint : MessageHintBase, ICodeIssueHint {
        /// <summary>
        /// Limits in pixels on the hint's width and on the code area's height; GetSize clamps to
        /// them, though a long caption can still widen the window past HintMaxWidth.
        /// </summary>
        const int HintMaxWidth = 400;
        const int HintMaxHeight = 200;
        /// <summary>
        /// IconOffset is the header icon's left margin and IconSize its square size;
        /// GetCaptionXOffset adds both so the caption starts after the icon.
        /// </summary>
        const int IconOffset = 5;
        const int IconSize = 16;
        /// <summary>
        /// Horizontal gap between the hint's right edge and the mouse cursor, used only when no
        /// display point is given.
        /// </summary>
        const int HintXOffset = 25;
        CodeIssueType _IssueType;
        string _IssueCode;
        string _IssueMessage;
        /// <summary>
        /// Light-theme colours; in a dark theme the border and caption use the hint appearance's
        /// message colours instead.
        /// </summary>
        Color HintBorderColor = Color.FromArgb(205, 205, 175);
        Color HintCaptionColor = Color.FromArgb(111, 107, 71);
        /// <summary>
        /// An empty point (0,0) makes GetLocation fall back to the cursor position.
        /// </summary>
        Point _DisplayPoint;
        Panel pnlHeader;
        Panel pnlBody;
        HintCodeView _CodeView;

        /// <summary>
        /// If the issue, the active view or its document is missing, the constructor returns early
        /// and leaves _IssueCode null, so ShowHint later shows nothing.
        /// </summary>
        public DocumentIssueHint(Point point, BaseCodeIssue issue) {
            if (issue == null)
                return;
            _DisplayPoint = point;
            TextView view = CodeRush.TextViews.Active;
            if (view == null)
                return;
            TextDocument document = view.TextDocument;
            if (document == null)
                return;
            // Type and message come from either a CodeIssue or a CodeSmell; any other issue kind
            // keeps the default type and a null message.
            CodeIssue codeIssue = issue as CodeIssue;
            if (codeIssue != null) {
                _IssueType = codeIssue.Type;
                _IssueMessage = codeIssue.Message;
            } else {
                CodeSmell codeSmell = issue as CodeSmell;
                if (codeSmell != null) {
                    _IssueType = codeSmell.Type;
                    _IssueMessage = codeSmell.Message;
                }
            }
            // A CodeIssue's non-empty highlight range is preferred over the issue's full range.
            SourceRange issueRange = issue is CodeIssue && !((CodeIssue)issue).HighlightRange.IsEmpty
                                         ? ((CodeIssue)issue).HighlightRange
                                         : issue.Range;
            _IssueCode = document.GetText(issueRange);
            // Every doubled tab and every run of four spaces is removed anywhere in the text, not
            // only at line starts; for example, eight spaces before "x = 1;" leave just "x = 1;",
            // while a single tab stays.
            try {
                string trim = "\t\t";
                _IssueCode = _IssueCode.Replace(trim, string.Empty);
                trim = "    ";
                _IssueCode = _IssueCode.Replace(trim, string.Empty);
            } catch {
            }
        }

        void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DocumentIssueHint));
            pnlHeader = new Panel();
            pnlBody = new Panel();
            _CodeView = new HintCodeView();
            pnlBody.SuspendLayout();
            ((ISupportInitialize) (_CodeView)).BeginInit();
            SuspendLayout();
            pnlHeader.Dock = DockStyle.Top;
            pnlHeader.Location = new Point(0, 0);
            pnlHeader.Name = "pnlHeader";
            pnlHeader.Size = new Size(HintMaxWidth, 25);
            pnlHeader.TabIndex = 0;
            pnlHeader.Paint += new PaintEventHandler(pnlHeader_Paint);
            pnlBody.Controls.Add(_CodeView);
            pnlBody.Dock = DockStyle.Fill;
            pnlBody.Location = new Point(0, 25);
            pnlBody.Name = "pnlBody";
            pnlBody.Size = new Size(HintMaxWidth, 171);
            pnlBody.TabIndex = 1;
            _CodeView.BorderColor = Color.Empty;
            _CodeView.Dock = DockStyle.Fill;
            _CodeView.DrawEllipses = false;
            _CodeView.EmphasisRange = SourceRange.Empty;
            _CodeView.LanguageID = null;
            _CodeView.LeftPixel = 0;
            _CodeView.Location = new Point(0, 0);
            _CodeView.Name = "_CodeView";
            _CodeView.ScrollBars = ScrollBars.Both;
            _CodeView.Size = new Size(HintMaxWidth, 171);
            _CodeView.TabIndex = 0;
            _CodeView.TextChangeEffect = TextChangeEffect.None;
            _CodeView.TopLine = 0;
            _CodeView.TransitionTime = 900;
            ClientSize = new Size(HintMaxWidth, 196);
            Controls.Add(pnlBody);
            Controls.Add(pnlHeader);
            FadeInTime = 300;
            Font = new Font("Microsoft Sans Serif", 10F);
            HasShadow = true;
            Name = "DocumentIssueHint";
            ShadowSize = 3;
            pnlBody.ResumeLayout(false);
            ((ISupportInitialize) (_CodeView)).EndInit();
            ResumeLayout(false);
        }

        /// <summary>
        /// Runs after InitializeComponent and replaces the designer's scroll bars with none and
        /// sets the border colour, then loads the issue text using the active language; it must
        /// come before GetSize, which measures the loaded text.
        /// </summary>
        void InitializeCodeView() {
            _CodeView.Parent = pnlBody;
            _CodeView.Dock = DockStyle.Fill;
            _CodeView.ScrollBars = ScrollBars.None;
            _CodeView.BorderColor = HintBorderColor;
            _CodeView.ShowCode(_IssueCode, CodeRush.Language.Active);
            pnlBody.Controls.Add(_CodeView);
        }

        /// <summary>
        /// Outlines the header panel with a one-pixel rectangle; right and bottom are Width-1 and
        /// Height-1 so every line stays inside the panel.
        /// </summary>
        void DrawBorder(Graphics g) {
            HintAppearance appearance = CodeRush.Hints.Appearance;
            using (Pen borderPen = new Pen(appearance.IsDarkThemeEnabled() ? appearance.Messages.Border : HintBorderColor)) {
                int right = pnlHeader.Width - 1;
                int bottom = pnlHeader.Height - 1;
                g.DrawLine(borderPen, 0, 0, right, 0);
                g.DrawLine(borderPen, right, 0, right, bottom);
                // This call draws the bottom edge of the header.
                g.DrawLine(borderPen, 0, bottom, right, bottom);
                g.DrawLine(borderPen, 0, 0, 0, bottom);
            }
        }

        void DrawCaption(PaintEventArgs e) {
            HintAppearance appearance = CodeRush.Hints.Appearance;
            var isDarkTheme = appearance.IsDarkThemeEnabled();
            string hintCaption = GetHintCaption();
            using (Brush captionBrush = new SolidBrush(isDarkTheme ? appearance.Messages.TitleText : HintCaptionColor)) {
                StringFormat format = new StringFormat();
                format.Trimming = StringTrimming.None;
                format.Alignment = StringAlignment.Near;
                format.LineAlignment = StringAlignment.Center;
                // The caption rectangle starts after the icon space and shrinks by the same
                // amount, so it does not run past the header's right edge.
                int xOffset = GetCaptionXOffset();
                Rectangle rect = pnlHeader.Bounds;
                rect.X = xOffset;
                rect.Width -= xOffset;
                e.Graphics.DrawString(hintCaption, Font, captionBrush, rect, format);
                format.Dispose();
            }
        }

        /// <summary>
        /// Returns 2 when the issue type has no icon, or 2+5+16 = 23 when an icon exists.
        /// </summary>
        int GetCaptionXOffset() {
            int xOffset = 2;
            if (IssueImages.ImageExists(_IssueType))
                xOffset += IconOffset + IconSize;
            return xOffset;
        }

        string GetHintCaption() {
            // The type is joined through its string form, followed by " - " and the message.
            return _IssueType + " - " + _IssueMessage;
        }

        /// <summary>
        /// By default the hint sits left of the cursor, with its right edge 25 pixels before it and
        /// the header vertically centred on it; a non-empty display point instead puts the right
        /// edge 2 pixels left of that point.
        /// </summary>
        Point GetLocation() {
            Size size = Size;
            Point location = Cursor.Position;
            location.Offset(-(size.Width + HintXOffset), -pnlHeader.Height / 2);
            if (!_DisplayPoint.IsEmpty) {
                location = _DisplayPoint;
                location.Offset(-size.Width - 2, -pnlHeader.Height / 2);
            }
            return location;
        }

        Size GetSize() {
            Size size = _CodeView.GetIdealSize();
            int rWidth = size.Width;
            int height = size.Height;
            if (rWidth > HintMaxWidth)
                rWidth = HintMaxWidth;
            // Overlong code is cut to whole lines and shown with ellipses: with an ideal height of
            // 250 and a line height of 15, the height becomes 200, then 13 lines of 15 = 195
            // pixels, and the header height is added after that.
            if (height > HintMaxHeight) {
                height = HintMaxHeight;
                int lineHeight = _CodeView.LineHeight;
                int cntLines = (height / lineHeight);
                height = lineHeight * cntLines;
                _CodeView.DrawEllipses = true;
            }
            height += pnlHeader.Height;
            using (Graphics g = CreateGraphics()) {
                string caption = GetHintCaption();
                SizeF captionSize = g.MeasureString(caption, Font);
                const int AdditionalCaptionPixels = 10;
                // The window is widened, even past HintMaxWidth, so the caption text, its icon
                // offset and 10 spare pixels all fit.
                int captionWidth = (int) captionSize.Width + GetCaptionXOffset() + AdditionalCaptionPixels;
                if (rWidth < captionWidth)
                    rWidth = captionWidth;
            }
            return new Size(rWidth, height);
        }

        /// <summary>
        /// The order matters: the controls must exist before the code is loaded, the code must be
        /// loaded before its ideal size is measured, and Size must be set before GetLocation reads
        /// it.
        /// </summary>
        public void ShowHint(TextView view) {
            if (String.IsNullOrEmpty(_IssueCode))
                return;
            InitializeComponent();
            InitializeCodeView();
            Size = GetSize();
            Location = GetLocation();
            Show();
        }

        /// <summary>
        /// Runs on every header repaint, and the icon is painted last, into the left margin that
        /// the caption leaves free.
        /// </summary>
        void pnlHeader_Paint(object sender, PaintEventArgs e) {
            Graphics g = e.Graphics;
            DrawCaption(e);
            DrawBorder(g);
            IssueImages.DrawHeaderIcon(g, _IssueType, IconSize, IconOffset);
        }

        void ICodeIssueHint.Close() {
            Close();
        }
    }
}
