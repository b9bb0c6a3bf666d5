namespace DevExpress.CodeAnalysis.Naming {
	public enum NamingConventionType {
		Parameters
	}

	/// <summary>The names the user's conventions give to new identifiers.</summary>
	public interface INameConventionService {
		/// <summary>The name an identifier of the kind gets, made from the given one, in the language.</summary>
		string SuggestName(NamingConventionType type, string name, string language);
	}
}
