/*
 * Holds preview code text, its first line, emphasis ranges, a parent element and a range relative
 * to that parent. EmphasisRange gives a one-range view of the list: reading returns the first
 * range or SourceRange.Empty, and writing replaces the whole list with that single value.
 */
using DevExpress.CodeRush.StructuralParser;
using System.Collections.Generic;

namespace DevExpress.CodeRush.UserControls {
    public class CodeViewPreviewInfo {
        private List<SourceRange> _EmphasisRanges;
        public string PreviewCode { get; set; }
        public int CodePreviewStartLine { get; set; }
        public SourceRange EmphasisRange {
            get {
                if (_EmphasisRanges == null || _EmphasisRanges.Count == 0)
                    return SourceRange.Empty;
                return _EmphasisRanges[0];
            }

            set {
                if (_EmphasisRanges == null)
                    _EmphasisRanges = new List<SourceRange>();
                _EmphasisRanges.Clear();
                _EmphasisRanges.Add(value);
            }
        }
        public IEnumerable<SourceRange> EmphasisRanges {
            get { return _EmphasisRanges; }
            // Copies the given ranges into a new list. A null value clears the list, so the getter
            // then returns null.
            set {
                if (value == null)
                    _EmphasisRanges = null;
                else
                    _EmphasisRanges = new List<SourceRange>(value);
            }
        }
        public IElement Parent { get; set; }
        public SourceRange RelativeToParentRange { get; set; }
    }
}
