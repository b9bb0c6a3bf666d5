using DevExpress.Refactor.Core;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
	public class SearchForPreviewEventArgs : RefactoringEventArgs {
		#region Private members
		private SourceRangeCollection _Ranges;
	    private SearchTarget _SearchTarget;
		#endregion
		#region Constructors
        public SearchForPreviewEventArgs() : this(SearchTarget.None) {
		}
        public SearchForPreviewEventArgs(SearchTarget searchTarget) {
            _SearchTarget = searchTarget;
			// Ranges is created here and has no setter, so it is never null for handlers or for
			// SearchPreviewReferenceRanges.
			_Ranges = new SourceRangeCollection();
        }
		#endregion
		#region Public methods
		/// <summary>
		/// Add range to collection which we need to rename
		/// </summary>
		/// <param name="range">A new range</param>
		public void AddRange(SourceRange range) {
			// Empty ranges are dropped silently; duplicates are not filtered.
			if (range.IsEmpty)
				return;
			_Ranges.Add(range);
		}
		/// <summary>
		/// Add ranges to collection which we need to rename
		/// </summary>
		/// <param name="ranges">A ranges collection</param>
		public void AddRanges(SourceRangeCollection ranges) {
			if (ranges == null || ranges.Count == 0)
				return;
			// Goes through AddRange, so empty ranges inside the collection are dropped as well.
			foreach (SourceRange range in ranges)
				AddRange(range);
		}
		#endregion
		#region Public properties
		///<summary>
		///Collection of ranges which need to rename.
		///</summary>
		public SourceRangeCollection Ranges {
			get { return _Ranges; }
		}
        /// <summary>
        /// Indicates what kind of user input triggered this refactoring
        /// </summary>
        public SearchTarget SearchTarget {
            get { return _SearchTarget; }
        }
        #endregion
	}
}
