/*
 * The handler gets the assembly names by reference, so it can edit the collection or replace it
 * with another one.
 */
using System.Collections.Specialized;
using DevExpress.CodeRush.StructuralParser;

#pragma warning disable 1591
namespace DevExpress.CodeRush.Core {
	public delegate void GetDefaultAssemblyReferencesEventHandler(ref StringCollection assemblyNames);
}
#pragma warning restore 1591
