/*
 * Carries the range a GetRangeToSelect handler sets; SearcherProvider.GetSelectionRange raises
 * that event with a fresh instance and returns this range.
 */
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
	public class GetRangeToSelectEventArgs : RefactoringEventArgs {
		#region Private members
		private  SourceRange _RangeToSelect;
		#endregion
		#region Public properties
		///<summary>
		/// Range which to select after searching
		///</summary>
		public SourceRange RangeToSelect {
			get { return _RangeToSelect; }
			set { _RangeToSelect = value; }
		}
		#endregion
	}
}
