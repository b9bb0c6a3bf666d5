/*
 * Holds the Helper class-name suffix and strips the directory and extension from project paths.
 */
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_Consolidation {
  public static class ConsolidateCodeUtils {
    public const string STR_Helper = "Helper";

    public static string GetSimpleProjectName(string projectName) {
      return System.IO.Path.GetFileNameWithoutExtension(projectName);
    }
  }
}
