namespace DevExpress.CodeRush.StructuralParser
{
	public partial class Method
	{
		/// <summary>The range of the Sub or Function keyword of a Visual Basic method (set by the Visual Basic builder); C# writes none (empty).</summary>
		public SourceRange MethodKeyWordRange { get; set; }
	}
}
