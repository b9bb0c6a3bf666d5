namespace DevExpress.CodeRush.StructuralParser
{
	public partial class SourceFile
	{
		/// <summary>
		/// The tree the file's declarations are read from: the project's disk file (the proxy its file manager holds)
		/// holds no tree of its own, so an open file's document tree is taken, else its parsed copy (parsed on demand when none
		/// is alive); any other file is its own tree.
		/// </summary>
		public SourceFile ParsedTree
		{
			get
			{
				ProjectElement project = Project as ProjectElement;
				if (project == null || project.DiskFilesManager.FindDiskFile(Name) != this)
					return this;
				return (Document == null ? null : Document.FileNode as SourceFile) ?? project.DiskFilesManager.GetObject(this) as SourceFile ?? this;
			}
		}
	}
}
