/*
 * Holds the nav-field line color, starting at a fixed default, and persists it under the "Colors"
 * section and "LineColor" key of a DecoupledStorage. Load falls back to the default when nothing
 * is stored.
 */
using System.Drawing;
using DevExpress.CodeRush.Core;

namespace ElmeLix {
	public sealed class NavFieldsSettings {
		const string SECTION_Colors = "Colors";
		const string KEY_LineColor = "LineColor";
		Color _LineColor;
		public static readonly Color DEFAULT_LineColor = Color.FromArgb(255, 0, 166);

		public NavFieldsSettings(){
			_LineColor = DEFAULT_LineColor;
		} 
		/// <summary>
		/// Builds a fresh instance on every read, so changes to one never reach another.
		/// </summary>
		public static NavFieldsSettings Default { get { return new NavFieldsSettings(); } }
		public void Load(DecoupledStorage storage) {
			_LineColor = storage.ReadColor(SECTION_Colors, KEY_LineColor, DEFAULT_LineColor);
		}
		public void Save(DecoupledStorage storage) {
			storage.WriteColor(SECTION_Colors, KEY_LineColor, _LineColor); 
		}
		public Color LineColor {
			get { return _LineColor; }
			set { _LineColor = value; }
		}
	}
}
