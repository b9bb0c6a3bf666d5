/*
 * Locates a built unit test assembly on disk, either by file name through recursive directory
 * searches or by computing a project's output path through the Visual Studio automation model. The
 * name-based Find tries the given default folder, then same-named folders under Program Files,
 * then the active project's output folder and Program Files itself, returning the first match or
 * an empty string. Project lookups go through FindByProjectName, which keeps each project's
 * computed path in a shared static dictionary that callers can clear, replace or read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EnvDTE;
using EnvDTE80;
using System.Xml;
using System.Xml.Linq;
using System.ComponentModel;
using System.IO;

namespace DevExpress.CodeRush.Core.Testing {
  /// <summary>
  /// Provides the unit test assembly searching mechanism.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public static class AssemblySearcher {
    /// <summary>
    /// Maps a project name to its computed output path; empty results are stored too, so a failed
    /// lookup is not retried until ClearCache or SetCache replaces the entries.
    /// </summary>
    private static Dictionary<string, string> _Cache = new Dictionary<string, string>();
    /// <summary>
    /// Builds the fallback search roots in order: the folder of the active project's output
    /// assembly, when one can be computed, then Program Files.
    /// </summary>
    private static List<string> GetPaths() {
      List<string> paths = new List<string>();
      SourceModelServices source = CodeRush.Source;
      if (source != null) {
        StructuralParser.ProjectElement project = source.ActiveProject;
        if (project != null) {
          string file = FindByProjectName(project.Name);
          if (!string.IsNullOrEmpty(file))
            paths.Add(Path.GetDirectoryName(file));
        }
      }
      paths.Add(GetProgramFilesPath());
      return paths;
    }
    private static string GetProgramFilesPath() {
      return Environment.GetEnvironmentVariable("ProgramFiles");
    }

    static EnvDTE.Project GetProjectByName(string name) {
      if (string.IsNullOrEmpty(name))
        return null;
      if (CodeRush.Solution == null)
        return null;
      return CodeRush.Solution.FindEnvDTEProject(name);
    }
    /// <summary>
    /// Searches defaultFolder recursively, ignoring any error there; a relative defaultFolder is
    /// then also used as a directory name pattern under Program Files, so "NUnit*" matches every
    /// top-level folder starting with NUnit, each searched recursively. Returns the first match's
    /// full path or an empty string.
    /// </summary>
    static string FindInDedaultFolder(string dllName, string defaultFolder) {
      if (string.IsNullOrEmpty(dllName) || string.IsNullOrEmpty(defaultFolder))
        return string.Empty;
      try {
        DirectoryInfo root = new DirectoryInfo(defaultFolder);
        if (root.Exists) {
          FileInfo[] result = root.GetFiles(dllName, SearchOption.AllDirectories);
          if (result != null && result.Length > 0)
            return result[0].FullName;
        }
      } catch { }
      DirectoryInfo dir = new DirectoryInfo(GetProgramFilesPath());
      // A rooted folder was already searched above, so only relative names go through the Program
      // Files lookup.
      if (!dir.Exists || Path.IsPathRooted(defaultFolder))
        return string.Empty;
      DirectoryInfo[] dirs = dir.GetDirectories(defaultFolder, SearchOption.TopDirectoryOnly);
      if (dirs == null || dirs.Length == 0)
        return string.Empty;
      foreach (DirectoryInfo item in dirs) {
        try {
          FileInfo[] result = item.GetFiles(dllName, SearchOption.AllDirectories);
          if (result != null && result.Length > 0)
            return result[0].FullName;
        } catch (UnauthorizedAccessException) { }
      }
      return string.Empty;
    }

    /// <summary>
    /// Finds unit test assembly and returns its file path.
    /// </summary>
    /// <param name="dllName">The file name of assembly to find.</param>
    /// <param name="defaultFolder">The folder to be looked first for unit test assembly in.</param>
    /// <returns>File path of unit test assembly.</returns>
    public static string Find(string dllName, string defaultFolder) {
      if (string.IsNullOrEmpty(dllName))
        return string.Empty;
      string result = FindInDedaultFolder(dllName, defaultFolder);
      if (!string.IsNullOrEmpty(result))
        return result;
      // Reached only when the default-folder search found nothing; an empty defaultFolder skips
      // that search entirely.
      List<string> paths = GetPaths();
      foreach (string path in paths) {
        DirectoryInfo root = new DirectoryInfo(path);
        if (root.Exists) {
          try {
            FileInfo[] files = root.GetFiles(dllName, SearchOption.AllDirectories);
            if (files != null && files.Length > 0)
              return files[0].FullName;
          } catch (UnauthorizedAccessException) { }
        }
      }
      return string.Empty;
    }
    public static string Find(string dllName) {
      return Find(dllName, string.Empty);
    }
    /// <summary>
    /// Calculates unit test assembly file path.
    /// </summary>
    /// <param name="project">The project which output file path will be used to calculate assembly file path.</param>
    /// <returns>Unit test assembly path.</returns>
    public static string Find(EnvDTE.Project project) {
      if (project == null || project.Properties == null)
        return string.Empty;
      try {
        ConfigurationManager cm = project.ConfigurationManager;
        if (cm == null)
          return string.Empty;
        Configuration configurationAccessor = cm.ActiveConfiguration;
        if (configurationAccessor == null)
          return string.Empty;
        Properties props = configurationAccessor.Properties;
        if (props == null)
          return string.Empty;
        // An OutDir element with a non-empty value in the project file takes priority; the file is
        // read with DTD processing ignored and no resolver, and any read error leaves outputDir
        // empty.
        string outputDir = string.Empty;
        try {
          XmlReaderSettings settings = new XmlReaderSettings();
          settings.DtdProcessing = DtdProcessing.Ignore;
          settings.XmlResolver = null;
          using (XmlReader reader = XmlReader.Create(project.FullName, settings)) {
            XDocument xDoc = XDocument.Load(reader);
            XElement xEl2 = xDoc.Descendants().Where(xml2 => xml2.Name.LocalName == "OutDir" && !string.IsNullOrEmpty(xml2.Value)).FirstOrDefault();
            if (xEl2 != null)
              outputDir = xEl2.Value;
          }
        } catch { }
        // Falls back to the active configuration's OutputPath when no OutDir was found or the
        // OutDir directory does not exist.
        if (string.IsNullOrEmpty(outputDir) || !Directory.Exists(outputDir)) {
          Property outputDirProp = props.Item("OutputPath");
          if (outputDirProp == null)
            return string.Empty;
          outputDir = (string)outputDirProp.Value;
        }
        string outputFileName = string.Empty;
        try {
          // Projects whose properties throw on OutputFileName are handed to the
          // configuration-based lookup below.
          Property outputFileNameProp = project.Properties.Item("OutputFileName");
          if (outputFileNameProp == null)
            return string.Empty;
          outputFileName = (string)outputFileNameProp.Value;
        } catch { // Doesnt fit for c++ projects
          return GetOutputPathFromCppProject(project, configurationAccessor);
        }
        // Directory and file name are joined by plain concatenation, so outputDir needs a trailing
        // separator: project C:\src\App\App.csproj with OutputPath bin\Debug\ and App.dll gives
        // C:\src\App\bin\Debug\App.dll. A rooted outputDir replaces the project folder in
        // Path.Combine.
        string result = Path.Combine(Path.GetDirectoryName(project.FullName), outputDir + outputFileName);
        return new FileInfo(result).FullName;
      } catch (Exception ex) {
        // Any other failure is logged and the method returns an empty string.
        DevExpress.CodeRush.Diagnostics.Interop.Log.SendException(ex);
      }
      return string.Empty;
    }

    /// <summary>
    /// Walks the project's Configurations collection via reflection and returns PrimaryOutput of
    /// the entry whose ConfigurationName and PlatformName equal the active configuration's; no
    /// match or any error yields an empty string.
    /// </summary>
    private static string GetOutputPathFromCppProject(EnvDTE.Project project, Configuration activeConfiguration) {
      try {
        Property configurationsProp = project.Properties.Item("Configurations");
        if (configurationsProp == null)
          return string.Empty;
        System.Collections.IEnumerable list = configurationsProp.Object as System.Collections.IEnumerable;
        if (list == null)
          return string.Empty;
        foreach (object item in list) {
          Type type = item.GetType();
          if (activeConfiguration.ConfigurationName != type.GetProperty("ConfigurationName").GetValue(item, null) as string)
            continue;
          if (activeConfiguration.PlatformName != type.GetProperty("PlatformName").GetValue(item, null) as string)
            continue;
          string result = type.GetProperty("PrimaryOutput").GetValue(item, null) as string;
          return result;
        }
      } catch { }
      return string.Empty;
    }

    /// <summary>
    /// Finds unit test assembly file path by the name of its project.
    /// </summary>
    /// <param name="projectName">The project name.</param>
    public static string FindByProjectName(string projectName) {
      // Cached results, including empty ones, are returned without touching the solution;
      // projectName must not be null, since the dictionary rejects null keys.
      if (_Cache.ContainsKey(projectName))
        return _Cache[projectName];
      string result = Find(GetProjectByName(projectName));
      _Cache.Add(projectName, result);
      return result;
    }

    public static string ActiveProjectDll {
      get {
        StructuralParser.ProjectElement project = CodeRush.Source.ActiveProject;
        if (project == null)
          return string.Empty;
        return FindByProjectName(project.Name);
      }
    }

    public static void ClearCache() {
      _Cache.Clear();
    }
    /// <summary>
    /// Replaces every entry with a copy of value; null just leaves the cache empty.
    /// </summary>
    public static void SetCache(IDictionary<string, string> value) {
      _Cache.Clear();
      if (value == null)
        return;
      foreach (KeyValuePair<string, string> item in value) {
        _Cache.Add(item.Key, item.Value);
      }
    }

    /// <summary>
    /// Exposes the live dictionary, so changes made through it affect later lookups.
    /// </summary>
    public static IDictionary<string, string> Cache {
      get { return _Cache; }
    }
  }
}
