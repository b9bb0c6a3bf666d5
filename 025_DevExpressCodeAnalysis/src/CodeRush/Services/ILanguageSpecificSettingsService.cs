using DevExpress.CodeAnalysis.CodeStyle.Options;

namespace DevExpress.CodeRush.Services {
	/// <summary>The quotation mark the IDE's XAML formatting puts around attribute values.</summary>
	public enum QuotationMarkStyle {
		Single,
		Double
	}

	/// <summary>The kind of member an access names, for the IDE's "qualify with this/Me" options.</summary>
	public enum AccessKind {
		Field,
		Property,
		Method,
		Event
	}

	/// <summary>
	/// The IDE's own code-style settings of a language ("C#", "Visual Basic") and of XAML, as its options pages hold them
	/// (implemented over the IDE's settings by 052).
	/// </summary>
	public interface ILanguageSpecificSettingsService {
		bool GetPlaceSystemReferencesFirstValue(string language);
		QuotationMarkStyle GetXamlQuotationMarkStyle();
		void GetXamlTabIndentProperties(out int? tabSize, out int? indentSize, out bool? useTab);
		LocalDeclarationStyle GetLocalDeclarationStyle(string language);
		bool GetQualifyAccess(string language, AccessKind accessKind);
		bool UseKeywordForTypeReferences(string language);
		bool UseKeywordForStatic(string language);
	}
}
