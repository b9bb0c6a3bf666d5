// Stand-in for the IDE test platform's discoverer description (see TestPlatformCore.csproj): the kind
// of metadata a discoverer's entry carries. The runner asks nothing of it.
namespace Microsoft.VisualStudio.TestPlatform.Core.TestPluginsFramework
{
  public interface ITestDiscovererCapabilities
  {
  }
}
