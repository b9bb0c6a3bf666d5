/*
 * Undo step for a directory that was created: executing it closes every open document whose path
 * lies under the directory, then deletes the directory if it still exists. Its reverse is
 * DeletedDirectoryUndo for the same path, which creates the directory again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Diagnostics;

namespace DevExpress.Refactor.Core
{
    public class CreatedDirectoryUndo : CodeRush.Interop.OLE.Helpers.UndoUnit
    {
        string _DirectoryPath;

        public CreatedDirectoryUndo(string dirPath)
        {
            _DirectoryPath = dirPath;
        }
        private void CloseDocumentsIfNeed()
        {
            IEnumerable<Document> docs = DevExpress.CodeRush.Core.CodeRush.Documents.GetAllOpenedDocuments();
            foreach (Document doc in docs)
            {
                // Null entries in the list of open documents are skipped.
                if (doc == null)
                    continue;

                // Any document under the directory is closed, so it is closed before
                // the delete.
                string dirPrefix = _DirectoryPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                // Trimming and then adding one separator gives C:\Proj\Src\ for both C:\Proj\Src
                // and C:\Proj\Src\, so C:\Proj\Src\a.cs matches while C:\Proj\SrcOld\a.cs does
                // not; case is ignored.
                if (doc.FullName.StartsWith(dirPrefix, StringComparison.OrdinalIgnoreCase))
                {
                    doc.Close();
                }
            }
        }

        protected override void Execute()
        {
            CloseDocumentsIfNeed();
            
            if (Directory.Exists(_DirectoryPath))
            {
                // Directory.Delete without the recursive flag removes only an empty directory and
                // throws IOException otherwise.
                Directory.Delete(_DirectoryPath);
            }
        }

        protected override CodeRush.Interop.OLE.Helpers.UndoUnit ReverseUnit()
        {
            return new DeletedDirectoryUndo(_DirectoryPath);
        }
        protected override string Description
        {
            get { return String.Format("Created {0}", _DirectoryPath); }
        }
    }
}
