using System;
using System.Collections;
using System.ComponentModel;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
	#pragma warning disable 1591
	public enum NavOptions {
		None,
		SendCRAction,
		SendTab,
		SkipPostField
	}

	#pragma warning restore 1591

	/// <summary>
	/// Provides access to a collection of Linked Identifiers of the same kind and options.
	/// </summary>
	public interface ILinkedIdentifierList : IEnumerable {
		/// <summary>
		/// Adds the range indicated to the list and returns the newly created Linked Identifier.
		/// </summary>
		ILinkedIdentifier Add(SourceRange range);
		/// <summary>
		/// Adds the range indicated to the list and returns the newly created Linked Identifier.
		/// </summary>
		ILinkedIdentifier Add(SourceRange range, string formatIn, string formatOut);
		/// <summary>
		/// Adds the range indicated to the list and returns the newly created Linked Identifier.
		/// </summary>
		ILinkedIdentifier Add(SourceRange range, bool undoable);
		void Clear();
		ILinkedIdentifier[] GetLinksAtPoint(SourcePoint point);
		ILinkedIdentifier[] Find(SourceRange range, LinkedIdentifierFindOptions options);
		ILinkedIdentifier[] Find(SourceRange range);
		void Invalidate();
		void Remove(ILinkedIdentifier value);
		/// <summary>
		/// Shows whether this list accepts only one linked identifier.
		/// </summary>
		bool AllowsOne { get; }
		int Count { get; }
		LidHint Hint { get; set; }
		string ID { get; set; }

		[EditorBrowsable(EditorBrowsableState.Never)]
		IMultiDocumentLinkedIdentifierContainter MultiDocumentContainer { get; }
		LinkedIdentifierListOptions Options { get; set; }
		ILinkedIdentifierStorage Storage { get; }
		TextDocument TextDocument { get; }
	}
}
