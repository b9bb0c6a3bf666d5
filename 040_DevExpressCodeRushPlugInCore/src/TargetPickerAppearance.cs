/*
 * Holds the line color, fill color and fill opacity of the target picker, starting at red, red and
 * 50, and reads or writes them under one "TargetPicker" section of a DecoupledStorage. The
 * constructor and ResetToDefaults set the same defaults that loading passes as fallbacks.
 */
using DevExpress.CodeRush.Core;
using Color = System.Drawing.Color;

namespace DevExpress.CodeRush.PlugInCore
{
	public class TargetPickerAppearance
	{
		/// <summary>
		/// All three keys live under this one section, so load and save must agree on it for values
		/// to round-trip.
		/// </summary>
		const string STR_TargetPicker = "TargetPicker";
		const string STR_LineColor = "LineColor";
		const string STR_FillColor = "FillColor";
		const string STR_FillOpacity = "FillOpacity";
		static Color COLOR_LineColorDefault = Color.Red;
		static Color COLOR_FillColorDefault = Color.Red;
		const int INT_FillOpacityDefault = 50;

		private Color _LineColor;
		private Color _FillColor;
		private int _FillOpacity;

		public TargetPickerAppearance()
		{
			ResetToDefaults();
		}

		public void LoadFrom(DecoupledStorage storage)
		{
			// A null storage leaves the current values as they are instead of throwing, and SaveTo
			// does the same.
			if (storage == null)
				return;
			_LineColor = storage.ReadColor(STR_TargetPicker, STR_LineColor, COLOR_LineColorDefault);
			_FillColor = storage.ReadColor(STR_TargetPicker, STR_FillColor, COLOR_FillColorDefault);
			_FillOpacity = storage.ReadInt32(STR_TargetPicker, STR_FillOpacity, INT_FillOpacityDefault);
		}

		public void SaveTo(DecoupledStorage storage)
		{
			if (storage == null)
				return;
			storage.WriteColor(STR_TargetPicker, STR_LineColor, _LineColor);
			storage.WriteColor(STR_TargetPicker, STR_FillColor, _FillColor);
			storage.WriteInt32(STR_TargetPicker, STR_FillOpacity, _FillOpacity);
		}

		public void ResetToDefaults()
		{
			_LineColor = COLOR_LineColorDefault;
			_FillColor = COLOR_FillColorDefault;
			_FillOpacity = INT_FillOpacityDefault;
		}

		public Color LineColor { get { return _LineColor; } set { _LineColor = value; } }
		public Color FillColor { get { return _FillColor; } set { _FillColor = value; } }
		/// <summary>
		/// Opacity is neither range-checked nor clamped, so any int is kept and saved as given.
		/// </summary>
		public int FillOpacity { get { return _FillOpacity; } set { _FillOpacity = value; } }
	}
}
