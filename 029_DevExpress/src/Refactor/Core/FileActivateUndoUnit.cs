using System;
using System.IO;
using DevExpress.CodeRush.Core;

namespace DevExpress.Refactor.Core
{
    /// <summary>
    /// Undo that activates a file again, so undoing a file creation returns to the document that
    /// was active before it. An empty name (no document was active) activates nothing.
    /// </summary>
    public class FileActivateUndoUnit : CodeRush.Interop.OLE.Helpers.UndoUnit
    {
        string _FileName;

        public FileActivateUndoUnit(string fileName)
        {
            _FileName = fileName;
        }
        protected override void Execute()
        {
            if (!String.IsNullOrEmpty(_FileName) && File.Exists(_FileName))
                DevExpress.CodeRush.Core.CodeRush.File.Activate(_FileName);
        }
        protected override CodeRush.Interop.OLE.Helpers.UndoUnit ReverseUnit()
        {
            return new FileActivateUndoUnit(_FileName);
        }
        protected override string Description
        {
            get { return String.Format("Activate {0}", Path.GetFileName(_FileName)); }
        }
    }
}
