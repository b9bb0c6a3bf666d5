/*
 * Builds the reference-assemblies folder for one target framework description and yields the .dll
 * files directly inside it. The folder is the helper's base path, then the framework Name, then
 * Version, then Profile and the profile name when a profile is set. The Name step is left out only
 * for VersionNumber 3.0 or 3.5 without a profile. An empty description or a missing folder yields
 * nothing.
 */
using System.Collections.Generic;
using System.IO;

namespace CR_ImportNamespace.CustomImplementation
{
  public class FrameworkPathProvider : IAssemblyPathProvider
  {
    // partail path to MS* dlls
    private const string STR_ReferenceAssembliesPart = @"Reference Assemblies\Microsoft\Framework\";
    private TargetFrameworkDescription _TFDescription;

    public FrameworkPathProvider(TargetFrameworkDescription tfDescription)
    {
      _TFDescription = tfDescription;
    }

    /// <summary>
    /// Example: VersionNumber "3.5" with no profile gives false, so the path is base\Version; "3.5"
    /// with a profile, or "4.0", gives true and adds Name.
    /// </summary>
    private bool NeedCombineWithName()
    {
      // we don't need to combine with name if version is 3.0 or 3.5 and has no profile
      return !(_TFDescription.VersionNumber == "3.0" || _TFDescription.VersionNumber == "3.5") || _TFDescription.HasProfile;
    }

    private string GetFrameworkReferencesPath()
    {
      if (_TFDescription.IsEmpty)
        return string.Empty;

      string path = FrameworkHelper.GetFrameworkReferencesPathPart();

      if (NeedCombineWithName())
        path = Path.Combine(path, _TFDescription.Name);

      path = Path.Combine(path, _TFDescription.Version);
      // With a profile the tail becomes ...\Version\Profile\<Profile>.
      if (_TFDescription.HasProfile)
      {
        path = Path.Combine(path, "Profile");
        path = Path.Combine(path, _TFDescription.Profile);
      }

      return path;
    }

    #region IAssemblyPathProvider Members

    public IEnumerable<string> GetPaths()
    {
      string path = GetFrameworkReferencesPath();
      if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
        yield break;

      string[] files = Directory.GetFiles(path, "*.dll", SearchOption.TopDirectoryOnly);
      foreach (string file in files)
        yield return file;
    }

    #endregion
  }
}
