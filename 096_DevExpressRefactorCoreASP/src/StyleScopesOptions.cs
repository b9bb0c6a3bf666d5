namespace DevExpress.Refactor.Core.ASP {
	using DevExpress.CodeRush.Core;

	/// <summary>
	/// The options of the style extractions: whether an extracted rule is qualified by its
	/// element's tag (div.divStyle1) or universal (.divStyle1). Qualified by default.
	/// </summary>
	public class StyleScopesOptions {
		const string STR_Section = "General";
		const string STR_StyleScope = "StyleScope";

		public StyleScopesOptions() {
			StyleScope = StyleScopes.Qualified;
		}

		/// <summary>The scope of the rules written.</summary>
		public StyleScopes StyleScope { get; set; }

		/// <summary>A new instance with the default values each call.</summary>
		public static StyleScopesOptions Default {
			get { return new StyleScopesOptions(); }
		}

		/// <summary>The defaults overlaid with what the storage holds.</summary>
		public static StyleScopesOptions LoadFrom(DecoupledStorage storage) {
			StyleScopesOptions options = new StyleScopesOptions();
			options.Load(storage);
			return options;
		}
		/// <summary>Reads the values the storage holds; a null storage leaves them as they are.</summary>
		public void Load(DecoupledStorage storage) {
			if (storage == null)
				return;
			StyleScope = storage.ReadEnum<StyleScopes>(STR_Section, STR_StyleScope, StyleScopes.Qualified);
		}
		public void Save(DecoupledStorage storage) {
			if (storage == null)
				return;
			storage.WriteEnum(STR_Section, STR_StyleScope, StyleScope);
		}
	}
}
