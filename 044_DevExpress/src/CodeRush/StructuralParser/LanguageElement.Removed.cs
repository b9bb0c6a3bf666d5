namespace DevExpress.CodeRush.StructuralParser
{
	public abstract partial class LanguageElement
	{
		/// <summary>
		/// Marks an element that stays in the tree but is gone from the code: the code generator
		/// leaves it out (the code cleanup rules mark what they delete this way). A clone keeps the mark.
		/// </summary>
		public bool IsRemoved { get; set; }
	}
}
