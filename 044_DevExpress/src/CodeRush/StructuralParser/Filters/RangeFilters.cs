namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// Keeps the elements that lie within a range, and stops a search below elements that lie
	/// wholly outside it. Elements with no position are kept out, but searched below.
	/// </summary>
	public abstract class RangeElementFilter : ElementFilterBase
	{
		readonly SourceRange _Range;

		protected RangeElementFilter(SourceRange range)
		{
			_Range = range;
		}

		public SourceRange Range { get { return _Range; } }

		protected bool InRange(IElement element)
		{
			if (element == null)
				return false;
			SourceRange range = element.FirstRange.ToSourceRange();
			return !range.IsEmpty && _Range.Contains(range);
		}

		public override bool SkipChildren(IElement element)
		{
			if (element == null)
				return true;
			SourceRange range = element.FirstRange.ToSourceRange();
			return !range.IsEmpty && !_Range.IntersectsWith(range);
		}
	}

	/// <summary>Keeps the references (to elements, methods and types) within a range.</summary>
	public class ReferenceFilter : RangeElementFilter
	{
		public ReferenceFilter(SourceRange range)
			: base(range)
		{
		}

		public override bool Apply(IElement element)
		{
			return element is IReferenceExpression && InRange(element);
		}
	}

	/// <summary>
	/// Keeps the plain names within a range that may name a local: element references without a
	/// qualifier in front, and the locals declared there.
	/// </summary>
	public class LocalNameFilter : RangeElementFilter
	{
		public LocalNameFilter(SourceRange range)
			: base(range)
		{
		}

		public override bool Apply(IElement element)
		{
			return (element is IElementReferenceExpression && !(element is IQualifiedElementReferenceExpression) || element is IBaseVariable) && InRange(element);
		}
	}

	/// <summary>Keeps the reference expressions of the full element model.</summary>
	public class ReferenceExpressionBaseFilter : ElementFilterBase
	{
		public override bool Apply(IElement element)
		{
			return element is ReferenceExpressionBase;
		}
	}
}
