using System.Collections;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// Walks outward from an element: its earlier siblings, nearest first, then its parent, then
	/// the parent's earlier siblings and so on up to the root. The filter picks which siblings are
	/// returned; each parent is always returned, as it is the scope the walk leaves, so a caller
	/// can stop at an enclosing scope.
	/// </summary>
	public class UpwardTreeEnumerator : IEnumerator<IElement>
	{
		readonly IElement _Start;
		readonly IElementFilter _Filter;
		IEnumerator<IElement> _Walk;

		public UpwardTreeEnumerator(IElement start, IElementFilter filter)
		{
			_Start = start;
			_Filter = filter;
			Reset();
		}

		public IElement Current { get { return _Walk.Current; } }
		object IEnumerator.Current { get { return Current; } }

		public bool MoveNext()
		{
			return _Walk.MoveNext();
		}
		public void Reset()
		{
			_Walk = Walk().GetEnumerator();
		}
		public void Dispose()
		{
		}

		IEnumerable<IElement> Walk()
		{
			for (IElement element = _Start; element != null; element = element.Parent)
			{
				for (IElement sibling = element.PreviousSibling; sibling != null; sibling = sibling.PreviousSibling)
					if (_Filter == null || _Filter.Apply(sibling))
						yield return sibling;
				if (element.Parent != null)
					yield return element.Parent;
			}
		}
	}

	/// <summary>Accepts using directives (using System.Text;) and the namespace references they hold.</summary>
	public class UsingDeclarationFilter : IElementFilter
	{
		public bool Apply(IElement element)
		{
			return element is IUsingDeclarationStatement || element is INamespaceReference;
		}
		public bool SkipChildren(IElement element)
		{
			return true;
		}
	}
}
