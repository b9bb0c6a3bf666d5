namespace DevExpress.CodeRush.StructuralParser
{
	public partial interface IProjectElement
	{
		/// <summary>The number of the project's parsed source files (AllFiles).</summary>
		int AllFilesCount { get; }
	}
}
