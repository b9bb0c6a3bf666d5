namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>Decides which elements a search keeps, and below which ones it stops.</summary>
	public interface IElementFilter
	{
		bool Apply(IElement element);
		bool SkipChildren(IElement element);
	}
}
