using System.Globalization;
using System.Text;
using System.Windows.Media;
using DevExpress.CodeRush.Core;

namespace CR_XamlPaste
{
    /// <summary>
    /// Writes the GDI+ code of a pasted vector image's fills and outlines, in the active language (C# or Basic): each
    /// colour is a field of the generated class with a property to change it (ColorCache names them), solid fills use
    /// one cached brush per colour, and a linear gradient becomes a GDI+ gradient brush between its first and last
    /// stop over the shape's bounds (relative points) or the drawing's points (absolute ones).
    /// </summary>
    public class GdiBrushes
    {
        static bool IsBasic { get { return CodeRush.Language.Active == "Basic"; } }
        static string Terminator { get { return IsBasic ? string.Empty : ";"; } }

        static string Number(double value)
        {
            return value.ToString("0.####", CultureInfo.InvariantCulture);
        }

        /// <summary>The expression of the brush, or null for a brush GDI+ code isn't written for.</summary>
        static string GetBrushExpression(Brush brush, string name)
        {
            SolidColorBrush solid = brush as SolidColorBrush;
            if (solid != null)
                return string.Format("SolidBrushOf({0})", ColorCache.GetName(solid.Color));
            LinearGradientBrush linear = brush as LinearGradientBrush;
            if (linear == null || linear.GradientStops.Count == 0)
                return null;
            string startColor = ColorCache.GetName(linear.GradientStops[0].Color);
            string endColor = ColorCache.GetName(linear.GradientStops[linear.GradientStops.Count - 1].Color);
            if (linear.MappingMode == BrushMappingMode.Absolute)
                return string.Format("GradientBrushOf(pt({0}, {1}), pt({2}, {3}), {4}, {5})", Number(linear.StartPoint.X), Number(linear.StartPoint.Y),
                    Number(linear.EndPoint.X), Number(linear.EndPoint.Y), startColor, endColor);
            return string.Format("GradientBrushOf(BoundsOf({0}), {1}, {2}, {3}, {4}, {5}, {6})", name, Number(linear.StartPoint.X), Number(linear.StartPoint.Y),
                Number(linear.EndPoint.X), Number(linear.EndPoint.Y), startColor, endColor);
        }

        /// <summary>graphics.method(brush, name): fills the path or points called name.</summary>
        public void Fill(StringBuilder section, string method, Brush brush, string name)
        {
            string brushExpression = GetBrushExpression(brush, name);
            if (brushExpression != null)
                section.AppendLine(string.Format("graphics.{0}({1}, {2}){3}", method, brushExpression, name, Terminator));
        }

        /// <summary>graphics.method(newPen(brush, thickness), name): draws the outline of the path or points called name.</summary>
        public void Outline(StringBuilder section, string method, Brush brush, double thickness, string name)
        {
            string brushExpression = GetBrushExpression(brush, name);
            if (brushExpression != null)
                section.AppendLine(string.Format("graphics.{0}(newPen({1}, {2}), {3}){4}", method, brushExpression, Number(thickness), name, Terminator));
        }

        static string FieldName(int index)
        {
            return "_" + ColorCache.GetName(index).ToLowerInvariant();
        }

        public void AddColorFields(StringBuilder code)
        {
            for (int i = 0; i < ColorCache.Colors.Count; i++)
            {
                Color color = ColorCache.Colors[i];
                string value = string.Format("Color.FromArgb({0}, {1}, {2}, {3})", color.A, color.R, color.G, color.B);
                if (IsBasic)
                    code.AppendLine(string.Format("Private Shared {0} As Color = {1}", FieldName(i), value));
                else
                    code.AppendLine(string.Format("static Color {0} = {1};", FieldName(i), value));
            }
        }

        public void AddColorProperties(StringBuilder code)
        {
            for (int i = 0; i < ColorCache.Colors.Count; i++)
            {
                string name = ColorCache.GetName(i);
                if (IsBasic)
                {
                    code.AppendLine(string.Format("Public Shared Property {0} As Color", name));
                    code.AppendLine(string.Format("Get\r\nReturn {0}\r\nEnd Get", FieldName(i)));
                    code.AppendLine(string.Format("Set(value As Color)\r\n{0} = value\r\nEnd Set", FieldName(i)));
                    code.AppendLine("End Property");
                }
                else
                    code.AppendLine(string.Format("public static Color {0} {{ get {{ return {1}; }} set {{ {1} = value; }} }}", name, FieldName(i)));
            }
        }

        /// <summary>The helpers the fills and outlines call: cached solid brushes, gradient brushes and the bounds they span.</summary>
        public void AddBrushHandling(StringBuilder code)
        {
            if (IsBasic)
                code.AppendLine(@"
Private Shared ReadOnly solidBrushes As New System.Collections.Generic.Dictionary(Of Color, SolidBrush)()

Private Shared Function SolidBrushOf(ByVal color As Color) As Brush
  Dim brush As SolidBrush = Nothing
  If Not solidBrushes.TryGetValue(color, brush) Then
    brush = New SolidBrush(color)
    solidBrushes.Add(color, brush)
  End If
  Return brush
End Function

Private Shared Function GradientBrushOf(ByVal startPoint As PointF, ByVal endPoint As PointF, ByVal startColor As Color, ByVal endColor As Color) As Brush
  If startPoint = endPoint Then Return SolidBrushOf(startColor)
  Return New LinearGradientBrush(startPoint, endPoint, startColor, endColor)
End Function

Private Shared Function GradientBrushOf(ByVal bounds As RectangleF, ByVal startX As Double, ByVal startY As Double, ByVal endX As Double, ByVal endY As Double, ByVal startColor As Color, ByVal endColor As Color) As Brush
  Return GradientBrushOf(New PointF(CSng(bounds.Left + bounds.Width * startX), CSng(bounds.Top + bounds.Height * startY)), New PointF(CSng(bounds.Left + bounds.Width * endX), CSng(bounds.Top + bounds.Height * endY)), startColor, endColor)
End Function

Private Shared Function BoundsOf(ByVal path As GraphicsPath) As RectangleF
  Return path.GetBounds()
End Function

Private Shared Function BoundsOf(ByVal points As PointF()) As RectangleF
  Using path As New GraphicsPath()
    path.AddPolygon(points)
    Return path.GetBounds()
  End Using
End Function");
            else
                code.AppendLine(@"
static readonly System.Collections.Generic.Dictionary<Color, SolidBrush> solidBrushes = new System.Collections.Generic.Dictionary<Color, SolidBrush>();

static Brush SolidBrushOf(Color color)
{
  SolidBrush brush;
  if (!solidBrushes.TryGetValue(color, out brush))
  {
    brush = new SolidBrush(color);
    solidBrushes.Add(color, brush);
  }
  return brush;
}

static Brush GradientBrushOf(PointF startPoint, PointF endPoint, Color startColor, Color endColor)
{
  if (startPoint == endPoint)
    return SolidBrushOf(startColor);
  return new LinearGradientBrush(startPoint, endPoint, startColor, endColor);
}

static Brush GradientBrushOf(RectangleF bounds, double startX, double startY, double endX, double endY, Color startColor, Color endColor)
{
  return GradientBrushOf(new PointF((float)(bounds.Left + bounds.Width * startX), (float)(bounds.Top + bounds.Height * startY)), new PointF((float)(bounds.Left + bounds.Width * endX), (float)(bounds.Top + bounds.Height * endY)), startColor, endColor);
}

static RectangleF BoundsOf(GraphicsPath path)
{
  return path.GetBounds();
}

static RectangleF BoundsOf(PointF[] points)
{
  using (GraphicsPath path = new GraphicsPath())
  {
    path.AddPolygon(points);
    return path.GetBounds();
  }
}");
        }
    }
}
