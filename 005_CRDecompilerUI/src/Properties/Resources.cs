using System.Drawing;

namespace CR_DecompilerUI.Properties {
	/// <summary>The images of the plug-in that its image strip adds at its end.</summary>
	internal static class Resources {
		static Bitmap _Loading;

		/// <summary>The image of a node whose children are still loading: a grey ring on a clear 16x16 field.</summary>
		internal static Bitmap loading {
			get {
				if (_Loading == null) {
					_Loading = new Bitmap(16, 16);
					using (Graphics graphics = Graphics.FromImage(_Loading))
					using (Pen pen = new Pen(Color.Gray, 2)) {
						graphics.Clear(Color.Transparent);
						graphics.DrawArc(pen, 2, 2, 11, 11, 0, 300);
					}
				}
				return _Loading;
			}
		}
	}
}
