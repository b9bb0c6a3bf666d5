namespace DevExpress.CodeRush.Foundation.LineTransformations {
	/// <summary>
	/// The space to add below a line, and how much of it covers the code below (the line's adornment
	/// overlaps the next lines instead of pushing them down).
	/// </summary>
	public struct LineTransformationInfo {
		public static readonly LineTransformationInfo Empty = new LineTransformationInfo(0, 0);

		public LineTransformationInfo(double transformationBottomSpace, double hiddenCodeBelowSpace) {
			EffectiveTransformationBottomSpace = transformationBottomSpace;
			HiddenCodeBelowSpace = hiddenCodeBelowSpace;
		}
		public double EffectiveTransformationBottomSpace { get; }
		public double HiddenCodeBelowSpace { get; }
		public bool HidesCodeBelow => HiddenCodeBelowSpace > 0;
	}
}
