// Stand-in for the IDE test platform's extension entry (see TestPlatformCore.csproj): an adapter class
// the platform found, created when it is first asked for.
using System;

namespace Microsoft.VisualStudio.TestPlatform.Core.TestPluginsFramework
{
  public class LazyExtension<TExtension, TMetadata>
  {
    readonly Lazy<TExtension> _Value;

    internal LazyExtension(Type type)
    {
      _Value = new Lazy<TExtension>(() => (TExtension)Activator.CreateInstance(type));
    }

    public TExtension Value
    {
      get { return _Value.Value; }
    }
  }
}
