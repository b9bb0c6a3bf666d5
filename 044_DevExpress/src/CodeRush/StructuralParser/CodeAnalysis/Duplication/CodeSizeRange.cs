/*
 * A pair of double bounds describing a code size span; CodeVectorGroup passes the upper bound as
 * its group size when clustering.
 */
namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication {
	public class CodeSizeRange {
		private double _LowerBound;
		private double _UpperBound;
		public CodeSizeRange(double lowerBound, double upperBound) {
			_LowerBound = lowerBound;
			_UpperBound = upperBound;
		}
		public double LowerBound {
			get {
				return _LowerBound;
			}
			set {
				_LowerBound = value;
			}
		}
		public double UpperBound {
			get {
				return _UpperBound;
			}
			set {
				_UpperBound = value;
			}
		}
	}
}
