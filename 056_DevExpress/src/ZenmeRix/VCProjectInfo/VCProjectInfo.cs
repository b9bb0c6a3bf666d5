/*
 * Declares the project data model: per-file include directories and preprocessor definitions,
 * project-wide settings exposed by the abstract VCProjectInfo, and a VCProjectManager that creates
 * that info and hooks engine events. The manager inherits its DTE lifecycle from ProjectManager.
 * Unlike the CPS and web managers, its HookEvents and UnhookEvents take no project.
 */
using System;
using System.Collections;
using EnvDTE;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.ZenmeRix.Win32;
using Microsoft.VisualStudio.Shell.Interop;
using IServiceProvider = System.IServiceProvider;

namespace DevExpress.ZenmeRix.VCProjectInfo {
  public class VCFileInfo {
    private string _FullPath;
    private string[] _AdditionalIncludeDirectories;
    private string[] _PreprocessorDefinitions;
    /// <summary>
    /// Stores the arrays as given, without copying, so later changes by the caller show through the
    /// properties; null arrays stay null.
    /// </summary>
    public VCFileInfo(string fullPath,
      string[] preprocessorDefinitions,
      string[] additionalIncludeDirectories) {
      _FullPath = fullPath;
      _PreprocessorDefinitions = preprocessorDefinitions;
      _AdditionalIncludeDirectories = additionalIncludeDirectories;
    }
    public string FullPath { get { return _FullPath; } }
    public string[] PreprocessorDefinitions { get { return _PreprocessorDefinitions; } }
    public string[] AdditionalIncludeDirectories { get { return _AdditionalIncludeDirectories; } }
  }

  /// <summary>
  /// Keeps only the project; every setting comes from a subclass override.
  /// </summary>
  public abstract class VCProjectInfo {
    EnvDTE.Project _Project;
    public VCProjectInfo(EnvDTE.Project project) {
      _Project = project;
    }
    public EnvDTE.Project Project { get { return _Project; } }
    public abstract string[] PreprocessorDefinitions { get; }
    public abstract string[] IncludeDirectories { get; }
    public abstract string[] AdditionalIncludeDirectories { get; }
    public abstract VCFileInfo[] Files { get; }
    public abstract Hashtable PredefinedMacros { get; }
    public abstract string OutputFilePath { get; }
    public abstract bool CompileAsNative { get; }
    public abstract bool CompileAsOldSyntax { get; }
    public abstract DevExpress.CodeRush.VSCore.CLRSupportType CLRSupport { get; }
  }

  public abstract class VCProjectManager : DevExpress.ZenmeRix.Projects.ProjectManager {
    public abstract VCProjectInfo CreateProjectInfo(EnvDTE.Project project);
    public abstract bool IsVCProject(EnvDTE.Project project);
    public abstract void HookEvents(IVCProjectEngineEventsListener listener);
    public abstract void UnhookEvents();
  }
}
