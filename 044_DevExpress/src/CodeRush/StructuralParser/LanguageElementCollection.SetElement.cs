namespace DevExpress.CodeRush.StructuralParser
{
	public partial class LanguageElementCollection
	{
		/// <summary>Puts the element at the index (the indexer's set); a view of an owner's nodes changes them too.</summary>
		protected virtual void SetElement(int index, LanguageElement value)
		{
			base[index] = value;
		}
	}
}
