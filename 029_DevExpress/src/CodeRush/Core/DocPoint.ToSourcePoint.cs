using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
	public partial class DocPoint {
		/// <summary>The source point of the character the point lies on (the other way of From).</summary>
		public SourcePoint ToSourcePoint() {
			return new SourcePoint(Row, Column);
		}
	}
}
