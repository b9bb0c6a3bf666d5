namespace DevExpress.CodeRush.StructuralParser
{
	public static partial class SourceModelUtils
	{
		/// <summary>The member that overrides or implements args.Member in args.ActiveType, as the arguments say (an explicit implementation's name calculated or not).</summary>
		public static Member ImplementMember(MemberImplementationArgs args)
		{
			return Helpers.MemberImplementationHelper.ImplementMember(args);
		}
		/// <summary>The whole range of the element: a parsed element's Range, else the union of the element's ranges (empty without any).</summary>
		public static SourceRange GetFullRange(IElement element)
		{
			if (element == null)
				return SourceRange.Empty;
			LanguageElement languageElement = element as LanguageElement;
			if (languageElement != null)
				return languageElement.Range;
			SourceRange result = SourceRange.Empty;
			if (element.Ranges != null)
				foreach (TextRange textRange in element.Ranges)
				{
					SourceRange range = textRange;
					if (!range.IsEmpty)
						result = result.IsEmpty ? range : SourceRange.Union(result, range);
				}
			return result;
		}
	}
}
