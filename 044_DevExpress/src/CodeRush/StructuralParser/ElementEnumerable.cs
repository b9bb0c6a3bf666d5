using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// Enumerates the elements below a scope (not the scope itself) that a filter accepts: its
	/// direct children, or with recursive set its whole subtree, depth first, each element before
	/// its children and detail nodes before child nodes. A filter's SkipChildren stops the descent
	/// below an element.
	/// </summary>
	public partial class ElementEnumerable : IEnumerable
	{
		readonly IElement _Scope;
		readonly IElementFilter _Filter;
		readonly bool _Recursive;

		public ElementEnumerable(IElement scope)
			: this(scope, (IElementFilter)null, false)
		{
		}
		public ElementEnumerable(IElement scope, bool recursive)
			: this(scope, (IElementFilter)null, recursive)
		{
		}
		public ElementEnumerable(IElement scope, LanguageElementType elementType, bool recursive = false)
			: this(scope, new ElementTypeFilter(elementType), recursive)
		{
		}
		public ElementEnumerable(IElement scope, LanguageElementType[] elementTypes, bool recursive = false)
			: this(scope, new ElementTypeFilter(elementTypes), recursive)
		{
		}
		public ElementEnumerable(IElement scope, Type type, bool recursive = false)
			: this(scope, new ElementTypeFilter(type), recursive)
		{
		}
		public ElementEnumerable(IElement scope, Type[] types, bool recursive = false)
			: this(scope, new ElementTypeFilter(types), recursive)
		{
		}
		public ElementEnumerable(IElement scope, IElementFilter filter, bool recursive = false)
		{
			_Scope = scope;
			_Filter = filter;
			_Recursive = recursive;
		}

		public IEnumerator GetEnumerator()
		{
			if (_Scope == null)
				yield break;
			if (!SkipScope && (_Filter == null || _Filter.Apply(_Scope)))
				yield return _Scope;
			Stack<IEnumerator<IElement>> pending = new Stack<IEnumerator<IElement>>();
			pending.Push(Children(_Scope));
			while (pending.Count > 0)
			{
				IEnumerator<IElement> children = pending.Peek();
				if (!children.MoveNext())
				{
					pending.Pop();
					continue;
				}
				IElement element = children.Current;
				if (element == null)
					continue;
				if (_Filter == null || _Filter.Apply(element))
					yield return element;
				if (_Recursive && (_Filter == null || !_Filter.SkipChildren(element)))
					pending.Push(Children(element));
			}
		}
		static IEnumerator<IElement> Children(IElement element)
		{
			IEnumerable<IElement> children = element.AllChildren;
			return children == null ? ((IEnumerable<IElement>)new IElement[0]).GetEnumerator() : children.GetEnumerator();
		}
	}
}
