/*
 * A row of the painted doc-comment table, with an icon column, a name cell and a wrapped
 * detail-text cell. A row is built from an XmlElement or from ready text. CalculateDetailText then
 * flattens the element's nodes into _FullText, and GetNameDimensions and GetDetailDimensions
 * measure the row against Setting margins and TargetDetailHeight to fix IdealHeight. An optional
 * ScaleHeight sets the painted height, and one of two Paint overloads draws the row and advances
 * the caller's top by Height. Measuring and drawing each come in a GDI+ Graphics form and an
 * IDrawingSurface form, and virtual font, brush and color getters let subclasses restyle the
 * columns.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Platform;
using DevExpress.ZenmeRix.Platform.Drawing;
using Color = DevExpress.ZenmeRix.Platform.Drawing.Color;
using Image = DevExpress.ZenmeRix.Platform.Drawing.Image;
using Point = DevExpress.ZenmeRix.Platform.Drawing.Point;

namespace CR_XmlDocCommentPainter
{
    public class DocCommentRow
    {
        /// <summary>
        /// These static switches are shared by every row and turn on the narrowing pass in
        /// GetBestTextSize. With _AestheticSize on, which is the default, narrowing stops at 70% of
        /// the visible width; with only _MaximizeHeight on, it stops at _MinDetailWidth.
        /// </summary>
        public static bool _MaximizeHeight = false;
        public static bool _AestheticSize = true;

        private Setting _Setting;
        /// <summary>
        /// Maps entity names to characters; GetKnownXmlEntityReferenciesOverrides builds it on
        /// first use and reuses it for this row.
        /// </summary>
        private Dictionary<string, string> _KnownXmlReferenciesOverrides;

        protected int _ImageIndex;
        protected int _NameWidth;
        protected int _NameHeight;

        /// <summary>
        /// Height budget for the detail cell, including the top and bottom text margins, which
        /// GetBestTextSize subtracts before comparing wrapped heights against it.
        /// </summary>
        protected int _TargetDetailHeight;
        protected int _DetailWidth;
        /// <summary>
        /// Extra horizontal shift for the icon, added to IconLeftMargin in both Paint overloads;
        /// AdjustIconPosition sets it to 1 for remark rows.
        /// </summary>
        protected int _IconOffset;

        /// <summary>
        /// -1 marks a height not yet computed; GetDetailDimensions sets _IdealHeight, and
        /// ScaleHeight or the first read of Height sets _RealHeight.
        /// </summary>
        private int _IdealHeight = -1;
        /// <summary>
        /// The narrowest width, in pixels, that wrapping may try for the detail text.
        /// </summary>
        private int _MinDetailWidth = 50;
        private float _RealHeight = -1;

        protected string _Name;

        /// <summary>
        /// Starts as an empty string, so the length check in GetDetailDimensions works before any
        /// text has been collected.
        /// </summary>
        protected string _FullText = "";
        protected XmlElement _XmlElement;

        protected XmlElementType _XmlElementType;

        /// <summary>
        /// Shared by both public constructors; the values are stored unchecked, and many members
        /// return early or return a null or transparent value when Setting is null.
        /// </summary>
        private DocCommentRow(Setting setting, int imageIndex, string name)
        {
            _Setting = setting;
            _ImageIndex = imageIndex;
            _Name = name;
        }

        /// <summary>
        /// Keeps the element so CalculateDetailText can rebuild the detail text from its nodes; the
        /// element type then drives the background color and the icon offset.
        /// </summary>
        public DocCommentRow(Setting setting, int imageIndex, string name, XmlElement xmlElement)
            : this(setting, imageIndex, name)
        {
            SetXmlElement(xmlElement);
            AdjustIconPosition();
        }

        /// <summary>
        /// Builds a row from ready text; _XmlElement stays null, so CalculateDetailText returns
        /// early and leaves this text in place.
        /// </summary>
        public DocCommentRow(Setting setting, int imageIndex, string name, XmlElementType xmlElementType, string fullText)
            : this(setting, imageIndex, name)
        {
            _FullText = fullText;
            _XmlElementType = xmlElementType;
            AdjustIconPosition();
        }

        /// <summary>
        /// A null element makes the row a GenericElement, which DrawNameBackground paints with the
        /// parameter background color.
        /// </summary>
        private void SetXmlElement(XmlElement xmlElement)
        {
            _XmlElement = xmlElement;
            if (_XmlElement != null)
                _XmlElementType = _XmlElement.XmlElementType;
            else
                _XmlElementType = XmlElementType.GenericElement;
        }

        /// <summary>
        /// All four GetTextSize overloads end in MeasureString, so Graphics and IDrawingSurface
        /// callers get the same TextRenderer measurement.
        /// </summary>
        private SizeF GetTextSize(Graphics graphics, Font font, string text)
        {
            Rectangle targetRect = new Rectangle(0, 0, 10000, 10000);
            return GetTextSize(graphics, font, text, targetRect);
        }

        private SizeF GetTextSize(Graphics graphics, Font font, string text, Rectangle targetRect)
        {
            return MeasureString(text, font);
        }

        private SizeF GetTextSize(IDrawingSurface context, Font font, string text)
        {
            var targetRect = new DevExpress.ZenmeRix.Platform.Drawing.Rect(0, 0, 10000, 10000);
            return GetTextSize(context, font, text, targetRect);
        }

        private SizeF GetTextSize(IDrawingSurface context, Font font, string text, Rect targetRect)
        {
            return MeasureString(text, font);
        }

        /// <summary>
        /// TextRenderer.MeasureText returns an integer Size, which is converted to SizeF; no width
        /// limit is passed, so the text is not wrapped to fit any width.
        /// </summary>
        private SizeF MeasureString(string text, Font font)
        {
            return TextRenderer.MeasureText(text, font);
        }

        /// <summary>
        /// Picks a wrapping width for the detail text and returns the wrapped size plus the Setting
        /// margins. The first phase starts at maxVisibleWidth, raised to _MinDetailWidth if needed,
        /// and widens by a twelfth each step until the wrapped height drops below the budget or the
        /// width reaches the single-line width. The optional second phase then narrows the text
        /// again while it still fits. Returns SizeF.Empty when there is no Setting.
        /// </summary>
        public SizeF GetBestTextSize(Graphics graphics, Font font, string text, int maxVisibleWidth)
        {
            if (Setting == null)
                return SizeF.Empty;

            // The budget for the text itself: for example, a TargetDetailHeight of 60 with 4-pixel
            // top and bottom margins leaves 52.
            int targetHeight = _TargetDetailHeight - _Setting.BottomTextMargin - _Setting.TopTextMargin;

            SizeF textSize = GetTextSize(graphics, font, text);
            int TextWidth = (int)Math.Ceiling(textSize.Width);
            // The default result is the unwrapped single-line size, which is kept when no trial
            // width is needed or none fits the budget.
            RectangleF bestRect = new Rectangle(0, 0, (int)textSize.Width, (int)textSize.Height);

            
            // Starts above the budget, so that if the loop never runs because the text is already
            // narrower than width, the check after the loop keeps the single-line size.
            int currentHeight = targetHeight + 1;
            int width = maxVisibleWidth;
            if (width < _MinDetailWidth)
                width = _MinDetailWidth;
            // Widens by a twelfth each step, for example 300 → 325 → 352 → 381; the 50-pixel floor
            // keeps each step at least 4 pixels.
            while (width < TextWidth)
            {
                Rectangle rect = new Rectangle(0, 0, width, 10000);
                // Wraps at the trial width using GDI+ MeasureString, unlike the single-line
                // TextRenderer measurement above.
                SizeF boundBox = graphics.MeasureString(text, font, rect.Width);
                bestRect = new RectangleF(new PointF(0, 0), boundBox);
                currentHeight = (int)Math.Ceiling(bestRect.Height);

                // Only a height strictly below the budget stops the loop; a height exactly equal
                // to it keeps widening.
                if (currentHeight < targetHeight)
                    break;

                width += width / 12;
            }
            // The text is still taller than the budget at the last width tried, so the result
            // falls back to the unwrapped size.
            if (currentHeight > targetHeight)
                bestRect = new Rectangle(0, 0, (int)textSize.Width, (int)textSize.Height);

            if (_MaximizeHeight || _AestheticSize)
            {
                // bestRect lags one trial behind previousRect, so the last width measured is never
                // returned, whether it overflowed the budget or reached stopWidth.
                RectangleF previousRect = bestRect;
                currentHeight = (int)Math.Ceiling(bestRect.Height);

                int maxHeight;
                int stopWidth;
                // Both modes cap height at the budget and differ only in stop width: with a
                // visible width of 400, the aesthetic mode stops at 280, the other mode at 50.
                if (_AestheticSize)
                {
                    maxHeight = targetHeight;
                    stopWidth = (int)Math.Round(maxVisibleWidth * 0.7d);
                }
                else
                {
                    maxHeight = targetHeight;
                    stopWidth = _MinDetailWidth;
                }

                if (stopWidth < _MinDetailWidth)
                    stopWidth = _MinDetailWidth;

                while ((width > stopWidth) && (currentHeight < maxHeight))
                {
                    // Steps down by a twenty-fifth plus 5 pixels, for example 400 → 379 → 359.
                    width -= width / 25 + 5;
                    bestRect = previousRect;
                    Rectangle rect = new Rectangle(0, 0, width, 5000);
                    SizeF boundBox = graphics.MeasureString(text, font, rect.Width);
                    previousRect = new RectangleF(new PointF(0, 0), boundBox);
                    currentHeight = (int)Math.Ceiling(previousRect.Height);

                    // Snaps width to the actual widest wrapped line when that line is narrower, so
                    // the next step starts from the text's real extent.
                    int tmpWidth = (int)Math.Floor(previousRect.Width);
                    if (tmpWidth < width)
                        width = tmpWidth;
                }
            }

            // Adds the horizontal margins and the wrap adjustment to the width, and the vertical
            // margins to the height, giving the size of the whole cell.
            return new SizeF(bestRect.Width + _Setting.DetailLeftMargin + _Setting.DetailRightMargin + _Setting.DetailWrapAdjust,
                             _Setting.TopTextMargin + bestRect.Height + _Setting.BottomTextMargin);
        }

        /// <summary>
        /// Remark rows get their icon moved one pixel right. Both public constructors call this
        /// last, after the element type is set, so an override sees the final type.
        /// </summary>
        protected virtual void AdjustIconPosition()
        {
            if(_XmlElementType == XmlElementType.Remark)
                _IconOffset = 1;
        }

        /// <summary>
        /// The name cell width is the measured name plus NameLeftRightMargin on each side, and the
        /// height adds the top and bottom text margins. This must run before GetDetailDimensions,
        /// which reads _NameHeight.
        /// </summary>
        protected internal virtual void GetNameDimensions(IDrawingSurface context)
        {
            if(_Setting == null)
                return;
            
            SizeF nameSize = GetTextSize(context, GetNameFont(), _Name);
            _NameWidth = (int)Math.Ceiling(nameSize.Width) + 2 * _Setting.NameLeftRightMargin;
            _NameHeight = (int)Math.Ceiling(nameSize.Height) + _Setting.TopTextMargin + _Setting.BottomTextMargin;
        }

        /// <summary>
        /// Same computation as the surface overload, with the same TextRenderer measurement.
        /// </summary>
        protected internal virtual void GetNameDimensions(Graphics graphics)
        {
            if (_Setting == null)
                return;
            
            SizeF nameSize = GetTextSize(graphics, GetNameFont(), _Name);
            _NameWidth = (int)Math.Ceiling(nameSize.Width) + 2 * _Setting.NameLeftRightMargin;
            _NameHeight = (int)Math.Ceiling(nameSize.Height) + _Setting.TopTextMargin + _Setting.BottomTextMargin;
        }

        /// <summary>
        /// Rebuilds _FullText from the element's child nodes and trims both ends; rows built from
        /// text keep their text because _XmlElement is null.
        /// </summary>
        protected internal virtual void CalculateDetailText()
        {
            if (_XmlElement == null)
                return;
            
            _FullText = "";
            CollectText(ref _FullText, _XmlElement.Nodes);
            _FullText = _FullText.Trim();
        }

        /// <summary>
        /// Nodes that are not LanguageElement instances are skipped.
        /// </summary>
        private void CollectText(ref string text, NodeList elements)
        {
            if (elements == null)
                return;
            
            for (int i = 0; i < elements.Count; i++)
            {
                LanguageElement element = elements[i] as LanguageElement;
                if (element == null)
                    continue;
                
                CollectText(ref text, element);
            }
        }

        /// <summary>
        /// Appends the text of one node. Text nodes are added line by line, attributes as "name =
        /// value", entity references as their character, paramref as its name attribute, para as a
        /// line break, and any other markup is written back as a tag with its attributes and
        /// content.
        /// </summary>
        private void CollectText(ref string text, LanguageElement element)
        {
            if (element is XmlText)
            {
                XmlText elem = (XmlText)element;
                if (element.Name != null)
                {
                    // Each line is trimmed and joined with single spaces, so the source's
                    // indentation and line breaks collapse: "a\n   b" becomes "a b ".
                    string[] split = elem.Name.Trim().Split(new char[] { '\n' });
                    foreach (string s in split)
                        text += s.Trim() + " ";
                }
            }
            else if (element is XmlAttribute)
            {
                XmlAttribute elem = (XmlAttribute)element;
                text += String.Format(" {0} = {1} ", elem.Name, elem.Value);
            }
            else if (element.ElementType == LanguageElementType.Markup)
            {
                if (element is XmlReference)
                {
                    // An unknown entity name maps to an empty string and adds nothing.
                    string reference = GetXmlEntityReferenceOverride(element.Name);
                    if (!string.IsNullOrEmpty(reference))
                        text += string.Format(" {0} ", reference);
                }
                else 
                    if (element is XmlElement && string.Compare(element.Name, "paramref", true) == 0)
                    {
                        string xmlObjectValue = ((XmlElement)element).GetValue("name");
                        // Avoids a double space when the collected text is empty or already ends
                        // in a space.
                        if (string.IsNullOrEmpty(text) || text.EndsWith(" "))
                            text += xmlObjectValue + " ";
                        else
                            text += " " + xmlObjectValue + " ";
                        if (element.NodeCount > 0)
                            CollectText(ref text, element.Nodes);
                    }
                    else 
                        if (element is XmlElement && string.Compare(element.Name, "para", true) == 0)
                        {
                            // para starts a new line in the detail text; Trim in
                            // CalculateDetailText removes one that ends up at the very start or
                            // end.
                            text += "\r\n";
                            CollectText(ref text, element.Nodes);
                        }
                        else
                        {
                            // Other markup is echoed back: <c>x</c> becomes " <c > x </c> ", and
                            // <see cref="T"/> becomes " <see  cref = T /> ".
                            text += " <" + element.Name + " ";
                            CollectText(ref text, element.DetailNodes);
                            if (element.NodeCount > 0)
                            {
                                text += "> ";
                                CollectText(ref text, element.Nodes);
                                text += String.Format("</{0}> ", element.Name);
                            }
                            else
                                text += "/> ";
                        }
            }
        }

        private string GetXmlEntityReferenceOverride(string name)
        {
            string result;
            if(! GetKnownXmlEntityReferenciesOverrides().TryGetValue(name, out result))
                return string.Empty;
            return result;
        }

        /// <summary>
        /// Builds the table of the five predefined XML entities on first call, then returns the
        /// same instance.
        /// </summary>
        private Dictionary<string, string> GetKnownXmlEntityReferenciesOverrides()
        {
            if (_KnownXmlReferenciesOverrides == null)
            {
                _KnownXmlReferenciesOverrides = new Dictionary<string, string>();
                _KnownXmlReferenciesOverrides.Add("lt", "<");
                _KnownXmlReferenciesOverrides.Add("gt", ">");
                _KnownXmlReferenciesOverrides.Add("amp", "&");
                _KnownXmlReferenciesOverrides.Add("apos", "'");
                _KnownXmlReferenciesOverrides.Add("quot", "\"");
            }
            return _KnownXmlReferenciesOverrides;
        }

        /// <summary>
        /// Measures the detail text within maxVisibleWidth and sets _IdealHeight to the taller of
        /// the detail cell and the name cell. With empty text the detail width is 0 and the name
        /// height alone decides.
        /// </summary>
        protected internal virtual void GetDetailDimensions(Graphics graphics, int maxVisibleWidth)
        {            
            _DetailWidth = 0;
            int height = 0;
            if (_FullText.Length > 0)
            {
                SizeF detailSize = GetBestTextSize(graphics, GetDetailFont(), _FullText, maxVisibleWidth);
                height = (int)Math.Ceiling(detailSize.Height);
                _DetailWidth = (int)Math.Ceiling(detailSize.Width);
            }
            _IdealHeight = Math.Max(height, _NameHeight);
        }

        /// <summary>
        /// The surface form truncates the double width to an int and measures through the
        /// temporary-bitmap GetBestTextSize.
        /// </summary>
        protected internal virtual void GetDetailDimensions(IDrawingSurface context, double maxVisibleWidth)
        {
            _DetailWidth = 0;
            int height = 0;
            if (_FullText.Length > 0)
            {
                SizeF detailSize = GetBestTextSize(context, GetDetailFont(), _FullText, (int)maxVisibleWidth);
                height = (int)Math.Ceiling(detailSize.Height);
                _DetailWidth = (int)Math.Ceiling(detailSize.Width);
            }
            _IdealHeight = Math.Max(height, _NameHeight);
        }

        /// <summary>
        /// Measures on a throwaway 10×10 bitmap, because the sizing code needs a GDI+ Graphics.
        /// Both the Graphics and the bitmap are disposed here.
        /// </summary>
        SizeF GetBestTextSize(IDrawingSurface context, Font font, string text, int maxVisibleWidth)
        {
            var bitmap = new Bitmap(10, 10);
            var graphics = Graphics.FromImage(bitmap);
            try
            {
                return GetBestTextSize(graphics, font, text, maxVisibleWidth);
            }
            finally
            {
                graphics.Dispose();
                bitmap.Dispose();
            }
        }
        
        ///<summary>
        /// Gets the font of the detail text
        ///</summary>
        protected virtual Font GetDetailFont()
        {
            if(_Setting == null)
                return null;
            return _Setting.DetailTextFont;
        }

        /// <summary>
        /// Rounds IdealHeight × factor to an integer: an ideal height of 37 scaled by 0.8 gives 30,
        /// from 29.6. After this, Height returns the scaled value.
        /// </summary>
        public void ScaleHeight(float factor)
        {
            _RealHeight = Convert.ToInt32(_IdealHeight * factor);
        }

        /// <summary>
        /// Draws the icon, the name cell, the separator, the detail background and the text from
        /// the rounded top, then advances top by Height for the next row. A scale above 0
        /// multiplies the icon size, the top margins and the font sizes; a scale of 0 or below
        /// draws unscaled.
        /// </summary>
        public void Paint(IDrawingSurface context, Color bgColor, double left, ref double top, double width, double absoluteBottom, double nameWidth, bool isOdd, RowPosition rowPosition, float scale)
        {
            if (_Setting == null)
                return;
            
            double y = (int)Math.Round(top);
            // Height is taken as rounded bottom minus rounded top so that neighbouring rows meet
            // without gaps: top 10.4 and Height 20.3 give y 10 and height 21, and the next row
            // starts at 31.
            double height = (int)Math.Round(top + Height) - y;

            // Draw the icon
            Image icon = CodeRush.Resources.GetSourceModelImage(ImageIndex);
            if (icon != null)
            {
                // Without a positive scale, the icon is drawn at its own size and the top margin
                // is not scaled.
                double offsetTop = y + _Setting.IconTopMargin;
                double width2 = icon.Width;
                double height2 = icon.Height;
                if (scale > 0)
                {
                    offsetTop = y + scale * _Setting.IconTopMargin;
                    width2 = scale * width2;
                    height2 = scale * height2;
                }
                context.DrawImage(icon, new Rect(left + _Setting.IconLeftMargin + _IconOffset, offsetTop, width2, height2));
            }

            // Draw the name
            double nameColumnXPos = left + _Setting.IconColumnWidth + 1;
            double nameColumnRightEdge = nameColumnXPos + nameWidth;

            // Draw background for the name cell
            DrawNameBackground(context, nameColumnXPos, y, nameWidth, height, isOdd);

            // Draw text
            DrawName(context, nameColumnXPos, y, scale);

            // Draw separator lines           
            DrawLineBetweenRows(context, bgColor, y, nameColumnXPos, nameWidth, width, rowPosition);

            // Fills the detail cell with the row background below the top pixel, leaving that row
            // for the separator line.
            Rect rect = new Rect(nameColumnRightEdge, y + 1, width - nameColumnRightEdge, height - 1);
            context.DrawRectangle(bgColor, bgColor, rect);

            double detailWidth = width - nameColumnRightEdge - 2;
            // Keeps at least 10 units of width for the text rectangle.
            if (detailWidth < 10)
                detailWidth = 10;
            double textTop = y + _Setting.TopTextMargin;
            Font font = GetDetailFont();
            double emSize = font.Size;
            // The font size is scaled here because DrawString takes a size, not the Font object.
            if (scale > 0)
            {
                textTop = y + scale * _Setting.TopTextMargin;
                emSize = scale * emSize;
            }
            Rect textRect = new Rect(nameColumnRightEdge + 2, textTop, detailWidth, height - 1);
             
            var style = (DevExpress.ZenmeRix.Platform.Drawing.FontStyle)font.Style;
            context.DrawString(_FullText, font.Name, emSize, style, true, GetDetailTextColor(), textRect);

            top += Height;
        }

        /// <summary>
        /// The GDI+ form stretches the last row, the only row, or any row that would pass
        /// absoluteBottom, so that it reaches absoluteBottom and the table fills its area.
        /// Antialiasing is switched on only for text and off for fills and lines.
        /// </summary>
        public void Paint(XmlDocPaintArgs ea, int left, ref float top, int width, int absoluteBottom, int nameWidth, bool isOdd, RowPosition rowPosition)
        {
            if (_Setting == null)
                return;
            
            int y = (int)Math.Round(top);
            int height = (int)Math.Round(top + Height) - y;
            // For example, y 100 and height 20 on the last row with absoluteBottom 130 give height
            // 31, which covers pixel 130.
            if (y + height > absoluteBottom || rowPosition == RowPosition.Last || rowPosition == RowPosition.Only)
                height = absoluteBottom - y + 1;

            // Draw the icon
            if (_ImageIndex > 0)
                CodeRush.Resources.DrawSourceModelImage(ea.Graphics, left + _Setting.IconLeftMargin + _IconOffset, y + _Setting.IconTopMargin, _ImageIndex);

            // Draw the name
            int nameColumnXPos = left + _Setting.IconColumnWidth + 1;
            int nameColumnRightEdge = nameColumnXPos + nameWidth;

            // Draw background for the name cell
            ea.Graphics.SmoothingMode = SmoothingMode.None;
            DrawNameBackground(ea.Graphics, nameColumnXPos, y, nameWidth, height, isOdd);

            // Draw text
            ea.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            DrawName(ea.Graphics, nameColumnXPos, y);

            // Draw separator lines           
            ea.Graphics.SmoothingMode = SmoothingMode.None;
            DrawLineBetweenRows(ea, y, nameColumnXPos, nameWidth, width, rowPosition);

            Rectangle rect = new Rectangle(nameColumnRightEdge, y + 1, width - nameColumnRightEdge, height - 1);
            ea.Graphics.FillRectangle(ea.BackgroundBrush, rect);

            ea.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            // Unlike the name, the detail text is drawn into a rectangle, so GDI+ wraps it to the
            // cell width.
            RectangleF textRect = new RectangleF(nameColumnRightEdge + 2, y + _Setting.TopTextMargin,
                                                 width - nameColumnRightEdge - 2, height - 1);
            ea.Graphics.DrawString(_FullText, GetDetailFont(), GetDetailTextBrush(), textRect);

            top += Height;
        }

        ///<summary>
        /// Gets the brush of the detail text
        ///</summary>
        protected virtual Brush GetDetailTextBrush()
        {
            if(_Setting == null)
                return null;
            
            return _Setting.DetailTextBrush;
        }

        protected virtual Color GetDetailTextColor()
        {
            if (_Setting == null)
                return Colors.Transparent;
            
            return (Color)PlatformEngine.Convert<System.Drawing.Color>(_Setting.DetailTextColor);
        }

        /// <summary>
        /// The name cell color depends on the element type: summary rows (BaseDoc) and return rows
        /// get their own colors, and every other type gets the parameter color.
        /// </summary>
        protected virtual void DrawNameBackground(Graphics graphics, int left, int top, int width, int height, bool isOdd)

        {
            if (_Setting == null)
                return;
            
            Rectangle rect = new Rectangle(left, top,
                                           width, height);
            System.Drawing.Color backgroundColor = _Setting.ParamBackgroundColor;
            if (_XmlElementType == XmlElementType.BaseDoc)
                backgroundColor = _Setting.SummaryBackgroundColor;
            else if (_XmlElementType == XmlElementType.Return)
                backgroundColor = _Setting.ReturnBackgroundColor;
            Brush backgroundBrush = new SolidBrush(backgroundColor);
            graphics.FillRectangle(backgroundBrush, rect);
            backgroundBrush.Dispose();
        }

        protected virtual void DrawNameBackground(IDrawingSurface context, double left, double top, double width, double height, bool isOdd)
        {
            if(_Setting == null)
                return;
            
            var rect = new Rect(left, top, width, height);
            System.Drawing.Color backgroundColor = _Setting.ParamBackgroundColor;
            if (_XmlElementType == XmlElementType.BaseDoc)
                backgroundColor = _Setting.SummaryBackgroundColor;
            else if (_XmlElementType == XmlElementType.Return)
                backgroundColor = _Setting.ReturnBackgroundColor;
            Color platform = (Color)PlatformEngine.Convert<System.Drawing.Color>(backgroundColor);
            context.DrawRectangle(platform, platform, rect);
        }

        /// <summary>
        /// Draws a separator at the row's top edge, first across the name column in the background
        /// color and then from the name column's right edge to width in DetailLineColor; the first
        /// row and the only row get none.
        /// </summary>
        protected void DrawLineBetweenRows(XmlDocPaintArgs ea, int top, int nameColumnXPos, int nameWidth, int width, RowPosition rowPosition)
        {
            if (_Setting == null)
                return;
            
            switch (rowPosition)
            {
                case RowPosition.First:
                case RowPosition.Only:
                    // No line above the first or the only entry:
                    break;
                default:
                    int separatorTop = top;
                    Pen topLinePen = new Pen(ea.BackgroundColor);
                    ea.Graphics.DrawLine(topLinePen, nameColumnXPos, separatorTop,
                                         nameColumnXPos + nameWidth, separatorTop);
                    topLinePen.Dispose();

                    Pen pen2 = new Pen(_Setting.DetailLineColor);
                    ea.Graphics.DrawLine(pen2, nameColumnXPos + nameWidth, separatorTop,
                                         width, separatorTop);
                    pen2.Dispose();
                    break;
            }
        }
        protected void DrawLineBetweenRows(IDrawingSurface context, Color bgColor, double top, double nameColumnXPos, double nameWidth, double width, RowPosition rowPosition)
        {
            if (_Setting == null)
                return;

            switch (rowPosition)
            {
                case RowPosition.First:
                case RowPosition.Only:
                    // No line above the first or the only entry:
                    break;
                default:
                    double separatorTop = top;
                    context.DrawLine(bgColor, new  Point(nameColumnXPos, separatorTop), new Point(nameColumnXPos + nameWidth, separatorTop));
                    
                    Color color = (Color)PlatformEngine.Convert<System.Drawing.Color>(_Setting.DetailLineColor);
                    context.DrawLine(color, new Point(nameColumnXPos + nameWidth, separatorTop),
                                     new Point(width, separatorTop));
                    break;
            }
        }

        ///<summary>
        /// Gets the font of the name column, to be used so we can calculate it in the GetNameDimensions.
        ///</summary>
        protected virtual Font GetNameFont()
        {
            if(_Setting == null)
                return null;
            
            return _Setting.NameFont;
        }

        /// <summary>
        /// Scale multiplies the top margin and the font size, while the left margin stays unscaled.
        /// </summary>
        protected virtual void DrawName(IDrawingSurface context, double left, double top, float scale)
        {
            if(_Setting == null)
                return;
            var font = GetNameFont();
            double top2 = top + _Setting.TopTextMargin;
            if (scale > 0)
            {
                top2 = top + _Setting.TopTextMargin * scale;
            }
            
            double emSize = font.Size;
            if(scale > 0)
            {
                emSize *= scale;
            }

            context.DrawString(_Name, font.Name, emSize, GetNameTextColor(),
                               new Point(left + _Setting.NameLeftRightMargin, top2));
        }

        protected virtual void DrawName(Graphics graphics, int left, int top)
        {
            if(_Setting == null)
                return;
            
            graphics.DrawString(_Name, GetNameFont(), GetNameTextBrush(),
                           left + _Setting.NameLeftRightMargin, top + _Setting.TopTextMargin);
        }

        protected virtual Brush GetNameTextBrush()

        {
            if(_Setting == null)
                return null;
            return _Setting.NameTextBrush;
        }

        protected virtual Color GetNameTextColor()
        {
            if (_Setting == null)
                return Colors.Transparent;
            
            return (Color)PlatformEngine.Convert<System.Drawing.Color>(_Setting.NameTextColor);
        }

        /// <summary>
        /// Returns the scaled height once ScaleHeight has run; otherwise the first read after
        /// GetDetailDimensions caches IdealHeight, and a read before it returns -1 without caching.
        /// </summary>
        public float Height
        {
            get
            {
                if (_RealHeight == -1)
                    _RealHeight = IdealHeight;
                return _RealHeight;
            }
        }

        public int NameWidth
        {
            get { return _NameWidth; }
        }

        public int DetailWidth
        {
            get { return _DetailWidth; }
        }

        public string FullText
        {
            get { return _FullText; }
        }

        public int IdealHeight
        {
            get { return _IdealHeight; }
        }

        public int ImageIndex
        {
            get { return _ImageIndex; }
            set
            {
                if (_ImageIndex == value)
                    return;
                _ImageIndex = value;
            }
        }

        public string Name
        {
            get { return _Name; }
            set
            {
                if (_Name == value)
                    return;
                _Name = value;
            }
        }

        /// <summary>
        /// Must be set before GetDetailDimensions, because GetBestTextSize reads it as the height
        /// budget.
        /// </summary>
        public int TargetDetailHeight
        {
            get { return _TargetDetailHeight; }
            set
            {
                if (_TargetDetailHeight == value)
                    return;
                _TargetDetailHeight = value;
            }
        }

        /// <summary>
        /// Subclasses read their fonts, brushes and colors through this property.
        /// </summary>
        protected Setting Setting
        {
            get { return _Setting; }
        }
    }
}
