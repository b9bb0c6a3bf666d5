/*
 * Undo step for a directory that was deleted: executing it creates the directory again if it is
 * missing, and its reverse is CreatedDirectoryUndo for the same path.
 */
using System;
using System.IO;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Diagnostics;

namespace DevExpress.Refactor.Core
{
    public class DeletedDirectoryUndo : CodeRush.Interop.OLE.Helpers.UndoUnit
    {
        string _DirectoryPath;

        public DeletedDirectoryUndo(string dirPath)
        {
            _DirectoryPath = dirPath;
        }
        protected override void Execute()
        {
            if (!Directory.Exists(_DirectoryPath))
            {
                // CreateDirectory also creates any missing parent directories along the path.
                Directory.CreateDirectory(_DirectoryPath);
            }
        }
        protected override CodeRush.Interop.OLE.Helpers.UndoUnit ReverseUnit()
        {
            return new CreatedDirectoryUndo(_DirectoryPath);
        }
        protected override string Description
        {
            get { return String.Format("Deleted {0}", _DirectoryPath); }
        }
    }
}
