/*
 * Background task that refreshes the cache context for one source file. It skips the work when
 * either the context or the file is null, and exposes the file it was built for.
 */
namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Engine.Tasks {
  public class UpdateCacheForFileTask : CacheUpdateTaskBase{
    SourceFile _FileNode;
    public UpdateCacheForFileTask(SourceFile fileNode) {
      _FileNode = fileNode;
    }

    protected override void Execute() {
      if(Context == null || _FileNode == null)
        return;
      Context.UpdateCache(_FileNode);
    }

    public SourceFile FileNode {
      get {
        return _FileNode;
      }
    }
  }
}
