/*
 * Runs one test by provider and name, giving memoryGC and a log through out parameters;
 * GetAllTests lists every test.
 */
using DevExpress.CodeRush.Core.Testing;
namespace DevExpress.CodeRush.Core{
  public interface ITestRunnerEngine{
    bool StartRunner(string provider, string test, out long memoryGC, out string log);
    TestReportItemCollection GetAllTests();
  }
}
