/*
 * Answers whether a given TypeDeclaration counts as persistent.
 */
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.ZenmeRix.XPO {
	public interface IXPOServices {
		bool IsPersistent(TypeDeclaration type);
	}
}
