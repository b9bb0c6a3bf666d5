namespace DevExpress.CodeRush.StructuralParser
{
	public partial class FileSourceRange
	{
		/// <summary>A range in an element's file as the element names it (its FirstFile); the file is the source file it is.</summary>
		public FileSourceRange(ISourceFile file, SourceRange range)
			: this(file as SourceFile, range)
		{
		}

		/// <summary>A range in the file of an expression (106's MVC searcher: a string argument naming an action or controller).</summary>
		public FileSourceRange(IExpression expression, SourceRange range)
			: this(expression == null ? null : expression.FirstFile as SourceFile, range)
		{
		}
	}
}
