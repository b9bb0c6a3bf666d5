using PlatformColor = DevExpress.ZenmeRix.Platform.Drawing.Color;

namespace DevExpress.CodeRush.UserControls {
	/// <summary>
	/// HueSatLight over a GDI (System.Drawing) colour: the same hue, saturation and lightness,
	/// converted from and back to a System.Drawing.Color.
	/// </summary>
	public class GdiHueSatLight {
		readonly HueSatLight _Light;

		public GdiHueSatLight(System.Drawing.Color color) {
			_Light = new HueSatLight(PlatformColor.FromArgb(color.ToArgb()));
		}

		public double Saturation {
			get { return _Light.Saturation; }
			set { _Light.Saturation = value; }
		}
		public double Lightness {
			get { return _Light.Lightness; }
			set { _Light.Lightness = value; }
		}
		/// <summary>Whether the colour looks light, so dark text or lines stand out on it.</summary>
		public bool IsLight {
			get { return _Light.IsLight; }
		}
		public System.Drawing.Color AsRGB {
			get { return System.Drawing.Color.FromArgb(_Light.AsRGB.ToArgb()); }
		}
	}
}
