using DevExpress.ZenmeRix.Projects;

namespace DevExpress.ZenmeRix.WebProjectInfo {
  /// <summary>
  /// Web project support; events are hooked and unhooked per project, so each HookEvents call needs
  /// a matching UnhookEvents for the same project.
  /// </summary>
  public abstract class WebProjectManager {
    public abstract ProjectInfo CreateProjectInfo(EnvDTE.Project project);
    public abstract bool IsWebProject(EnvDTE.Project project);
    public abstract void HookEvents(EnvDTE.Project project, IProjectEventsListener listener);
    public abstract void UnhookEvents(EnvDTE.Project project);
  }
}
