/*
 * Measures and paints a small progress gauge with GDI+. The gauge is an optional caption built
 * from a format template with the current and maximum value, then a framed bar filled in
 * proportion to Value over MaxValue, with an optional percent label centred on it. Callers set
 * values and colours through the properties, may call GetOptimalSize to size the host area, and
 * then call Draw with a Graphics and a rectangle. Draw lays out top to bottom: DrawCaption paints
 * the caption and moves the point below it, and the private GetOptimalSize fits the bar into the
 * rest of the rectangle.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace DevExpress.CodeRush.PlugInCore
{
    public class HintProgressBar
    {
        const int INT_Border = 4;
        const int INT_DefaultWidth = 40;
        const int INT_DefaultHeight = 10;

        private Color _FillColor;
        private Color _BorderColor;
        private Int32 _InitialHeight;
        private Int32 _InitialWidth;
        
        private Boolean _DrawPercents;
        private Boolean _DrawRateCaption;
        private Int32 _Value;
        private Int32 _MaxValue;
        private StringFormat _Format;
        private Font _RateCaptionFont;        
        private Color _RateCaptionColor;
        protected String _RateCaptionTemplate;

        public HintProgressBar(Int32 width, Int32 height)
        {
            _InitialWidth = width;
            _InitialHeight = height;
            // The template is loaded before the defaults are set, and the method is virtual so a
            // subclass can supply different caption text; RateCaption formats it with Value and
            // MaxValue.
            LoadUserInterfaceText();
            InitializeVariables();
        }

        protected virtual void LoadUserInterfaceText()
        {
            _RateCaptionTemplate = "Target: {0} of {1}";
        }

        private void InitializeVariables()
        {
            _DrawRateCaption = true;
            _Value = 0;
            _MaxValue = 0;
            _RateCaptionFont = new Font("Arial", 8);
            _Format = new StringFormat();
            _Format.Alignment = StringAlignment.Center;
            _Format.LineAlignment = StringAlignment.Center;
            _Format.Trimming = StringTrimming.None;
            _BorderColor = Color.Blue;
            _FillColor = Color.CornflowerBlue;
            _RateCaptionColor = Color.Black;
        }

        /// <summary>
        /// Clamps Value into 0..MaxValue; it runs only from the Value setter, so MaxValue must be
        /// set before Value, or a Value set while MaxValue is still 0 becomes 0.
        /// </summary>
        private void CorrectValue()
        {
            if (_Value < 0)
                _Value = 0;
            if (_Value > _MaxValue)
                _Value = _MaxValue;
        }

        ///<summary>Оценить оптимальный размер шкалы при рисовании</summary>
        ///<param name="g">Поверхность для рисования</param>
        ///<returns>Оптимальный размер</returns>
        public Size GetOptimalSize(Graphics g)
        {
            Int32 width = _InitialWidth;
            Int32 height = _InitialHeight;
            ///<remarks>корректируем для числового отображения</remarks>
            if (_DrawRateCaption)
            {
                SizeF textSize = g.MeasureString(RateCaption, _RateCaptionFont);
                // Width grows to fit the caption and only then gets a border on each side: with a
                // 40-pixel initial width and a 60-pixel caption the result is 68.
                width = Math.Max(width, (Int32)textSize.Width);
                if (width != _InitialWidth)
                    width += INT_Border * 2;
            }
            ///<remarks>Компенсация прогресс-бара</remarks>
            height += (Int32)_RateCaptionFont.SizeInPoints + INT_Border * 3;
            return new Size(width, height);
        }

        private void DrawCaption(Graphics gr, ref Point point, out Size cationSize)
        {
            cationSize = Size.Empty;
            // A point at the origin is treated as no position and skips the caption, leaving the
            // point unchanged for the bar.
            if (!_DrawRateCaption || gr == null || point == Point.Empty)
                return;
            using (SolidBrush captionBrush = new SolidBrush(_RateCaptionColor))
                gr.DrawString(RateCaption, _RateCaptionFont, captionBrush, point);
            SizeF textSizeF = gr.MeasureString(RateCaption, _RateCaptionFont);
            cationSize = textSizeF.ToSize();
            // Moves the caller's point below the caption plus one border, which is where Draw then
            // places the bar.
            point.Offset(0, (Int32)textSizeF.Height + INT_Border);
        }

        private void GetOptimalSize(Rectangle rect, Point location, out Int32 width, out Int32 height)
        {
            // Bar width is the rectangle minus a border on each side, falling back to 40 when
            // nothing remains; height is what is left below location minus one border, falling
            // back to 10 only when negative, so a zero height is kept.
            width = rect.Width - INT_Border * 2;
            if (width <= 0)
                width = INT_DefaultWidth;
            height = rect.Height - (location.Y - rect.Y) - INT_Border;
            if (height < 0)
                height = INT_DefaultHeight;
        }

        ///<summary>Нарисовать шкалу</summary>
        ///<param name="gr">Поверхность рисования</param>
        ///<param name="rect">Область рисования</param>
        public void Draw(Graphics gr, Rectangle rect)
        {
            if (gr == null || rect == Rectangle.Empty)
                return;
            Size cationSize;
            Point point = new Point(rect.X + INT_Border, rect.Y + INT_Border);
            DrawCaption(gr, ref point, out cationSize);

            Pen borderPen = new Pen(_BorderColor);
            Brush fillBrush = new SolidBrush(_FillColor);
            // The unfilled part uses the fill colour at alpha 40, so the track shows as a faint
            // version of the bar.
            Brush unFillBrush = new SolidBrush(Color.FromArgb(40, _FillColor));
            Brush textBrush = new SolidBrush(_BorderColor);
            try
            {
                Single fillRate = 0;
                // With MaxValue or Value at zero or below, the fill rate stays 0; otherwise, for
                // Value 3 of MaxValue 4 on a 100-pixel bar, the filled rectangle is 75 pixels
                // wide.
                if (_MaxValue > 0 && _Value > 0)
                    fillRate = ((Single)_Value) / ((Single)_MaxValue);
                Int32 optWidth, optHeight;
                GetOptimalSize(rect, point, out optWidth, out optHeight);
                Rectangle frameRectangle = new Rectangle(point, new Size(optWidth, optHeight));
                Rectangle fillRectangle = new Rectangle(point, new Size((Int32)(optWidth * fillRate), optHeight));
                // The percent font size follows the bar height minus 6, kept between 6 and 9
                // points.
                Int32 captionSize = frameRectangle.Height - 6;
                if (captionSize < 6)
                    captionSize = 6;
                if (captionSize > 9)
                    captionSize = 9;

                // Track first, then its frame, then the fill and its frame over it, so the fill is
                // never painted over.
                gr.FillRectangle(unFillBrush, frameRectangle);
                gr.DrawRectangle(borderPen, frameRectangle);
                gr.FillRectangle(fillBrush, fillRectangle);
                gr.DrawRectangle(borderPen, fillRectangle);

                if (_DrawPercents)
                {
                    // Integer division truncates, so 2 of 3 shows 66%; a MaxValue of 0 shows 100%.
                    Int32 percent = _MaxValue > 0 ? _Value * 100 / _MaxValue : 100;
                    using (Font font = new Font("Tahoma", captionSize, FontStyle.Regular))
                        gr.DrawString(percent.ToString() + "%", font, textBrush, frameRectangle, _Format);
                }
            }
            finally
            {
                borderPen.Dispose();
                fillBrush.Dispose();
                unFillBrush.Dispose();
                textBrush.Dispose();
            }
        }

        #region Properties
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Int32 InitialWidth
        {
            get { return _InitialWidth; }
            set
            {
                if (_InitialWidth == value)
                    return;
                _InitialWidth = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public Int32 InitialHeight
        {
            get { return _InitialHeight; }
            set
            {
                if (_InitialHeight == value)
                    return;
                _InitialHeight = value;
            }
        }

        public Color FillColor
        {
            get { return _FillColor; }
            set
            {
                if (_FillColor == value)
                    return;
                _FillColor = value;
            }
        }

        public Color BorderColor
        {
            get { return _BorderColor; }
            set
            {
                if (_BorderColor == value)
                    return;
                _BorderColor = value;
            }
        }

        public Color RateCaptionColor
        {
            get { return _RateCaptionColor; }
            set
            {
                if (_RateCaptionColor == value)
                    return;
                _RateCaptionColor = value;
            }
        }

        public Boolean DrawPercents
        {
            get { return _DrawPercents; }
            set
            {
                if (_DrawPercents == value)
                    return;
                _DrawPercents = value;
            }
        }

        public Boolean DrawRateCaption
        {
            get { return _DrawRateCaption; }
            set
            {
                if (_DrawRateCaption == value)
                    return;
                _DrawRateCaption = value;
            }
        }

        public String RateCaption
        {
            get
            { 
                // The hard-coded text is the fallback when the template cannot be formatted, for
                // example when it is null or names a placeholder beyond {1}, because the empty
                // catch swallows the exception and keeps this value.
                String result = String.Format("Target: {0} of {1}", Value, MaxValue);
                try
                {
                    result = String.Format(_RateCaptionTemplate, Value, MaxValue);
                }
                catch { }
                return result;
            }
        }
        
        public Int32 Value
        {
            get { return _Value; }
            set
            {
                if (_Value == value)
                    return;
                _Value = value;
                CorrectValue();
            }
        }

        public Int32 MaxValue
        {
            get { return _MaxValue; }
            set
            {
                if (_MaxValue == value)
                    return;
                _MaxValue = value;
            }
        }

        #endregion Properties
    }
}
