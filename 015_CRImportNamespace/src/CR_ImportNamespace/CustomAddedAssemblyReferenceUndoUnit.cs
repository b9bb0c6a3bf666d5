using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser.Diagnostics;
using DevExpress.Refactor.Core;

namespace CR_ImportNamespace {
  /// <summary>
  /// Undo for a reference that Import Namespace added to a project: executing it removes the
  /// reference again (by project name for a project reference, else by assembly name).
  /// </summary>
  public class CustomAddedAssemblyReferenceUndoUnit : DevExpress.CodeRush.Interop.OLE.Helpers.UndoUnit {
    readonly string _ProjectName;
    readonly string _Reference;
    public CustomAddedAssemblyReferenceUndoUnit(string projectName, string reference) {
      _ProjectName = projectName;
      _Reference = reference;
    }
    protected override void Execute() {
      EnvDTE.Project project = CodeRush.Solution.FindEnvDTEProject(_ProjectName);
      if (project == null)
        return;
      VSProjectWrapper wrapper = new VSProjectWrapper(project);
      string shortName = System.IO.Path.GetFileNameWithoutExtension(_Reference);
      try {
        wrapper.RemoveReference(shortName);
      }
      catch (Exception ex) {
        Log.SendException(ex);
      }
    }
    protected override DevExpress.CodeRush.Interop.OLE.Helpers.UndoUnit ReverseUnit() {
      return new RemovedReferenceUndoUnit(this);
    }
    protected override string Description {
      get { return string.Format("Added {0} reference into {1}", _Reference, _ProjectName); }
    }

    /// <summary>
    /// Redo of the added reference: adds it to the project again.
    /// </summary>
    class RemovedReferenceUndoUnit : DevExpress.CodeRush.Interop.OLE.Helpers.UndoUnit {
      readonly CustomAddedAssemblyReferenceUndoUnit _Added;
      public RemovedReferenceUndoUnit(CustomAddedAssemblyReferenceUndoUnit added) {
        _Added = added;
      }
      protected override void Execute() {
        EnvDTE.Project project = CodeRush.Solution.FindEnvDTEProject(_Added._ProjectName);
        if (project != null)
          new VSProjectWrapper(project).AddReference(_Added._Reference);
      }
      protected override DevExpress.CodeRush.Interop.OLE.Helpers.UndoUnit ReverseUnit() {
        return _Added;
      }
      protected override string Description {
        get { return string.Format("Removed {0} reference from {1}", _Added._Reference, _Added._ProjectName); }
      }
    }
  }
}
