/*
 * Holds the IDE automation object for subclasses; DTE reads null before Initialize and after
 * ShutDown.
 */
using EnvDTE;
using DevExpress.CodeRush.Diagnostics;

namespace DevExpress.ZenmeRix.Projects {
	public abstract class ProjectManager {
    private EnvDTE.DTE _DTE;
		protected EnvDTE.DTE DTE { get { return _DTE; } }
    protected internal virtual void Initialize(EnvDTE.DTE dte) {
      _DTE = dte;
    }
    protected internal virtual void ShutDown() {
      _DTE = null;
    }
  }
}
