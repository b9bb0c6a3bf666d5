using System.Collections;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// Walks a subtree in document order: the scope first, then everything below it, each
	/// element before its children. With a filter, only the elements it accepts are returned,
	/// and the walk doesn't go below an element the filter skips.
	/// </summary>
	public class SourceTreeEnumerator : IEnumerator
	{
		readonly IElement _Scope;
		readonly IElementFilter _Filter;
		IEnumerator _Walk;
		object _Current;

		public SourceTreeEnumerator(IElement scope)
			: this(scope, null)
		{
		}
		public SourceTreeEnumerator(IElement scope, IElementFilter filter)
		{
			_Scope = scope;
			_Filter = filter;
			Reset();
		}

		public object Current { get { return _Current; } }

		public bool MoveNext()
		{
			if (_Walk.MoveNext())
			{
				_Current = _Walk.Current;
				return true;
			}
			_Current = null;
			return false;
		}
		public void Reset()
		{
			_Walk = Walk().GetEnumerator();
			_Current = null;
		}

		IEnumerable Walk()
		{
			if (_Scope == null)
				yield break;
			if (_Filter == null || _Filter.Apply(_Scope))
				yield return _Scope;
			if (_Filter != null && _Filter.SkipChildren(_Scope))
				yield break;
			foreach (IElement element in new ElementEnumerable(_Scope, _Filter, true))
				yield return element;
		}
	}
}
