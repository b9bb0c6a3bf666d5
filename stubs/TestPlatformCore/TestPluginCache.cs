// Stand-in for the IDE test platform's extension cache (see TestPlatformCore.csproj): the test adapters
// the platform knows, those installed in the Extensions folder beside it and the files a runner adds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Microsoft.VisualStudio.TestPlatform.Core.TestPluginsFramework
{
  public static class TestPluginCache
  {
    static readonly object _Lock = new object();
    static List<string> _AdditionalExtensions = new List<string>();
    static List<Type> _Types;

    /// <summary>
    /// Adds the adapter files to those the platform loads (with replace, they take the place of the
    /// files added before). A file that doesn't exist is left out.
    /// </summary>
    public static void UseAdditionalExtensions(IEnumerable<string> extensions, bool replace)
    {
      lock (_Lock)
      {
        if (replace)
          _AdditionalExtensions.Clear();
        foreach (string path in extensions ?? Enumerable.Empty<string>())
          if (File.Exists(path) && !_AdditionalExtensions.Contains(Path.GetFullPath(path), StringComparer.OrdinalIgnoreCase))
            _AdditionalExtensions.Add(Path.GetFullPath(path));
        _Types = null;
      }
    }

    /// <summary>
    /// The platform's own Extensions folder, beside this assembly where it is installed (a host that
    /// shadow-copies it runs the copy from elsewhere).
    /// </summary>
    static IEnumerable<string> InstalledExtensions()
    {
      string installed = new Uri(typeof(TestPluginCache).Assembly.CodeBase).LocalPath;
      string folder = Path.Combine(Path.GetDirectoryName(installed), "Extensions");
      return Directory.Exists(folder) ? Directory.GetFiles(folder, "*.dll") : new string[0];
    }

    /// <summary>
    /// The public classes of the known adapter files that implement T. With reload the files are read
    /// again.
    /// </summary>
    internal static IEnumerable<Type> GetExtensionTypes<T>(bool reload)
    {
      lock (_Lock)
      {
        if (_Types == null || reload)
        {
          _Types = new List<Type>();
          foreach (string file in InstalledExtensions().Concat(_AdditionalExtensions).Distinct(StringComparer.OrdinalIgnoreCase))
            _Types.AddRange(LoadTypes(file));
        }
        return _Types.Where(t => typeof(T).IsAssignableFrom(t)).ToList();
      }
    }

    static IEnumerable<Type> LoadTypes(string file)
    {
      Type[] types;
      try
      {
        types = Assembly.LoadFrom(file).GetTypes();
      }
      catch (ReflectionTypeLoadException e)
      {
        types = e.Types;
      }
      catch (BadImageFormatException)
      {
        // A native library beside the adapters holds no extension.
        return new Type[0];
      }
      return types.Where(t => t != null && t.IsPublic && t.IsClass && !t.IsAbstract);
    }
  }
}
