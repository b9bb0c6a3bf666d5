/*
 * Holds totals that CodeCoverageViewModel fills as public fields while walking the tree, with
 * read-only properties for binding and a covered-out-of-total sequence state.
 */
namespace CR_ContinuousTesting.UI.ViewModel {
	public class StatusInfo {
		public int ProjectsCount;
		public int TypesCount;
		public int MethodsCount;
		public int SequencesTotal;
		public int SequencesCovered;

		public int Projects { get { return ProjectsCount; } }
		public int Types { get { return TypesCount; } }
		public int Methods { get { return MethodsCount; } }
		public CoverageState SequencesState { get { return new CoverageState(SequencesCovered, SequencesTotal); } }
	}
}
