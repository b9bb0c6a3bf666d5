namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// Keeps what any of its filters keeps. A search stops below an element only when every
	/// filter would stop there, since the others may still want what lies below.
	/// </summary>
	public class ComplexOrFilter : ElementFilterBase
	{
		readonly IElementFilter[] _Filters;

		public ComplexOrFilter(params IElementFilter[] filters)
		{
			_Filters = filters ?? new IElementFilter[0];
		}

		public override bool Apply(IElement element)
		{
			foreach (IElementFilter filter in _Filters)
				if (filter != null && filter.Apply(element))
					return true;
			return false;
		}

		public override bool SkipChildren(IElement element)
		{
			if (_Filters.Length == 0)
				return false;
			foreach (IElementFilter filter in _Filters)
				if (filter == null || !filter.SkipChildren(element))
					return false;
			return true;
		}
	}
}
