using System;
using System.IO;
using System.Threading;
using DevExpress.CodeRush.Core;

namespace DevExpress.Refactor.Core
{
    /// <summary>
    /// Undo for a file removed from a project. Executing it adds the file to the project again.
    /// Its reverse is an AddedProjectFileUndoUnit with the same names and posting choice.
    /// </summary>
    public class RemovedProjectFileUndoUnit : CodeRush.Interop.OLE.Helpers.UndoUnit
    {
        string _ProjectName;
        string _FilePath;
        bool _UsePost = false;

        public RemovedProjectFileUndoUnit(string projectName, string filePath)
        {
            _ProjectName = projectName;
            _FilePath = filePath;
        }
        protected override void Execute()
        {
            SynchronizationContext syncContext = SynchronizationContext.Current;
            if (syncContext == null || !UsePost)
            {
                DevExpress.CodeRush.Core.CodeRush.Solution.AddFileToProject(_ProjectName, _FilePath);
                return;
            }
            syncContext.Post(state => DevExpress.CodeRush.Core.CodeRush.Solution.AddFileToProject(_ProjectName, _FilePath), null);
        }
        protected override CodeRush.Interop.OLE.Helpers.UndoUnit ReverseUnit()
        {
            AddedProjectFileUndoUnit unit = new AddedProjectFileUndoUnit(_ProjectName, _FilePath);
            unit.UsePost = UsePost;
            return unit;
        }
        protected override string Description
        {
            get { return String.Format("Removed {0} from {1}", Path.GetFileName(_FilePath), _ProjectName); }
        }
        protected string ProjectName
        {
            get { return _ProjectName; }
        }
        protected string FilePath
        {
            get { return _FilePath; }
        }
        public bool UsePost
        {
            get { return _UsePost; }
            set { _UsePost = value; }
        }
    }
}
