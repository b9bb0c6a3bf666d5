namespace DevExpress.CodeRush.StructuralParser
{
	// The hooks through which the background parser and the source model load and refresh the
	// files that stand for cached and compiled content (a project's source model cache, an
	// assembly model). A plain source file has no cache, friends or compiled content of its own.
	public partial class SourceFile
	{
		/// <summary>Loads what the file reads from its cache; called on the parser thread with the file locked.</summary>
		public virtual void LoadCache()
		{
		}
		/// <summary>Drops what was loaded when the content behind the file changed, so that it is loaded again.</summary>
		public virtual void Invalidate()
		{
		}
		/// <summary>The assemblies allowed to see this content's internals (InternalsVisibleTo); null for none.</summary>
		public virtual string[] FriendAssemblyNames { get { return null; } }
	}
}
