namespace DevExpress.CodeRush.StructuralParser
{
	public partial class Token
	{
		/// <summary>The token's text (its Value), as property to method reads an assignment's operator.</summary>
		public string Text { get { return Value; } }
	}
}
