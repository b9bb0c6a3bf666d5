using System.Collections;
using System.Collections.Specialized;

namespace DevExpress.CodeRush.StructuralParser
{
	// What the parse of a file found and the resolver asks about: its imports, aliases and
	// referenced assemblies, and an ASP.NET page's base type.
	public partial interface ISourceFile
	{
		SortedList UsingList { get; }
		SortedList AssemblyList { get; }
		NameValueCollection AliasList { get; }
		Hashtable AliasHash { get; }
		string AspPageBaseType { get; }
	}
}
