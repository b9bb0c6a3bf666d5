using System.Collections.Generic;

namespace TelraTro.ParsedFileCache
{
	/// <summary>The symbols a file's #if directives depended on, in order.</summary>
	public class DependsSymbolBaseCollection : List<DependsSymbolBase>
	{
	}
}
