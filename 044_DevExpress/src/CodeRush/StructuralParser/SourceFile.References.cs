using System;
using System.Collections;
using System.Collections.Specialized;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A file node that lists its alias declarations (alias name to the name it stands for).</summary>
	public interface IAliasList
	{
		NameValueCollection AliasList { get; }
	}

	/// <summary>A file node that lists the namespaces it imports, sorted by name.</summary>
	public interface IUsingList
	{
		SortedList UsingList { get; }
	}

	/// <summary>A file node that lists its include directives, sorted by the included name.</summary>
	public interface IIncludeDirectiveList
	{
		SortedList IncludeDirectiveList { get; }
	}

	public partial class SourceFile : IAliasList, IUsingList, IIncludeDirectiveList
	{
		/// <summary>The file's include directives, keyed by the included name; the first of repeated ones is kept.</summary>
		public SortedList IncludeDirectiveList
		{
			get
			{
				SortedList result = new SortedList(StringComparer.Ordinal);
				foreach (CompilerDirective directive in CompilerDirectives)
				{
					IncludeDirective include = directive as IncludeDirective;
					if (include != null && include.Name != null && !result.ContainsKey(include.Name))
						result.Add(include.Name, include);
				}
				return result;
			}
		}
	}
}
