using System.Collections.Generic;

namespace DevExpress.CodeAnalysis.LinkedIdentifiers {
	/// <summary>
	/// The linked identifiers of the engine's documents: ranges that are edited together (a change to one is propagated
	/// to the others of its propagation group). Read through <c>ServiceLocator.LinkedIdentifierService</c>, where
	/// <see cref="LinkedIdentifierServices"/> registers itself.
	/// </summary>
	public interface ILinkedIdentifierServices {
		/// <summary>The links of the file at <paramref name="filePath"/>.</summary>
		IEnumerable<ILinkedIdentifier> GetLinksInFile(string filePath);
		/// <summary>Ends the links of a propagation group: its ranges are no longer edited together.</summary>
		void BreakGroup(string propagationGroup);
		/// <summary>Ends the links of the group <paramref name="link"/> belongs to.</summary>
		void BreakGroup(ILinkedIdentifier link);
		/// <summary>The link at the caret of the active view, or null.</summary>
		ILinkedIdentifier ActiveLink { get; }
		/// <summary>Links the ranges (start, length) of a file in a new propagation group and returns its name; navigation
		/// fields are places to step through rather than to edit together.</summary>
		string Link(string filePath, IEnumerable<KeyValuePair<int, int>> ranges, bool isNavField);
		/// <summary>Raised when the last group of navigation fields is broken.</summary>
		event System.EventHandler NavFieldsStopped;
	}

	/// <summary>One linked range: its start in the document and the propagation group it belongs to.</summary>
	public interface ILinkedIdentifier {
		int StartPosition { get; }
		string PropagationGroup { get; }
		int Length { get; }
		string FilePath { get; }
		bool IsNavField { get; }
	}
}
