namespace DevExpress.CodeRush.StructuralParser
{
	public partial class Assignment
	{
		/// <summary>The operator token as the parser read it ("=", "+=", ...): its range in the source and its text.</summary>
		public Token Operator { get; set; }
	}
}
