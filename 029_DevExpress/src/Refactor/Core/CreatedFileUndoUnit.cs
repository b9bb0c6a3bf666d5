using System;
using System.Collections.Generic;
using System.IO;
using DevExpress.CodeRush.Core;

namespace DevExpress.Refactor.Core
{
    /// <summary>
    /// Undo for a created file. It closes the file's open document, then deletes the file.
    /// The reverse unit writes the file again with the text recorded here.
    /// </summary>
    public class CreatedFileUndoUnit : CodeRush.Interop.OLE.Helpers.UndoUnit
    {
        string _FilePath;
        string _FileText;
        bool _UsePost;

        public CreatedFileUndoUnit(string filePath, string fileText)
        {
            _FilePath = filePath;
            _FileText = fileText;
        }
        /// <summary>
        /// Records the file's final text, so a redo writes the text as it stood after expansion.
        /// </summary>
        public void SetFileText(string fileText)
        {
            _FileText = fileText;
        }
        internal static void CloseDocument(string filePath)
        {
            IEnumerable<Document> docs = DevExpress.CodeRush.Core.CodeRush.Documents.GetAllOpenedDocuments();
            foreach (Document doc in docs)
                if (doc != null && String.Equals(doc.FullName, filePath, StringComparison.OrdinalIgnoreCase))
                {
                    doc.Close();
                    return;
                }
        }
        void DeleteFile()
        {
            CloseDocument(_FilePath);
            if (File.Exists(_FilePath))
                File.Delete(_FilePath);
        }
        /// <summary>
        /// With UsePost the file is deleted later on the current synchronization context, not at
        /// once.
        /// </summary>
        protected override void Execute()
        {
            System.Threading.SynchronizationContext syncContext = System.Threading.SynchronizationContext.Current;
            if (syncContext == null || !_UsePost)
            {
                DeleteFile();
                return;
            }
            syncContext.Post(state => DeleteFile(), null);
        }
        protected override CodeRush.Interop.OLE.Helpers.UndoUnit ReverseUnit()
        {
            return new DeletedFileUndoUnit(_FilePath, _FileText);
        }
        protected override string Description
        {
            get { return String.Format("Created {0}", Path.GetFileName(_FilePath)); }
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
