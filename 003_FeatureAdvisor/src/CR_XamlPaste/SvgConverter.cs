/*
 * Builds SVG markup as text from a WPF element tree. GetFromWpf walks the logical tree through
 * ConvertElements, which sends each child by type to a method that appends its tag to codeLines. A
 * nested canvas recurses, may open a translated group and pushes its clip reference onto
 * parentClips for its children. Brush colors become hex text or url(#key) references, and clip
 * geometries are gathered in clipPaths, so the defs section can only be built after the walk. The
 * output is the svg start tag, then defs, then the body ending in the closing tag.
 */
using System.Net.Mime;
using System.Windows.Media.Animation;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Windows;
using System;
using System.Windows.Media.Converters;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace CR_XamlPaste
{

    public class SvgConverter : ConverterBase
    {
        /// <summary>
        /// Body markup for the current conversion; GetFromWpf replaces it at the start of each
        /// call, and every Add*Tag method ends its tag with a newline.
        /// </summary>
        private StringBuilder codeLines;
        /// <summary>
        /// Size attributes for the svg start tag, set only by a canvas whose parent is
        /// ParentViewbox; if no such canvas is met it stays null and the start tag comes out as
        /// "&lt;svg &gt;".
        /// </summary>
        private string startSvgAttributes;
        /// <summary>
        /// Maps "clipPathN" ids to clip geometries; entries are only ever added, and each one
        /// becomes a clipPath element in defs.
        /// </summary>
        private Dictionary<string, Geometry> clipPaths;
        /// <summary>
        /// url references of the clipped canvases that enclose the element being converted,
        /// innermost on top.
        /// </summary>
        private Stack<string> parentClips;

        /// <summary>
        /// Set when the root passed to GetFromWpf is a Viewbox, so ConvertCanvas can recognise the
        /// top-level canvas.
        /// </summary>
        public System.Windows.Controls.Viewbox ParentViewbox { get; set; }

        private void ConvertViewbox(Viewbox viewbox)
        {
            ParentViewbox = viewbox;
        }
        private String AddCanvasClip(Canvas canvas)
        {
            // The number is the count before the add, so the third clip gets clipPath2 and the
            // method returns url(#clipPath2), which matches the id AddClipPath writes later.
            string key = "clipPath" + clipPaths.Count.ToString();
            clipPaths.Add(key, canvas.Clip);
            return "url(#" + key + ")";
        }
        private void ConvertCanvas(Canvas canvas)
        {
            // Example: a 200 by 100 canvas directly inside the Viewbox gives width="200px"
            // height="100px" viewBox="0 0 200 100".
            if (canvas.Parent == ParentViewbox)
                startSvgAttributes = string.Format(CultureInfo.InvariantCulture, "width=\"{0}px\" height=\"{1}px\" viewBox=\"0 0 {0} {1}\"", canvas.Width, canvas.Height);
            double left = Canvas.GetLeft(canvas);
            double top = Canvas.GetTop(canvas);
            // Only a canvas nested in another canvas with a set, nonzero Left or Top gets a group;
            // unset positions are NaN and count as 0, so Left 10 with Top unset gives
            // translate(10,0).
            bool offset = canvas.Parent is Canvas && ((left != 0 && !double.IsNaN(left)) || (top != 0 && !double.IsNaN(top)));
            if (offset)
                AddStartTag(codeLines, "g", string.Format(CultureInfo.InvariantCulture, "transform=\"translate({0},{1})\"",
                    double.IsNaN(left) ? 0 : left, double.IsNaN(top) ? 0 : top));
            if (canvas.Clip != null)
            {
                // The finally pops even when a child conversion throws, which keeps the stack in
                // step with canvas nesting.
                try
                {
                    parentClips.Push(AddCanvasClip(canvas));
                    ConvertElements(canvas);
                }
                finally
                {
                    parentClips.Pop();
                }
            }
            else
                ConvertElements(canvas);
            if (offset)
                AddEndTag(codeLines, "g");
        }
        /// <summary>
        /// Only the innermost clip on the stack is applied; the leading space lets callers append
        /// the result right after other attributes.
        /// </summary>
        private string GetClipPath()
        {
            string clipPath;
            if (parentClips.Count > 0)
                clipPath = string.Format(" clip-path=\"{0}\"", parentClips.Peek());
            else
                clipPath = string.Empty;
            return clipPath;
        }
        private string GetStyleLine(Brush fill, Brush stroke, double strokeThickness)
        {
            // Example: a red SolidColorBrush fill, no stroke and thickness 1 give
            // style="fill:#FF0000;stroke:none;stroke-width:1", followed by any clip-path
            // attribute.
            return string.Format(CultureInfo.InvariantCulture, "style=\"fill:{0};stroke:{1};stroke-width:{2}\"{3}", GetColorReference(fill), GetColorReference(stroke), strokeThickness, GetClipPath());
        }
        private void ConvertPolygon(Polygon polygon)
        {
            string style = GetStyleLine(polygon.Fill, polygon.Stroke, polygon.StrokeThickness);
            string parameters;
            if (string.IsNullOrEmpty(style))
                parameters = string.Format(CultureInfo.InvariantCulture, "points=\"{0}\"", polygon.Points);
            else
                parameters = string.Format(CultureInfo.InvariantCulture, "points=\"{0}\" {1}", polygon.Points, style);
            AddTag(codeLines, "polygon", parameters);
        }
        protected override string GetSolidBrushColor(SolidColorBrush brush)
        {
            // A SolidColorBrush prints as #AARRGGBB; an opaque color loses its alpha, so #FFFF0000
            // becomes #FF0000, and any string that is not nine characters starting with # is
            // returned unchanged.
            string color = brush.ToString();
            if (color.Length == 9 && color.StartsWith("#"))
            {
                string alpha = color.Substring(1, 2).ToUpper();
                string restOfColor = color.Substring(3, color.Length - 3);
                if (alpha == "FF")
                    color = "#" + restOfColor;
                else
                {
                    // A translucent color is rebuilt as a two-stop gradient of that same color, so
                    // its alpha reaches the output through the stop-opacity that
                    // DeclareGradientStop writes; #80FF0000 gives red 255, green 0, blue 0 and a
                    // url(#key) reference.
                    byte red = Convert.ToByte(restOfColor.Substring(0, 2), 16);
                    byte green = Convert.ToByte(restOfColor.Substring(2, 2), 16);
                    byte blue = Convert.ToByte(restOfColor.Substring(4, 2), 16);
                    Color darkerColor = Color.FromArgb(Convert.ToByte(alpha, 16), red, green, blue);
                    return GetLinearGradientBrushColor(new LinearGradientBrush(darkerColor, darkerColor, 0));
                }
            }
            return color;
        }
        protected override string GetLinearGradientBrushColor(LinearGradientBrush brush)
        {
            // The returned key becomes the fragment; GenerateDefsSection writes each gradient with
            // an id taken from BrushCache.AllKeys, which is what this reference resolves to.
            string brushRef = BrushCache.GetBrushReference(brush);
            return "url(#" + brushRef + ")";
        }
        private void ConvertPath(Path path)
        {
            string pathStr = path.Data.ToString(CultureInfo.InvariantCulture);
            // WPF path markup may begin with a fill-rule prefix, F0 or F1, which SVG path data
            // does not accept, so it is cut off.
            if (pathStr.StartsWith("F1"))
                pathStr = pathStr.Substring(2);
            if (pathStr.StartsWith("F0"))
                pathStr = pathStr.Substring(2);
            // Placeholder 0 holds the path data even though it is written last, as the d
            // attribute.
            AddTag(codeLines, "path", string.Format(CultureInfo.InvariantCulture, "stroke=\"{1}\" stroke-width=\"{2}\" fill=\"{3}\" d=\"{0}\"{4}", pathStr,
                GetColorReference(path.Stroke), path.StrokeThickness, GetColorReference(path.Fill), GetClipPath()));
        }
        private void ConvertTextBlock(TextBlock textBlock)
        {
            // Unset Canvas positions are NaN and become 0; text-before-edge puts the top of the
            // text at y, the way Canvas.Top places it in WPF.
            AddStartTag(codeLines, "text", string.Format(CultureInfo.InvariantCulture, "x=\"{0}\" y=\"{1}\" fill=\"{2}\" font-family=\"{3}\" font-size=\"{4}\" alignment-baseline=\"text-before-edge\"",
                double.IsNaN(Canvas.GetLeft(textBlock)) ? 0 : Canvas.GetLeft(textBlock), double.IsNaN(Canvas.GetTop(textBlock)) ? 0 : Canvas.GetTop(textBlock),
                GetColorReference(textBlock.Foreground), textBlock.FontFamily, textBlock.FontSize));
            // Escape turns XML special characters such as < and & into entities, so the text is
            // written as plain element content.
            codeLines.Append(System.Security.SecurityElement.Escape(textBlock.Text));
            AddEndTag(codeLines, "text");
        }
        /// <summary>
        /// Writes a self-closing tag; with an empty parameter string only the tag name is written,
        /// as in &lt;stop/&gt;.
        /// </summary>
        private void AddTag(StringBuilder lines, string tagName, string parameters = "")
        {
            if (string.IsNullOrEmpty(parameters))
                lines.AppendFormat("<{0}/>", tagName);
            else
                lines.AppendFormat("<{0} {1}/>", tagName, parameters);
            lines.AppendLine();
        }
        private void AddStartTag(StringBuilder lines, string tagName, string parameters = "")
        {
            if (string.IsNullOrEmpty(parameters))
                lines.AppendFormat("<{0}>", tagName);
            else
                lines.AppendFormat("<{0} {1}>", tagName, parameters);
            lines.AppendLine();
        }
        private void AddEndTag(StringBuilder lines, string tagName)
        {
            lines.AppendFormat("</{0}>", tagName);
            lines.AppendLine();
        }
        private void AddStyleAttributes(Shape shape, ref string attributes)
        {
            string style = GetStyleLine(shape.Fill, shape.Stroke, shape.StrokeThickness);
            if (!string.IsNullOrEmpty(style))
                attributes += " " + style;
        }
        /// <summary>
        /// Zero and unset (NaN) positions are left out, since SVG treats a missing x or y as 0.
        /// </summary>
        private static void AddXYPositioningIfNeeded(FrameworkElement element, ref string attributes)
        {
            double x = Canvas.GetLeft(element);
            if ((x != 0) && (!double.IsNaN(x)))
                attributes += string.Format(CultureInfo.InvariantCulture, " x=\"{0}\"", x);
            double y = Canvas.GetTop(element);
            if ((y != 0) && (!double.IsNaN(y)))
                attributes += string.Format(CultureInfo.InvariantCulture, " y=\"{0}\"", y);
        }
        /// <summary>
        /// Width and height come first, then any x and y, then the style attribute, each added
        /// piece starting with a space.
        /// </summary>
        private string GetRectangularShapeAttributes(Shape shape)
        {
            string attributes = string.Format(CultureInfo.InvariantCulture, "width=\"{0}\" height=\"{1}\"", shape.Width, shape.Height);
            AddXYPositioningIfNeeded(shape, ref attributes);
            AddStyleAttributes(shape, ref attributes);
            return attributes;
        }
        private string GetEllipticalShapeAttributes(Ellipse ellipse)
        {
            // SVG places an ellipse by its centre only, so the Canvas position goes into cx and cy.
            // A 40 by 20 ellipse at 0,0 gives cx=20 cy=10 rx=20 ry=10.
            double left = Canvas.GetLeft(ellipse), top = Canvas.GetTop(ellipse);
            string attributes = string.Format(CultureInfo.InvariantCulture, "cx=\"{0}\" cy=\"{1}\" rx=\"{2}\" ry=\"{3}\"",
                (double.IsNaN(left) ? 0 : left) + ellipse.Width / 2, (double.IsNaN(top) ? 0 : top) + ellipse.Height / 2, ellipse.Width / 2, ellipse.Height / 2);
            AddStyleAttributes(ellipse, ref attributes);
            return attributes;
        }
        private void ConvertRectangle(Rectangle rectangle)
        {
            AddTag(codeLines, "rect", GetRectangularShapeAttributes(rectangle));
        }
        private void ConvertEllipse(Ellipse ellipse)
        {
            AddTag(codeLines, "ellipse", GetEllipticalShapeAttributes(ellipse));
        }
        private void ConvertImage(Image image)
        {
            // The file name uses the Name that SaveImage gave the image, written as a relative
            // reference.
            var name = string.Format("ConvertedImages/{0}.png", image.Name);
            var attributes = string.Format(CultureInfo.InvariantCulture, "xlink:href=\"{0}\" width=\"{1}px\" height=\"{2}px\"", name, image.Width, image.Height);
            attributes += GetClipPath();
            AddXYPositioningIfNeeded(image, ref attributes);
            AddTag(codeLines, "image", attributes);
        }
        private void ConvertElements(FrameworkElement parentElement)
        {
            // Children are tested in the order below, Canvas first; children that are not
            // FrameworkElements, such as plain strings, are skipped, and any other
            // FrameworkElement, such as a Grid, is searched for convertible children instead of
            // being drawn.
            foreach (object element in LogicalTreeHelper.GetChildren(parentElement))
            {
                FrameworkElement frameworkElement = element as FrameworkElement;
                if (frameworkElement != null)
                    if (frameworkElement is Canvas)
                        ConvertCanvas(frameworkElement as Canvas);
                    else if (frameworkElement is Polygon)
                        ConvertPolygon(frameworkElement as Polygon);
                    else if (frameworkElement is Path)
                        ConvertPath(frameworkElement as Path);
                    else if (frameworkElement is TextBlock)
                        ConvertTextBlock(frameworkElement as TextBlock);
                    else if (frameworkElement is Rectangle)
                        ConvertRectangle(frameworkElement as Rectangle);
                    else if (frameworkElement is Ellipse)
                        ConvertEllipse(frameworkElement as Ellipse);
                    else if (frameworkElement is Image)
                        ConvertImage(frameworkElement as Image);
                    else
                        ConvertElements(frameworkElement);
            }
        }
        private string GetColor(Color color)
        {
            string val = color.ToString();
            // Drops an opaque alpha: #FF336699 becomes #336699, while translucent values keep all
            // eight digits.
            if (val.Length == 9 && val.ToUpper().StartsWith("#FF"))
                val = "#" + val.Substring(3, val.Length - 3);
            return val;
        }
        private void DeclareGradientStop(StringBuilder defsSection, GradientStop gradientStop)
        {
            Color transparentColor = gradientStop.Color;
            Color withoutTransparency = Color.FromArgb(255, transparentColor.R, transparentColor.G, transparentColor.B);
            // The stop color is written opaque and its alpha goes into stop-opacity as A/256 with
            // at most two decimals: A 128 gives 0.5, and A 255 gives 1 after rounding; an Offset
            // of 0.5 gives 50%.
            AddTag(defsSection, "stop", string.Format(CultureInfo.InvariantCulture, "offset=\"{0}%\" style=\"stop-color:{1};stop-opacity:{2:0.##}\"", ToPercent(gradientStop.Offset), GetColor(withoutTransparency), transparentColor.A / 256.0D));
        }
        private void DeclareGradientStops(StringBuilder defsSection, GradientStopCollection gradientStops)
        {
            foreach (var stop in gradientStops)
                DeclareGradientStop(defsSection, stop);
        }
        private static int ToPercent(double x)
        {
            // The decimal cast keeps two-digit fractions exact before flooring: in double 0.29 *
            // 100 is 28.999999999999996 and floors to 28, while as a decimal it gives 29.
            return (int)Math.Floor((decimal)x * 100);
        }
        private void AddLinearGradient(StringBuilder defsSection, string key, LinearGradientBrush brush)
        {
            Point start = brush.StartPoint;
            Point end = brush.EndPoint;
            int x1 = ToPercent(start.X);
            int y1 = ToPercent(start.Y);
            int x2 = ToPercent(end.X);
            int y2 = ToPercent(end.Y);
            // Coordinates are percentages of the shape's bounding box; StartPoint 0,0 and EndPoint
            // 1,1 give x1="0%" y1="0%" x2="100%" y2="100%".
            AddStartTag(defsSection, "linearGradient", string.Format("id=\"{0}\" x1=\"{1}%\" y1=\"{2}%\" x2=\"{3}%\" y2=\"{4}%\"", key, x1, y1, x2, y2));
            DeclareGradientStops(defsSection, brush.GradientStops);
            AddEndTag(defsSection, "linearGradient");
        }
        private void AddRadialGradient(StringBuilder defsSection, string key, RadialGradientBrush brush)
        {
        }
        private void AddGradient(StringBuilder defsSection, string key, GradientBrush brush)
        {
            if (brush is LinearGradientBrush)
                AddLinearGradient(defsSection, key, (LinearGradientBrush)brush);
            else if (brush is RadialGradientBrush)
                AddRadialGradient(defsSection, key, (RadialGradientBrush)brush);
        }
        private void AddClipPath(StringBuilder defsSection, string key, Geometry clipPath)
        {
            AddStartTag(defsSection, "clipPath", string.Format("id=\"{0}\"", key));
            // The clip geometry is converted into a PathGeometry so its figures print as path
            // data; if that yields null the clipPath element is left empty.
            PathGeometry pathGeometry = PathGeometry.CreateFromGeometry(clipPath);
            if (pathGeometry != null)
                AddTag(defsSection, "path", string.Format(CultureInfo.InvariantCulture, "d=\"{0}\"", pathGeometry.Figures));
            AddEndTag(defsSection, "clipPath");
        }
        private string GenerateDefsSection()
        {
            // With no cached brushes and no clips, no defs element is written at all.
            if (BrushCache.Count == 0 && clipPaths.Count == 0)
                return string.Empty;
            StringBuilder defsSection = new StringBuilder();
            AddStartTag(defsSection, "defs");
            foreach (string key in BrushCache.AllKeys)
            {
                // Cache entries that are not gradient brushes get no definition here.
                GradientBrush gradientBrush = BrushCache.Get(key) as GradientBrush;
                if (gradientBrush != null)
                    AddGradient(defsSection, key, gradientBrush);
            }
            foreach (string key in clipPaths.Keys)
                AddClipPath(defsSection, key, clipPaths[key]);
            AddEndTag(defsSection, "defs");
            return defsSection.ToString();
        }

        public SvgConverter()
        {
            clipPaths = new Dictionary<string, Geometry>();
            parentClips = new Stack<string>();
        }
        public string GetFromWpf(FrameworkElement parentElement)
        {
            // Only the body is renewed per call; startSvgAttributes and ParentViewbox keep
            // whatever an earlier call set.
            codeLines = new StringBuilder();
            if (parentElement is Viewbox)
                ConvertViewbox(parentElement as Viewbox);
            ConvertElements(parentElement);
            string defsSection = GenerateDefsSection();
            string startTag = string.Format("<{0} {1}>", "svg", startSvgAttributes);
            // The closing tag goes at the end of the body, so the concatenation yields start tag,
            // defs, body and closing tag in that order.
            AddEndTag(codeLines, "svg");
            return startTag + defsSection + codeLines;
        }
    }
}
