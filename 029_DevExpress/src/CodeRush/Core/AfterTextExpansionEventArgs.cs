using System.ComponentModel;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
	#region AfterTextExpansionEventHandler Event Arguments
	/// <summary>
	/// Has no sender; handlers receive only the expansion arguments.
	/// </summary>
	public delegate void AfterTextExpansionEventHandler(AfterTextExpansionEventArgs ea);
	#endregion

	/// <summary>
	/// What BeforeTextExpansion told, plus the ranges the expanded texts took, one per location in
	/// the order the locations were passed. One instance is reused by the expansion engine.
	/// </summary>
	public class AfterTextExpansionEventArgs : TextExpansionEventArgs {
		private SourceRange[] _Ranges;

		public AfterTextExpansionEventArgs(SourcePoint[] locations, string[] expansions, TextExpansionHelper helper, SourceRange[] ranges)
			: base(locations, expansions, helper) {
			_Ranges = ranges ?? new SourceRange[0];
		}
		public AfterTextExpansionEventArgs() {
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void ClearValues() {
			_Ranges = new SourceRange[0];
			base.ClearValues();
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetValues(SourcePoint[] locations, string[] expansions, TextExpansionHelper helper, SourceRange[] ranges) {
			SetValues(locations, expansions, helper);
			_Ranges = ranges ?? new SourceRange[0];
		}
		/// <summary>
		/// The range of the first expansion, or an empty range when there is none.
		/// </summary>
		public SourceRange Range {
			get { return _Ranges.Length == 0 ? SourceRange.Empty : _Ranges[0]; }
		}
		public SourceRange[] Ranges {
			get { return _Ranges; }
		}
	}
}
