/*
 * Declares a callback that can replace, by ref, the code generator it is given.
 */
namespace DevExpress.CodeRush.Core {
	#region GetCodeGeneratorEventHandler Event Arguments
	public delegate void GetCodeGeneratorEventHandler(ref DevExpress.CodeRush.StructuralParser.CodeGen generator);
	#endregion
}
