using DevExpress.CodeRush.StructuralParser;
using PlatformImage = DevExpress.ZenmeRix.Platform.Drawing.Image;

namespace CR_UnitTestRunner
{
	/// <summary>Called when the mouse goes down on a test tile, with the tile and the point in the view.</summary>
	public delegate void MouseDownHandler(TileIconVisual tile, System.Drawing.Point point);

	/// <summary>
	/// What a test tile in the editor shows: the range it marks, the point of its element (a test, fixture or
	/// namespace), the image of its tests' state, its tooltip, its opacity, and what a click on it does.
	/// </summary>
	public class TileIconData
	{
		public TileIconData(SourceRange range, SourcePoint elementPoint, PlatformImage platformImage, ToolTipData tooltip)
		{
			Range = range;
			ElementPoint = elementPoint;
			PlatformImage = platformImage;
			Tooltip = tooltip;
			TileOpacity = 1.0;
		}
		public SourceRange Range { get; private set; }
		public SourcePoint ElementPoint { get; private set; }
		public PlatformImage PlatformImage { get; private set; }
		public ToolTipData Tooltip { get; private set; }
		public double TileOpacity { get; set; }
		/// <summary>Namespace tiles sit at the start of their range; the others one tile left of its end.</summary>
		public bool IsNamespace { get; set; }
		public MouseDownHandler MouseDown { get; set; }
		/// <summary>Drops what the tile holds on to (its click handler and tooltip) when its visual goes.</summary>
		public void CleanUp()
		{
			MouseDown = null;
			Tooltip = null;
		}
	}
}
