/*
 * Undo unit recording that a directory was deleted: executing it recreates the directory if it is
 * missing. Its reverse is a CreatedDirectoryUndoUnit for the same path. Only an empty directory
 * comes back, not any former contents.
 */
using System;
using System.IO;
using DevExpress.CodeRush.Interop.OLE.Helpers;

namespace Refactor_Files
{
    public class DeletedDirectoryUndoUnit : UndoUnit
    {
        string _Path;

        public DeletedDirectoryUndoUnit(string path)
        {
            _Path = path;
        }
        protected override void Execute()
        {
            // Directory.CreateDirectory also creates any missing parent folders along the path.
            if (!Directory.Exists(_Path))
                Directory.CreateDirectory(_Path);
        }
        protected override UndoUnit ReverseUnit()
        {
            return new CreatedDirectoryUndoUnit(_Path);
        }
        protected override string Description
        {
            get
            {
                return String.Format("Deleted {0}", _Path);
            }
        }
    }
}
