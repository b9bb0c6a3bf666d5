/*
 * Undo unit for a file removed from a project, built with posting turned off. Its reverse is an
 * AddedProjectFileUndoUnit for the same project and path, whose own reverse is this type again.
 */
using EnvDTE;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.CodeRush.Interop.OLE.Helpers;
using DevExpress.Refactor.Core;

namespace Refactor_Consolidation {
    public class RemovedProjectFileUndoUnit : DevExpress.Refactor.Core.RemovedProjectFileUndoUnit
    {
        public RemovedProjectFileUndoUnit(string projectName, string filePath) : base(projectName, filePath) 
        {
            UsePost = false;
        }
        
        protected override UndoUnit ReverseUnit()
        {
            return new AddedProjectFileUndoUnit(ProjectName, FilePath);
        }
    }

}
