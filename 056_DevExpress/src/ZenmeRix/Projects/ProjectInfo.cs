/*
 * Wraps an IDE project and turns the references a subclass returns from GetAssemblyReferences into
 * a name-value map. GetReferences keys each reference by its path or strong name and stores the
 * referenced project's full name as the value. AssemblyReferences exposes just the keys.
 * ReferenceInfo is the plain data holder that subclasses fill in.
 */
using System;
using System.Collections.Specialized;
using EnvDTE;

namespace DevExpress.ZenmeRix.Projects {
  public abstract class ProjectInfo {
    private EnvDTE.Project _Project;
    public ProjectInfo(EnvDTE.Project project) {
      _Project = project;
    }
    public EnvDTE.Project Project {
      get { return _Project; }
    }
    /// <summary>
    /// Prefers FullPath, falls back to StrongName, and skips a reference that has neither. The
    /// value is the referenced project's FullName, or empty for a plain assembly. If reading
    /// FullName throws, that reference is left out. A null array from GetAssemblyReferences makes
    /// the foreach throw.
    /// </summary>
    public NameValueCollection GetReferences() {
      NameValueCollection references = new NameValueCollection();
      ReferenceInfo[] refinfo = GetAssemblyReferences();
      foreach(ReferenceInfo info in refinfo) {
        string fullPath = info.FullPath;
        string strongName = info.StrongName;
        string value = null;
        if(fullPath != null && fullPath.Length > 0)
          value = fullPath;
        else
          if(strongName != null && strongName.Length > 0)
            value = strongName;
        if(value != null) {
          EnvDTE.Project project = info.ReferencedProject;
          if(project != null) {
            try {
              references.Add(value, project.FullName);
            } catch(Exception) {
            }
          } else
            references.Add(value, string.Empty);
        }
      }
      return references;
    }
    public string[] AssemblyReferences {
      get {
        NameValueCollection references = GetReferences();
        if(references == null)
          return new string[0];
        // NameValueCollection compares keys case-insensitively and keeps one key for repeated
        // Adds, so AllKeys lists each path or strong name once.
        return references.AllKeys;
      }
    }
    public abstract ReferenceInfo[] GetAssemblyReferences();
  }

  public class ReferenceInfo {
    private EnvDTE.Project _Project;
    private EnvDTE.Project _ReferencedProject;
    private string _Name;
    private string _FullPath;
    private string _StrongName;
    public ReferenceInfo() {
    }
    public EnvDTE.Project Project {
      get { return _Project; }
      set {
        if(_Project == value)
          return;
        _Project = value;
      }
    }
    public EnvDTE.Project ReferencedProject {
      get { return _ReferencedProject; }
      set {
        if(_ReferencedProject == value)
          return;
        _ReferencedProject = value;
      }
    }
    public string Name {
      get { return _Name; }
      set {
        if(_Name == value)
          return;
        _Name = value;
      }
    }
    public string FullPath {
      get { return _FullPath; }
      set {
        if(_FullPath == value)
          return;
        _FullPath = value;
      }
    }
    public string StrongName {
      get { return _StrongName; }
      set {
        if(_StrongName == value)
          return;
        _StrongName = value;
      }
    }
  }
}
