using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace CR_ShowMetrics
{
	/// <summary>Writes a member's metric value in the metric's colour and opacity; a click on it opens the metrics menu.</summary>
	public class MetricsTileVisual : TileVisual
	{
		public MetricsTileVisual(IElementFrame binding, CoreEventHub master, object obj)
			: base(binding, master, obj)
		{
		}

		public override void Render(IDrawingSurface context)
		{
			string text = Object as string;
			if (context == null || string.IsNullOrEmpty(text))
				return;
			ColorSetting setting = Settings.GetColorSetting(Settings.MetricToShow);
			System.Drawing.Color color = setting == null ? Settings.DefaultColor : setting.Color;
			color = System.Drawing.Color.FromArgb(Settings.GetOpacity(Settings.MetricToShow), color);
			Rect bounds = CalculateTileRenderGeometry().Bounds;
			System.Drawing.Font font = Settings.Font;
			context.DrawString(text, font.Name, font.Size, new ColorProperty(Color.ConvertFrom(color)), bounds.TopLeft);
		}
	}
}
