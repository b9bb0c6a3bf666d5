/*
 * Undo step for a project reference that was added: executing it finds the named project and
 * removes the reference through VSProjectWrapper. Its reverse is a DeletedProjectReferenceUndoUnit
 * with the same two names, which adds the reference back, so the two classes toggle each other.
 */
using System;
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
    public class AddedProjectReferenceUndoUnit : CodeRush.Interop.OLE.Helpers.UndoUnit
    {
        string _ProjectName;
        string _ProjectReferenceName;
        public AddedProjectReferenceUndoUnit(string projectName, string projectReferenceName)
        {
            _ProjectName = projectName;
            _ProjectReferenceName = projectReferenceName;
        }
        protected override void Execute()
        {
            Project project = DevExpress.CodeRush.Core.CodeRush.Solution.FindEnvDTEProject(_ProjectName);
            // If the project is no longer in the solution, there is nothing to do.
            if (project == null)
                return;
            VSProjectWrapper wrapper = new VSProjectWrapper(project);
            try
            {
                wrapper.RemoveProjectReference(_ProjectReferenceName);
            }
            catch {
                // Any exception from the removal is caught and only logged as a warning with a
                // stack trace, so it does not propagate out of Execute.
                Log.SendWarningWithStackTrace(String.Format("Could not undo adding the {0} project reference", _ProjectReferenceName));
            }
        }
        protected override CodeRush.Interop.OLE.Helpers.UndoUnit ReverseUnit()
        {
            return new DeletedProjectReferenceUndoUnit(_ProjectName, _ProjectReferenceName);
        }
        protected override string Description
        {
            get
            {
                return String.Format("Added {0} project reference into {1}", _ProjectReferenceName, _ProjectName);
            }
        }
    }
}
