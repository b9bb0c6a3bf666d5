/*
 * Declares a callback that answers, through its ref bool, whether the given method element is an
 * extension.
 */
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
	#region CheckExtensionMethodEventHandler Event Arguments
	public delegate void CheckExtensionMethodEventHandler(IMethodElement method, ref bool isExtension);
	#endregion
}
