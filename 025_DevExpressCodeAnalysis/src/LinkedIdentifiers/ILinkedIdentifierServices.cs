using System.Collections.Generic;

namespace DevExpress.CodeAnalysis.LinkedIdentifiers {
	/// <summary>
	/// The linked identifiers of the engine's documents: ranges that are edited together (a change to one is propagated
	/// to the others of its propagation group). Read through <c>ServiceLocator.LinkedIdentifierService</c>; no part of the
	/// second engine registers one yet.
	/// </summary>
	public interface ILinkedIdentifierServices {
		/// <summary>The links of the file at <paramref name="filePath"/>.</summary>
		IEnumerable<ILinkedIdentifier> GetLinksInFile(string filePath);
		/// <summary>Ends the links of a propagation group: its ranges are no longer edited together.</summary>
		void BreakGroup(string propagationGroup);
	}

	/// <summary>One linked range: its start in the document and the propagation group it belongs to.</summary>
	public interface ILinkedIdentifier {
		int StartPosition { get; }
		string PropagationGroup { get; }
	}
}
