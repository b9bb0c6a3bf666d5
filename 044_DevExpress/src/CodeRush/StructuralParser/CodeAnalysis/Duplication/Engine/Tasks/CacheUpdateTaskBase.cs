/*
 * Base for background cache-update tasks sharing one DuplicateCodeCacheUpdateContext. SetContext
 * must run before execution, since the shown subclasses do nothing on a null Context.
 */
using DevExpress.ZenmeRix.Threading;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Engine.Tasks {
  public abstract class CacheUpdateTaskBase : BackgroundTaskBase{
    DuplicateCodeCacheUpdateContext _Context;

    internal void SetContext(DuplicateCodeCacheUpdateContext context) {
      _Context = context;
    }
    public DuplicateCodeCacheUpdateContext Context {
      get {
        return _Context;
      }
    }
  }
}
