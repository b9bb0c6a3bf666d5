/*
 * Runs duplicate-code analysis from the command line. Run requires two arguments, a solution path
 * and an output path, and otherwise prints usage. AnalyzeSolution starts a standalone engine and
 * searches the solution. It then sorts and indexes the result clusters and saves them as an XML
 * report. Any exception that escapes is printed with its message, source and stack trace, then the
 * same for each inner exception.
 */
using System;

using System.IO;
using DevExpress.CodeRush.StaticAnalysisTools.DuplicateCode;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication;

namespace DuplicateCodeApp {
  public class DuplicateCodeConsole {
    private void AnalyzeSolution(string solutionPath, string outputPath) {
      // An empty or missing solution path returns silently, with no message and no report written.
      if (string.IsNullOrEmpty(solutionPath) || !File.Exists(solutionPath)) {
        return;
      }
      StandAloneDuplicateCodeAnalysisEngine engine = new StandAloneDuplicateCodeAnalysisEngine();
      engine.Start();
      try {
        DuplicateCodeSearchTaskResult result = null;
        // The callback stores its argument in this local, which is checked right after
        // SearchForDuplicateCode returns, so only a result delivered before that return is seen.
        Action<DuplicateCodeSearchTaskResult> analysisComplete = (taskResult => result = taskResult);
        ITaskProgress progress = new ConsoleTaskProgress();
        engine.SearchForDuplicateCode(solutionPath, progress, analysisComplete);
        if (result != null) {
          result.SortClustersByLineComplexity();
          result.BuildClusterIndex();
        }
        DuplicateCodeXmlReport.Save(result, outputPath);
      } finally {
        // This is in finally so the engine started above is stopped even when the search or the
        // save throws.
        engine.Stop();
      }
    }

    private static void LogLine(string msg, params object[] args) {
      // Without args the message is written as is, so braces in exception text are not parsed as
      // format placeholders.
      if (args.Length == 0) Console.WriteLine(msg); else Console.WriteLine(msg, args);
    }

    private static void LogException(Exception ex) {
      LogLine(ex.Message);
      LogLine(ex.Source);
      LogLine(ex.StackTrace);
      if (ex.InnerException != null)
        LogException(ex.InnerException);
    }


    private static void ShowHelp() {
      Console.WriteLine("Usage: DuplicateCodeConsole.exe solutionPath outputFile");
      Console.WriteLine("  solutionPath - path to the solution to analyze");
      Console.WriteLine("  outputFile   - path to the output file");
    }

    public void Run(string[] args) {
      try {
        if (args.Length < 2) {
          ShowHelp();
          return;
        }
        string solutionPath = args[0];
        string output = args[1];
        AnalyzeSolution(solutionPath, output);
      } catch (Exception ex) {
        LogException(ex);
      }
    }
  }
}
