/*
 * Keeps the source ranges where a variable is highlighted, shifted by a settable line and column
 * offset, together with an inlined name per duplicate block. SetOffset first undoes the previous
 * shift using the negated offset kept in _Offset, then applies the new one. Ranges therefore equal
 * the constructor's ranges plus the latest offset, and FirstOriginalRange can recover the
 * unshifted position.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication {
	public class HighlightingInfo {
		private IElement _Variable;
		private Dictionary<DuplicateCodeBlock, string> _InlinedNameMap;
		private List<SourceRange> _Ranges;
		private List<SourceRange> _AdjustedRanges;
		/// <summary>
		/// Holds the negation of the shift currently applied to _Ranges; applying it to a range
		/// gives that range's original position.
		/// </summary>
		private SourcePoint _Offset;
		public HighlightingInfo(IElement variable, IEnumerable<SourceRange> ranges, SourcePoint offset) {
			_Variable = variable;
			_InlinedNameMap = new Dictionary<DuplicateCodeBlock, string>();
			_Ranges = new List<SourceRange>(ranges);
			SetOffset(offset);
		}
		/// <summary>
		/// Rebuilt after every shift: each current range is moved up one line, with the column
		/// unchanged.
		/// </summary>
		private void SetAdjustedRanges() {
			_AdjustedRanges = new List<SourceRange>();
			foreach (SourceRange range in _Ranges)
				_AdjustedRanges.Add(range.OffsetRange(-1, 0));
		}
		private void SetOffsetInternal(SourcePoint offset) {
			_Offset = new SourcePoint(-offset.Line, -offset.Offset);
			var newRanges = new List<SourceRange>();
			foreach (SourceRange range in _Ranges) {
				var newRange = range.OffsetRange(offset.Line, offset.Offset);
				newRanges.Add(newRange);
			}
			_Ranges = newRanges;
			SetAdjustedRanges();
		}
		public void SetOffset(SourcePoint offset) {
			SetOffsetInternal(new SourcePoint(_Offset.Line, _Offset.Offset));
			SetOffsetInternal(offset);
		}
		/// <summary>
		/// The first non-empty name stored for a block wins and later names are ignored; an empty
		/// name stores nothing, so WasInlined stays false.
		/// </summary>
		public void AddInlinedName(DuplicateCodeBlock block, string inlinedName) {
      if(_InlinedNameMap.ContainsKey(block) && !string.IsNullOrEmpty(_InlinedNameMap[block]))
        return;
      if(_InlinedNameMap == null)
        _InlinedNameMap = new Dictionary<DuplicateCodeBlock, string>();
      if(!string.IsNullOrEmpty(inlinedName))
        _InlinedNameMap.Add(block, inlinedName);
		}
		/// <summary>
		/// Returns an empty string for a null or unknown block.
		/// </summary>
		public string GetInlinedName(DuplicateCodeBlock block) {
			if (block == null || !_InlinedNameMap.ContainsKey(block))
				return string.Empty;
			return _InlinedNameMap[block];
		}
		public bool ContainsRange(SourceRange range) {
			return _Ranges.Contains(range);
		}
		public IElement Variable { get { return _Variable; } }
		public string Name { get { return _Variable == null ? string.Empty : _Variable.Name; } }
		public bool WasInlined { get { return _InlinedNameMap != null && _InlinedNameMap.Count > 0; } }
		public IEnumerable<SourceRange> Ranges { get { return _Ranges; } }
		public IEnumerable<SourceRange> AdjustedRanges { get { return _AdjustedRanges; } }
		public bool CanDrawHighlightingRect { get { return true; } }
		public SourceRange FirstOriginalRange {
			get { return _Ranges.Count > 0 ? _Ranges[0].OffsetRange(_Offset.Line, _Offset.Offset) : SourceRange.Empty; }
		}
	}
}
