using DevExpress.Refactor.Core;
using DevExpress.CodeRush.StructuralParser;
using System.ComponentModel;

namespace DevExpress.CodeRush.Core {
    public class SearchEventArgs : RefactoringEventArgs {
        #region Private members
        private FileSourceRangeCollection _Ranges;
        private bool _SearchInOutsideProjectFiles;
        private SearchTarget _SearchTarget;
        private IElementCollection _References;
        #endregion
		#region Constructors
        public SearchEventArgs() : this(SearchTarget.None) {
		}
        public SearchEventArgs(SearchTarget searchTarget) {
            _SearchTarget = searchTarget;
			// Both collections are created here and have no setters, so Ranges and References are
			// never null.
			_Ranges = new FileSourceRangeCollection();
            _References = new IElementCollection();
        }
		#endregion
		#region Public methods
		/// <summary>
		/// Add range to collection which we need to rename
		/// </summary>
		/// <param name="range">A new range</param>
		public void AddRange(FileSourceRange range) {
            // Only null is rejected; unlike SearchForPreviewEventArgs, this method does not check
            // for an empty range.
            if (range == null)
				return;
			_Ranges.Add(range);
		}
        /// <summary>
        /// Add range to collection which we need to rename
        /// </summary>
        /// <param name="range">A new range</param>
        public void AddRange(SourceFile fileNode, SourceRange range) {
            // Always wraps the range in a new FileSourceRange, so the null check in AddRange never
            // rejects it.
            AddRange(new FileSourceRange(fileNode, range));
        }
		/// <summary>
		/// Add ranges to collection which we need to rename
		/// </summary>
		/// <param name="ranges">A ranges collection</param>
		public void AddRanges(FileSourceRangeCollection ranges) {
            if (ranges == null || ranges.Count == 0)
				return;
            // Added as one batch, so individual entries are not null-checked as they are in
            // AddRange(FileSourceRange).
            _Ranges.AddRange(ranges);
		}

        /// <summary>
        /// Add reference node to references collection
        /// </summary>
        public void AddReference(IElement element) {
            if (element == null)
                return;
            _References.Add(element);
        }

        public void AddReferences(IElementCollection references) {
            if (references == null || references.Count == 0)
                return;
            // Added as one batch, so individual elements are not null-checked as they are in
            // AddReference.
            _References.AddRange(references);
        }
        #endregion
		#region Public properties

        ///<summary>
		///Collection of ranges which need to rename.
		///</summary>
        public FileSourceRangeCollection Ranges {
			get { return _Ranges; }
		}

	    [EditorBrowsable(EditorBrowsableState.Never)]
        public bool SearchInOutsideProjectFiles {
            get { return _SearchInOutsideProjectFiles; }
            set { _SearchInOutsideProjectFiles = false; }
        }
        /// <summary>
        /// Indicates what kind of user input triggered this refactoring
        /// </summary>
        public SearchTarget SearchTarget {
            get { return _SearchTarget; }
        }

        public IElementCollection References {
            get { return _References; }
        }

        #endregion
	}
}
