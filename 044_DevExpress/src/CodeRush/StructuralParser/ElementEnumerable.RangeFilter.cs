namespace DevExpress.CodeRush.StructuralParser
{
	public partial class ElementEnumerable
	{
		bool _SkipScope = true;
		/// <summary>False: the scope itself comes first, where the filter takes it (it is left out by default).</summary>
		public bool SkipScope
		{
			get { return _SkipScope; }
			set { _SkipScope = value; }
		}
	}

	/// <summary>Keeps the elements that lie within a range.</summary>
	public class ElementRangeFilter : ElementFilterBase
	{
		readonly SourceRange _Range;

		public ElementRangeFilter(SourceRange range)
		{
			_Range = range;
		}

		public override bool Apply(IElement element)
		{
			LanguageElement languageElement = element as LanguageElement;
			return languageElement != null && _Range.Contains(languageElement.Range);
		}
	}
}
