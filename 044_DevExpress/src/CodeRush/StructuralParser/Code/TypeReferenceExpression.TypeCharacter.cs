namespace DevExpress.CodeRush.StructuralParser
{
	public partial class TypeReferenceExpression
	{
		/// <summary>True for a type that a Visual Basic type character after the name gives (Dim a$: String).</summary>
		public bool IsTypeCharacter { get; set; }
	}
}
