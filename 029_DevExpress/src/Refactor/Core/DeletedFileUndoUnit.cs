using System;
using System.IO;
using System.Threading;
using DevExpress.CodeRush.Core;

namespace DevExpress.Refactor.Core
{
    /// <summary>
    /// Undo for a deleted file: executing it writes the file again with its recorded text.
    /// Its reverse is a CreatedFileUndoUnit with the same path and text.
    /// </summary>
    public class DeletedFileUndoUnit : CodeRush.Interop.OLE.Helpers.UndoUnit
    {
        string _FilePath;
        string _FileText;
        bool _UsePost = false;

        public DeletedFileUndoUnit(string filePath, string fileText)
        {
            _FilePath = filePath;
            _FileText = fileText;
        }
        private void RestoreFile()
        {
            string dir = Path.GetDirectoryName(_FilePath);
            if (!String.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                Directory.CreateDirectory(dir);
            File.WriteAllText(_FilePath, _FileText ?? String.Empty);
        }
        protected override void Execute()
        {
            SynchronizationContext syncContext = SynchronizationContext.Current;
            if (syncContext == null || !UsePost)
            {
                RestoreFile();
                return;
            }
            syncContext.Post(state => RestoreFile(), null);
        }
        protected override CodeRush.Interop.OLE.Helpers.UndoUnit ReverseUnit()
        {
            return new CreatedFileUndoUnit(_FilePath, _FileText);
        }
        protected override string Description
        {
            get { return String.Format("Deleted {0}", Path.GetFileName(_FilePath)); }
        }
        protected string FilePath
        {
            get { return _FilePath; }
        }
        protected string FileText
        {
            get { return _FileText; }
        }
        public bool UsePost
        {
            get { return _UsePost; }
            set { _UsePost = value; }
        }
    }
}
