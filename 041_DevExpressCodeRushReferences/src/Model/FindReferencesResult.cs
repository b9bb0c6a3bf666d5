using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.Foundation.References;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeRush.Foundation.References.ViewModels {
	/// <summary>What a references search found: the identifier it searched from and the places it lists.</summary>
	public class FindReferencesResult {
		public FindReferencesResult(SyntaxToken identifier, IEnumerable<ILocationInfo> locations) {
			Identifier = identifier;
			Locations = (locations ?? Enumerable.Empty<ILocationInfo>()).ToList();
		}
		public static FindReferencesResult CreateEmpty() {
			return new FindReferencesResult(default(SyntaxToken), null);
		}
		public SyntaxToken Identifier { get; }
		public IReadOnlyList<ILocationInfo> Locations { get; }
		public bool IsEmpty => Locations.Count == 0;
	}
}
