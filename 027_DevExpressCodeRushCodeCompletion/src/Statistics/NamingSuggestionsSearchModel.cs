using System.Collections.Generic;
using DevExpress.CodeAnalysis.UI.AlternativeSearching;

namespace DevExpress.CodeRush.CodeCompletion.NamingSuggestions.Statistics {
	/// <summary>The names the solution gave to declarations of one kind and type, the most used first.</summary>
	public class NamingSuggestionsSearchModel : SearchModel {
		public NamingSuggestionsSearchModel(IList<string> names) {
			Names = names;
		}
		public IList<string> Names { get; }
	}
}
