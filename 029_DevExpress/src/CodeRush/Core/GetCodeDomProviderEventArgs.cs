/*
 * Declares a callback that can replace, by ref, the CodeDom provider it is given.
 */
namespace DevExpress.CodeRush.Core {
	#region GetCodeDomProviderEventHandler Event Arguments
	public delegate void GetCodeDomProviderEventHandler(ref System.CodeDom.Compiler.CodeDomProvider provider);
	#endregion
}
