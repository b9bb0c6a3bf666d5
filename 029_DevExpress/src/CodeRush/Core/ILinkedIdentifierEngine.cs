/*
 * Defines the engine that manages linked identifiers for each document. It finds them, returns
 * each document's storage, invalidates, breaks or consolidates links, and locks deletion. Its
 * hidden members bracket change batches and rollbacks.
 */
using System.ComponentModel;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
	public interface ILinkedIdentifierEngine {
		/// <summary>
		/// Pairs with EndLidChangeRollback; RollingBackLidChanges is the matching read-only flag.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		void BeginLidChangeRollback();
		[EditorBrowsable(EditorBrowsableState.Never)]
		void EndLidChangeRollback();
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool BeginChanges();
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool EndChanges();
		[EditorBrowsable(EditorBrowsableState.Never)]
		void SetOriginalText(string text);

		/// <summary>
		/// Takes LinkedIdentifierFindOptions to shape the search; the next overload omits them.
		/// </summary>
		ILinkedIdentifier[] Find(TextDocument textDoc, SourceRange range, LinkedIdentifierFindOptions options);
		ILinkedIdentifier[] Find(TextDocument textDoc, SourceRange range);
		ILinkedIdentifierStorage GetStorage(TextDocument textDoc);
		void Invalidate(TextDocument textDoc);
		/// <summary>
		/// Pairs with UnlockDelete; DeleteLocked is the matching read-only flag.
		/// </summary>
		void LockDelete();
		void UnlockDelete();
		/// <summary>
		/// Works on one document's range, while BreakAllLinks takes neither a document nor a range.
		/// </summary>
		void BreakAllLinksInRange(TextDocument document, SourceRange range);
		void BreakAllLinks();
		/// <summary>
		/// Because of params, any number of ranges can be passed, including none.
		/// </summary>
		void ConsolidateLinks(TextDocument document, params SourceRange[] ranges);

		bool Active { get; }
		ILinkedIdentifierStorage ActiveStorage { get; }
		ILinkedIdentifierInfo ActiveLink { get; }
		bool DeleteLocked { get; }

		[EditorBrowsable(EditorBrowsableState.Never)]
		bool RollingBackLidChanges { get; }
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool Changing { get; }
		/// <summary>
		/// This is the only member of the engine with a setter.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool IntellisenseWasPropogated { get; set; }
		[EditorBrowsable(EditorBrowsableState.Never)]
		void CancelSelectionRestoring();
		[EditorBrowsable(EditorBrowsableState.Never)]
		void UpdateShortcutHints(bool useDelay);
	}
}
