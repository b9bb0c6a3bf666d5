using System.Collections;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
	#pragma warning disable 1591
	public interface ILinkedIdentifierStorage : IEnumerable {
		ILinkedIdentifier[] Find(SourceRange range, LinkedIdentifierFindOptions options);
		ILinkedIdentifier[] Find(SourceRange range);
		void Invalidate();
		/// <summary>
		/// Create a new named Linked Identifier List.
		/// </summary>
		/// <param name="id">The name of the Linked Identifier</param>
		/// <param name="options">Options for Navigation</param>
		ILinkedIdentifierList NewList(string id, LinkedIdentifierListOptions options);
		/// <summary>
		/// Create a new named Linked Identifier List.
		/// </summary>
		/// <param name="id">The name of the Linked Identifier</param>
		ILinkedIdentifierList NewList(string id);
		/// <summary>
		/// Create an unnamed Linked Identifier List with specific options.
		/// </summary>
		ILinkedIdentifierList NewList(LinkedIdentifierListOptions options);
		/// <summary>
		/// Create an unnamed Linked Identifier List.
		/// </summary>
		ILinkedIdentifierList NewList();
		TextDocument TextDocument { get; }
		/// <summary>
		/// One indexer takes a position and the other takes the list ID given to NewList.
		/// </summary>
		ILinkedIdentifierList this[int index] { get; }
		ILinkedIdentifierList this[string id] { get; }
	}
	#pragma warning restore 1591
}
