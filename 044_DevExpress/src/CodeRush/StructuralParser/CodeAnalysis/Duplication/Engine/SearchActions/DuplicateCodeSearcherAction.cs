/*
 * Base class for one step of a duplicate-code search. Run stores the context, calls Start, then
 * PerformStep, and calls Stop in a finally block before clearing the context again. Subclasses
 * override PerformStep and the message builders, while Start and Stop report through the context's
 * progress sink and time the step. Context is non-null only inside Run, so LogMessage and Context
 * reads belong inside PerformStep or the start and stop hooks.
 */
using DevExpress.ZenmeRix.Threading;
using DevExpress.ZenmeRix.Win32;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Engine.SearchActions {
  class DuplicateCodeSearcherAction {
    HighResolutionTimer _ActionTimer;
    DuplicateCodeSearcherActionContext _Context;

    protected virtual string GetStartLogMessage() {
      return string.Format("{0}", Name);
    }
    protected virtual string GetStopLogMessage(double actionTime) {
      return string.Format("Done in {0} sec", actionTime);
    }
    protected virtual void Start() {
      ITaskProgress taskProgress = Context.Progress;
      if (taskProgress == null)
        return;
      taskProgress.ShowMessage(GetStartLogMessage());
      _ActionTimer = HighResolutionTimer.StartNew();
    }
    protected virtual void PerformStep() { }
    protected virtual void Stop() {
      ITaskProgress taskProgress = Context.Progress;
      if (taskProgress == null)
        return;
      // The timer was started in Start only when Progress was non-null, and the same null check
      // here keeps the two calls paired.
      double time = _ActionTimer.Stop();
      taskProgress.ShowMessage(GetStopLogMessage(time));
      // The empty message after each report leaves a blank separator line in the progress output.
      taskProgress.ShowMessage(string.Empty);
    }
    protected void LogMessage(string msg, params object[] args) {
      // The arguments go through string.Format, so the placeholders in msg must match args.
      LogMessage(string.Format(msg, args));
    }
    protected void LogMessage(string msg) {
      ITaskProgress taskProgress = Context.Progress;
      if(taskProgress == null)
        return;
      taskProgress.ShowMessage(msg);
      taskProgress.ShowMessage(string.Empty);
    }
    public virtual void Run(DuplicateCodeSearcherActionContext context) {
      // With a null context nothing runs, not even Start or Stop.
      if (context == null)
        return;
      _Context = context;
      Start();
      try {
        PerformStep();
      } finally {
        Stop();
        // Cleared even when PerformStep throws, so the action keeps no context between runs.
        _Context = null;
      }
    }

    protected DuplicateCodeSearcherActionContext Context {
      get {
        return _Context;
      }
    }
    public virtual string Name {
      get {
        // Defaults to the runtime type name, for example "RemoveNestedClustersAction".
        return GetType().Name;
      }
    }
  }
}
