/*
 * Undo unit for a deleted file, built with posting turned off. Its reverse is a
 * CreatedFileUndoUnit for the same path and text.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Interop.OLE.Helpers;
using DevExpress.Refactor.Core;

namespace Refactor_Consolidation {
    public class DeletedFileUndoUnit : DevExpress.Refactor.Core.DeletedFileUndoUnit
    {
        public DeletedFileUndoUnit(string filePath, string fileText)
            : base(filePath, fileText)
        {
            UsePost = false;
        }

        protected override UndoUnit ReverseUnit()
        {
            return new CreatedFileUndoUnit(FilePath, FileText);
        }
    }
}
