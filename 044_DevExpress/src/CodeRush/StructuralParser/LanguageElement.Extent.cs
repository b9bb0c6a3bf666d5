namespace DevExpress.CodeRush.StructuralParser
{
	public abstract partial class LanguageElement
	{
		/// <summary>Whether the editor can collapse the element, as its language tells.</summary>
		public bool IsCollapsible { get { return ParserServices.LanguageService.IsCollapsible(this); } }
	}
}
