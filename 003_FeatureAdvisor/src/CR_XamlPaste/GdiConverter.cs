namespace CR_XamlPaste {
  using DevExpress.CodeRush.Core;
  using CR_CreateCode_All.CR_XamlPaste;
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using System.Linq;
  using System.Text;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Media;
  using System.Windows.Shapes;

  public class GdiConverter : ConverterBase {
    public Viewbox ParentViewbox { get; set; }

    GdiBrushes gdiBrushes = new GdiBrushes();
    Dictionary<string, Geometry> clipPaths = new Dictionary<string, Geometry>();
    Stack<string> parentClips = new Stack<string>();

    int pathCount;
    StringBuilder codeLines;
    StringBuilder classStart;
    StringBuilder constantsAndFieldsSection;
    StringBuilder drawToFitSection;
    StringBuilder helperMethodsSection;
    StringBuilder boundsCalculationSection;
    StringBuilder diagnosticsSection;
    StringBuilder drawMethod;
    StringBuilder classEnd;
    StringBuilder drawMethodStart;
    StringBuilder drawMethodInitializeSection;
    StringBuilder drawMethodFuncActionSection;
    StringBuilder drawMethodPathBuildingSection;
    StringBuilder drawMethodPaintingSection;
    StringBuilder drawMethodWrapupSection;
    StringBuilder drawMethodEnd;
    ActionFuncSectionNeeds actionFuncSectionNeeds;

    bool IsBasic { get { return CodeRush.Language.Active == "Basic"; } }

    void WriteMethodStart() {
      drawMethodStart.Clear();
      if (IsBasic)
        drawMethodStart.AppendLine($@"
          ''' <summary>
          ''' {ResourcesXamlPaste.DrawMethodDescription}
          ''' </summary>
          Public Shared Function Draw(ByVal graphics As Graphics, Optional ByVal scale As Double = 1.0, Optional ByVal translateX As Double = 0, Optional ByVal translateY As Double = 0, Optional ByVal angle As Double = 0, Optional ByVal centerX As Double = Double.MinValue, Optional ByVal centerY As Double = Double.MinValue) As RectangleF");
      else
        drawMethodStart.AppendLine($@"
          /// <summary>
          /// {ResourcesXamlPaste.DrawMethodDescription}
          /// </summary>
          public static RectangleF Draw(Graphics graphics, double scale = 1.0, double translateX = 0, double translateY = 0, double angle = 0, double centerX = double.MinValue, double centerY = double.MinValue)
          {{");
    }

    void WriteMethodInitialization() {
      drawMethodInitializeSection.Clear();
      if (IsBasic)
        drawMethodInitializeSection.AppendLine(@"
          Dim saveSmoothingMode As SmoothingMode = graphics.SmoothingMode
          graphics.SmoothingMode = SmoothingMode.AntiAlias");
      else
        drawMethodInitializeSection.AppendLine(@"
          SmoothingMode saveSmoothingMode = graphics.SmoothingMode;
          graphics.SmoothingMode = SmoothingMode.AntiAlias;");
    }

    void WriteMethodWrapup() {
      drawMethodWrapupSection.Clear();
      var terminator = CodeRush.Language.StatementTerminator;
      drawMethodWrapupSection.AppendLine("graphics.SmoothingMode = saveSmoothingMode" + terminator);
      drawMethodWrapupSection.AppendLine("SetBounds(pt(0, 0), pt(OriginalWidth, 0), pt(OriginalWidth, OriginalHeight), pt(0, OriginalHeight))" + terminator);
      if (IsBasic)
        drawMethodWrapupSection.AppendLine("Return GetLastBounds()");
      else
        drawMethodWrapupSection.AppendLine("return GetLastBounds()" + terminator);
    }

    void WriteMethodEnd() {
      drawMethodEnd.Clear();
      if (IsBasic)
        drawMethodEnd.AppendLine("End Function");
      else
        drawMethodEnd.AppendLine("}");
    }

    void ConvertViewbox(Viewbox viewbox) {
      this.ParentViewbox = viewbox;
      WriteMethodStart();
      WriteMethodInitialization();
      WriteMethodWrapup();
      WriteMethodEnd();
    }

    private string AddCanvasClip(Canvas canvas) {
      var key = "clipPath" + clipPaths.Count;
      clipPaths.Add(key, canvas.Clip);
      return string.Format("url(#{0})", key);
    }

    private void SetOriginalWidthAndHeight(double width, double height) {
      constantsAndFieldsSection.Clear();
      constantsAndFieldsSection.Append(CodeRush.Language.GetComment(" These dimensions are calculated from vector data and may be larger than actual size. If rotation appears off-center, try adjusting these values (call DrawBoundingRect after drawing to visualize the center)."));
      if (IsBasic) {
        constantsAndFieldsSection.AppendLine(string.Format(CultureInfo.InvariantCulture, @"Public Const OriginalWidth As Double = {0}", width));
        constantsAndFieldsSection.AppendLine(string.Format(CultureInfo.InvariantCulture, @"Public Const OriginalHeight As Double = {0}", height));
      } else {
        constantsAndFieldsSection.AppendLine(string.Format(CultureInfo.InvariantCulture, @"public const double OriginalWidth = {0};", width));
        constantsAndFieldsSection.AppendLine(string.Format(CultureInfo.InvariantCulture, @"public const double OriginalHeight = {0};", height));
      }
    }

    private void ConvertCanvas(Canvas canvas) {
      if (canvas.Parent == ParentViewbox)
        SetOriginalWidthAndHeight(canvas.Width, canvas.Height);

      if (canvas.Clip != null) {
        try {
          parentClips.Push(AddCanvasClip(canvas));
          ConvertElements(canvas);
        }
        finally { parentClips.Pop(); }
      } else
        ConvertElements(canvas);
    }

    private string GetClipPath() {
      string result;
      if (parentClips.Count > 0)
        result = string.Format(" clip-path=\"{0}\"", parentClips.Peek());
      else
        result = string.Empty;

      return result;
    }

    private string GetStyleLine(Brush fill, Brush stroke, double strokeThickness) {
      return string.Format("style=\"fill:{0};stroke:{1};stroke-width:{2}\"{3}",
           GetColorReference(fill),
           GetColorReference(stroke),
           strokeThickness,
           GetClipPath()
      );
    }

    private void AddPolygonPoints(StringBuilder points, Polygon polygon, string pointArrayName) {
      if (IsBasic) {
        points.Append(string.Format("Dim {0} As PointF() = {{", pointArrayName));
        foreach (var point in polygon.Points)
          points.Append(string.Format(CultureInfo.InvariantCulture, "pt({0},{1}),", point.X, point.Y));

        if (polygon.Points.Count > 0)
          points.Remove(points.Length - 1, 1);
        points.Append("}");
      } else {
        points.Append(string.Format("PointF[] {0} = {{", pointArrayName));
        foreach (var point in polygon.Points)
          points.Append(string.Format(CultureInfo.InvariantCulture, "pt({0},{1}),", point.X, point.Y));

        if (polygon.Points.Count > 0)
          points.Remove(points.Length - 1, 1);
        points.Append("}" + CodeRush.Language.StatementTerminator);
      }
    }

    private void ConvertPolygon(Polygon polygon) {
      pathCount++;
      var name = "p" + pathCount;
      var sb = new StringBuilder();

      actionFuncSectionNeeds.AddNewPt = true;
      AddPolygonPoints(sb, polygon, name);
      drawMethodPathBuildingSection.AppendLine(sb.ToString());

      if (polygon.Fill != null)
        gdiBrushes.Fill(drawMethodPaintingSection, "FillPolygon", polygon.Fill, name);

      if (polygon.Stroke != null) {
        actionFuncSectionNeeds.AddNewPen = true;
        gdiBrushes.Outline(drawMethodPaintingSection, "DrawPolygon", polygon.Stroke, polygon.StrokeThickness, name);
      }
    }

    #region GDI brush-specific

    protected override string GetSolidBrushColor(SolidColorBrush brush) {
      var result = brush.ToString();
      if (result.Length == 9 && result.StartsWith("#")) {
        var alpha = result.Substring(1, 2).ToUpper();
        var rgb = result.Substring(3, result.Length - 3);

        if (alpha == "FF")
          result = "#" + rgb;
        else {
          var r = System.Convert.ToByte(rgb.Substring(0, 2), 16);
          var g = System.Convert.ToByte(rgb.Substring(2, 2), 16);
          var b = System.Convert.ToByte(rgb.Substring(4, 2), 16);
          var color = System.Windows.Media.Color.FromArgb(System.Convert.ToByte(alpha, 16), r, g, b);
          return GetLinearGradientBrushColor(new LinearGradientBrush(color, color, 0));
        }
      }
      return result;
    }

    protected override string GetLinearGradientBrushColor(LinearGradientBrush brush) {
      return BrushCache.GetBrushReference(brush);
    }

    #endregion

    void ConvertPath(System.Windows.Shapes.Path path) {
      pathCount++;
      var pathConverter = new GdiPathConverter(IsBasic, actionFuncSectionNeeds, drawMethodFuncActionSection, drawMethodPaintingSection, drawMethodPathBuildingSection, gdiBrushes, path, pathCount);
      pathConverter.Convert();
      pathConverter.AddPaintingSection();
    }

    void ConvertTextBlock(TextBlock textBlock) {
      codeLines.Append(textBlock.Text);
    }

    private void AddStyleAttributes(Shape shape, ref string attributes) {
      var styleLine = GetStyleLine(shape.Fill, shape.Stroke, shape.StrokeThickness);

      if (!string.IsNullOrEmpty(styleLine))
        attributes = attributes + @" " + styleLine;
    }

    private static void AddXYPositioningIfNeeded(FrameworkElement element, ref string attributes) {
      var x = Canvas.GetLeft(element);
      if (x != 0 && !double.IsNaN(x))
        attributes = attributes + string.Format(@" x=""{0}""", x);

      var y = Canvas.GetTop(element);
      if (y != 0 && !double.IsNaN(y))
        attributes = attributes + string.Format(@" y=""{0}""", y);
    }

    private string GetRectangularShapeAttributes(Shape shape) {
      string attributes = string.Format(@"width=""{0}"" height=""{1}"""
          , shape.Width
          , shape.Height
      );

      AddXYPositioningIfNeeded(shape, ref attributes);
      AddStyleAttributes(shape, ref attributes);
      return attributes;
    }

    private string GetEllipticalShapeAttributes(System.Windows.Shapes.Ellipse ellipse) {
      string attributes = string.Format(@"cx=""{0}"" cy=""{1}"" rx=""{0}"" ry=""{1}"""
          , ellipse.Width
          , ellipse.Height
      );

      AddXYPositioningIfNeeded(ellipse, ref attributes);
      AddStyleAttributes(ellipse, ref attributes);
      return attributes;
    }

    private void ConvertRectangle(Rectangle rectangle) {
    }

    private void ConvertEllipse(Ellipse ellipse) {
    }

    private void ConvertImage(System.Windows.Controls.Image image) {
      var filename = string.Format(@"ConvertedImages/{0}.png", image.Name);
      string attributes = string.Format(@"xlink:href=""{0}"" width=""{1}px"" height=""{2}px"""
          , filename
          , image.Width
          , image.Height);

      attributes += GetClipPath();
      AddXYPositioningIfNeeded(image, ref attributes);
    }

    private void ConvertElements(FrameworkElement parentElement) {
      foreach (var child in LogicalTreeHelper.GetChildren(parentElement)) {
        var childElement = child as FrameworkElement;

        if (childElement != null) {
          if (childElement is Canvas)
            ConvertCanvas(childElement as Canvas);
          else if (childElement is Polygon)
            ConvertPolygon(childElement as Polygon);
          else if (childElement is Path)
            ConvertPath(childElement as Path);
          else if (childElement is TextBlock)
            ConvertTextBlock(childElement as TextBlock);
          else if (childElement is Rectangle)
            ConvertRectangle(childElement as Rectangle);
          else if (childElement is Ellipse)
            ConvertEllipse(childElement as Ellipse);
          else if (childElement is System.Windows.Controls.Image)
            ConvertImage(childElement as System.Windows.Controls.Image);
          else
            ConvertElements(childElement);
        }
      }
    }

    private string GetColor(Color color) {
      var colorString = color.ToString();
      if (colorString.Length == 9 && colorString.ToUpper().StartsWith("#FF"))
        colorString = "#" + colorString.Substring(3, colorString.Length - 3);

      return colorString;
    }

    private void DeclareGradientStop(StringBuilder defsSection, GradientStop gradientStop) {
      var color = gradientStop.Color;
      var fullColor = Color.FromArgb(255, color.R, color.G, color.B);
    }

    private void DeclareGradientStops(StringBuilder defsSection, GradientStopCollection gradientStops) {
      foreach (var gradientStop in gradientStops)
        DeclareGradientStop(defsSection, gradientStop);
    }

    static int ToPercent(double x) {
      return (int)System.Math.Floor(x * 100);
    }

    private void AddLinearGradient(StringBuilder defsSection, string key, LinearGradientBrush brush) {
      var startPoint = brush.StartPoint;
      var endPoint = brush.EndPoint;

      var startX = ToPercent(startPoint.X);
      var startY = ToPercent(startPoint.Y);

      var endX = ToPercent(endPoint.X);
      var endY = ToPercent(endPoint.Y);

      DeclareGradientStops(defsSection, brush.GradientStops);
    }

    private void AddRadialGradient(StringBuilder defsSection, string key, RadialGradientBrush brush) {
    }

    private void AddGradient(StringBuilder defsSection, string key, GradientBrush brush) {
      var linearGradientBrush = brush as LinearGradientBrush;
      if (linearGradientBrush != null)
        AddLinearGradient(defsSection, key, linearGradientBrush);
      else {
        var radialGradientBrush = brush as RadialGradientBrush;
        if (radialGradientBrush != null)
          AddRadialGradient(defsSection, key, radialGradientBrush);
      }
    }

    private void AddClipPath(StringBuilder defsSection, string key, Geometry clipPath) {
    }

    void BuildDrawMethodActionFuncs() {
      if (actionFuncSectionNeeds.AddNewPen) {
        if (IsBasic)
          drawMethodFuncActionSection.AppendLine("Dim newPen As Func(Of Brush, Double, Pen) = Function(brush, thickness) New Pen(brush, CSng(thickness * scale))");
        else
          drawMethodFuncActionSection.AppendLine("Func<Brush, double, Pen> newPen = (brush, thickness) => new Pen(brush, (float)(thickness * scale));");
      }

      if (actionFuncSectionNeeds.NeedsNewPt) {
        if (IsBasic) {
          drawMethodFuncActionSection.AppendLine("Dim translate As Func(Of Double, Double, PointF) = Function(x, y) GetTranslation(x, y, translateX, translateY)");
          drawMethodFuncActionSection.AppendLine("Dim rotate As Func(Of Double, Double, PointF) = GetRotation(scale, angle, centerX, centerY, translate)");
          drawMethodFuncActionSection.AppendLine("Dim pt As Func(Of Double, Double, PointF) = Function(x, y) rotate(x * scale, y * scale)");
        } else {
          drawMethodFuncActionSection.AppendLine("Func<double, double, PointF> translate = (x, y) => GetTranslation(x, y, translateX, translateY);");
          drawMethodFuncActionSection.AppendLine("Func<double, double, PointF> rotate = GetRotation(scale, angle, centerX, centerY, translate);");
          drawMethodFuncActionSection.AppendLine("Func<double, double, PointF> pt = (x, y) => rotate(x * scale, y * scale);");
        }
      }

      if (actionFuncSectionNeeds.AddLine) {
        if (IsBasic)
          drawMethodFuncActionSection.AppendLine("Dim line As Action(Of GraphicsPath, Double, Double, Double, Double) = Sub(path, startX, startY, endX, endY) path.AddLine(pt(startX, startY), pt(endX, endY))");
        else
          drawMethodFuncActionSection.AppendLine("Action<GraphicsPath, double, double, double, double> line = (path, startX, startY, endX, endY) => path.AddLine(pt(startX, startY), pt(endX, endY));");
      }

      if (actionFuncSectionNeeds.AddBezier) {
        if (IsBasic)
          drawMethodFuncActionSection.AppendLine("Dim bezier As Action(Of GraphicsPath, Double, Double, Double, Double, Double, Double, Double, Double) = Sub(path, startX, startY, control1X, control1Y, control2X, control2Y, endX, endY) path.AddBezier(pt(startX, startY), pt(control1X, control1Y), pt(control2X, control2Y), pt(endX, endY))");
        else
          drawMethodFuncActionSection.AppendLine("Action<GraphicsPath, double, double, double, double, double, double, double, double> bezier = (path, startX, startY, control1X, control1Y, control2X, control2Y, endX, endY) => path.AddBezier(pt(startX, startY), pt(control1X, control1Y), pt(control2X, control2Y), pt(endX, endY));");
      }

      if (actionFuncSectionNeeds.AddStart) {
        if (IsBasic)
          drawMethodFuncActionSection.AppendLine("Dim start As Action(Of GraphicsPath) = Sub(path) path.StartFigure()");
        else
          drawMethodFuncActionSection.AppendLine("Action<GraphicsPath> start = (path) => path.StartFigure();");
      }

      if (actionFuncSectionNeeds.AddClose) {
        if (IsBasic)
          drawMethodFuncActionSection.AppendLine("Dim close As Action(Of GraphicsPath) = Sub(path) path.CloseFigure()");
        else
          drawMethodFuncActionSection.AppendLine("Action<GraphicsPath> close = (path) => path.CloseFigure();");
      }
    }

    void BuildDrawMethod() {
      BuildDrawMethodActionFuncs();
      drawMethod.Append(drawMethodStart.ToString());
      drawMethod.Append(drawMethodInitializeSection.ToString());
      drawMethod.Append(drawMethodFuncActionSection.ToString());
      drawMethod.Append(drawMethodPathBuildingSection.ToString());
      drawMethod.Append(drawMethodPaintingSection.ToString());
      drawMethod.Append(drawMethodWrapupSection.ToString());
      drawMethod.Append(drawMethodEnd.ToString());

      if (IsBasic)
        drawMethod.AppendLine("#End Region");
      else
        drawMethod.AppendLine("#endregion");
    }

    void BuildClassStart() {
      var className = "VectorShape";
      if (IsBasic)
        classStart.AppendLine($"Public Class {className}");
      else {
        classStart.AppendLine($"public class {className}");
        classStart.AppendLine("{");
      }
    }

    void BuildClassEnd() {
      if (IsBasic)
        classEnd.AppendLine("End Class");
      else
        classEnd.AppendLine("}");
    }

    void AddBasicConstantsAndFields() {
      constantsAndFieldsSection.AppendLine();
      constantsAndFieldsSection.AppendLine("#Region \"private fields\"");
      constantsAndFieldsSection.AppendLine("Private Shared lowerLeft As PointF");
      constantsAndFieldsSection.AppendLine("Private Shared lowerRight As PointF");
      constantsAndFieldsSection.AppendLine("Private Shared upperLeft As PointF");
      constantsAndFieldsSection.AppendLine("Private Shared upperRight As PointF");
      constantsAndFieldsSection.AppendLine("Private Shared center As PointF");
      constantsAndFieldsSection.AppendLine("Private Shared left As Single");
      constantsAndFieldsSection.AppendLine("Private Shared top As Single");
      constantsAndFieldsSection.AppendLine("Private Shared right As Single");
      constantsAndFieldsSection.AppendLine("Private Shared bottom As Single");
      constantsAndFieldsSection.AppendLine("#End Region");
      constantsAndFieldsSection.AppendLine();
      constantsAndFieldsSection.AppendLine("#Region \"Anchoring constants (for SnapDraw method)\"");
      constantsAndFieldsSection.AppendLine("Public Const AnchorTop As AnchorStyles = AnchorStyles.Top Or AnchorStyles.Left Or AnchorStyles.Right");
      constantsAndFieldsSection.AppendLine("Public Const AnchorBottom As AnchorStyles = AnchorStyles.Bottom Or AnchorStyles.Left Or AnchorStyles.Right");
      constantsAndFieldsSection.AppendLine("Public Const AnchorRight As AnchorStyles = AnchorStyles.Top Or AnchorStyles.Bottom Or AnchorStyles.Right");
      constantsAndFieldsSection.AppendLine("Public Const AnchorLeft As AnchorStyles = AnchorStyles.Top Or AnchorStyles.Bottom Or AnchorStyles.Left");
      constantsAndFieldsSection.AppendLine("Public Const AnchorCenter As AnchorStyles = AnchorStyles.Top Or AnchorStyles.Bottom Or AnchorStyles.Left Or AnchorStyles.Right");
      constantsAndFieldsSection.AppendLine("Public Const AnchorTopLeft As AnchorStyles = AnchorStyles.Top Or AnchorStyles.Left");
      constantsAndFieldsSection.AppendLine("Public Const AnchorTopRight As AnchorStyles = AnchorStyles.Top Or AnchorStyles.Right");
      constantsAndFieldsSection.AppendLine("Public Const AnchorBottomLeft As AnchorStyles = AnchorStyles.Bottom Or AnchorStyles.Left");
      constantsAndFieldsSection.AppendLine("Public Const AnchorBottomRight As AnchorStyles = AnchorStyles.Bottom Or AnchorStyles.Right");
      constantsAndFieldsSection.AppendLine("#End Region");
    }

    void AddCSharpConstantsAndFields() {
      constantsAndFieldsSection.AppendLine("#region private fields");
      constantsAndFieldsSection.AppendLine("private static PointF lowerLeft;");
      constantsAndFieldsSection.AppendLine("private static PointF lowerRight;");
      constantsAndFieldsSection.AppendLine("private static PointF upperLeft;");
      constantsAndFieldsSection.AppendLine("private static PointF upperRight;");
      constantsAndFieldsSection.AppendLine("private static PointF center;");
      constantsAndFieldsSection.AppendLine("private static float left;");
      constantsAndFieldsSection.AppendLine("private static float top;");
      constantsAndFieldsSection.AppendLine("private static float right;");
      constantsAndFieldsSection.AppendLine("private static float bottom;");
      constantsAndFieldsSection.AppendLine("#endregion");
      constantsAndFieldsSection.AppendLine();
      constantsAndFieldsSection.AppendLine("#region Anchoring constants (for SnapDraw method)");
      constantsAndFieldsSection.AppendLine("public const AnchorStyles AnchorTop = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;");
      constantsAndFieldsSection.AppendLine("public const AnchorStyles AnchorBottom = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;");
      constantsAndFieldsSection.AppendLine("public const AnchorStyles AnchorRight = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;");
      constantsAndFieldsSection.AppendLine("public const AnchorStyles AnchorLeft = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;");
      constantsAndFieldsSection.AppendLine("public const AnchorStyles AnchorCenter = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;");
      constantsAndFieldsSection.AppendLine("public const AnchorStyles AnchorTopLeft = AnchorStyles.Top | AnchorStyles.Left;");
      constantsAndFieldsSection.AppendLine("public const AnchorStyles AnchorTopRight = AnchorStyles.Top | AnchorStyles.Right;");
      constantsAndFieldsSection.AppendLine("public const AnchorStyles AnchorBottomLeft = AnchorStyles.Bottom | AnchorStyles.Left;");
      constantsAndFieldsSection.AppendLine("public const AnchorStyles AnchorBottomRight = AnchorStyles.Bottom | AnchorStyles.Right;");
      constantsAndFieldsSection.AppendLine("#endregion");
    }

    void AddConstantsAndFields() {
      if (IsBasic)
        AddBasicConstantsAndFields();
      else
        AddCSharpConstantsAndFields();

      codeLines.Append(constantsAndFieldsSection.ToString());
    }

    void BuildClass() {
      BuildClassStart();
      BuildClassEnd();

      codeLines.Append(classStart.ToString());
      gdiBrushes.AddColorFields(codeLines);
      AddConstantsAndFields();
      codeLines.Append(diagnosticsSection.ToString());
      codeLines.Append(helperMethodsSection.ToString());
      codeLines.Append(boundsCalculationSection.ToString());
      codeLines.Append(drawToFitSection.ToString());
      codeLines.Append(drawMethod.ToString());
      gdiBrushes.AddBrushHandling(codeLines);
      gdiBrushes.AddColorProperties(codeLines);
      codeLines.Append(classEnd.ToString());
    }

    void BuildDrawToFitSection() {
      var drawToHeightDescription = ResourcesXamlPaste.DrawToHeightDescription;
      var drawToWidthDescription = ResourcesXamlPaste.DrawToWidthDescription;
      var returnsBoundingRect = ResourcesXamlPaste.ReturnsBoundingRectangle;

      drawToFitSection.AppendLine();

      if (IsBasic) {
        drawToFitSection.AppendLine($@"#Region ""Drawing methods""
          ''' <summary>
          ''' {drawToHeightDescription}
          ''' </summary>
          Public Shared Function DrawToHeight(ByVal graphics As Graphics, ByVal height As Double, Optional ByVal translateX As Double = 0, Optional ByVal translateY As Double = 0, Optional ByVal angle As Double = 0, Optional ByVal centerX As Double = Double.MinValue, Optional ByVal centerY As Double = Double.MinValue) As RectangleF
            Dim scale As Double = height / OriginalHeight
            Return Draw(graphics, scale, translateX, translateY, angle, centerX, centerY)
          End Function
                                                                        
          ''' <summary>
          ''' {drawToWidthDescription}
          ''' </summary>
          Public Shared Function DrawToWidth(ByVal graphics As Graphics, ByVal width As Double, Optional ByVal translateX As Double = 0, Optional ByVal translateY As Double = 0, Optional ByVal angle As Double = 0, Optional ByVal centerX As Double = Double.MinValue, Optional ByVal centerY As Double = Double.MinValue) As RectangleF
            Dim scale As Double = width / OriginalWidth
            Return Draw(graphics, scale, translateX, translateY, angle, centerX, centerY)
          End Function
                                    
                                    
          ''' <summary>
          ''' Draws this shape inside the specified boundingRect, anchored as specified.
          ''' </summary>
          ''' <returns>{returnsBoundingRect}</returns>
          Public Shared Function SnapDraw(graphics As Graphics, styles As AnchorStyles, boundingRect As RectangleF, Optional scale As Double = 1.0, Optional angle As Double = 0) As RectangleF
	          GetBoundingRect(scale, boundingRect.Left, boundingRect.Top, angle)   ' sets internal fields
	          Dim xPos As Double = 0
	          Dim yPos As Double = 0

	          Dim has As Func(Of AnchorStyles, AnchorStyles, Boolean) = Function(existingStyles, test) (existingStyles And test) = test

	          If has(styles, AnchorStyles.Left Or AnchorStyles.Right) Then  ' Horizontal Center
		          xPos = (boundingRect.Right - boundingRect.Left) / 2.0 - (center.X - boundingRect.Left)
	          ElseIf has(styles, AnchorStyles.Left) Then
		          xPos = boundingRect.Left - left
	          ElseIf has(styles, AnchorStyles.Right) Then
		          xPos = boundingRect.Right - right - 1
	          End If

	          If has(styles, AnchorStyles.Top Or AnchorStyles.Bottom) Then  ' Vertical Center
		          yPos = (boundingRect.Bottom - boundingRect.Top) / 2.0 - (center.Y - boundingRect.Top)
	          ElseIf has(styles, AnchorStyles.Top) Then
		          yPos = boundingRect.Top - top
	          ElseIf has(styles, AnchorStyles.Bottom) Then
		          yPos = boundingRect.Bottom - bottom - 1
	          End If

	          Return Draw(graphics, scale, boundingRect.Left + xPos, boundingRect.Top + yPos, angle)
          End Function
                                    
          ''' <summary>
          ''' Draws this shape at the specified scale and angle, aligned to the bottom center of the specified boundingRect.
          ''' </summary>
          ''' <returns>{returnsBoundingRect}</returns>
          Public Shared Function SnapBottom(graphics As Graphics, boundingRect As RectangleF, Optional scale As Double = 1.0, Optional angle As Double = 0) As RectangleF
            Return SnapDraw(graphics, AnchorBottom, boundingRect, scale, angle)
          End Function
                                    
          ''' <summary>
          ''' Draws this shape at the specified scale and angle, aligned to the right center of the specified boundingRect.
          ''' </summary>
          ''' <returns>{returnsBoundingRect}</returns>
          Public Shared Function SnapRight(graphics As Graphics, boundingRect As RectangleF, Optional scale As Double = 1.0, Optional angle As Double = 0) As RectangleF
            Return SnapDraw(graphics, AnchorRight, boundingRect, scale, angle)
          End Function
                                    
          ''' <summary>
          ''' Draws this shape at the specified scale and angle, aligned to the top center of the specified boundingRect.
          ''' </summary>
          ''' <returns>{returnsBoundingRect}</returns>
          Public Shared Function SnapTop(graphics As Graphics, boundingRect As RectangleF, Optional scale As Double = 1.0, Optional angle As Double = 0) As RectangleF
            Return SnapDraw(graphics, AnchorTop, boundingRect, scale, angle)
          End Function
                                    
          ''' <summary>
          ''' Draws this shape at the specified scale and angle, aligned to the left center of the specified boundingRect.
          ''' </summary>
          ''' <returns>{returnsBoundingRect}</returns>
          Public Shared Function SnapLeft(graphics As Graphics, boundingRect As RectangleF, Optional scale As Double = 1.0, Optional angle As Double = 0) As RectangleF
            Return SnapDraw(graphics, AnchorLeft, boundingRect, scale, angle)
          End Function
                                    
          ''' <summary>
          ''' Draws this shape at the specified scale and angle, aligned to the top left of the specified boundingRect.
          ''' </summary>
          ''' <returns>{returnsBoundingRect}</returns>
          Public Shared Function SnapTopLeft(graphics As Graphics, boundingRect As RectangleF, Optional scale As Double = 1.0, Optional angle As Double = 0) As RectangleF
            Return SnapDraw(graphics, AnchorTopLeft, boundingRect, scale, angle)
          End Function
                                    
          ''' <summary>
          ''' Draws this shape at the specified scale and angle, aligned to the bottom left of the specified boundingRect.
          ''' </summary>
          ''' <returns>{returnsBoundingRect}</returns>
          Public Shared Function SnapBottomLeft(graphics As Graphics, boundingRect As RectangleF, Optional scale As Double = 1.0, Optional angle As Double = 0) As RectangleF
            Return SnapDraw(graphics, AnchorBottomLeft, boundingRect, scale, angle)
          End Function
                                    
          ''' <summary>
          ''' Draws this shape at the specified scale and angle, aligned to the top right of the specified boundingRect.
          ''' </summary>
          ''' <returns>{returnsBoundingRect}</returns>
          Public Shared Function SnapTopRight(graphics As Graphics, boundingRect As RectangleF, Optional scale As Double = 1.0, Optional angle As Double = 0) As RectangleF
            Return SnapDraw(graphics, AnchorTopRight, boundingRect, scale, angle)
          End Function
                                    
          ''' <summary>
          ''' Draws this shape at the specified scale and angle, aligned to the bottom right of the specified boundingRect.
          ''' </summary>
          ''' <returns>{returnsBoundingRect}</returns>
          Public Shared Function SnapBottomRight(graphics As Graphics, boundingRect As RectangleF, Optional scale As Double = 1.0, Optional angle As Double = 0) As RectangleF
            Return SnapDraw(graphics, AnchorBottomRight, boundingRect, scale, angle)
          End Function
                                    
          ''' <summary>
          ''' Draws this shape at the specified scale and angle, aligned to the vertical and horizontal center of the specified boundingRect.
          ''' </summary>
          ''' <returns>{returnsBoundingRect}</returns>
          Public Shared Function SnapCenter(graphics As Graphics, boundingRect As RectangleF, Optional scale As Double = 1.0, Optional angle As Double = 0) As RectangleF
            Return SnapDraw(graphics, AnchorCenter, boundingRect, scale, angle)
          End Function");
      } else {
        drawToFitSection.AppendLine($@"#region Drawing methods
          /// <summary>
          /// {drawToHeightDescription}
          /// </summary>
          public static RectangleF DrawToHeight(Graphics graphics, double height, double translateX = 0, double translateY = 0, double angle = 0, double centerX = double.MinValue, double centerY = double.MinValue)
          {{
            double scale = height / OriginalHeight;
            return Draw(graphics, scale, translateX, translateY, angle, centerX, centerY);
          }}
                                    
          /// <summary>
          /// {drawToWidthDescription}
          /// </summary>
          public static RectangleF DrawToWidth(Graphics graphics, double width, double translateX = 0, double translateY = 0, double angle = 0, double centerX = double.MinValue, double centerY = double.MinValue)
          {{
            double scale = width / OriginalWidth;
            return Draw(graphics, scale, translateX, translateY, angle, centerX, centerY);
          }}

          /// <summary>
          /// Draws this shape inside the specified boundingRect, anchored as specified.
          /// </summary>
          /// <returns>{returnsBoundingRect}</returns>
          public static RectangleF SnapDraw(Graphics graphics, AnchorStyles anchorStyles, RectangleF boundingRect, double scale = 1.0, double angle = 0)
          {{
            GetBoundingRect(scale, boundingRect.Left, boundingRect.Top, angle); // sets internal fields
            double xPos = 0;
            double yPos = 0;

            Func<AnchorStyles, AnchorStyles, bool> has = (existingStyles, test) => (existingStyles & test) == test;

            if (has(anchorStyles, AnchorStyles.Left | AnchorStyles.Right)) // Horizontal Center
              xPos = (boundingRect.Right - boundingRect.Left) / 2.0 - (center.X - boundingRect.Left);
            else if (has(anchorStyles, AnchorStyles.Left))
              xPos = boundingRect.Left - left;
            else if (has(anchorStyles, AnchorStyles.Right))
              xPos = boundingRect.Right - right - 1;

            if (has(anchorStyles, AnchorStyles.Top | AnchorStyles.Bottom)) // Vertical Center
              yPos = (boundingRect.Bottom - boundingRect.Top) / 2.0 - (center.Y - boundingRect.Top);
            else if (has(anchorStyles, AnchorStyles.Top))
              yPos = boundingRect.Top - top;
            else if (has(anchorStyles, AnchorStyles.Bottom))
              yPos = boundingRect.Bottom - bottom - 1;

            return Draw(graphics, scale, boundingRect.Left + xPos, boundingRect.Top + yPos, angle);
          }}

          /// <summary>
          /// Draws this shape at the specified scale and angle, aligned to the bottom center of the specified boundingRect.
          /// </summary>
          /// <returns>{returnsBoundingRect}</returns>
          public static RectangleF SnapBottom(Graphics graphics, RectangleF boundingRect, double scale = 1.0, double angle = 0)
          {{
            return SnapDraw(graphics, AnchorBottom, boundingRect, scale, angle);
          }}

          /// <summary>
          /// Draws this shape at the specified scale and angle, aligned to the right center of the specified boundingRect.
          /// </summary>
          /// <returns>{returnsBoundingRect}</returns>
          public static RectangleF SnapRight(Graphics graphics, RectangleF boundingRect, double scale = 1.0, double angle = 0)
          {{
            return SnapDraw(graphics, AnchorRight, boundingRect, scale, angle);
          }}

          /// <summary>
          /// Draws this shape at the specified scale and angle, aligned to the top center of the specified boundingRect.
          /// </summary>
          /// <returns>{returnsBoundingRect}</returns>
          public static RectangleF SnapTop(Graphics graphics, RectangleF boundingRect, double scale = 1.0, double angle = 0)
          {{
            return SnapDraw(graphics, AnchorTop, boundingRect, scale, angle);
          }}

          /// <summary>
          /// Draws this shape at the specified scale and angle, aligned to the left center of the specified boundingRect.
          /// </summary>
          /// <returns>{returnsBoundingRect}</returns>
          public static RectangleF SnapLeft(Graphics graphics, RectangleF boundingRect, double scale = 1.0, double angle = 0)
          {{
            return SnapDraw(graphics, AnchorLeft, boundingRect, scale, angle);
          }}

          /// <summary>
          /// Draws this shape at the specified scale and angle, aligned to the top left of the specified boundingRect.
          /// </summary>
          /// <returns>{returnsBoundingRect}</returns>
          public static RectangleF SnapTopLeft(Graphics graphics, RectangleF boundingRect, double scale = 1.0, double angle = 0)
          {{
            return SnapDraw(graphics, AnchorTopLeft, boundingRect, scale, angle);
          }}

          /// <summary>
          /// Draws this shape at the specified scale and angle, aligned to the bottom left of the specified boundingRect.
          /// </summary>
          /// <returns>{returnsBoundingRect}</returns>
          public static RectangleF SnapBottomLeft(Graphics graphics, RectangleF boundingRect, double scale = 1.0, double angle = 0)
          {{
            return SnapDraw(graphics, AnchorBottomLeft, boundingRect, scale, angle);
          }}

          /// <summary>
          /// Draws this shape at the specified scale and angle, aligned to the top right of the specified boundingRect.
          /// </summary>
          /// <returns>{returnsBoundingRect}</returns>
          public static RectangleF SnapTopRight(Graphics graphics, RectangleF boundingRect, double scale = 1.0, double angle = 0)
          {{
            return SnapDraw(graphics, AnchorTopRight, boundingRect, scale, angle);
          }}

          /// <summary>
          /// Draws this shape at the specified scale and angle, aligned to the bottom right of the specified boundingRect.
          /// </summary>
          /// <returns>{returnsBoundingRect}</returns>
          public static RectangleF SnapBottomRight(Graphics graphics, RectangleF boundingRect, double scale = 1.0, double angle = 0)
          {{
            return SnapDraw(graphics, AnchorBottomRight, boundingRect, scale, angle);
          }}

          /// <summary>
          /// Draws this shape at the specified scale and angle, aligned to the vertical and horizontal center of the specified boundingRect.
          /// </summary>
          /// <returns>{returnsBoundingRect}</returns>
          public static RectangleF SnapCenter(Graphics graphics, RectangleF boundingRect, double scale = 1.0, double angle = 0)
          {{
            return SnapDraw(graphics, AnchorCenter, boundingRect, scale, angle);
          }}");
      }
    }

    void AddBoundsCalculation() {
      boundsCalculationSection.AppendLine();
      if (IsBasic)
        boundsCalculationSection.AppendLine(@"#Region ""Bounds calculation""
          Private Shared Sub SetBounds(topLeft As PointF, topRight As PointF, bottomRight As PointF, bottomLeft As PointF)
	          lowerLeft = bottomLeft
	          lowerRight = bottomRight
	          upperRight = topRight
	          upperLeft = topLeft
          End Sub

          ''' <summary>
          ''' Returns the bounding rect of the most recent drawing of this vector shape.
          ''' Call GetBoundingRect instead if you need to calculate a new bounding rect.
          ''' </summary>
          Public Shared Function GetLastBounds() As RectangleF
	          Dim min As Func(Of Single, Single, Single, Single, Single) = Function(v1, v2, v3, v4) Math.Min(v1, Math.Min(v2, Math.Min(v3, v4)))
	          Dim max As Func(Of Single, Single, Single, Single, Single) = Function(v1, v2, v3, v4) Math.Max(v1, Math.Max(v2, Math.Max(v3, v4)))
	          left = min(upperLeft.X, lowerRight.X, upperRight.X, lowerLeft.X)
	          top = min(upperLeft.Y, lowerRight.Y, upperRight.Y, lowerLeft.Y)
	          right = max(upperLeft.X, lowerRight.X, upperRight.X, lowerLeft.X)
	          bottom = max(upperLeft.Y, lowerRight.Y, upperRight.Y, lowerLeft.Y)
	          center = New PointF((left + right) / 2, (top + bottom) / 2)
	          Return RectangleF.FromLTRB(left, top, right, bottom)
          End Function

          ''' <summary>
          ''' Calculates and returns a new bounding rect for this vector shape at the specified scale, translation, and rotation (around the specified center point).
          ''' </summary>
          Public Shared Function GetBoundingRect(Optional scale As Double = 1.0, Optional translateX As Double = 0, Optional translateY As Double = 0, Optional angle As Double = 0, Optional centerX As Double = Double.MinValue, Optional centerY As Double = Double.MinValue) As RectangleF
	          Dim translate As Func(Of Double, Double, PointF) = Function(x, y) GetTranslation(x, y, translateX, translateY)
	          Dim rotate As Func(Of Double, Double, PointF) = GetRotation(scale, angle, centerX, centerY, translate)
	          Dim pt As Func(Of Double, Double, PointF) = Function(x, y) rotate(x * scale, y * scale)

	          SetBounds(pt(0, 0), pt(OriginalWidth, 0), pt(OriginalWidth, OriginalHeight), pt(0, OriginalHeight))
	          Return GetLastBounds()
          End Function
          #End Region");
      else
        boundsCalculationSection.AppendLine(@"#region Bounds calculation
          private static void SetBounds(PointF topLeft, PointF topRight, PointF bottomRight, PointF bottomLeft)
          {
            lowerLeft = bottomLeft;
            lowerRight = bottomRight;
            upperRight = topRight;
            upperLeft = topLeft;
          }

          /// <summary>
          /// Returns the bounding rect of the most recent drawing of this vector shape.
          /// Call GetBoundingRect instead if you need to calculate a new bounding rect.
          /// </summary>
          public static RectangleF GetLastBounds()
          {
            Func<float, float, float, float, float> min = (v1, v2, v3, v4) => Math.Min(v1, Math.Min(v2, Math.Min(v3, v4)));
            Func<float, float, float, float, float> max = (v1, v2, v3, v4) => Math.Max(v1, Math.Max(v2, Math.Max(v3, v4)));
            left = min(upperLeft.X, lowerRight.X, upperRight.X, lowerLeft.X);
            top = min(upperLeft.Y, lowerRight.Y, upperRight.Y, lowerLeft.Y);
            right = max(upperLeft.X, lowerRight.X, upperRight.X, lowerLeft.X);
            bottom = max(upperLeft.Y, lowerRight.Y, upperRight.Y, lowerLeft.Y);
            center = new PointF((left + right) / 2, (top + bottom) / 2);
            return RectangleF.FromLTRB(left, top, right, bottom);
          }

          /// <summary>
          /// Calculates and returns a new bounding rect for this vector shape at the specified scale, translation, and rotation (around the specified center point).
          /// </summary>
          public static RectangleF GetBoundingRect(double scale = 1.0, double translateX = 0, double translateY = 0, double angle = 0, double centerX = double.MinValue, double centerY = double.MinValue)
          {
            Func<double, double, PointF> translate = (x, y) => GetTranslation(x, y, translateX, translateY);
            Func<double, double, PointF> rotate = GetRotation(scale, angle, centerX, centerY, translate);
            Func<double, double, PointF> pt = (x, y) => rotate(x * scale, y * scale);

            SetBounds(pt(0, 0), pt(OriginalWidth, 0), pt(OriginalWidth, OriginalHeight), pt(0, OriginalHeight));
            return GetLastBounds();
          }
          #endregion");
    }

    void AddHelperMethods() {
      helperMethodsSection.AppendLine();
      if (IsBasic)
        helperMethodsSection.AppendLine(@"#Region ""Helper methods""
          Private Shared Function GetRotation(scale As Double, angle As Double, centerX As Double, centerY As Double, translate As Func(Of Double, Double, PointF)) As Func(Of Double, Double, PointF)
	          Dim rotate As Func(Of Double, Double, PointF) = translate
	          If angle <> 0 Then
		          If centerX = Double.MinValue Then
			          centerX = scale * OriginalWidth / 2.0
		          End If
		          If centerY = Double.MinValue Then
			          centerY = scale * OriginalHeight / 2.0
		          End If
		          Dim theta As Double = (Math.PI / 180) * angle
		          rotate = Function(x, y) translate(CSng(Math.Cos(theta) * (x - centerX) - Math.Sin(theta) * (y - centerY) + centerX), CSng(Math.Sin(theta) * (x - centerX) + Math.Cos(theta) * (y - centerY) + centerY))
	          End If
	          Return rotate
          End Function

          Private Shared Function GetTranslation(x As Double, y As Double, translateX As Double, translateY As Double) As PointF
	          Return New PointF(CSng(translateX + x), CSng(translateY + y))
          End Function
          #End Region");
      else
        helperMethodsSection.AppendLine(@"#region Helper methods
        private static Func<double, double, PointF> GetRotation(double scale, double angle, double centerX, double centerY, Func<double, double, PointF> translate)
        {
          Func<double, double, PointF> rotate = translate;
          if (angle != 0)
          {
            if (centerX == double.MinValue)
              centerX = scale * OriginalWidth / 2.0;
            if (centerY == double.MinValue)
              centerY = scale * OriginalHeight / 2.0;
            double theta = (Math.PI / 180) * angle;
            rotate = (x, y) => translate((float)(Math.Cos(theta) * (x - centerX) - Math.Sin(theta) * (y - centerY) + centerX), (float)(Math.Sin(theta) * (x - centerX) + Math.Cos(theta) * (y - centerY) + centerY));
          }
          return rotate;
        }

        private static PointF GetTranslation(double x, double y, double translateX, double translateY)
        {
          return new PointF((float)(translateX + x), (float)(translateY + y));
        }
        #endregion");
    }

    void AddDiagnostics() {
      diagnosticsSection.AppendLine();
      if (IsBasic)
        diagnosticsSection.AppendLine(@"#Region ""Diagnostics""
          Public Shared Sub DrawBoundingRect(graphics As Graphics)
	          Dim points As PointF() = {lowerLeft, lowerRight, upperRight, upperLeft, lowerLeft}
	          graphics.DrawLines(Pens.Pink, points)
	          DrawCrossHairs(graphics, Pens.PowderBlue, lowerLeft)
	          DrawCrossHairs(graphics, Pens.PowderBlue, lowerRight)
	          DrawCrossHairs(graphics, Pens.PowderBlue, upperRight)
	          DrawCrossHairs(graphics, Pens.PowderBlue, upperLeft)
	          DrawCrossHairs(graphics, Pens.LightSeaGreen, center)
          End Sub

          Public Shared Sub DrawCrossHairs(graphics As Graphics, pen As Pen, pt As PointF, Optional hairLength As Single = 5)
	          DrawCrossHairs(graphics, pen, pt.X, pt.Y, hairLength)
          End Sub

          Public Shared Sub DrawCrossHairs(graphics As Graphics, pen As Pen, centerX As Double, centerY As Double, Optional hairLength As Single = 5)
	          graphics.DrawLine(pen, New PointF(CSng(centerX) - hairLength, CSng(centerY)), New PointF(CSng(centerX) + hairLength, CSng(centerY)))
	          graphics.DrawLine(pen, New PointF(CSng(centerX), CSng(centerY) - hairLength), New PointF(CSng(centerX), CSng(centerY) + hairLength))
          End Sub
          #End Region");
      else
        diagnosticsSection.AppendLine(@"    #region Diagnostics
          public static void DrawBoundingRect(Graphics graphics)
          {
            PointF[] points = { lowerLeft, lowerRight, upperRight, upperLeft, lowerLeft };
            graphics.DrawLines(Pens.Pink, points);
            DrawCrossHairs(graphics, Pens.PowderBlue, lowerLeft);
            DrawCrossHairs(graphics, Pens.PowderBlue, lowerRight);
            DrawCrossHairs(graphics, Pens.PowderBlue, upperRight);
            DrawCrossHairs(graphics, Pens.PowderBlue, upperLeft);
            DrawCrossHairs(graphics, Pens.LightSeaGreen, center);
          }

          public static void DrawCrossHairs(Graphics graphics, Pen pen, PointF pt, float hairLength = 5)
          {
            DrawCrossHairs(graphics, pen, pt.X, pt.Y, hairLength);
          }

          public static void DrawCrossHairs(Graphics graphics, Pen pen, double centerX, double centerY, float hairLength = 5)
          {
            graphics.DrawLine(pen, new PointF((float)centerX - hairLength, (float)centerY), new PointF((float)centerX + hairLength, (float)centerY));
            graphics.DrawLine(pen, new PointF((float)centerX, (float)centerY - hairLength), new PointF((float)centerX, (float)centerY + hairLength));
          }
          #endregion");
    }

    public string GetFromWpf(FrameworkElement parentElement) {
      ColorCache.Clear();
      BrushCache.Clear();

      actionFuncSectionNeeds = new ActionFuncSectionNeeds();
      codeLines = new StringBuilder();
      drawMethodStart = new StringBuilder();
      drawMethodInitializeSection = new StringBuilder();
      drawMethodFuncActionSection = new StringBuilder();
      drawMethodPathBuildingSection = new StringBuilder();
      drawMethodPaintingSection = new StringBuilder();
      drawMethodWrapupSection = new StringBuilder();
      drawMethodEnd = new StringBuilder();
      classStart = new StringBuilder();
      constantsAndFieldsSection = new StringBuilder();
      drawToFitSection = new StringBuilder();
      diagnosticsSection = new StringBuilder();
      helperMethodsSection = new StringBuilder();
      boundsCalculationSection = new StringBuilder();
      drawMethod = new StringBuilder();
      classEnd = new StringBuilder();

      if (parentElement is Viewbox)
        ConvertViewbox(parentElement as Viewbox);

      ConvertElements(parentElement);

      AddDiagnostics();
      AddHelperMethods();
      AddBoundsCalculation();
      BuildDrawToFitSection();
      BuildDrawMethod();
      BuildClass();

      return codeLines.ToString();
    }
  }
}
