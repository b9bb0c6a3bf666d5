/*
 * Profiling switches. Callers check the NeedProfile flags, or NeedProfileEvent for an event key,
 * then wrap the work between StartTask and EndTask, passing EndTask the task that StartTask
 * returned.
 */
using DevExpress.CodeRush.Common;
namespace DevExpress.CodeRush.Core {
  public interface IProfilingEngine {
    bool NeedProfileEvent(EventNexus.CodeRushEventKey key);
    IProfilingTask StartTask(string name);
    void EndTask(IProfilingTask task);
    bool NeedProfileContentProviders { get; }
    bool NeedProfileParsing { get; }
    bool NeedProfileResolving { get; }
    bool NeedProfileTemplates { get; }
    bool NeedProfileDocumentClosing { get; }
    bool NeedProfileTrainingWindow { get; }
    bool NeedProfileDebugVisualizer { get; }
    bool LogToDisk { get; }
  }
}
