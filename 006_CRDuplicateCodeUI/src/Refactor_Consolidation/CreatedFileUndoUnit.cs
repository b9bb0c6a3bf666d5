/*
 * Undo unit for a created file. Its reverse is a DeletedFileUndoUnit with the same path and text,
 * set to run without posting.
 */
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.Interop.OLE.Helpers;
using DevExpress.CodeRush.Core;

namespace Refactor_Consolidation {
    public class CreatedFileUndoUnit : DevExpress.Refactor.Core.CreatedFileUndoUnit
    {
        public CreatedFileUndoUnit(string filePath, string fileText) : base(filePath, fileText) {
        }

        protected override UndoUnit ReverseUnit()
        {
            // Sets ConsolidateCodePlugIn.ClearRedoNeeded each time a reverse unit is built.
            ConsolidateCodePlugIn.ClearRedoNeeded = true;
            return new DeletedFileUndoUnit(FilePath, FileText) { UsePost = false };
        }
    }
}
