namespace DevExpress.CodeRush.StructuralParser
{
	public abstract partial class LanguageElement
	{
		/// <summary>Whether the element's range ends before the point.</summary>
		public bool EndsBefore(SourcePoint point) { return Range.EndsBefore(point); }
		/// <summary>Whether the editor can collapse the element, as its language tells.</summary>
		public bool IsCollapsible { get { return ParserServices.LanguageService.IsCollapsible(this); } }
	}
}
