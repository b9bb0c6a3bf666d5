/*
 * Configures the standard test builder for the Visual Studio test framework by supplying its
 * method and class attribute names and its namespace.
 */
namespace CR_DebuggerVisualizer
{
  internal class VsTestTestBuilder : StandardTestBuilder
  {
    protected override string GetTestMethodAttributeName(TestBuilderContext context)
    {
      return "TestMethod";
    }

    protected override string GetTestFixtureAttributeName(TestBuilderContext context)
    {
      return "TestClass";
    }

    protected override string GetTestFrameworkNamespace(TestBuilderContext context)
    {
      // WinRT projects use a different namespace for the same attributes.
      if (context.IsWinRT)
        return "Microsoft.VisualStudio.TestPlatform.UnitTestFramework";

      return "Microsoft.VisualStudio.TestTools.UnitTesting";
    }
  }
}
