/*
 * Defines an object to which an anchor can be set and from which it can be removed.
 */
namespace DevExpress.CodeRush.Core {
	public interface IDocumentAnchorable {

		void SetAnchor(IDocumentAnchor anchor);
		void RemoveAnchor();
	}
}
