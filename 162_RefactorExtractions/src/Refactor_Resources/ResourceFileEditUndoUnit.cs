/*
 * Undo units for the CodeRush undo stack. ResourceFileEditUndoUnit runs the custom tool of a
 * resource project item each time it executes. Its reverse is an equal unit, so both undo and redo
 * run the tool on the current file. ProjectFileEditUndoUnit writes its stored before text into the
 * project file buffer, and its reverse swaps before and after, so redo writes the after text.
 */
using System;
using EnvDTE;
using Microsoft.VisualStudio.Shell.Interop;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Interop.VSIP;
using DevExpress.CodeRush.Interop.OLE.Helpers;
using static DevExpress.CodeRush.Interop.Services;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.TextBuffers;

namespace Refactor_Resources {
  /// <summary>
  /// ResourceFileEditUndoUnit
  /// </summary>
  public class ResourceFileEditUndoUnit : UndoUnit {
    /// <summary>
    /// Held weakly so the unit does not keep the project item alive; if it has been collected,
    /// Execute looks the item up again by _FileName.
    /// </summary>
    private WeakReference _ProjectItemRef;
    private string _FileName;
    public ResourceFileEditUndoUnit(ProjectItem item, String fileName) {
      if (item != null)
        _ProjectItemRef = new WeakReference(item);
      _FileName = fileName;
    }
    private ProjectItem GetProjectItem() {
      if (_ProjectItemRef == null)
        return null;

      return _ProjectItemRef.Target as ProjectItem;
    }


    protected override void Execute() {
      ProjectItem projectItem = GetProjectItem();
      if (projectItem == null && !String.IsNullOrEmpty(_FileName))
        projectItem = EnvDTEHelper.FindProjectItemByPath(_FileName);
      if (projectItem == null) return;
      EnvDTEHelper.RunCustomTool(projectItem); 
        

    }
    protected override UndoUnit ReverseUnit() {
      return new ResourceFileEditUndoUnit(GetProjectItem(), _FileName);
    }

    protected override string Description {
      get { return "Resource file edited."; }
    }
  }

  /// <summary>
  /// ProjectFileEditUndoUnit
  /// </summary>
  public class ProjectFileEditUndoUnit : UndoUnit {
    private string ProjectPath;
    private string CodeBefore;
    private string CodeAfter;
    public ProjectFileEditUndoUnit(string projectPath, string codeBefore, string codeAfter) {
      ProjectPath = projectPath;
      CodeBefore = codeBefore;
      CodeAfter = codeAfter;
    }


    protected override void Execute() {
      ITextBuffer projectBuffer = CodeRush.TextBuffers.Open(ProjectPath);
      if (projectBuffer == null)
        return;

      // Replaces the whole buffer text, and does nothing if the file cannot be opened.
      projectBuffer.SetText(CodeBefore);

    }
    protected override UndoUnit ReverseUnit() {
      return new ProjectFileEditUndoUnit(ProjectPath, CodeAfter, CodeBefore);
    }
    protected override string Description {
      get { return "Project file edited."; }
    }
  }
}
