namespace DevExpress.CodeRush.StructuralParser
{
	public partial class LanguageElementCollectionBase
	{
		/// <summary>The element at the index, whichever typed list this is (a loop's initializers or incrementors).</summary>
		public new LanguageElement this[int index]
		{
			get { return base[index] as LanguageElement; }
			set { base[index] = value; }
		}
	}
}
