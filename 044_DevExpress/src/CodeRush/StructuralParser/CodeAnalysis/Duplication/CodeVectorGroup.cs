/*
 * Pairs a size range with a list of duplicate-code vectors and clusters that list, either as a
 * whole or around one query vector, passing the range's upper bound as the size.
 */
namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication {
	public class CodeVectorGroup {
		private CodeSizeRange _GroupRange;
		private DuplicateCodeVectorList _GroupVectors;
		public CodeVectorGroup(CodeSizeRange groupRange, DuplicateCodeVectorList groupVectors) {
			_GroupRange = groupRange;
			_GroupVectors = groupVectors;
		}
		public DuplicateCodeVectorClusters Clusterize(IDuplicateCodeSettings settings) {
			// A group without a vector list yields an empty result instead of delegating.
			if (_GroupVectors == null)
				return new DuplicateCodeVectorClusters();
			return _GroupVectors.Clusterize(settings, GroupSize);
		}
		public DuplicateCodeVectorList Clusterize(DuplicateCodeVector queryVector, IDuplicateCodeSettings settings) {
			if (_GroupVectors == null)
				return new DuplicateCodeVectorList();
			return _GroupVectors.Clusterize(queryVector, settings, GroupSize);
		}
		/// <summary>
		/// Only the upper bound matters here; LowerBound is never read by this class.
		/// </summary>
		private double GroupSize {
			get {
				return _GroupRange.UpperBound;
			}
		}
		public CodeSizeRange GroupRange {
			get {
				return _GroupRange;
			}
		}
		public DuplicateCodeVectorList GroupVectors {
			get {
				return _GroupVectors;
			}
		}
	}
}
