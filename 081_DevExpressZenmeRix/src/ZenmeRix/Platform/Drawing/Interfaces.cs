using System.Collections.Generic;

namespace DevExpress.ZenmeRix.Platform.Drawing {
	/// <summary>
	/// Something that draws itself on a drawing surface: an adornment, a tile.
	/// </summary>
	public interface IVisualObject {
		void Render(IDrawingSurface context);
		Size GetSize();
		void SetClipRegions(IClipRegionValidator validator);
		bool IsOutsideViewBounds();
		bool IsHitTestVisible { get; }
	}

	/// <summary>
	/// A visual object whose size is that of what it draws rather than its own.
	/// </summary>
	public interface IVisualObjectSize {
	}

	/// <summary>
	/// A visual object that is painted over a copy of the background it covers (GDI), straight onto
	/// the Graphics of its view.
	/// </summary>
	public interface IBackgroundRenderedObject {
		Image GetImageFromRect(Rect rect);
		object Graphics { get; }
		int ClientWidth { get; }
		int ClientHeight { get; }
	}

	/// <summary>
	/// Holds the visual objects placed on one view (a control, a canvas) and renders them.
	/// </summary>
	public interface IVisualObjectHost {
		void Add(Point point, IVisualObject obj);
		void Add(ILocationProvider location, IVisualObject obj);
		bool Contains(IVisualObject obj);
		void Remove(IVisualObject obj);
		void Clear();
		IEnumerable<IVisualObject> GetVisualObjects();
		void Render(IDrawingSurface surface);
		void Render(IDrawingSurface surface, Rect bounds);
		void SetClipRegions(IClipRegionValidator validator);
		int Count { get; }
	}

	public interface ILocationProvider {
		Point GetLocation();
	}

	/// <summary>
	/// A fixed location.
	/// </summary>
	public class DefaultLocationProvider : ILocationProvider {
		readonly Point _Location;
		public DefaultLocationProvider(Point location) {
			_Location = location;
		}
		public Point GetLocation() {
			return _Location;
		}
	}

	/// <summary>
	/// The view that repaints when a visual object on it changes.
	/// </summary>
	public interface IInvalidationListener {
		void Invalidate();
		void Invalidate(Rect rect);
	}

	/// <summary>
	/// Takes the rectangles that visual objects paint over, so that the view leaves them out of its
	/// own painting.
	/// </summary>
	public interface IClipRegionValidator {
		void ValidateRectangle(Rect rect);
	}

	/// <summary>
	/// The view that draws text over a line of code in the editor's own font.
	/// </summary>
	public interface IOverlayTextProvider {
		void OverlayText(string text, int lineNumber, int offset, Color textColor, bool bold);
	}

	/// <summary>
	/// A text made of runs, each with its own font, size, style and color.
	/// </summary>
	public interface IMultiFormattedString {
		void Append(string text, string fontName, double emSize, FontStyle style, ColorProperty foregroundColor);
	}

	public interface IDrawingSurfaceProvider {
		IDrawingSurface CreateDrawingSurface<T>(T context);
	}

	public interface IVisualObjectHostProvider {
		IVisualObjectHost CreateVisualObjectHost<T>(T context);
	}

	public interface IMeasureStringProvider {
		Size MeasureString<T>(T context, string text, string fontName, double fontSize, FontStyle fontStyle, bool useDisplayFormat);
	}
}
