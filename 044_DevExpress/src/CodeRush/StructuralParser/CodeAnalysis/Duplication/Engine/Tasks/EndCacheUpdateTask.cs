/*
 * Background task that calls Stop on the cache-update context, and does nothing without one.
 */
namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Engine.Tasks {
  public class EndCacheUpdateTask : CacheUpdateTaskBase {
    protected override void Execute() {
      if (Context == null)
        return;
      Context.Stop();
    }
  }
}
