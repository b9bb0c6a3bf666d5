// Stand-in for the IDE test platform's discovery context (see TestPlatformCore.csproj): what a
// discoverer is told of the run, its settings.
using Microsoft.VisualStudio.TestPlatform.ObjectModel.Adapter;

namespace Microsoft.VisualStudio.TestPlatform.Core.Internal
{
  public class DiscoveryContext : IDiscoveryContext
  {
    public IRunSettings RunSettings { get; internal set; }
  }
}
