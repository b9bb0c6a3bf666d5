/*
 * Holds the nav-link line color, starting at its own fixed default, and persists it under the
 * "Colors" section and "LineColor" key of a DecoupledStorage. Load falls back to the default when
 * nothing is stored.
 */
using System.Drawing;
using DevExpress.CodeRush.Core;

namespace ElmeLix {
	public sealed class NavLinksSettings {
		const string SECTION_Colors = "Colors";
		const string KEY_LineColor = "LineColor";
		Color _LineColor;
		public static readonly Color DEFAULT_LineColor = Color.FromArgb(0, 217, 152);
		public NavLinksSettings() {
			_LineColor = DEFAULT_LineColor;
		} 
		/// <summary>
		/// Builds a fresh instance on every read, so changes to one never reach another.
		/// </summary>
		public static NavLinksSettings Default { get { return new NavLinksSettings(); } }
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
