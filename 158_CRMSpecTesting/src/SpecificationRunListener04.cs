using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Testing;
using Machine.Specifications.Model;

namespace CR_MSpecTesting
{
  /// <summary>
  /// Listener for the 04 runner that also reports console text.
  /// </summary>
  class SpecificationRunListener04 : SpecificationRunListenerImpl
  {
    public SpecificationRunListener04(IUnitTestExecuteListener listener,
        string project,
        Dictionary<string, Context> dictionary)
        : base(listener, project, dictionary)
    {
    }

    /// <summary>
    /// Forwards any console error and console output of the result to the listener
    /// before translating the result.
    /// </summary>
    public override TestResult TranslateTestResult(Machine.Specifications.Result result)
    {
      // Empty or null error text is skipped, so the listener gets no blank error entries.
      if (!string.IsNullOrEmpty(result.ConsoleError))
      {
        this.Listener.ErrorOutput(result.ConsoleError);
      }

      if (!string.IsNullOrEmpty(result.ConsoleOut))
      {
        this.Listener.ConsoleOutput(result.ConsoleOut);
      }

      // Output is forwarded before the base translation, so the listener receives a test's text
      // ahead of its result.
      return base.TranslateTestResult(result);
    }
  }
}
