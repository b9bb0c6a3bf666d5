/*
 * Background task that runs a whole-solution duplicate search. The constructor captures the
 * solution, its duplicate cache and the progress sink. Execute creates a new DuplicateCodeSearcher
 * each time and keeps its outcome.
 */
using DevExpress.ZenmeRix.Threading;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Engine.Tasks {
  public class DuplicateCodeSearchTask : BackgroundTaskBase {
    ITaskProgress _TaskProgress;
    SolutionElement _Solution;
    SolutionDuplicateCodeCache _SolutionCache;
    DuplicateCodeSearchTaskResult _Result;

    public DuplicateCodeSearchTask(SolutionElement solution, SolutionDuplicateCodeCache solutionCache, ITaskProgress taskProgress) {
      _Solution = solution;
      _SolutionCache = solutionCache;
      _TaskProgress = taskProgress;
    }

    protected override void Execute() {
      DuplicateCodeSearcher searcher = new DuplicateCodeSearcher();
      _Result = searcher.FindDuplicateCodeInsideSolution(_Solution, _SolutionCache, _TaskProgress);
    }

    /// <summary>
    /// Stays null until Execute has completed, and a later run replaces the previous result.
    /// </summary>
    public DuplicateCodeSearchTaskResult Result {
      get {
        return _Result;
      }
    }
  }
}
