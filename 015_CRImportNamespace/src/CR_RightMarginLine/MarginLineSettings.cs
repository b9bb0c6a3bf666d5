using System.Drawing.Drawing2D;
using DevExpress.CodeRush.Core;

namespace CR_RightMarginLine {
	/// <summary>
	/// The right margin line's options: whether it shows, at which column, and how it is drawn
	/// (width, opacity as the colour's alpha from 5 to 255, dash style).
	/// </summary>
	public class MarginLineSettings {
		const string STR_Section = "General";

		public bool Enabled { get; set; }
		public int MarginColumn { get; set; }
		public int LineWidth { get; set; }
		public int Opacity { get; set; }
		public DashStyle DashStyle { get; set; }

		public MarginLineSettings() {
			ResetToDefaults();
		}
		public static MarginLineSettings LoadFrom(DecoupledStorage storage) {
			MarginLineSettings settings = new MarginLineSettings();
			settings.Load(storage);
			return settings;
		}
		public void ResetToDefaults() {
			Enabled = false;
			MarginColumn = 80;
			LineWidth = 1;
			Opacity = 255;
			DashStyle = DashStyle.Solid;
		}
		public void Load(DecoupledStorage storage) {
			Enabled = storage.ReadBoolean(STR_Section, "Enabled", false);
			MarginColumn = storage.ReadInt32(STR_Section, "MarginColumn", 80);
			LineWidth = storage.ReadInt32(STR_Section, "LineWidth", 1);
			Opacity = storage.ReadInt32(STR_Section, "Opacity", 255);
			DashStyle = (DashStyle)storage.ReadInt32(STR_Section, "DashStyle", (int)DashStyle.Solid);
		}
		public void Save(DecoupledStorage storage) {
			storage.WriteBoolean(STR_Section, "Enabled", Enabled);
			storage.WriteInt32(STR_Section, "MarginColumn", MarginColumn);
			storage.WriteInt32(STR_Section, "LineWidth", LineWidth);
			storage.WriteInt32(STR_Section, "Opacity", Opacity);
			storage.WriteInt32(STR_Section, "DashStyle", (int)DashStyle);
			storage.UpdateStorage();
		}
	}
}
