/*
 * Configures the standard test builder for xUnit, marking test methods with Fact and using the
 * Xunit namespace.
 */
namespace CR_DebuggerVisualizer
{
  internal class XUnitTestBuilder : StandardTestBuilder
  {
    protected override string GetTestMethodAttributeName(TestBuilderContext context)
    {
      return "Fact";
    }

    protected override string GetTestFixtureAttributeName(TestBuilderContext context)
    {
      // No fixture attribute name is supplied for xUnit test classes.
      return string.Empty;
    }

    protected override string GetTestFrameworkNamespace(TestBuilderContext context)
    {
      return "Xunit";
    }
  }
}
