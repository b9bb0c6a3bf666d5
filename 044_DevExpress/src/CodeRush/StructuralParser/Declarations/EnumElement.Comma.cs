namespace DevExpress.CodeRush.StructuralParser
{
	public partial class EnumElement
	{
		/// <summary>Whether a comma follows the item in the code (the last item's comma is optional).</summary>
		public bool HasComma { get; set; }
	}
}
