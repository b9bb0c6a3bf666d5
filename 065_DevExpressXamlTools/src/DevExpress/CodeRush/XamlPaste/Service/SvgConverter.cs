/*
 * Converts a WPF element tree of canvases, shapes, text and images into an SVG document string.
 * GetFromWpf walks the logical tree through ConvertElements, which hands each child to a converter
 * for its type, and that converter appends tags to codeLines. During the walk, converters register
 * gradient brushes and canvas clips in two dictionaries under generated ids and refer to them as
 * url(#id). GenerateDefsSection then writes those entries as a defs block, so it must run after
 * the walk. State lives on the instance, so each conversion needs a fresh SvgConverter.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace DevExpress.CodeRush.XamlPaste.Service
{
    public partial class SvgConverter
    {
        /// <summary>
        /// Gradients referenced by the body, keyed gradient0, gradient1 and so on.
        /// GetExistingGradientBrush reuses the key of an equal brush, so the defs block holds each
        /// distinct gradient once.
        /// </summary>
        readonly Dictionary<string, GradientBrush> gradientBrushes = new Dictionary<string, GradientBrush>();
        /// <summary>
        /// Clip geometries of clipped canvases, keyed clipPath0, clipPath1 and so on. Unlike
        /// gradients these are not deduplicated, so each clipped canvas gets its own entry.
        /// </summary>
        readonly Dictionary<string, Geometry> clipPaths = new Dictionary<string, Geometry>();
        /// <summary>
        /// Body of the SVG, filled by the converters and reset by GetFromWpf. The root tag and defs
        /// are put in front of it only at the end.
        /// </summary>
        StringBuilder codeLines;
        /// <summary>
        /// Attributes for the root svg tag, taken from the Canvas that sits directly inside
        /// ParentViewbox. If no such Canvas is met it stays null, and string.Format then leaves the
        /// root tag without size attributes.
        /// </summary>
        string startSvgAttributes;
        /// <summary>
        /// The url(#clipPathN) references of the clipped canvases being converted right now, with
        /// the innermost on top.
        /// </summary>
        Stack<string> parentClips = new Stack<string>();
        /// <summary>
        /// Viewbox whose direct Canvas child defines the SVG size. ConvertViewbox sets it when the
        /// converted root is a Viewbox.
        /// </summary>
        public Viewbox ParentViewbox { get; set; }
        void ConvertViewbox(Viewbox viewbox)
        {
            ParentViewbox = viewbox;
        }
        /// <summary>
        /// Registers the canvas clip under the next free key; entries are never removed, so Count
        /// gives unique keys. Returns the reference form that clip-path attributes need.
        /// </summary>
        string AddCanvasClip(Canvas canvas)
        {
            string key = "clipPath" + clipPaths.Count;
            clipPaths.Add(key, canvas.Clip);
            return "url(#" + key + ")";
        }
        void ConvertCanvas(Canvas canvas)
        {
            // The canvas directly under the viewbox sets the document size. viewBox uses the same
            // numbers, so one user unit equals one pixel.
            if (Equals(canvas.Parent, ParentViewbox))
                startSvgAttributes = string.Format(CultureInfo.InvariantCulture, "width=\"{0}px\" height=\"{1}px\" viewBox=\"0 0 {0} {1}\"",
                    canvas.Width, canvas.Height);
            double left = Canvas.GetLeft(canvas);
            double top = Canvas.GetTop(canvas);
            // Offsets are applied only to canvases inside another Canvas; the position of a
            // top-level canvas is ignored. NaN means Left or Top was never set, for example
            // Left=10 with Top unset gives translate(10,0).
            bool offset = canvas.Parent is Canvas && ((left != 0 && !double.IsNaN(left)) || (top != 0 && !double.IsNaN(top)));
            if (offset)
                AddStartTag(codeLines, "g", string.Format(CultureInfo.InvariantCulture, "transform=\"translate({0},{1})\"",
                    double.IsNaN(left) ? 0 : left, double.IsNaN(top) ? 0 : top));
            if (canvas.Clip != null)
            {
                // The finally pops even when conversion throws, so the stack never keeps the clip
                // of an abandoned canvas.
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
            // Closes the group opened above; the same offset flag guards both ends, so the tags
            // stay balanced.
            if (offset)
                AddEndTag(codeLines, "g");
        }
        /// <summary>
        /// Only the innermost clip on the stack is applied and outer clips are not combined with
        /// it. The leading space lets callers append the result directly after another attribute.
        /// </summary>
        string GetClipPath()
        {
            string result;
            if (parentClips.Count > 0)
                result = string.Format(" clip-path=\"{0}\"", parentClips.Peek());
            else
                result = string.Empty;
            return result;
        }
        /// <summary>
        /// Colours go through GetColor, so a gradient or translucent solid brush becomes a
        /// url(#gradientN) reference and a missing brush becomes none; any active clip-path follows
        /// the style attribute.
        /// </summary>
        string GetStyleLine(Brush fill, Brush stroke, double strokeThickness)
        {
            return string.Format(CultureInfo.InvariantCulture, "style=\"fill:{0};stroke:{1};stroke-width:{2}\"{3}",
                GetColor(fill), GetColor(stroke), strokeThickness, GetClipPath());
        }
        void ConvertPolygon(Polygon polygon)
        {
            // PointCollection is formatted with the invariant culture, giving space-separated x,y
            // pairs, the form SVG points accepts.
            string style = GetStyleLine(polygon.Fill, polygon.Stroke, polygon.StrokeThickness);
            string parameters;
            if (string.IsNullOrEmpty(style))
                parameters = string.Format(CultureInfo.InvariantCulture, "points=\"{0}\"", polygon.Points);
            else
                parameters = string.Format(CultureInfo.InvariantCulture, "points=\"{0}\" {1}", polygon.Points, style);
            AddTag(codeLines, "polygon", parameters);
        }
        /// <summary>
        /// SolidColorBrush.ToString gives #AARRGGBB and an opaque colour is shortened to #RRGGBB. A
        /// translucent colour cannot carry alpha in a plain fill value, so it becomes a linear
        /// gradient with two stops of the same colour whose stops carry the opacity, and the
        /// url(#gradientN) reference is returned. Example: #80112233 gives alpha 80 and the rest
        /// 112233. Any other string form passes through unchanged.
        /// </summary>
        string GetSolidBrushColor(SolidColorBrush brush)
        {
            string stringRepresentation = brush.ToString();
            if (stringRepresentation.Length == 9 && stringRepresentation.StartsWith("#"))
            {
                string alpha = stringRepresentation.Substring(1, 2).ToUpper();
                string rest = stringRepresentation.Substring(3, stringRepresentation.Length - 3);
                if (alpha == "FF")
                    stringRepresentation = "#" + rest;
                else
                {
                    byte r = Convert.ToByte(rest.Substring(0, 2), 16);
                    byte g = Convert.ToByte(rest.Substring(2, 2), 16);
                    byte b = Convert.ToByte(rest.Substring(4, 2), 16);
                    Color color = Color.FromArgb(Convert.ToByte(alpha, 16), r, g, b);
                    LinearGradientBrush gradientBrush = new LinearGradientBrush(color, color, 0);
                    return GetLinearGradientBrushColor(gradientBrush);
                }
            }
            return stringRepresentation;
        }
        bool GradientStopMatches(GradientStop stop1, GradientStop stop2)
        {
            // Stops are compared in collection order and match only when both colour and offset
            // are equal.
            return stop1.Color == stop2.Color && stop1.Offset == stop2.Offset;
        }
        bool GradientStopsMatch(GradientStopCollection stops1, GradientStopCollection stops2)
        {
            if (stops1.Count != stops2.Count)
                return false;
            for (int i = 0; i < stops1.Count; i++)
                if (!GradientStopMatches(stops1[i], stops2[i]))
                    return false;
            return true;
        }
        bool LinearGradientBrushesMatch(LinearGradientBrush brush1, LinearGradientBrush brush2)
        {
            if (brush1 == null || brush2 == null)
                return false;
            if (brush1.StartPoint != brush2.StartPoint)
                return false;
            if (brush1.EndPoint != brush2.EndPoint)
                return false;
            return GradientStopsMatch(brush1.GradientStops, brush2.GradientStops);
        }
        bool RadialGradientBrushesMatch(RadialGradientBrush brush1, RadialGradientBrush brush2)
        {
            if (brush1 == null || brush2 == null)
                return false;
            if (brush1.Center != brush2.Center || brush1.GradientOrigin != brush2.GradientOrigin)
                return false;
            if (brush1.RadiusX != brush2.RadiusX || brush1.RadiusY != brush2.RadiusY)
                return false;
            return GradientStopsMatch(brush1.GradientStops, brush2.GradientStops);
        }
        /// <summary>
        /// The comparison is picked from the type of brush1. If brush2 has the other type, the as
        /// cast gives null and the match fails.
        /// </summary>
        bool GradientBrushesMatch(GradientBrush brush1, GradientBrush brush2)
        {
            if (brush1 is LinearGradientBrush)
                return LinearGradientBrushesMatch(brush1 as LinearGradientBrush, brush2 as LinearGradientBrush);
            else
                return RadialGradientBrushesMatch(brush1 as RadialGradientBrush, brush2 as RadialGradientBrush);
        }
        /// <summary>
        /// Linear search over the registered gradients. Returns the first key whose brush matches
        /// on geometry and stops, or null.
        /// </summary>
        string GetExistingGradientBrush(GradientBrush brush)
        {
            foreach (string key in gradientBrushes.Keys)
                if (GradientBrushesMatch(brush, gradientBrushes[key]))
                    return key;
            return null;
        }
        /// <summary>
        /// Reuses the key of an equal registered brush. Otherwise it registers this brush under
        /// gradientN, with N the current count, so the first new brush is gradient0.
        /// </summary>
        string GetLinearGradientBrushColor(LinearGradientBrush brush)
        {
            string existingKey = GetExistingGradientBrush(brush);
            string key;
            if (!string.IsNullOrEmpty(existingKey))
                key = existingKey;
            else
            {
                key = "gradient" + gradientBrushes.Count;
                gradientBrushes.Add(key, brush);
            }
            return "url(#" + key + ")";
        }
        /// <summary>
        /// Null brushes, and brush types other than linear gradient and solid colour, yield none.
        /// </summary>
        string GetColor(Brush brush)
        {
            string color = "none";
            if (brush == null)
                return color;
            if (brush is LinearGradientBrush)
                color = GetLinearGradientBrushColor((LinearGradientBrush)brush);
            else if (brush is SolidColorBrush)
                color = GetSolidBrushColor((SolidColorBrush)brush);
            return color;
        }
        void ConvertPath(Path path)
        {
            // Geometry strings may start with an F0 or F1 fill-rule prefix, which SVG path data
            // does not accept, so it is stripped. The fill rule itself is not carried over.
            string pathDescription = path.Data.ToString(CultureInfo.InvariantCulture);
            if (pathDescription.StartsWith("F1"))
                pathDescription = pathDescription.Substring(2);
            if (pathDescription.StartsWith("F0"))
                pathDescription = pathDescription.Substring(2);
            AddTag(codeLines, "path", string.Format(CultureInfo.InvariantCulture, "stroke=\"{1}\" stroke-width=\"{2}\" fill=\"{3}\" d=\"{0}\"{4}",
                pathDescription, GetColor(path.Stroke), path.StrokeThickness, GetColor(path.Fill), GetClipPath()));
        }
        void ConvertTextBlock(TextBlock textBlock)
        {
            // alignment-baseline text-before-edge makes y the top of the text, like Canvas.Top in
            // WPF. Unset positions become 0.
            AddStartTag(codeLines, "text",
                string.Format(CultureInfo.InvariantCulture, "x=\"{0}\" y=\"{1}\" fill=\"{2}\" font-family=\"{3}\" font-size=\"{4}\" alignment-baseline=\"text-before-edge\"",
                double.IsNaN(Canvas.GetLeft(textBlock)) ? 0 : Canvas.GetLeft(textBlock),
                double.IsNaN(Canvas.GetTop(textBlock)) ? 0 : Canvas.GetTop(textBlock), GetColor(textBlock.Foreground),
                textBlock.FontFamily, textBlock.FontSize));
            // Escapes XML special characters such as < and &, so the text cannot break the markup.
            codeLines.Append(System.Security.SecurityElement.Escape(textBlock.Text));
            AddEndTag(codeLines, "text");
        }
        /// <summary>
        /// Writes a self-closing tag on its own line. Empty parameters avoid a trailing space
        /// inside the tag.
        /// </summary>
        void AddTag(StringBuilder lines, string tagName, string parameters = "")
        {
            if (string.IsNullOrEmpty(parameters))
                lines.AppendFormat("<{0}/>", tagName);
            else
                lines.AppendFormat("<{0} {1}/>", tagName, parameters);
            lines.AppendLine();
        }
        /// <summary>
        /// Writes an opening tag on its own line. The caller must later pair it with AddEndTag on
        /// the same builder.
        /// </summary>
        void AddStartTag(StringBuilder lines, string tagName, string parameters = "")
        {
            if (string.IsNullOrEmpty(parameters))
                lines.AppendFormat("<{0}>", tagName);
            else
                lines.AppendFormat("<{0} {1}>", tagName, parameters);
            lines.AppendLine();
        }
        void AddEndTag(StringBuilder lines, string tagName)
        {
            lines.AppendFormat("</{0}>", tagName);
            lines.AppendLine();
        }
        void AddStyleAttributes(Shape shape, ref string attributes)
        {
            // Appends the style and any clip-path after a separating space.
            string style = GetStyleLine(shape.Fill, shape.Stroke, shape.StrokeThickness);
            if (!string.IsNullOrEmpty(style))
                attributes += " " + style;
        }
        /// <summary>
        /// Zero and NaN (unset) positions are left out, since SVG x and y default to 0.
        /// </summary>
        static void AddXYPositioningIfNeeded(FrameworkElement element, ref string attributes)
        {
            double left = Canvas.GetLeft(element);
            if (left != 0 && !double.IsNaN(left))
                attributes += string.Format(CultureInfo.InvariantCulture, " x=\"{0}\"", left);
            double top = Canvas.GetTop(element);
            if (top != 0 && !double.IsNaN(top))
                attributes += string.Format(CultureInfo.InvariantCulture, " y=\"{0}\"", top);
        }
        string GetRectangularShapeAttributes(Shape shape)
        {
            // Width and Height come from the explicit size properties of the shape, not from its
            // rendered size.
            string attributes = string.Format(CultureInfo.InvariantCulture, "width=\"{0}\" height=\"{1}\"", shape.Width, shape.Height);
            AddXYPositioningIfNeeded(shape, ref attributes);
            AddStyleAttributes(shape, ref attributes);
            return attributes;
        }
        string GetEllipticalShapeAttributes(Ellipse ellipse)
        {
            // SVG places an ellipse by its centre only, so the Canvas position goes into cx and cy.
            double left = Canvas.GetLeft(ellipse), top = Canvas.GetTop(ellipse);
            // Example: Left 10, Top unset, Width 20 and Height 30 give cx 20, cy 15, rx 10 and ry
            // 15.
            string attributes = string.Format(CultureInfo.InvariantCulture, "cx=\"{0}\" cy=\"{1}\" rx=\"{2}\" ry=\"{3}\"",
                (double.IsNaN(left) ? 0 : left) + ellipse.Width / 2, (double.IsNaN(top) ? 0 : top) + ellipse.Height / 2, ellipse.Width / 2, ellipse.Height / 2);
            AddStyleAttributes(ellipse, ref attributes);
            return attributes;
        }
        void ConvertRectangle(Rectangle rectangle)
        {
            AddTag(codeLines, "rect", GetRectangularShapeAttributes(rectangle));
        }
        void ConvertEllipse(Ellipse ellipse)
        {
            AddTag(codeLines, "ellipse", GetEllipticalShapeAttributes(ellipse));
        }
        void ConvertImage(Image image)
        {
            // The href assumes the PNG was saved as ConvertedImages/<Name>.png.
            // XamlPaste.SaveImage arranges this by naming the image ConvertedImage plus an index
            // before conversion.
            string href = string.Format("ConvertedImages/{0}.png", image.Name);
            string attributes = string.Format(CultureInfo.InvariantCulture, "xlink:href=\"{0}\" width=\"{1}px\" height=\"{2}px\"",
                href, image.Width, image.Height);
            attributes += GetClipPath();
            AddXYPositioningIfNeeded(image, ref attributes);
            AddTag(codeLines, "image", attributes);
        }
        /// <summary>
        /// Walks logical children in order, which SVG uses as painting order. Children that are not
        /// FrameworkElements are skipped. Unrecognised elements are not written themselves, but
        /// their children are searched, so shapes inside them still appear.
        /// </summary>
        void ConvertElements(FrameworkElement parentElement)
        {
            foreach (object child in LogicalTreeHelper.GetChildren(parentElement))
            {
                FrameworkElement element = child as FrameworkElement;
                if (element != null)
                {
                    if (element is Canvas)
                        ConvertCanvas(element as Canvas);
                    else if (element is Polygon)
                        ConvertPolygon(element as Polygon);
                    else if (element is Path)
                        ConvertPath(element as Path);
                    else if (element is TextBlock)
                        ConvertTextBlock(element as TextBlock);
                    else if (element is Rectangle)
                        ConvertRectangle(element as Rectangle);
                    else if (element is Ellipse)
                        ConvertEllipse(element as Ellipse);
                    else if (element is Image)
                        ConvertImage(element as Image);
                    else ConvertElements(element);
                }
            }
        }
        /// <summary>
        /// Used for gradient stops: an opaque #FFRRGGBB is shortened to #RRGGBB and other strings
        /// pass through.
        /// </summary>
        string GetColor(Color color)
        {
            string stringRepresentation = color.ToString();
            if (stringRepresentation.Length == 9 && stringRepresentation.ToUpper().StartsWith("#FF"))
                stringRepresentation = "#" + stringRepresentation.Substring(3, stringRepresentation.Length - 3);
            return stringRepresentation;
        }
        void DeclareGradientStop(StringBuilder defsSection, GradientStop gradientStop)
        {
            Color color = gradientStop.Color;
            // The stop colour is made opaque and its alpha moves to stop-opacity, written with at
            // most two decimals, because SVG keeps colour and opacity apart.
            Color opaqueColor = Color.FromArgb(255, color.R, color.G, color.B);
            AddTag(defsSection, "stop", string.Format(CultureInfo.InvariantCulture, "offset=\"{0}%\" style=\"stop-color:{1};stop-opacity:{2:0.##}\"",
                ToPercent(gradientStop.Offset), GetColor(opaqueColor), color.A / 256.0));
        }
        void DeclareGradientStops(StringBuilder defsSection, GradientStopCollection gradientStops)
        {
            foreach (GradientStop step in gradientStops)
                DeclareGradientStop(defsSection, step);
        }
        /// <summary>
        /// Floors x times 100 using decimal arithmetic, for example 0.5 gives 50 and 0.333 gives
        /// 33.
        /// </summary>
        static int ToPercent(double x)
        {
            return (int)Math.Floor((decimal)x * 100);
        }
        void AddLinearGradient(StringBuilder defsSection, string key, LinearGradientBrush brush)
        {
            Point startPoint = brush.StartPoint;
            Point endPoint = brush.EndPoint;
            // The points are taken as fractions and written as percentages. Example: StartPoint
            // (0,0.5) and EndPoint (1,0.5) give x1 0%, y1 50%, x2 100% and y2 50%.
            int x1 = ToPercent(startPoint.X);
            int y1 = ToPercent(startPoint.Y);
            int x2 = ToPercent(endPoint.X);
            int y2 = ToPercent(endPoint.Y);
            AddStartTag(defsSection, "linearGradient", string.Format("id=\"{0}\" x1=\"{1}%\" y1=\"{2}%\" x2=\"{3}%\" y2=\"{4}%\"", key, x1, y1, x2, y2));
            DeclareGradientStops(defsSection, brush.GradientStops);
            AddEndTag(defsSection, "linearGradient");
        }
        void AddRadialGradient(StringBuilder defsSection, string key, RadialGradientBrush brush)
        {
        }
        void AddGradient(StringBuilder defsSection, string key, GradientBrush brush)
        {
            // Nothing is written for gradient types other than linear and radial.
            if (brush is LinearGradientBrush)
                AddLinearGradient(defsSection, key, brush as LinearGradientBrush);
            else if (brush is RadialGradientBrush)
                AddRadialGradient(defsSection, key, brush as RadialGradientBrush);
        }
        void AddClipPath(StringBuilder defsSection, string key, Geometry clipPath)
        {
            AddStartTag(defsSection, "clipPath", string.Format("id=\"{0}\"", key));
            // Any geometry is turned into a PathGeometry so its Figures string can serve as SVG
            // path data. If that yields null, the clipPath is written empty.
            PathGeometry pathGeometry = PathGeometry.CreateFromGeometry(clipPath);
            if (pathGeometry != null)
                AddTag(defsSection, "path", string.Format(CultureInfo.InvariantCulture, "d=\"{0}\"", pathGeometry.Figures));
            AddEndTag(defsSection, "clipPath");
        }
        string GenerateDefsSection()
        {
            // Must run after ConvertElements, which fills both dictionaries. Returns an empty
            // string when nothing was registered, so no empty defs block appears.
            if (gradientBrushes.Count == 0 && clipPaths.Count == 0)
                return string.Empty;
            StringBuilder defsSection = new StringBuilder();
            AddStartTag(defsSection, "defs");
            foreach (string key in gradientBrushes.Keys)
                AddGradient(defsSection, key, gradientBrushes[key]);
            foreach (string key in clipPaths.Keys)
                AddClipPath(defsSection, key, clipPaths[key]);
            AddEndTag(defsSection, "defs");
            return defsSection.ToString();
        }
        public string GetFromWpf(FrameworkElement parentElement)
        {
            codeLines = new StringBuilder();
            FrameworkElement element = parentElement as FrameworkElement;
            if (element is Viewbox)
                ConvertViewbox(element as Viewbox);
            ConvertElements(element);
            string svg = GenerateDefsSection();
            // The root tag is put in front with no line break, followed by defs and then the body.
            // The closing svg tag is appended to codeLines. The dictionaries and
            // startSvgAttributes are not reset, so XamlPaste creates a new converter for each
            // conversion.
            string root = string.Format("<{0} {1}>", "svg", startSvgAttributes);
            AddEndTag(codeLines, "svg");
            return root + svg + codeLines;
        }
    }
}
