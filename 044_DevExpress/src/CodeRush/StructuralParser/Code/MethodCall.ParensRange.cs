namespace DevExpress.CodeRush.StructuralParser
{
	public partial class MethodCall
	{
		/// <summary>The parentheses around the arguments of the call statement. 082's C# builder sets it.</summary>
		public SourceRange ParensRange { get; set; }
	}
}
