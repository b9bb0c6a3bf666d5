/*
 * Declares operations for CPS projects: recognising one, building its ProjectInfo, and hooking or
 * unhooking a per-project events listener.
 */
using DevExpress.ZenmeRix.Projects;

namespace DevExpress.ZenmeRix.CPSProjectInfo {
  public abstract class CPSProjectManager {
    public abstract ProjectInfo CreateProjectInfo(EnvDTE.Project project);
    public abstract bool IsCPSProject(EnvDTE.Project project);
    public abstract void HookEvents(EnvDTE.Project project, IProjectEventsListener listener);
    public abstract void UnhookEvents(EnvDTE.Project project);
  }
}
