// Stand-in for the IDE test platform's discovery manager (see TestPlatformCore.csproj).
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualStudio.TestPlatform.Core.TestPluginsFramework;
using Microsoft.VisualStudio.TestPlatform.ObjectModel.Adapter;

namespace Microsoft.VisualStudio.TestPlatform.Core
{
  public static class DiscoveryManager
  {
    /// <summary>
    /// The test discoverers of the adapters the platform knows (TestPluginCache), each created when
    /// first used. With reload the adapter files are read again.
    /// </summary>
    public static IEnumerable<LazyExtension<ITestDiscoverer, ITestDiscovererCapabilities>> LoadExtensions(bool reload)
    {
      return TestPluginCache.GetExtensionTypes<ITestDiscoverer>(reload)
        .Select(t => new LazyExtension<ITestDiscoverer, ITestDiscovererCapabilities>(t))
        .ToList();
    }
  }
}
