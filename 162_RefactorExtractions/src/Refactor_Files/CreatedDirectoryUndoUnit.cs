/*
 * Undo unit recording that a directory was created: executing it deletes the directory if it still
 * exists. Its reverse is a DeletedDirectoryUndoUnit for the same path, so undo and redo alternate
 * between the two.
 */
using System;
using System.IO;
using DevExpress.CodeRush.Interop.OLE.Helpers;

namespace Refactor_Files
{
    public class CreatedDirectoryUndoUnit : UndoUnit
    {
        string _Path;

        public CreatedDirectoryUndoUnit(string path)
        {
            _Path = path;
        }
        protected override void Execute()
        {
            // The existence check makes a repeated run a no-op instead of a
            // DirectoryNotFoundException.
            if (Directory.Exists(_Path))
                Directory.Delete(_Path);
        }
        protected override UndoUnit ReverseUnit()
        {
            return new DeletedDirectoryUndoUnit(_Path);
        }
        protected override string Description
        {
            get
            {
                return String.Format("Created {0}", _Path);
            }
        }
    }
}
