/*
 * The handler may supply or replace the project loader it receives by reference.
 */
using DevExpress.CodeRush.StructuralParser;

#pragma warning disable 1591
namespace DevExpress.CodeRush.Core {
	public delegate void GetProjectLoaderEventHandler(ref ProjectLoaderBase loader);
}
#pragma warning restore 1591
