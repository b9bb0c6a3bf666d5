/*
 * A collection of markers. Drop creates a marker at a document position with a style, lifespan,
 * hidden flag and undoable flag. DropSelection does the same but also takes an anchor and returns
 * an ISelectionMarker. Collect, Swap, Top and the indexer work on the markers held. Bookmarks have
 * their own calls, most of them addressed by an index name.
 */
using System.Collections;
namespace DevExpress.CodeRush.Core{
	public interface IMarkerEngine: ICollection{
		IMarker Collect();
		IMarker Drop(TextDocument document, int line, int column, MarkerStyle style, int lifeSpan, bool hidden, bool undoable);
		ISelectionMarker DropSelection(TextDocument document, int line, int column, int anchorLine, int anchorColumn, MarkerStyle style, int lifeSpan, bool hidden, bool undoable);
		void Remove(IMarker marker);
		IMarker Swap();
		IMarker Top{get;}
		IMarker this[int index]{get;}
		void AddBookmark(TextDocument document, int line, int column);
		void ToggleBookmark(string indexName, TextDocument document, int line, int column);
		void GotoBookmark(string indexName);
		void GotoNextBookmark();
		void GotoPreviousBookmark();
		void RemoveBookmark(string indexName);
	}
}
