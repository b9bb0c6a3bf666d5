using System;
using System.Collections.Generic;

namespace DevExpress.ZenmeRix.Platform.Drawing {
	/// <summary>
	/// What a visual object draws on, in platform-neutral terms; each platform (GDI, WPF) supplies
	/// its own surface through PlatformEngine.CreateDrawingSurface. Colors, opacities, thicknesses
	/// and points given as properties stay bound: a later change of their value repaints.
	/// </summary>
	public interface IDrawingSurface : IDisposable {
		IMultiFormattedString CreateMultiFormattedString();
		Image GetCroppedImage(Image image, Rect rect);
		Size MeasureString(string text, string fontName, double fontSize);
		Size MeasureString(string text, string fontName, double fontSize, FontStyle fontStyle);
		Size MeasureString(string text, string fontName, double fontSize, FontStyle fontStyle, bool useDisplayFormat);
		Size MeasureString(string text, string fontName, double fontSize, bool useDisplayFormat);
		void ClearImage(ColorProperty color, ref Image image);
		void Clip(Rect region);
		void DrawArrow(ColorProperty fillColor, ColorProperty borderColor, double fillColorOpacity, double borderColorOpacity, ConvertablePointProperty startPoint, DoubleProperty sideLength, double angle);
		void DrawBezier(ColorProperty fillColor, ColorProperty penColor, DoubleProperty penOpacity, DoubleProperty penThickness, IEnumerable<Point> points);
		void DrawBezier(ColorProperty fillColor, ColorProperty penColor, DoubleProperty penOpacity, IEnumerable<Point> points);
		void DrawBezier(ColorProperty fillColor, ColorProperty penColor, IEnumerable<Point> points);
		void DrawBezier(ColorProperty fillColor, DoubleProperty fillOpacity, ColorProperty penColor, DoubleProperty penOpacity, DoubleProperty penThickness, IEnumerable<Point> points);
		void DrawBezier(ColorProperty fillColor, DoubleProperty fillOpacity, ColorProperty penColor, DoubleProperty penOpacity, IEnumerable<Point> points);
		void DrawBezier(ColorProperty fillColor, DoubleProperty fillOpacity, ColorProperty penColor, IEnumerable<Point> points);
		void DrawBezierLine(ColorProperty penColor, IEnumerable<Point> points);
		void DrawBezierLine(ColorProperty penColor, IEnumerable<Point> points, double lineWidth);
		void DrawBezierLineWithArrowCap(ColorProperty penColor, IEnumerable<Point> points);
		void DrawCircumference(ColorProperty penColor, DoubleProperty penOpacity, DoubleProperty penThickness, double centerX, double centerY, DoubleProperty radiusX, DoubleProperty radiusY);
		void DrawCorner(CornerDirection direction, ColorProperty penColor, DoubleProperty penThickness, DoubleProperty penOpacity, DoubleProperty sideLength, PointProperty cornerPoint);
		void DrawEllipse(ColorProperty fillColor, DoubleProperty fillOpacity, ColorProperty penColor, DoubleProperty penOpacity, DoubleProperty penThickness, double x, double y, double width, double height);
		void DrawImage(Image image, Rect destRect, Rect srcRect);
		void DrawImage(Image image, Rect rect);
		void DrawImage(Image image, Rect rect, DoubleProperty imageOpacity);
		void DrawLine(ColorProperty penColor, DoubleProperty penThickness, Point p0, Point p1);
		void DrawLine(ColorProperty penColor, DoubleProperty penThickness, Point p0, Point p1, LineStyle lineStyle);
		void DrawLine(ColorProperty penColor, DoubleProperty x1, DoubleProperty y1, DoubleProperty x2, DoubleProperty y2, DoubleProperty penOpacity, DoubleProperty thickness);
		void DrawLine(ColorProperty penColor, Point p0, Point p1);
		void DrawLine(ColorProperty penColor, Point p0, Point p1, DoubleProperty penOpacity);
		void DrawLine(ColorProperty penColor, Point p0, Point p1, DoubleProperty penOpacity, DoubleProperty thickness);
		void DrawLine(ColorProperty penColor, Point p0, Point p1, DoubleProperty penOpacity, DoubleProperty thickness, LineStyle lineStyle);
		void DrawLine(ColorProperty penColor, Point p0, Point p1, DoubleProperty penOpacity, LineStyle lineStyle);
		void DrawLine(ColorProperty penColor, Point p0, Point p1, LineStyle lineStyle);
		void DrawLines(ColorProperty penColor, DoubleProperty thickness, IEnumerable<Point> points);
		void DrawObject<TObject>(TObject obj);
		void DrawPixel(ColorProperty penColor, Point p);
		void DrawPixel(ColorProperty penColor, Point p, DoubleProperty penOpacity);
		void DrawPolygon(ColorProperty fillColor, ColorProperty penColor, DoubleProperty penThickness, IEnumerable<Point> points);
		void DrawPolygon(ColorProperty fillColor, ColorProperty penColor, IEnumerable<Point> points);
		void DrawRectangle(ColorProperty fillColor, ColorProperty penColor, Rect rect);
		void DrawRectangle(ColorProperty fillColor, DoubleProperty fillOpacity, ColorProperty penColor, DoubleProperty penOpacity, DoubleProperty penThickness, DoubleProperty left, DoubleProperty top, DoubleProperty width, DoubleProperty height);
		void DrawRectangle(ColorProperty fillColor, DoubleProperty fillOpacity, ColorProperty penColor, DoubleProperty penOpacity, DoubleProperty penThickness, Rect rect);
		void DrawRectangle(ColorProperty fillColor, DoubleProperty fillOpacity, ColorProperty penColor, DoubleProperty penOpacity, DoubleProperty penThickness, Rect rect, DoubleProperty corderRadius);
		void DrawRectangle(ColorProperty startFillColor, ColorProperty endFillColor, ColorProperty penColor, Rect rect);
		void DrawSelectionBar(CornerDirection direction, ColorProperty penColor, DoubleProperty penThickness, DoubleProperty widthProperty, DoubleProperty heightProperty, PointProperty cornerPoint);
		void DrawString(IMultiFormattedString formattedString, Point point);
		void DrawString(IMultiFormattedString formattedString, Rect rect);
		void DrawString(IMultiFormattedString formattedString, bool wrapText, Point point);
		void DrawString(IMultiFormattedString formattedString, bool wrapText, Rect rect);
		void DrawString(string text, string fontName, double emSize, ColorProperty foregroundColor, Point point);
		void DrawString(string text, string fontName, double emSize, ColorProperty foregroundColor, Point point, bool useDisplayFormat);
		void DrawString(string text, string fontName, double emSize, FontStyle style, ColorProperty foregroundColor, Point point);
		void DrawString(string text, string fontName, double emSize, FontStyle style, ColorProperty foregroundColor, Point point, bool useDisplayFormat);
		void DrawString(string text, string fontName, double emSize, FontStyle style, ColorProperty foregroundColor, Rect rect);
		void DrawString(string text, string fontName, double emSize, FontStyle style, ColorProperty foregroundColor, Rect rect, bool useDisplayFormat);
		void DrawString(string text, string fontName, double emSize, FontStyle style, bool wrapText, ColorProperty foregroundColor, Rect rect);
		void OverlayText(string text, int lineNumber, int offset, ColorProperty textColor, bool bold);
	}
}
