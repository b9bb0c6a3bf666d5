using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
	public partial class DocPoint {
		/// <summary>The top left corner of the source point's character (as From).</summary>
		public DocPoint(SourcePoint point)
			: this(point.Line, point.Offset) {
		}
	}
}
