/*
 * Defines an anchor as a row delta and a column delta.
 */
namespace DevExpress.CodeRush.Core {
	public interface IDocumentAnchor {
		int AnchorRowDelta { get; }
		int AnchorColumnDelta { get; }
	}
}
