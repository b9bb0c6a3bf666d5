using System;
using System.IO;
using System.Threading;
using DevExpress.CodeRush.Core;

namespace DevExpress.Refactor.Core
{
    /// <summary>
    /// Undo for a folder removed from a project. Executing it adds the folder back to the project.
    /// Its reverse is an AddedProjectDirUndoUnit with the same names and posting choice.
    /// </summary>
    public class RemovedProjectDirUndoUnit : CodeRush.Interop.OLE.Helpers.UndoUnit
    {
        string _ProjectName;
        string _DirPath;
        bool _UsePost = false;

        public RemovedProjectDirUndoUnit(string projectName, string dirPath)
        {
            _ProjectName = projectName;
            _DirPath = dirPath;
        }
        private void IncludeDirInProject()
        {
            DevExpress.CodeRush.Core.CodeRush.Solution.AddDirectoryToProject(_ProjectName, _DirPath);
        }
        /// <summary>
        /// Like AddedProjectDirUndoUnit.Execute: with UsePost and a synchronization context the work
        /// is queued to that context, else it runs before Execute returns.
        /// </summary>
        protected override void Execute()
        {
            SynchronizationContext syncContext = SynchronizationContext.Current;
            if (syncContext == null || !UsePost)
            {
                IncludeDirInProject();
                return;
            }
            syncContext.Post(state => IncludeDirInProject(), null);
        }
        protected override CodeRush.Interop.OLE.Helpers.UndoUnit ReverseUnit()
        {
            AddedProjectDirUndoUnit unit = new AddedProjectDirUndoUnit(_ProjectName, _DirPath);
            unit.UsePost = UsePost;
            return unit;
        }
        protected override string Description
        {
            get
            {
                return String.Format("Removed {0} from {1}", Path.GetFileName(_DirPath), _ProjectName);
            }
        }
        public bool UsePost
        {
            get { return _UsePost; }
            set { _UsePost = value; }
        }
    }
}
