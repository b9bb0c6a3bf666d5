using System.IO;
using DevExpress.CodeRush.Interop.OLE.Helpers;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// Records a folder renamed in its project (the rename of an MVC controller's folder): undoing
    /// it renames the folder back, and its reverse renames it again (redo).
    /// </summary>
    public class RenamedFolderInProjectUndoUnit : UndoUnit
    {
        readonly string _ProjectName;
        readonly string _OldPath;
        readonly string _NewName;

        /// <param name="oldPath">The folder's full path before the rename, with a trailing backslash.</param>
        /// <param name="newName">The folder's new name (in the same parent folder).</param>
        public RenamedFolderInProjectUndoUnit(string projectName, string oldPath, string newName)
        {
            _ProjectName = projectName;
            _OldPath = oldPath;
            _NewName = newName;
        }

        static string Trimmed(string path) { return path.TrimEnd('\\', '/'); }
        string OldName { get { return Path.GetFileName(Trimmed(_OldPath)); } }
        string NewPath { get { return Path.Combine(Path.GetDirectoryName(Trimmed(_OldPath)), _NewName) + "\\"; } }

        protected override void Execute()
        {
            CodeRush.Solution.RenameFileInProject(_ProjectName, NewPath, OldName);
        }
        protected override UndoUnit ReverseUnit()
        {
            return new RenamedFolderInProjectUndoUnit(_ProjectName, NewPath, OldName);
        }
        protected override string Description
        {
            get { return string.Format("Rename {0} to {1}", OldName, _NewName); }
        }
    }
}
