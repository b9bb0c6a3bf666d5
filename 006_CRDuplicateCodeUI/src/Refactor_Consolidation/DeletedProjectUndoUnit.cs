/*
 * Undo unit that re-adds a project from its template and name and records the new project's hash
 * code. Its reverse is an AddedProjectUndoUnit. The most recently created reverse is remembered so
 * that, when this unit executes, it receives the fresh hash code, because the hash available when
 * the reverse was built may be zero or stale.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Interop.OLE.Helpers;

namespace Refactor_Consolidation
{
    public class DeletedProjectUndoUnit : UndoUnit
    {
        string _ProjectName;
        string _TemplateName;
        AddedProjectUndoUnit _LastReverseUnit;
        int _HashCode;

        public DeletedProjectUndoUnit(string templateName, string projectName)
        {
            _TemplateName = templateName;
            _ProjectName = projectName;
        }

        protected override void Execute()
        {
            try
            {
                EnvDTE.Project project = CodeRush.Solution.AddProject(_TemplateName, _ProjectName);
                if (project.Object != null)
                    _HashCode = project.Object.GetHashCode();
                if (_LastReverseUnit != null)
                    _LastReverseUnit.SetProjectHashCode(_HashCode);
            }
            finally
            {
                // Cleared in every case, so each reverse unit is updated by at most one execution.
                _LastReverseUnit = null;
            }
        }

        protected override UndoUnit ReverseUnit()
        {
            _LastReverseUnit = new AddedProjectUndoUnit(_TemplateName, _HashCode);
            return _LastReverseUnit;
        }
        
        protected override string Description
        {
            get { return string.Format("Deleted {0} project", _ProjectName); }
        }

        protected string ProjectName
        {
            get { return _ProjectName; }
        }

        protected string TemplateName
        {
            get { return _TemplateName; }
        }
    }
}
