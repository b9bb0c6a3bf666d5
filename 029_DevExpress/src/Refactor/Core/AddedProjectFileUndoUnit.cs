using System;
using System.IO;
using System.Threading;
using DevExpress.CodeRush.Core;

namespace DevExpress.Refactor.Core
{
    /// <summary>
    /// Undo for a file added to a project. Executing it removes the file item from the project.
    /// Its reverse is a RemovedProjectFileUndoUnit with the same names and posting choice.
    /// </summary>
    public class AddedProjectFileUndoUnit : CodeRush.Interop.OLE.Helpers.UndoUnit
    {
        string _ProjectName;
        string _FilePath;
        bool _UsePost = false;

        public AddedProjectFileUndoUnit(string projectName, string filePath)
        {
            _ProjectName = projectName;
            _FilePath = filePath;
        }
        protected override void Execute()
        {
            SynchronizationContext syncContext = SynchronizationContext.Current;
            if (syncContext == null || !UsePost)
            {
                DevExpress.CodeRush.Core.CodeRush.Solution.RemoveFileFromProject(_ProjectName, _FilePath);
                return;
            }
            syncContext.Post(state => DevExpress.CodeRush.Core.CodeRush.Solution.RemoveFileFromProject(_ProjectName, _FilePath), null);
        }
        protected override CodeRush.Interop.OLE.Helpers.UndoUnit ReverseUnit()
        {
            RemovedProjectFileUndoUnit unit = new RemovedProjectFileUndoUnit(_ProjectName, _FilePath);
            unit.UsePost = UsePost;
            return unit;
        }
        protected override string Description
        {
            get { return String.Format("Added {0} to {1}", Path.GetFileName(_FilePath), _ProjectName); }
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
