/*
 * Background task that calls Start on the cache-update context, and does nothing without one.
 */
namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Engine.Tasks {
  public class BeginCacheUpdateTask : CacheUpdateTaskBase {
    protected override void Execute() {
      if (Context == null)
        return;
      Context.Start();
    }
  }
}
