/*
 * Draws an editor adornment that frames a source range and can show where the typed text differs
 * from a suggestion only in letter case or spelling. IntellassistCaseMismatch holds the match, the
 * last suggestion, a highlight flag and a color. When a text view needs a code-view adornment, it
 * builds a document adornment over its Range and copies those four values onto the view adornment
 * that results. IntellassistCaseMismatchAdornment.Render then draws a shaded frame around the
 * range. When the flag is set, it also redraws the characters before the range and from its end
 * that differ from the matching ends of the suggestion.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Platform.Drawing;


namespace BelvaVo.Visual
{
    #region IntellassistCaseMismatch
            
    /// <summary>
    /// Holds the settings for one highlight. CreateCodeViewAdornment copies them into the view
    /// adornment when it is created, so changes made here afterwards do not reach an adornment that
    /// already exists.
    /// </summary>
    public class IntellassistCaseMismatch : SimpleViewAdornment
    {
        private IntellassistMatch _Match;
        private bool _HighlightCaseMismatches;
        private string _LastSuggestion;
        private Color _InexactMatchHighlightColor;

        public IntellassistCaseMismatch()
        {
        }

        protected override DevExpress.ZenmeRix.Adornments.CodeViewAdornment CreateCodeViewAdornment(TextView textView)
        {
            // The document adornment is bound to this adornment's Range, and its NewAdornment
            // always returns an IntellassistCaseMismatchAdornment.
            var documentAdorment = new IntellassistCaseMismatchDocAdornment(this.Range);
            var viewAdorment = documentAdorment.CreateTextViewAdornment(textView) as IntellassistCaseMismatchAdornment;
            viewAdorment.Match = this.Match;
            viewAdorment.LastSuggestion = this.LastSuggestion;
            viewAdorment.HighlightCaseMismatches = this.HighlightCaseMismatches;
            viewAdorment.InexactMatchHighlightColor = this.InexactMatchHighlightColor;

            return viewAdorment;
        }


        public IntellassistMatch Match { get => _Match; set => _Match = value; }
        public bool HighlightCaseMismatches { get => _HighlightCaseMismatches; set => _HighlightCaseMismatches = value; }
        public string LastSuggestion { get => _LastSuggestion; set => _LastSuggestion = value; }
        public Color InexactMatchHighlightColor { get => _InexactMatchHighlightColor; set => _InexactMatchHighlightColor = value; }
    }
    
    public class IntellassistCaseMismatchDocAdornment : DevExpress.ZenmeRix.Adornments.CodeDocumentAdornment
    {
        public IntellassistCaseMismatchDocAdornment(DevExpress.CodeRush.StructuralParser.SourceRange range) : base(range)
        {
        }

        /// <summary>
        /// Ignores feature and returns the case mismatch view adornment for every binding.
        /// </summary>
        protected override DevExpress.ZenmeRix.Adornments.TextViewAdornment NewAdornment(string feature, DevExpress.ZenmeRix.Adornments.IElementFrame binding)
        {
            return new IntellassistCaseMismatchAdornment(binding);
        }
    }

    /// <summary>
    /// Does the drawing. The public fields and the properties at the end read and write the same
    /// storage.
    /// </summary>
    public class IntellassistCaseMismatchAdornment : DevExpress.ZenmeRix.Adornments.CodeViewAdornment
    {
        public IntellassistMatch _Match;
        public bool _HighlightCaseMismatches;
        public string _LastSuggestion;
        public Color _InexactMatchHighlightColor;

        public IntellassistCaseMismatchAdornment(DevExpress.ZenmeRix.Adornments.IElementFrame binding) : base(binding)
        {
        }

        /// <summary>
        /// Takes X from the end point first, then swaps so that startX is never greater than stopX.
        /// startY always comes from the end point. Example: start X 40 and end X 10 give startX 10
        /// and stopX 40.
        /// </summary>
        private void GetStartAndEndPoint(DevExpress.ZenmeRix.Adornments.ElementFrameGeometry geometry, out double startX, out double stopX, out double startY)
        {
            var start = geometry.StartPoint;
            var end = geometry.EndPoint;
            startX = end.X;
            stopX = start.X;
            startY = end.Y;
            if (startX > stopX)
            {
                double t = stopX;
                stopX = startX;
                startX = t;
            }
        }

        /// <summary>
        /// Draws four edges around the box. The top and left edges use the selected-text background
        /// brightened by 60, and the right and bottom edges use it darkened by 40, which gives a
        /// raised look.
        /// </summary>
        private void DrawSelectionFrame(DevExpress.ZenmeRix.Platform.Drawing.IDrawingSurface context, double height, double startX, double stopX, double startY)
        {
            var color = Color.ConvertFrom(CodeRush.VSSettings.SelectedText.BackgroundColor);
            var hotColor = Color.AdjustBrightness(color, +60);
            context.DrawLine(
                hotColor,
                new Point(startX, startY),
                new Point(stopX, startY));
            context.DrawLine(
                hotColor,
                new Point(startX, startY),
                new Point(startX, startY + height));
            var coldColor = Color.AdjustBrightness(color, -40);
            context.DrawLine(
                coldColor,
                new Point(stopX, startY),
                new Point(stopX, startY + height));
            context.DrawLine(
                coldColor,
                new Point(startX, startY + height),
                new Point(stopX, startY + height));
        }

        /// <summary>
        /// Compares Left, the text just before the range, with the same number of leading
        /// characters of LastSuggestion. Each differing character is repainted in the suggestion's
        /// form. LastSuggestion must be at least as long as Left, or Substring throws.
        /// </summary>
        private void DrawLeftMatch(IDrawingSurface context, DevExpress.ZenmeRix.Adornments.ViewElementFrameInfo viewFrame, string fontName, double fontSize)
        {
            var backColor = Color.ConvertFrom(CodeRush.VSSettings.BackgroundColor);
            var start = viewFrame.Range.Start;
            int line = start.Line;
            if (_Match.Left.Length == 0)
                return;
            string uncommonLeftSide = _LastSuggestion.Substring(0, _Match.Left.Length);
            if (uncommonLeftSide == _Match.Left)
                return;
            // Left ends right at the range start, so its first character is Left.Length columns
            // back. Example: with Left "foo" and suggestion "FooBar", only index 0 differs, and
            // 'F' is drawn at the start offset minus 3.
            int offset = start.Offset - _Match.Left.Length;
            for (int i = 0; i < _Match.Left.Length; i++)
                if (uncommonLeftSide[i] != _Match.Left[i])
                {
                    var rect = viewFrame.GetCharBounds(line, offset + i);
                    // Filling the cell with the editor background hides the original character
                    // before the suggestion's character is drawn over it.
                    context.DrawRectangle(backColor, backColor, rect);
                    context.DrawString(uncommonLeftSide[i].ToString(), fontName, fontSize, _InexactMatchHighlightColor, rect.Location);
                }
        }

        /// <summary>
        /// Works like DrawLeftMatch but for Right. It is checked against the trailing characters of
        /// LastSuggestion and drawn from the range end offset, using the line of the range start.
        /// </summary>
        private void DrawRightMatch(IDrawingSurface context, DevExpress.ZenmeRix.Adornments.ViewElementFrameInfo viewFrame, string fontName, double fontSize)
        {
            var backColor = Color.ConvertFrom(CodeRush.VSSettings.BackgroundColor);
            var start = viewFrame.Range.Start;
            int line = start.Line;
            if (_Match.Right.Length == 0)
                return;
            // Example: suggestion "getValue" with Right "VALUE" takes "Value", so indices 1 to 4
            // are redrawn.
            string uncommonLeftSide = _LastSuggestion.Substring(_LastSuggestion.Length - _Match.Right.Length, _Match.Right.Length);
            if (uncommonLeftSide == _Match.Right)
                return;
            int offset = viewFrame.Range.End.Offset;
            for (int i = 0; i < _Match.Right.Length; i++)
                if (uncommonLeftSide[i] != _Match.Right[i])
                {
                    var rect = viewFrame.GetCharBounds(line, offset + i);
                    context.DrawRectangle(backColor, backColor, rect);
                    context.DrawString(uncommonLeftSide[i].ToString(), fontName, fontSize, _InexactMatchHighlightColor, rect.Location);
                }
        }

        /// <summary>
        /// The frame is drawn on every render, and the case highlights are added only when
        /// HighlightCaseMismatches is set.
        /// </summary>
        public override void Render(DevExpress.ZenmeRix.Platform.Drawing.IDrawingSurface context)
        {            
            string fontName = CodeRush.VSSettings.FontName;
            double fontSize = CodeRush.VSSettings.FontSize;
            var viewFrame = this.GetViewElementFrameInfo();
            var geometry = viewFrame.ElementFrameGeometry;
            var point = geometry.Location;
            // The frame uses coordinates from the geometry returned by ToLocation, while the
            // character cells come from viewFrame directly.
            geometry = geometry.ToLocation();
            // The frame height is the height of the range's start rectangle.
            var height = geometry.StartRect.Height;
            double startX, stopX, startY;
            this.GetStartAndEndPoint(geometry, out startX, out stopX, out startY);
            this.DrawSelectionFrame(context, height, startX, stopX, startY);
            if (!_HighlightCaseMismatches)
                return;
            DrawLeftMatch(context, viewFrame, fontName, fontSize);
            DrawRightMatch(context, viewFrame, fontName, fontSize);
        }


        public IntellassistMatch Match { get => _Match; set => _Match = value; }
        public bool HighlightCaseMismatches { get => _HighlightCaseMismatches; set => _HighlightCaseMismatches = value; }
        public string LastSuggestion { get => _LastSuggestion; set => _LastSuggestion = value; }
        public Color InexactMatchHighlightColor { get => _InexactMatchHighlightColor; set => _InexactMatchHighlightColor = value; }
    }

    #endregion

}
