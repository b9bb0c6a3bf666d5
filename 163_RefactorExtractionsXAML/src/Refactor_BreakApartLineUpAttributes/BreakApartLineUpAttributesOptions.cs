using DevExpress.CodeRush.Core;

namespace Refactor_BreakApartLineUpAttributes {
	/// <summary>
	/// The options of Break Apart Attributes and Line Up Attributes: whether the first attribute
	/// stays on the tag's line when the others are broken apart (yes by default), and whether the
	/// attributes are sorted by name first (no by default).
	/// </summary>
	public class BreakApartLineUpAttributesOptions {
		const string STR_Section = "General";

		public BreakApartLineUpAttributesOptions() {
			KeepFirstAttribute = true;
			Sort = false;
		}

		/// <summary>The first attribute stays on the line of the tag's name.</summary>
		public bool KeepFirstAttribute { get; set; }
		/// <summary>The attributes are sorted by name as they are broken apart or lined up.</summary>
		public bool Sort { get; set; }

		/// <summary>A new instance with the default values each call.</summary>
		public static BreakApartLineUpAttributesOptions Default {
			get { return new BreakApartLineUpAttributesOptions(); }
		}

		/// <summary>Reads the values the storage holds; a null storage leaves them as they are.</summary>
		public void Load(DecoupledStorage storage) {
			if (storage == null)
				return;
			KeepFirstAttribute = storage.ReadBoolean(STR_Section, "KeepFirstAttribute", KeepFirstAttribute);
			Sort = storage.ReadBoolean(STR_Section, "Sort", Sort);
		}
		public void Save(DecoupledStorage storage) {
			if (storage == null)
				return;
			storage.WriteBoolean(STR_Section, "KeepFirstAttribute", KeepFirstAttribute);
			storage.WriteBoolean(STR_Section, "Sort", Sort);
		}
	}
}
