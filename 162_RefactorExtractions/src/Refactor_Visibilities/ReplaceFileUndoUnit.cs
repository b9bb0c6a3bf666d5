/*
 * Undo unit for a file replacement inside a project, storing the project name, both file paths and
 * the caret. Executing it passes the paths to MoveFileToMatchingFolderPlugIn.ReplaceFile, new path
 * first and old path second. Its reverse is the same unit with the two paths swapped.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Interop.OLE.Helpers;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Diagnostics;


namespace Refactor_Visibilities
{
    public class ReplaceFileUndoUnit : UndoUnit
    {
        private string _ProjectName;
        private string _OldFilePath;
        private string _NewFilePath;
        private SourcePoint _Caret;

        public ReplaceFileUndoUnit(string projectName, string oldFilePath, string newFilePath, SourcePoint caret)
        {
            this._ProjectName = projectName;
            this._OldFilePath = oldFilePath;
            this._NewFilePath = newFilePath;
            this._Caret = caret;
        }

        protected override void Execute()
        {
            // Arguments are passed with the new path before the old path.
            MoveFileToMatchingFolderPlugIn.ReplaceFile(this._ProjectName, this._NewFilePath, this._OldFilePath, this._Caret);
        }

        protected override UndoUnit ReverseUnit()
        {
            // Swapping the paths makes undo and redo alternate the direction of the replacement
            // while keeping the same project and caret.
            return new ReplaceFileUndoUnit(this._ProjectName, this._NewFilePath, this._OldFilePath, this._Caret);
        }

        protected override string Description
        {
            get { return string.Format("Replaced {0} file to {1} in {2} project", this._OldFilePath, this._NewFilePath, this._ProjectName); }
        }
    }
}
