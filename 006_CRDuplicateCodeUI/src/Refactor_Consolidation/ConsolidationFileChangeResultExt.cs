/*
 * Reports whether consolidated code has member dependencies: false for a null result, otherwise
 * the dependency flag of the source result's code differences.
 */
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication;

namespace Refactor_Consolidation {
  public static class ConsolidationFileChangeResultExt {
    public static bool HasMemberDependencies(this ConsolidationFileChangeResult consolidationResult) {
      if(consolidationResult == null)
        return false;
      return consolidationResult.SourceResult.CodeDifferences.HasDependencies;
    }
  }
}
