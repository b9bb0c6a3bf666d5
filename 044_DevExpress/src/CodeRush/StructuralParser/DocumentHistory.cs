using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// The edits made to a document's text, in the order they were made: each is an insertion (the
	/// range the new text takes up) or a deletion (the range the removed text took up). Ranges taken
	/// before the edits are carried through them by a slice of this history.
	/// </summary>
	public class DocumentHistory
	{
		internal struct Edit
		{
			public readonly bool IsInsertion;
			public readonly SourceRange Range;
			public Edit(bool isInsertion, SourceRange range)
			{
				IsInsertion = isInsertion;
				Range = range;
			}
		}

		readonly List<Edit> _Edits = new List<Edit>();
		// Counts the clears, so a slice taken before a clear sees no edit made after it.
		int _Generation;

		public event EventHandler BeforeClear;
		public event EventHandler AfterClear;

		internal List<Edit> Edits { get { return _Edits; } }
		internal int Generation { get { return _Generation; } }

		public void Insert(SourceRange range)
		{
			if (range.IsEmpty || range.IsPoint)
				return;
			_Edits.Add(new Edit(true, range));
		}
		public void Delete(SourceRange range)
		{
			if (range.IsEmpty || range.IsPoint)
				return;
			_Edits.Add(new Edit(false, range));
		}
		public void Clear()
		{
			if (BeforeClear != null)
				BeforeClear(this, EventArgs.Empty);
			_Edits.Clear();
			_Generation++;
			if (AfterClear != null)
				AfterClear(this, EventArgs.Empty);
		}

		/// <summary>
		/// A slice holding every edit of this history, those made so far and those still to come.
		/// </summary>
		public DocumentHistorySlice Current
		{
			get { return new DocumentHistorySlice(this, 0); }
		}
		/// <summary>
		/// A slice that starts now: it holds only the edits made after this call.
		/// </summary>
		public DocumentHistorySlice Branch()
		{
			return new DocumentHistorySlice(this, _Edits.Count);
		}

		/// <summary>
		/// oldRanges[i] was replaced by text that took up newRanges[i], each change made from the
		/// bottom of the document up, so newRanges[i] is still in the coordinates before the changes
		/// above it. Returns where each new range ends up once every change is made, or null when the
		/// two arrays don't pair up.
		/// </summary>
		public SourceRange[] UpdateRanges(SourceRange[] oldRanges, SourceRange[] newRanges)
		{
			if (oldRanges == null || newRanges == null || oldRanges.Length != newRanges.Length)
				return null;
			int count = oldRanges.Length;
			int[] order = new int[count];
			for (int i = 0; i < count; i++)
				order[i] = i;
			// The changes are replayed bottom-up, the order in which they were made.
			Array.Sort(order, (a, b) => oldRanges[b].Top.CompareTo(oldRanges[a].Top));
			SourceRange[] result = new SourceRange[count];
			for (int i = 0; i < count; i++)
			{
				SourceRange range = newRanges[i];
				if (!range.IsEmpty)
				{
					SourcePoint start = oldRanges[i].Top;
					foreach (int j in order)
					{
						// Only the changes above this one move it; its own change and those below
						// are already in its coordinates.
						if (j == i || oldRanges[j].IsEmpty || oldRanges[j].Top >= start)
							continue;
						range.AdjustForDeletion(oldRanges[j]);
						if (!newRanges[j].IsEmpty)
							range.AdjustForInsertion(newRanges[j]);
					}
				}
				result[i] = range;
			}
			return result;
		}
	}

	/// <summary>
	/// The part of a document's history from one edit on. It carries a range taken at its start
	/// through every edit made since.
	/// </summary>
	public class DocumentHistorySlice
	{
		readonly DocumentHistory _History;
		readonly int _Start;
		readonly int _Generation;

		/// <summary>
		/// A slice of its own history, which starts empty.
		/// </summary>
		public DocumentHistorySlice()
			: this(new DocumentHistory(), 0)
		{
		}
		internal DocumentHistorySlice(DocumentHistory history, int start)
		{
			_History = history;
			_Start = start;
			_Generation = history.Generation;
		}

		public DocumentHistory History { get { return _History; } }

		/// <summary>Records an edit in the history this slice belongs to.</summary>
		public void Insert(SourceRange range)
		{
			_History.Insert(range);
		}
		public void Delete(SourceRange range)
		{
			_History.Delete(range);
		}

		/// <summary>
		/// The ranges the text inserted since the slice was taken takes up now, each carried
		/// through the edits made after it.
		/// </summary>
		public TextRange[] GetInsertions()
		{
			return GetEdits(true);
		}
		/// <summary>
		/// The points where text was deleted since the slice was taken, as they stand now (each
		/// carried through the edits made after it).
		/// </summary>
		public TextRange[] GetDeletions()
		{
			return GetEdits(false);
		}
		TextRange[] GetEdits(bool insertions)
		{
			List<TextRange> result = new List<TextRange>();
			if (!IsValid)
				return result.ToArray();
			List<DocumentHistory.Edit> edits = _History.Edits;
			for (int i = _Start; i < edits.Count; i++)
			{
				if (edits[i].IsInsertion != insertions)
					continue;
				SourceRange range = insertions ? edits[i].Range : new SourceRange(edits[i].Range.Top, edits[i].Range.Top);
				for (int j = i + 1; j < edits.Count; j++)
					if (edits[j].IsInsertion)
						range.AdjustForInsertion(edits[j].Range);
					else
						range.AdjustForDeletion(edits[j].Range);
				result.Add(range);
			}
			return result.ToArray();
		}

		/// <summary>
		/// False once the history has been cleared after this slice was taken.
		/// </summary>
		public bool IsValid { get { return _Generation == _History.Generation; } }

		/// <summary>
		/// Moves the range through the edits of this slice. Text deleted from the range is removed
		/// from it; text inserted where it starts goes before it, and text inserted where it ends goes
		/// after it.
		/// </summary>
		public object Transform(SourceRange range)
		{
			return TransformRange(range, false);
		}
		public SourcePoint Transform(SourcePoint point)
		{
			return ((SourceRange)TransformRange(new SourceRange(point, point), false)).Start;
		}
		/// <summary>
		/// Like Transform, but a range whose text was deleted as a whole and replaced by new text at
		/// the same place becomes the range of that new text, instead of shrinking to a point.
		/// </summary>
		public object TransformWithRecover(SourceRange range)
		{
			return TransformRange(range, true);
		}

		SourceRange TransformRange(SourceRange range, bool recover)
		{
			if (range.IsEmpty || !IsValid)
				return range;
			List<DocumentHistory.Edit> edits = _History.Edits;
			for (int i = _Start; i < edits.Count; i++)
			{
				DocumentHistory.Edit edit = edits[i];
				if (edit.IsInsertion)
				{
					range.AdjustForInsertion(edit.Range);
					continue;
				}
				bool swallowed = !range.IsPoint && edit.Range.Contains(range.Top) && edit.Range.Contains(range.Bottom);
				range.AdjustForDeletion(edit.Range);
				if (swallowed && recover && i + 1 < edits.Count && edits[i + 1].IsInsertion && edits[i + 1].Range.Top == edit.Range.Top)
				{
					range = edits[i + 1].Range;
					i++;
				}
			}
			return range;
		}
	}
}
