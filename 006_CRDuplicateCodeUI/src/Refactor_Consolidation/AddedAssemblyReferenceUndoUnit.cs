using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.Refactor.Core;
using UndoUnit = DevExpress.CodeRush.Interop.OLE.Helpers.UndoUnit;

namespace Refactor_Consolidation {
    /// <summary>
    /// Undo for an assembly reference added to a project (as AddedProjectReferenceUndoUnit is for a
    /// project reference): executing it removes the reference, and the reverse unit adds it back.
    /// </summary>
    public class AddedAssemblyReferenceUndoUnit : UndoUnit {
        readonly string _ProjectName;
        readonly string _ReferencePath;
        readonly bool _Remove;

        public AddedAssemblyReferenceUndoUnit(string projectName, string referencePath)
            : this(projectName, referencePath, true) {
        }
        AddedAssemblyReferenceUndoUnit(string projectName, string referencePath, bool remove) {
            _ProjectName = projectName;
            _ReferencePath = referencePath;
            _Remove = remove;
        }
        protected override void Execute() {
            EnvDTE.Project project = CodeRush.Solution.FindEnvDTEProject(_ProjectName);
            // A project that is no longer in the solution ends the undo with no error.
            if (project == null)
                return;
            VSProjectWrapper wrapper = new VSProjectWrapper(project);
            try {
                if (_Remove)
                    wrapper.RemoveReference(_ReferencePath);
                else
                    wrapper.AddReference(_ReferencePath);
            }
            catch {
                Log.SendWarningWithStackTrace(String.Format("Could not undo the {0} assembly reference", _ReferencePath));
            }
        }
        protected override UndoUnit ReverseUnit() {
            return new AddedAssemblyReferenceUndoUnit(_ProjectName, _ReferencePath, !_Remove);
        }
        protected override string Description {
            get { return String.Format("{0} {1} assembly reference {2} {3}", _Remove ? "Added" : "Removed", _ReferencePath, _Remove ? "into" : "from", _ProjectName); }
        }
    }
}
