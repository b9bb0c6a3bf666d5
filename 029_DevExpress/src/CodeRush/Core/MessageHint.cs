namespace DevExpress.CodeRush.Core
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// The big hint: a title, the hint's text, an optional drawn legend (HintSurface) and, when
    /// the hint has a user guide page, a link that opens it. BigHintServices shows it, and the
    /// hint managers of the plug-ins request it for their menus.
    /// </summary>
    public class MessageHint : MessageHintBase
    {
        const string STR_ShowUserGuide = "ShowUserGuide";
        const string STR_UserGuideLink = "Show the user guide";
        const int Spacing = 4;

        private string _Title = string.Empty;
        private string _MessageText = string.Empty;
        private string _UserGuidePage = string.Empty;
        private HintSurface _HintSurface;
        private Rectangle _TitleBounds;
        private Rectangle _TextBounds;
        private Rectangle _SurfaceBounds;
        private Rectangle _LinkBounds;

        /// <summary>
        /// A hint with the given content, laid out and placed with its top-left corner at the
        /// screen point; it is not shown yet.
        /// </summary>
        public static MessageHint Create(Point point, string title, string text)
        {
            return Create(point, title, text, null);
        }
        public static MessageHint Create(Point point, string title, string text, string page)
        {
            MessageHint hint = new MessageHint();
            hint.Title = title;
            hint.Text = text;
            hint.UserGuidePage = page;
            hint.BestLayout();
            hint.Location = point;
            return hint;
        }

        public MessageHint()
        {
            MaxWidth = 400;
        }

        Font TitleFont
        {
            get { return new Font(Font, FontStyle.Bold); }
        }
        Font LinkFont
        {
            get { return new Font(Font, FontStyle.Underline); }
        }
        bool HasLink
        {
            get { return !String.IsNullOrEmpty(_UserGuidePage); }
        }

        /// <summary>
        /// Stacks title, text, legend and link from the top, each wrapped at MaxWidth when it is
        /// above zero, and sizes the window around them.
        /// </summary>
        public override void BestLayout()
        {
            int maxWidth = MaxWidth > 0 ? MaxWidth : int.MaxValue;
            Size limit = new Size(maxWidth, 0);
            int top = Spacing;
            int width = 0;
            using (Graphics g = CreateGraphics())
            using (Font titleFont = TitleFont)
            using (Font linkFont = LinkFont)
            {
                _TitleBounds = Place(String.IsNullOrEmpty(_Title) ? Size.Empty : TextRenderer.MeasureText(g, _Title, titleFont, limit, TextFormatFlags.WordBreak), ref top, ref width);
                _TextBounds = Place(String.IsNullOrEmpty(_MessageText) ? Size.Empty : TextRenderer.MeasureText(g, _MessageText, Font, limit, TextFormatFlags.WordBreak), ref top, ref width);
                Size surfaceSize = Size.Empty;
                if (_HintSurface != null)
                {
                    _HintSurface.Layout(g);
                    surfaceSize = _HintSurface.Bounds.Size;
                }
                _SurfaceBounds = Place(surfaceSize, ref top, ref width);
                _LinkBounds = Place(HasLink ? TextRenderer.MeasureText(g, STR_UserGuideLink, linkFont) : Size.Empty, ref top, ref width);
            }
            Size = new Size(width + 2 * Spacing, top);
        }

        static Rectangle Place(Size size, ref int top, ref int width)
        {
            if (size.IsEmpty)
                return Rectangle.Empty;
            Rectangle bounds = new Rectangle(new Point(Spacing, top), size);
            top = bounds.Bottom + Spacing;
            width = Math.Max(width, size.Width);
            return bounds;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (Font titleFont = TitleFont)
                TextRenderer.DrawText(e.Graphics, _Title, titleFont, _TitleBounds, ForeColor, TextFormatFlags.WordBreak);
            TextRenderer.DrawText(e.Graphics, _MessageText, Font, _TextBounds, ForeColor, TextFormatFlags.WordBreak);
            if (_HintSurface != null && !_SurfaceBounds.IsEmpty)
            {
                Point origin = _HintSurface.Location;
                e.Graphics.TranslateTransform(_SurfaceBounds.X - origin.X, _SurfaceBounds.Y - origin.Y);
                _HintSurface.Render(e.Graphics);
                e.Graphics.ResetTransform();
            }
            if (HasLink)
                using (Font linkFont = LinkFont)
                    TextRenderer.DrawText(e.Graphics, STR_UserGuideLink, linkFont, _LinkBounds, SystemColors.HotTrack);
        }

        /// <summary>
        /// A click on the link opens the user guide at the hint's page and dismisses the hint.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (!HasLink || !_LinkBounds.Contains(e.Location) || !CodeRush.Initialized)
                return;
            CodeRush.Command.Execute(STR_ShowUserGuide, _UserGuidePage);
            Dismiss();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Cursor = HasLink && _LinkBounds.Contains(e.Location) ? Cursors.Hand : Cursors.Default;
        }

        public override string Title
        {
            get { return _Title; }
            set { _Title = value ?? string.Empty; }
        }
        /// <summary>
        /// Kept here, not in the base, which would draw it over the whole window.
        /// </summary>
        public override string Text
        {
            get { return _MessageText; }
            set { _MessageText = value ?? string.Empty; }
        }
        public override string UserGuidePage
        {
            get { return _UserGuidePage; }
            set { _UserGuidePage = value ?? string.Empty; }
        }
        /// <summary>
        /// A drawn legend shown under the text.
        /// </summary>
        public HintSurface HintSurface
        {
            get { return _HintSurface; }
            set { _HintSurface = value; }
        }
    }
}
