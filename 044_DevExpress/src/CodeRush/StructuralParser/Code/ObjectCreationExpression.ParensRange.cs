namespace DevExpress.CodeRush.StructuralParser
{
	public partial class ObjectCreationExpression
	{
		/// <summary>The parentheses around the arguments (new T(...)); empty when none are written. 082's C# builder sets it.</summary>
		public SourceRange ParensRange { get; set; }
	}
}
