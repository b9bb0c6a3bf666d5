namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A conditional directive (#if) with its #elif/#else/#endif, as one piece of a file's directives.</summary>
	public partial class FullDirective
	{
	}
}
