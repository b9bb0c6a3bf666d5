/*
 * Yields the full paths of the .dll files found directly inside each enabled custom symbols
 * location read from the options. Each location's Description is used as a directory path:
 * environment variables are expanded and the result is made absolute. Locations that are disabled,
 * have an empty description or point at a missing directory are skipped. The method is an
 * iterator, so the options and the directories are read only as the caller enumerates.
 */
using System;
using System.Collections.Generic;
using System.IO;

using EnvDTE;

namespace CR_ImportNamespace.CustomImplementation
{
  public class CustomSymbolsPathProvider : IAssemblyPathProvider
  {
    private IImportNamespaceOptionsProvider _OptionsProvider;

    public CustomSymbolsPathProvider(IImportNamespaceOptionsProvider optionsProvider)
    {
      _OptionsProvider = optionsProvider;
    }

    #region CustomSyumbolsPathProvider members

    public IEnumerable<string> GetPaths()
    {
      foreach (SymbolsLocation location in _OptionsProvider.Options.GetCustomSymbolLocations())
      {
        if (!location.Enabled || string.IsNullOrEmpty(location.Description))
          continue;

        string symbolsLocation = Environment.ExpandEnvironmentVariables(location.Description);
        // GetFullPath resolves a relative description against the process's current directory.
        symbolsLocation = Path.GetFullPath(symbolsLocation);
        if (!Directory.Exists(symbolsLocation))
          continue;

        string[] dllFiles = Directory.GetFiles(symbolsLocation, "*.dll", SearchOption.TopDirectoryOnly);

        foreach (string file in dllFiles)
          yield return file;
      }
    }

    #endregion

  }

}
