/*
 * Base painter for tile icons: it draws an image from SharedImages at a configured opacity, plus
 * optional text in a configured color. Subclasses supply both values from IColorOptions through
 * the two abstract getters. ReloadColors copies those values into the property objects that the
 * draw calls pass to the drawing surface. So a colour change is made by calling ReloadColors, not
 * by creating a new painter.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Platform.Drawing;
using CR_DebuggerVisualizer.Options;

namespace CR_DebuggerVisualizer {
  internal abstract class TileIconPainter {
    private readonly DoubleProperty _ImageOpacityProperty;
    private readonly ColorProperty _TextColorProperty;


    private Color TextColor { get { return _TextColorProperty.Value; } set { _TextColorProperty.Value = value; } }
    private double FillOpacity { get { return _ImageOpacityProperty.Value; } set { _ImageOpacityProperty.Value = value; } }

    public DoubleProperty ImageOpacityProperty { get { return _ImageOpacityProperty; } }
    public ColorProperty TextColorProperty { get { return _TextColorProperty; } }

    /// <summary>
    /// Opacity stays 0 and the text color stays Color.Zero until ReloadColors first runs.
    /// </summary>
    public TileIconPainter() {
      _ImageOpacityProperty = new DoubleProperty(0);
      _TextColorProperty = new ColorProperty(Color.Zero);
    }

    protected abstract double GetImagesOpacity(IColorOptions options);
    protected abstract Color GetTextColor(IColorOptions options);

    public void DrawTileIcon(IDrawingSurface context, Rect bounds, TileIconData data) {
      Image image = SharedImages.GetImage(data.PlatformImage);
      DrawImage(context, bounds, image);
      // Null or empty text is not drawn. Other text is placed 5 units right and 3 down from the
      // top-left corner, at font size 8.
      if (!String.IsNullOrEmpty(data.TextValue)) {
        DrawText(context, bounds.TopLeft.Offset(5, 3), data.TextValue);
      }
    }

    protected void DrawImage(IDrawingSurface context, Rect bounds, Image image) {
      context.DrawImage(image, bounds, _ImageOpacityProperty);
    }

    protected void DrawText(IDrawingSurface context, Point textPoint, string text) {
      context.DrawString(text, CodeRush.VSSettings.FontName, 8, _TextColorProperty, textPoint);
    }


    public void ReloadColors(IColorOptions options) {
      FillOpacity = GetImagesOpacity(options);
      TextColor = GetTextColor(options);
    }
  }
}
