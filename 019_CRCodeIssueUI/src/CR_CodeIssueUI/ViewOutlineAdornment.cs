/*
 * Paints a translucent, bordered band across the issue indicator margin, with the band's top and
 * bottom held in two registered double properties, ViewTop and ViewBottom. On each Render,
 * GetPaintingRect locates the margin area, UpdateLocation refreshes the bounds from
 * GetPainterParams, and DrawTextViewRect draws the band with those bounds. The fill and border
 * colors depend on whether the dark theme is enabled.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Margins;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform;
using DevExpress.ZenmeRix.Platform.Drawing;
using Point = System.Drawing.Point;
using Color = DevExpress.ZenmeRix.Platform.Drawing.Color;
using Size = System.Drawing.Size;
using System.Drawing;

namespace CR_CodeIssueUI
{
  /// <summary>
  /// Renders the IssueIndicatorPrimitive derivitive layers into the
  /// Issue Indicator Margin.
  /// </summary>
  public class ViewOutlineAdornment : DocumentIssuesAdornmentBase
  {
    public const String ViewTopPropertyName = "ViewTop";
    public const String ViewBottomPropertyName = "ViewBottom";
    private DoubleProperty ViewTopProperty;
    private DoubleProperty ViewBottomProperty;
    public ViewOutlineAdornment(String feature, IElementFrame binding, TextDocument document, TextView view, IComplexMarginPart margin)
      : base(feature, binding, IssuePainterOptions.ViewOutline, document, view, margin)
    {
      RegisterColorProperties();
    }
    /// <summary>
    /// Both properties start at 0, so the band has zero height until UpdateLocation has run.
    /// </summary>
    private void RegisterColorProperties()
    {
      ViewTopProperty = (DoubleProperty)RegisterProperty(ViewTopPropertyName, new DoubleProperty(0));
      ViewBottomProperty = (DoubleProperty)RegisterProperty(ViewBottomPropertyName, new DoubleProperty(0));
    }
    /// <summary>
    /// The rectangle supplies only the horizontal extent, inset by one pixel on the left. The top
    /// is the viewStartY property itself, and the height is bottom minus top at paint time. The
    /// fill alpha is 40 in the dark theme and 140 otherwise.
    /// </summary>
    private void DrawTextViewRect(IDrawingSurface context, Rectangle rect, DoubleProperty viewStartY, DoubleProperty viewStopY)
    {
      bool autoDark = DevExpress.CodeRush.Core.CodeRush.VSSettings.IsDarkThemeEnabled();
      Color color = Color.FromArgb((byte)(autoDark ? 40 : 140), 255, 255, 255);
      Color borderColor = (Color)PlatformEngine.Convert(autoDark ? System.Drawing.Color.FromArgb(50, 92, 121, 252) : System.Drawing.Color.FromArgb(170, 192, 221, 252));
      context.DrawRectangle(borderColor, null, color, null, 1, rect.X + 1, viewStartY, rect.Width - 1, viewStopY.Value - viewStartY.Value);
    }
    /// <summary>
    /// Has an empty body; PaintOutline calls it after the band, and it draws nothing.
    /// </summary>
    private void DrawTextViewOutline(IDrawingSurface context, Rectangle rect, DoubleProperty viewStartY, DoubleProperty viewStopY)
    {
    }
    void PaintOutline(IDrawingSurface context, DevExpress.CodeRush.Core.TextDocument document, DevExpress.CodeRush.Core.TextView view, Rectangle rect)
    {
      DrawTextViewRect(context, rect, ViewTopProperty, ViewBottomProperty);
      DrawTextViewOutline(context, rect, ViewTopProperty, ViewBottomProperty);
    }

    /// <summary>
    /// The result takes its left and top from the geometry's start rectangle, with the top shifted
    /// by Offset, and its size from the whole margin. An empty rectangle is returned when the
    /// located geometry is null.
    /// </summary>
    private Rectangle GetPaintingRect()
    {
      ElementFrameGeometry Geometry = CalculateGeometry();
      Geometry = Geometry.ToLocation();
      if (Geometry == null)
        return Rectangle.Empty;
      Rect MarginRect = Geometry.StartRect;
      Size MarginSize = Margin.Size;
      int Y = (int)MarginRect.Top + Offset;
      return new Rectangle((int)MarginRect.Left, Y, MarginSize.Width, MarginSize.Height);
    }
    /// <summary>
    /// UpdateLocation runs before painting, so the band uses bounds computed for this call rather
    /// than those from the previous render.
    /// </summary>
    public override void Render(IDrawingSurface context)
    {
      if (context == null)
        return;

      Rectangle rect = GetPaintingRect();
      if (rect.IsEmpty)
        return;

      UpdateLocation();
      PaintOutline(context, Document, View, rect);
    }
    /// <summary>
    /// The integer bounds from GetPainterParams are stored into the double properties; the height
    /// value is kept in YScale.
    /// </summary>
    public void UpdateLocation()
    {
      Rectangle rect = GetPaintingRect();
      if (rect.IsEmpty)
        return;

      int viewTop;
      int viewBottom;
      double height;

      GetPainterParams(Document, View, rect, out viewTop, out viewBottom, out height);
      ViewTop = viewTop;
      ViewBottom = viewBottom;
      YScale = height;
    }
    #region Properties
    double _YScale;
    double YScale
    {
      get
      {
        return _YScale;
      }
      set
      {
        _YScale = value;
      }
    }
    /// <summary>
    /// Reads through the registered property by name, so it shares its value with ViewTopProperty,
    /// which is what DrawTextViewRect draws with.
    /// </summary>
    double ViewTop
    {
      get
      {
        return (double)GetValue(ViewTopPropertyName);
      }
      set
      {
        SetValue(ViewTopPropertyName, value);
      }
    }
    double ViewBottom
    {
      get
      {
        return (double)GetValue(ViewBottomPropertyName);
      }
      set
      {
        SetValue(ViewBottomPropertyName, value);
      }
    }
    #endregion
  }
}
