/*
 * Adapts the MSBuild BuildEngine API and installed Visual Studio extensions to two interfaces.
 * MsBuildEngine loads a project file into a project owned by its engine and returns it wrapped in
 * an IBuildProject. It later unwraps that handle to add or remove Compile items or to build
 * targets with global properties. DXInfoProvider answers questions about install paths, versions
 * and auto-load contexts by looking extensions up through the manager's ExtensionManager. For
 * auto-load contexts it also reads each product's PackageConfig from its install path.
 */
using System;
using System.Collections.Generic;
using System.IO;

using EnvDTE;
using EnvDTE80;
using VSLangProj;
using VSLangProj2;

using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.CodeRush.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using EnvDTE90;
using EnvDTE90a;
using Microsoft.Build.BuildEngine;
using BuildItem = Microsoft.Build.BuildEngine.BuildItem;
using Project = Microsoft.Build.BuildEngine.Project;
using Engine = Microsoft.Build.BuildEngine.Engine;
using Microsoft.Build.Framework;

namespace DevExpress.CodeRush.VSCore {
  class MsBuildEngine : IBuildEngine {
    /// <summary>
    /// Subscribes only to build errors; Parameters and Verbosity are stored and handed back but not
    /// otherwise used.
    /// </summary>
    class BuildLogger : Microsoft.Build.Framework.ILogger {
      private string _Parameters;
      private LoggerVerbosity _Verbosity;
      public void Initialize(IEventSource eventSource) {
        eventSource.ErrorRaised += new BuildErrorEventHandler(ehErrorRaised);
      }

      void ehErrorRaised(object sender, BuildErrorEventArgs e) {
      }

      public string Parameters {
        get {
          return _Parameters;
        }
        set {
          _Parameters = value;
        }
      }

      public void Shutdown() {
      }

      public LoggerVerbosity Verbosity {
        get {
          return _Verbosity;
        }
        set {
          _Verbosity = value;
        }
      }
    }
    /// <summary>
    /// Handle returned to callers; every operation ignores an IBuildProject that is not one of
    /// these, or whose Project is null.
    /// </summary>
    class MsBuildProjectWrapper : IBuildProject {
      public MsBuildProjectWrapper(Microsoft.Build.BuildEngine.Project project) {
        Project = project;
      }
      internal Microsoft.Build.BuildEngine.Project Project { get; set; }
    }
    private Engine _Engine;
    internal MsBuildEngine() {
      _Engine = new Engine();
      _Engine.RegisterLogger(new BuildLogger());
    }
    public void AddFileItem(IBuildProject project, string fileName) {
      MsBuildProjectWrapper wrapper = project as MsBuildProjectWrapper;
      if (wrapper == null || wrapper.Project == null)
        return;
      Project buildProject = wrapper.Project;
      // Adds the item without checking whether the file is already listed.
      buildProject.AddNewItem("Compile", fileName);
    }
    /// <summary>
    /// Global properties are set on the shared engine and stay in effect for later builds until the
    /// next GetProject clears them. The properties argument must not be null.
    /// </summary>
    public bool BuildProject(IBuildProject project, Dictionary<string, string> properties, string[] buildTargets) {
      MsBuildProjectWrapper wrapper = project as MsBuildProjectWrapper;
      if (wrapper == null || wrapper.Project == null)
        return false;
      Project buildProject = wrapper.Project;
      foreach (KeyValuePair<string, string> property in properties)
        _Engine.GlobalProperties.SetProperty(property.Key, property.Value);
      return _Engine.BuildProject(buildProject, buildTargets);
    }
    /// <summary>
    /// Returns null for a missing file. Clearing the global properties first keeps values from an
    /// earlier BuildProject out of the newly loaded project.
    /// </summary>
    public IBuildProject GetProject(string projectFileName) {
      if (!File.Exists(projectFileName))
        return null;
      _Engine.GlobalProperties.Clear();
      Project buildProject = _Engine.CreateNewProject();
      buildProject.Load(projectFileName);
      MsBuildProjectWrapper wrapper = new MsBuildProjectWrapper(buildProject);
      return wrapper;
    }
    /// <summary>
    /// Matches by exact string comparison of the item spec joined to the project folder, so
    /// fileName must be a full path in the same form. For a project at C:\Work\App.csproj and an
    /// item spec Src\A.cs, the candidate is C:\Work\Src\A.cs. A rooted item spec is used as it is,
    /// because Path.Combine returns it unchanged.
    /// </summary>
    BuildItem FindItem(Project buildProject, string fileName) {
      if (buildProject == null || string.IsNullOrEmpty(fileName))
        return null;
      BuildItemGroup compileGroup = buildProject.GetEvaluatedItemsByName("Compile");
      if (compileGroup == null || compileGroup.Count == 0)
        return null;
      string projectDirectory = Path.GetDirectoryName(buildProject.FullFileName);
      for (int i = 0; i < compileGroup.Count; i++) {
        BuildItem item = compileGroup[i];
        if (item != null) {
          string filename = Path.Combine(projectDirectory, item.FinalItemSpec);
          if (filename == fileName)
            return item;
        }
      }
      return null;
    }
    public void RemoveFileItem(IBuildProject project, string fileName) {
      MsBuildProjectWrapper wrapper = project as MsBuildProjectWrapper;
      if (wrapper == null || wrapper.Project == null)
        return;
      Project buildProject = wrapper.Project;
      BuildItem item = FindItem(buildProject, fileName);
      // Only the first matching item is removed.
      if (item != null)
        buildProject.RemoveItem(item);
    }
  }

  public class DXInfoProvider : DevExpress.CodeRush.Common.IDXInfoProvider {
    VsInstalledExtension GetExtension(string product) {
      return DevExpress.CodeRush.VSCore.Manager.ExtensionManager.GetExtension(product);
    }
    /// <summary>
    /// Returns an empty string unless the installed extension's major and minor numbers both match;
    /// build and revision are not compared.
    /// </summary>
    public string GetZenmeRixInstallPath(int majorVersion, int minorVersion) {
      VsInstalledExtension extension = GetExtension("ZenmeRix");
      if(extension != null && extension.Version.Major == majorVersion && extension.Version.Minor == minorVersion)
        return extension.InstallPath;
      return string.Empty;
    }

    public string GetZenmeRixInstallPath() {
      return GetInstallPath("ZenmeRix");
    }
    
    public string GetInstallPath(string product) {
      VsInstalledExtension extension = GetExtension(product);
      if (extension == null)
        return string.Empty;
      return extension.InstallPath;
    }

    /// <summary>
    /// Returns zero or one version, since only the single extension found under that name is
    /// reported.
    /// </summary>
    public string[] GetInstalledZenmeRixVersions() {
      VsInstalledExtension extension = GetExtension("ZenmeRix");
      if (extension != null)
        return new string[] { extension.Version.ToString() };
      return new string[0];
    }

    public string[] GetInstalledProducts() {
      List<string> result = new List<string>();
      foreach (VsInstalledExtension extension in DevExpress.CodeRush.VSCore.Manager.ExtensionManager.GetZenmeRixEnabledExtensions())
        result.Add(extension.Name);
      return result.ToArray();
    }

    public bool IsVersionActive(string version) {
      // Version's constructor throws on a malformed string, and equality compares every component,
      // so 1.2 does not match an installed 1.2.0.
      Version needed = new Version(version);
      VsInstalledExtension extension = GetExtension("ZenmeRix");
      return extension != null && extension.Version == needed && (extension.State == VsInstalledExtensionState.Enabled || extension.State == VsInstalledExtensionState.PendingEnable);
    }

    /// <summary>
    /// Returns null, not an empty array, when no product is found. A product's contexts count only
    /// if its PackageConfig names the same product, compared case-insensitively. The result keeps
    /// the first occurrence of each context, in product order.
    /// </summary>
    public string[] GetAutoLoadContexts() {
      string[] installedProducts = GetInstalledProducts();
      if (installedProducts == null || installedProducts.Length == 0)
        return null;
      List<string> result = new List<string>();
      for (int i = 0; i < installedProducts.Length; i++) {
        string productName = installedProducts[i];
        if (!string.IsNullOrEmpty(productName)) {
          string installPath = GetInstallPath(productName);

          PackageConfig config = PackageConfig.DeSerialize(installPath);
          if (config != null && string.Compare(config.ProductName, productName, true) == 0) {
            foreach (string autoLoadContext in config.AutoLoadContexts) {
              if (!result.Contains(autoLoadContext))
                result.Add(autoLoadContext);
            }
          }
        }
      }
      return result.ToArray();
    }
    /// <summary>
    /// True whenever the ZenmeRix extension is found with a non-empty install path.
    /// </summary>
    public bool Valid {
      get {
        string fullPath = GetZenmeRixInstallPath();
        return !string.IsNullOrEmpty(fullPath);
      }
    }
  }
}
