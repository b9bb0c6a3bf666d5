/*
 * Undo unit that reverses adding a file to a project. When executed, it saves the file if it is
 * found as a project item and then removes it from the project. Its reverse is a
 * RemovedProjectFileUndoUnit for the same project and path.
 */
using EnvDTE;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.General;

namespace Refactor_Consolidation {
    public class AddedProjectFileUndoUnit : DevExpress.Refactor.Core.AddedProjectFileUndoUnit 
    {
        public AddedProjectFileUndoUnit(string projectName, string filePath)
            : base(projectName, filePath) {}

        protected override DevExpress.CodeRush.Interop.OLE.Helpers.UndoUnit ReverseUnit()
        {
            return new RemovedProjectFileUndoUnit(ProjectName, FilePath);
        }

        private void ExecuteInternal()
        {
            // Lookup or save failures are swallowed so that the removal below still happens.
            try
            {
                var proj = CodeRush.Solution.FindEnvDTEProject(ProjectName);
                var item = CodeRush.Solution.FindProjectItemByPath(proj, FilePath);
                if (item != null) item.Save("");
            }
            catch
            {
            }
            CodeRush.Solution.RemoveFileFromProject(ProjectName, FilePath);
        }

        protected override void Execute()
        {
            System.Threading.SynchronizationContext c = System.Threading.SynchronizationContext.Current;
            // With no synchronization context, or with UsePost off, removal runs at once;
            // otherwise it is queued on the current context.
            if (c == null || UsePost == false)
            {
                ExecuteInternal();
                return;
            }
            c.Post(a => ExecuteInternal(), null);        
        }
    }
}
