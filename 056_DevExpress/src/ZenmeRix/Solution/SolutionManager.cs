/*
 * Base for solution managers that raise configuration-change events. Subclasses call the protected
 * On methods. A project change that arrives as an IVsHierarchy is first turned into the project's
 * name. DTE is set by Initialize and cleared by ShutDown.
 */
using System;
using EnvDTE;
using EnvDTE80;
using IServiceProvider = System.IServiceProvider;
using DevExpress.CodeRush.VSCore;
using DevExpress.ZenmeRix.Win32;
using DevExpress.CodeRush.Common.EventsArgs;

using Microsoft.VisualStudio.Shell.Interop;
using OLEVSConstants = Microsoft.VisualStudio.VSConstants;

namespace DevExpress.ZenmeRix.Solution {
  public abstract class SolutionManager {
    private EnvDTE.DTE _DTE;
    /// <summary>
    /// Reads the name property of the hierarchy's root item; a null hierarchy or a failed HRESULT
    /// gives null, which the caller then drops.
    /// </summary>
    private string GetHierarchyName(IVsHierarchy pHierarchy) {
      if(pHierarchy == null)
        return null;
      object pVar;
      const uint itemid = OLEVSConstants.VSITEMID_ROOT;
      bool result = HResult.Failed(pHierarchy.GetProperty(itemid, (int)__VSHPROPID.VSHPROPID_Name, out pVar));
      if(result)
        return null;
      return (string)pVar;
    }
    /// <summary>
    /// Null or empty names raise nothing; the event's second argument is always an empty string.
    /// </summary>
    private void OnProjectConfigurationChanged(string projectName) {
      if(string.IsNullOrEmpty(projectName))
        return;
      if(ProjectConfigurationChanged != null)
        ProjectConfigurationChanged(new ProjectConfigurationChangedEventArgs(projectName, string.Empty));
    }
    protected void OnActiveConfigurationChanged(string name) {
      if(ActiveConfigurationChanged != null)
        ActiveConfigurationChanged(name);
    }
    protected void OnProjectConfigurationChanged(IVsHierarchy pIVsHierarchy) {
      if(pIVsHierarchy == null)
        return;
      string projectName = GetHierarchyName(pIVsHierarchy);
      OnProjectConfigurationChanged(projectName);
    }
    protected EnvDTE.DTE DTE { get { return _DTE; } }
    protected internal virtual void Initialize(EnvDTE.DTE dte) {
      _DTE = dte;
    }
    protected internal virtual void ShutDown() {
      _DTE = null;
    }
    public event ActiveConfigurationChangedEventHandler ActiveConfigurationChanged;
    public event ProjectCofigurationChangedEventHandler ProjectConfigurationChanged;
  }
}
