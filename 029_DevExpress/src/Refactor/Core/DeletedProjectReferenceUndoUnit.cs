/*
 * Undo step for a project reference that was removed: executing it finds the named project and
 * adds the reference back through VSProjectWrapper. Its reverse is AddedProjectReferenceUndoUnit
 * with the same two names.
 */
using System;
using System.Linq;
using EnvDTE;
using Project = EnvDTE.Project;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core.Replacement;


using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.General;

namespace DevExpress.Refactor.Core
{
    public class DeletedProjectReferenceUndoUnit : CodeRush.Interop.OLE.Helpers.UndoUnit
    {
        string _ProjectName;
        string _ProjectReferenceName;
        public DeletedProjectReferenceUndoUnit(string projectName, string projectReferenceName)
        {
            _ProjectName = projectName;
            _ProjectReferenceName = projectReferenceName;
        }
        protected override void Execute()
        {            
            Project project = DevExpress.CodeRush.Core.CodeRush.Solution.FindEnvDTEProject(_ProjectName);
            // If the project is not in the solution, there is nothing to add the reference to.
            if (project == null)
                return;
            VSProjectWrapper wrapper = new VSProjectWrapper(project);
            try
            {
                wrapper.AddProjectReference(_ProjectReferenceName);
            }
            catch {
                // Any exception from adding the reference is caught and logged as a warning with a
                // stack trace, so it does not propagate out of Execute.
                Log.SendWarningWithStackTrace(String.Format("Could not redo adding the {0} project reference", _ProjectReferenceName));
            }
        }
        protected override CodeRush.Interop.OLE.Helpers.UndoUnit ReverseUnit()
        {
            // The reverse unit removes the reference again, which completes the pair.
            return new AddedProjectReferenceUndoUnit(_ProjectName, _ProjectReferenceName);
        }
        protected override string Description
        {
            get
            {
                return String.Format("Deleted {0} project reference from {1}", _ProjectReferenceName, _ProjectName);
            }
        }
    }
}
