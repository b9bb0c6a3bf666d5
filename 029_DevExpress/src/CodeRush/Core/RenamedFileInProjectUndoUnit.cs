using System.IO;
using DevExpress.CodeRush.Interop.OLE.Helpers;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// Records a file renamed in its project: undoing it renames the file back, and its reverse
    /// renames it again (redo).
    /// </summary>
    public class RenamedFileInProjectUndoUnit : UndoUnit
    {
        readonly string _ProjectName;
        readonly string _OldPath;
        readonly string _NewName;

        /// <param name="oldPath">The file's full path before the rename.</param>
        /// <param name="newName">The file's new name (in the same folder).</param>
        public RenamedFileInProjectUndoUnit(string projectName, string oldPath, string newName)
        {
            _ProjectName = projectName;
            _OldPath = oldPath;
            _NewName = newName;
        }

        string NewPath { get { return Path.Combine(Path.GetDirectoryName(_OldPath), Path.GetFileName(_NewName)); } }

        protected override void Execute()
        {
            CodeRush.Solution.RenameFileInProject(_ProjectName, NewPath, Path.GetFileName(_OldPath));
        }
        protected override UndoUnit ReverseUnit()
        {
            return new RenamedFileInProjectUndoUnit(_ProjectName, NewPath, Path.GetFileName(_OldPath));
        }
        protected override string Description
        {
            get { return string.Format("Rename {0} to {1}", Path.GetFileName(_OldPath), Path.GetFileName(_NewName)); }
        }
    }
}
