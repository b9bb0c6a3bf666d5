/*
 * Converts CodeRush bookmarks to a plain serializable form and persists a list of them in a binary
 * file. StoredBookmark copies a bookmark's index name, file name and caret or selection range.
 * ToBookMark rebuilds a Bookmark, bound to an open document when one matches. StoredBookmarks is a
 * typed list filled from a BookmarkCollection, written by SaveToFile and restored by LoadFromFile,
 * which must read fields in exactly the order SaveToFile writes them.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using System.IO;

namespace DX_MarkerEngine {
	[Serializable]
	internal class StoredBookmark {
		public string Index;
		public string FileName;
		public SourceRange Selection;

		public StoredBookmark ()
		{
		}
		public StoredBookmark (Bookmark bookmark)
		{
			AssingFromBookmark (bookmark);
		}
		public void AssingFromBookmark (Bookmark bookmark)
		{
			Index = bookmark.IndexName;
			FileName = bookmark.FileName;
			// Without a selection only the caret point is kept, so Selection.IsPoint is true; with
			// one, the range runs from caret to anchor.
			if (!bookmark.HasSelection)
				Selection = new SourceRange (bookmark.Line, bookmark.Offset);
			else
				Selection = new SourceRange (bookmark.Line, bookmark.Offset, bookmark.AnchorLine, bookmark.AnchorOffset);
		}
		public Bookmark ToBookMark ()
		{
			Bookmark bookmark;
			// An open document matched by short or full name gets a live Bookmark at
			// Selection.Start only; otherwise the Bookmark is built from the stored file name and
			// range, flagged as a selection when the range is not a point.
			foreach (DevExpress.CodeRush.Core.TextDocument document in DevExpress.CodeRush.Core.CodeRush.Documents.AllTextDocuments) {
				if (document.Name == FileName || document.FullName == FileName) {
					Bookmark markerTestBookmark = new Bookmark (Index, document, Selection.Start);
					markerTestBookmark.Invalidate ();
					return markerTestBookmark;
				}
			}
			bookmark = new Bookmark (Index, FileName, Selection, !Selection.IsPoint);
			return bookmark;
		}
	}

	[Serializable]
	internal class StoredBookmarks : System.Collections.CollectionBase {
		public StoredBookmarks ()
		{

		}

		public StoredBookmarks (BookmarkCollection bookmarks)
		{
			AssignFromBookmarks (bookmarks);
		}

		public int Add (StoredBookmark item)
		{
			return InnerList.Add (item);
		}
		public void AddRange (StoredBookmarks items)
		{
			if (items == null)
				return;
			foreach (StoredBookmark itemF in items)
				this.Add (itemF);
		}
		public void AssignFromBookmarks (BookmarkCollection bookmarks)
		{
			if (bookmarks == null)
				return;
			foreach (Bookmark bookmark in bookmarks)
				this.Add (new StoredBookmark(bookmark));
		}
		// helpers for every day use
		public void SaveToFile (string file)
		{
			// An empty list writes nothing and leaves any existing file in place; otherwise the
			// old file is deleted before the new one is created.
			if (string.IsNullOrEmpty (file) || this.Count == 0)
				return;

			// remove existing file
			if (File.Exists (file))
				File.Delete (file);
			try {
				// write to the new file
				using (FileStream stream = new FileStream (file, FileMode.Create, FileAccess.Write))
				using (BinaryWriter writer = new BinaryWriter (stream)) {
					// Layout: an Int32 count, then per entry a presence flag and, for non-null
					// entries, the index and file name strings and four Int32 values for start
					// line, start offset, end line and end offset.
					writer.Write (this.Count);
					foreach (StoredBookmark item in this) {
						writer.Write (item != null);
						if (item == null)
							continue;
						WriteString (writer, item.Index);
						WriteString (writer, item.FileName);
						writer.Write (item.Selection.Start.Line);
						writer.Write (item.Selection.Start.Offset);
						writer.Write (item.Selection.End.Line);
						writer.Write (item.Selection.End.Offset);
					}
				}
			} catch {
			}
		}
		public void LoadFromFile (string file)
		{
			if (string.IsNullOrEmpty (file))
				return;
			if (!File.Exists (file))
				return;

			// Starts empty, so a read error leaves this collection cleared by the reassign below,
			// while a missing file returns earlier and leaves it untouched.
			StoredBookmarks allBookmarks = new StoredBookmarks();
			// read
			try {
				using (FileStream stream = new FileStream (file, FileMode.Open, FileAccess.Read))
				using (BinaryReader reader = new BinaryReader (stream)) {
					StoredBookmarks loaded = new StoredBookmarks ();
					int count = reader.ReadInt32 ();
					for (int i = 0; i < count; i++) {
						// A false flag restores a null entry, so saved positions are kept.
						if (!reader.ReadBoolean ()) {
							loaded.Add (null);
							continue;
						}
						StoredBookmark item = new StoredBookmark ();
						item.Index = ReadString (reader);
						item.FileName = ReadString (reader);
						int startLine = reader.ReadInt32 ();
						int startOffset = reader.ReadInt32 ();
						int endLine = reader.ReadInt32 ();
						int endOffset = reader.ReadInt32 ();
						item.Selection = new SourceRange (startLine, startOffset, endLine, endOffset);
						loaded.Add (item);
					}
					allBookmarks = loaded;
				}
			} catch {
			}
			// reassign 
			Clear ();
			AddRange (allBookmarks);
		}

		static void WriteString (BinaryWriter writer, string value)
		{
			// The flag lets a null string round-trip: ReadString returns null on false instead of
			// reading a string.
			writer.Write (value != null);
			if (value != null)
				writer.Write (value);
		}
		static string ReadString (BinaryReader reader)
		{
			if (!reader.ReadBoolean ())
				return null;
			return reader.ReadString ();
		}

		public StoredBookmark this[int index] {
			get { return ((StoredBookmark)(List[index])); }
			set { List[index] = value; }
		}
	}
}
