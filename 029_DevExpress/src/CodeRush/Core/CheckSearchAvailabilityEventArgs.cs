using DevExpress.Refactor.Core;
using DevExpress.CodeRush.StructuralParser;
using System.ComponentModel;

namespace DevExpress.CodeRush.Core {
    /// <summary>
    /// Passed to CheckAvailability handlers; a handler reports availability by setting Available,
    /// which starts false.
    /// </summary>
    public class CheckSearchAvailabilityEventArgs : RefactoringEventArgs {
        #region Private members
        private bool _Available;
        private bool _HasOutsideProjectFiles;
        private bool _OnlyProjectDeclaration;
        private bool _UsePartialSelection;
        private SearchTarget _Target;
        #endregion
        #region Constructors
        public CheckSearchAvailabilityEventArgs() {
        }
        #endregion
        #region Public methods
        ///<summary>
        ///Determines whether a specified element range contains current selection.
        ///</summary>
        public bool RangeContainsSelection(SourceRange range) {
            // An empty range never matches, whatever the selection or caret.
            if (range.IsEmpty)
                return false;
            if (SelectionExists) {
                // With UsePartialSelection false the selection must equal the range exactly, so
                // selecting part of a name fails; with it true, containing the selection is
                // enough.
                if (!UsePartialSelection)
                    return range == SelectionRange;
                else
                    return range.Contains(SelectionRange);
            }
            // Without a selection, only the caret position decides.
            return range.Contains(Caret);
        }

     	///<summary>
    	///Determines whether a specified element range contains current selection. 
    	///</summary>
    	///<param name="element">An element whose range will be estimated</param>
    	///<returns>true if the specified element contains current selection; false otherwise</returns>
		public bool NameRangeContainsSelection(LanguageElement element) {
			// A null element yields false instead of an exception, so ElementNameContainsSelection
			// and CodeActiveNameContainsSelection are safe when Element or CodeActive is null.
			if (element == null)
				return false;
			return RangeContainsSelection(element.NameRange);
		}
        #endregion
        #region Internal properties
        /// <summary>
        /// Set by SearcherProvider.Available before raising the event; it selects exact or
        /// containing matching in RangeContainsSelection.
        /// </summary>
        internal bool UsePartialSelection {
            get { return _UsePartialSelection; }
            set { _UsePartialSelection = value; }
        }
        #endregion
        #region Public properties
        ///<summary>
        ///Estimates whether a element range contains current selection. 
        ///</summary>
		///<returns>true if the current element contains selection; false otherwise</returns>
    	public bool ElementNameContainsSelection {
    		get { return NameRangeContainsSelection(Element); }
    	}
        ///<summary>
        ///Estimates whether an active code element range contains current selection. 
        ///</summary>
        ///<returns>true if the active code element contains current selection; false otherwise</returns>
        public bool CodeActiveNameContainsSelection {
    		get { return NameRangeContainsSelection(CodeActive); }
    	}
        ///<summary>
        ///Indicates if this provider is avaiable in the current context 
        ///</summary>
		public bool Available {
			get { return _Available; }
			set { _Available = value; }
		}
		///<summary>
		///This is used to check whether your code range or code preview will span multiple files not included in the current project before it runs.
		///</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool HasOutsideProjectFiles {
			get { return _HasOutsideProjectFiles; }
			set { _HasOutsideProjectFiles = value; }
		}

		public bool OnlyProjectDeclaration {
		    get { return _OnlyProjectDeclaration; }
		    set { _OnlyProjectDeclaration = value; }
		}

		public SearchTarget Target {
            get { return _Target; }
            set { _Target = value; }
        }
        #endregion
        #region Internal methods
        internal void ActivateXamlElementIfNeeded() {
            // Acts only when Element is a ServerControlElement; other elements are left untouched.
            ServerControlElement xamlElement = Element as ServerControlElement;
            if (xamlElement != null)
                xamlElement.EvaluateActivePart(Caret);
        }
        #endregion
    }
}
