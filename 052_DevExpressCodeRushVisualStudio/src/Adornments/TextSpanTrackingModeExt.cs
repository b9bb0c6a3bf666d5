using DevExpress.CodeRush.Foundation.Adornments;
using Microsoft.VisualStudio.Text;

namespace DevExpress.CodeRush.VisualStudio.Adornments {
	static class TextSpanTrackingModeExt {
		/// <summary>
		/// The editor's tracking mode of an adornment's: ExtendAfter grows at the span's end only (positive edges),
		/// Grow at its start only (negative edges); Exact keeps its characters, as EdgeExclusive does.
		/// </summary>
		public static SpanTrackingMode ToSpanTrackingMode(this TextSpanTrackingMode mode) {
			switch (mode) {
				case TextSpanTrackingMode.EdgeInclusive:
					return SpanTrackingMode.EdgeInclusive;
				case TextSpanTrackingMode.ExtendAfter:
					return SpanTrackingMode.EdgePositive;
				case TextSpanTrackingMode.Grow:
					return SpanTrackingMode.EdgeNegative;
				default:
					return SpanTrackingMode.EdgeExclusive;
			}
		}
	}
}
