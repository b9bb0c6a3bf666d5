/*
 * Declares a callback that answers, through its ref bool, whether the given type declaration is
 * native.
 */
namespace DevExpress.CodeRush.Core {
	#region CheckNativeTypeEventHandler Event Arguments
	public delegate void CheckNativeTypeEventHandler(DevExpress.CodeRush.StructuralParser.TypeDeclaration type, ref bool isNative);
	#endregion
}
