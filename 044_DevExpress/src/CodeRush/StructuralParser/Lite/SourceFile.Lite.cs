namespace DevExpress.CodeRush.StructuralParser
{
	// The hooks through which the background parser and the source model load and refresh the
	// files that stand for cached and compiled content (a project's source model cache, an
	// assembly model). A plain source file has no friends or compiled content of its own.
	public partial class SourceFile
	{
		/// <summary>Loads the file's symbols into its project's source model cache (from the disk cache, or parsed); called on the parser thread with the file locked.</summary>
		public virtual void LoadCache()
		{
			ProjectElement project = Project as ProjectElement;
			if (project != null)
				project.BuildProjectSymbols(this);
		}
		/// <summary>Drops what was loaded when the content behind the file changed, so that it is loaded again.</summary>
		public virtual void Invalidate()
		{
		}
		/// <summary>The assemblies allowed to see this content's internals (InternalsVisibleTo); null for none.</summary>
		public virtual string[] FriendAssemblyNames { get { return null; } }
	}
}
