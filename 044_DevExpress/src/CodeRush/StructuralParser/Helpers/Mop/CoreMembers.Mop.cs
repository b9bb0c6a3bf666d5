using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	public partial class FriendAssemblies
	{
		public int Count { get { return _Names.Count; } }
	}

	public partial class HybridObjectStorage
	{
		/// <summary>The object stored under exactly <paramref name="key"/>, or null.</summary>
		public object Get(string key)
		{
			return Get(key, false);
		}
		/// <summary>
		/// The table itself for case-sensitive use; otherwise a copy keyed without regard to case,
		/// where of several keys that differ only in case the first one met is kept.
		/// </summary>
		public Hashtable GetHashTable(bool caseSensitive)
		{
			if (caseSensitive)
				return this;
			Hashtable table = new Hashtable(StringComparer.OrdinalIgnoreCase);
			foreach (DictionaryEntry entry in this)
				if (!table.ContainsKey(entry.Key))
					table.Add(entry.Key, entry.Value);
			return table;
		}
	}

	public partial class NodeList
	{
		/// <summary>The nodes of <paramref name="list"/> in a new ArrayList; null for a null list.</summary>
		public static ArrayList ToArrayList(NodeList list)
		{
			return list == null ? null : list.ToArrayList();
		}
	}
}

namespace DevExpress.CodeRush.StructuralParser
{
	public partial struct SourceRange
	{
		/// <summary>The same span with its start before its end, whichever way it was selected.</summary>
		public SourceRange LogicalRange { get { return new SourceRange(Top, Bottom); } }
		/// <summary>The point range at <paramref name="line"/>, <paramref name="offset"/>.</summary>
		public SourceRange(int line, int offset) : this(new SourcePoint(line, offset))
		{
		}
		/// <summary>A copy of the range; a change to the copy leaves this one as it is.</summary>
		public SourceRange Clone()
		{
			return this;
		}
	}

	public partial class IElementCollection
	{
		/// <summary>The index of <paramref name="element"/> in <paramref name="elements"/>, or -1.</summary>
		public static int IndexOf(IElement[] elements, IElement element)
		{
			return elements == null ? -1 : System.Array.IndexOf(elements, element);
		}
	}

	public partial class LanguageElementCollection
	{
		/// <summary>The range from the earliest start to the latest end of the nodes.</summary>
		public SourceRange GetRange()
		{
			return IElementCollection.GetRange(this);
		}
		/// <summary>A collection holding the given nodes in order; empty for a null array.</summary>
		public static LanguageElementCollection FromArray(LanguageElement[] elements)
		{
			LanguageElementCollection result = new LanguageElementCollection();
			if (elements != null)
				foreach (LanguageElement element in elements)
					result.Add(element);
			return result;
		}
	}
}

namespace DevExpress.CodeRush.StructuralParser
{
	public partial class LanguageElementCollection
	{
		/// <summary>A new empty collection, so no caller can fill a shared one.</summary>
		public static new LanguageElementCollection Empty { get { return new LanguageElementCollection(); } }
	}
}

namespace DevExpress.CodeRush.StructuralParser
{
	public partial class ElementBuilder
	{
		/// <summary>
		/// A call of the constructor named <paramref name="name"/>: "this" calls this class's
		/// constructor, any other name the base class's. The arguments become detail nodes.
		/// </summary>
		public virtual ConstructorInitializer BuildConstructorInitializer(string name, ExpressionCollection arguments)
		{
			ConstructorInitializer result = new ConstructorInitializer();
			result.Target = name == "this" ? InitializerTarget.This : InitializerTarget.Base;
			if (!string.IsNullOrEmpty(name))
				result.AddNode(new ElementReferenceExpression(name));
			if (arguments != null)
				foreach (Expression argument in arguments)
					result.AddArgument(argument);
			return result;
		}
		/// <summary>Makes <paramref name="initializer"/> the constructor's initializer, replacing any it had.</summary>
		public virtual ConstructorInitializer AddConstructorInitializer(Method parent, ConstructorInitializer initializer)
		{
			if (parent != null && initializer != null)
				parent.Initializer = initializer;
			return initializer;
		}
	}
}

namespace DevExpress.CodeRush.StructuralParser
{
	public partial class Expression
	{
		/// <summary>The simplified form of this expression, by the registered simplifier; the expression itself when none is registered.</summary>
		public Expression Simplify()
		{
			IStructuralParserServices services = StructuralParserServicesHolder.StructuralParserServices;
			return services == null ? this : services.Simplify(this);
		}
	}

	public partial class TypeReferenceExpression
	{
		/// <summary>How a C++ type reference is managed; None for a native type, which is where every reference starts.</summary>
		public GCReferenceType GCType { get; set; }
	}
}

namespace DevExpress.CodeRush.StructuralParser
{
	public partial class NodeList
	{
		/// <summary>A new empty list of this list's kind, for DeepClone; a kind without a parameterless constructor overrides it.</summary>
		protected virtual NodeList CreateInstance()
		{
			return (NodeList)Activator.CreateInstance(GetType(), true);
		}
	}
}
