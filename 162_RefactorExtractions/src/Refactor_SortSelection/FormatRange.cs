/*
 * Keeps a span of a CodeRush text document as two edit points and formats that span on request,
 * and also supplies an IComparer that orders LanguageElement objects by name. FormatRange rebuilds
 * its cached SourceRange from the points' current line and offset each time Range is read, so
 * Format acts on wherever the points sit at that moment. SelectedElementsComparer compares names
 * case-insensitively, either alphabetically or by length with an alphabetical tie-break, using a
 * mode that can be changed between sorts.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;

namespace Refactor_SortSelection
{
	public class FormatRange
	{
		private DevExpress.CodeRush.Core.EditPoint _Start;
		private DevExpress.CodeRush.Core.EditPoint _End;
		private DevExpress.CodeRush.StructuralParser.SourceRange _Range = DevExpress.CodeRush.StructuralParser.SourceRange.Empty;
		public FormatRange(DevExpress.CodeRush.Core.TextDocument document, DevExpress.CodeRush.StructuralParser.SourceRange range)
		{
			int offset;
			_Start = document.CreateEditPoint(range.Start.Line, range.Start.Offset, "FormatRangeStart", out offset);
			_End = document.CreateEditPoint(range.End.Line, range.End.Offset, "FormatRangeStart", out offset);
		}
		/// <summary>
		/// Rebuilds _Range only when a coordinate differs from the edit points. A missing point
		/// makes the range Empty, which makes Format do nothing.
		/// </summary>
		private void ValidateRange()
		{
			if(_Start == null || _End == null)
			{
				_Range = DevExpress.CodeRush.StructuralParser.SourceRange.Empty;
				return;
			}
			if(_Range.Start.Line != _Start.Line
				|| _Range.Start.Offset != _Start.Offset
				|| _Range.End.Line != _End.Line
				|| _Range.End.Offset != _End.Offset)
				_Range = new DevExpress.CodeRush.StructuralParser.SourceRange(_Start.ToSourcePoint(), _End.ToSourcePoint());
		}
		/// <summary>
		/// Formats the current span, and returns without action when the span is empty or the start
		/// point has no document.
		/// </summary>
		public void Format()
		{
			DevExpress.CodeRush.StructuralParser.SourceRange range = this.Range;
			if(range.IsEmpty)
				return;
			DevExpress.CodeRush.Core.TextDocument document = _Start.TextDocument;
			if(document == null)
				return;
			document.Format(range, true);
		}
		public DevExpress.CodeRush.StructuralParser.SourceRange Range
		{
			get
			{
				ValidateRange();
				return _Range;
			}
		}
	}

	class SelectedElementsComparer : System.Collections.IComparer {
		SelectedElementsSortMode _SortMode;
		public SelectedElementsComparer(SelectedElementsSortMode sortMode) {
			_SortMode = sortMode;
		}
		private int CompareByAlphabet(string first, string second) {
			return string.Compare(first, second, true);
		}
		/// <summary>
		/// Shorter names sort first, so "ab" comes before "abc". Names of equal length fall back to
		/// the case-insensitive alphabetical order.
		/// </summary>
		private int CompareByLength(string first, string second) {
			int firstLength = first.Length;
			int secondLength = second.Length;
			if (firstLength == secondLength)
				return CompareByAlphabet(first, second);
			else if (firstLength >= secondLength)
				return 1;
			else
				return -1;
		}
		private int CompareNames(string first, string second, SelectedElementsSortMode sortMode) {
			switch (sortMode) {
				case SelectedElementsSortMode.Alphabetically: return CompareByAlphabet(first, second);
				case SelectedElementsSortMode.ByLength: return CompareByLength(first, second);
				// An unlisted mode makes every pair equal, which leaves the order to the sort
				// algorithm.
				default: return 0;
			}
		}
		/// <summary>
		/// Two equal strings, including two nulls, give 0. Otherwise a null or empty name sorts
		/// before any other name, and only then is the mode applied.
		/// </summary>
		private int CompareNames(string first, string second)  {
			if (first == second)
				return 0;
			if (string.IsNullOrEmpty(first))
				return -1;
			if (string.IsNullOrEmpty(second))
				return 1;
			return CompareNames(first, second, _SortMode);
		}
		#region IComparer Members

		/// <summary>
		/// Objects that are not a LanguageElement become null through the cast. They therefore sort
		/// first and tie with each other.
		/// </summary>
		public int Compare(object x, object y) {
			LanguageElement first = x as LanguageElement;
			LanguageElement second = y as LanguageElement;

			if (first == second)
				return 0;
			if (first == null)
				return -1;
			if (second == null)
				return 1;
			return CompareNames(first.Name, second.Name);
		}
		#endregion
		/// <summary>
		/// The mode is read on every comparison, so a change takes effect on the next Compare call.
		/// </summary>
		public SelectedElementsSortMode SortMode {
			get {
				return _SortMode;
			}
			set {
				_SortMode = value;
			}
		}
	}
}
