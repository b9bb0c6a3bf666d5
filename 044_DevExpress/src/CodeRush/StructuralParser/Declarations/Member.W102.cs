namespace DevExpress.CodeRush.StructuralParser
{
	public partial class Member
	{
		/// <summary>The range of the static (Visual Basic: Shared) keyword as written; empty when the member has none.</summary>
		public SourceRange StaticRange { get; set; }
	}
}
