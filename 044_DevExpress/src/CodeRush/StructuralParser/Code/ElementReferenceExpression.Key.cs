namespace DevExpress.CodeRush.StructuralParser
{
	public partial class ElementReferenceExpression
	{
		/// <summary>A Visual Basic anonymous type's member inferred from a name and written with Key (the parser sets it).</summary>
		public bool IsKey { get; set; }
	}
}
