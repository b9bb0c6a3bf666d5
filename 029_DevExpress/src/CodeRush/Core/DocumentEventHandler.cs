/*
 * Defines event data for document events: the document involved, a change of language or
 * extension, a file about to be opened, and a rename. Each class is created only inside this
 * assembly and can be reset with ClearValues and refilled with SetValues, so one instance may
 * serve many events. The rename arguments extend the plain document arguments: they fill the
 * document through the base SetValues and override ClearValues to clear the names too.
 */
using System;

namespace DevExpress.CodeRush.Core
{
    public class DocumentEventArgs : EventArgs
    {
        private Document _Document;
        /// <summary>
        /// Neither ClearValues nor SetValues touches this flag, so a reused instance keeps its last
        /// value until the internal setter changes it.
        /// </summary>
        private bool _SavedByCompoundAction;

        internal DocumentEventArgs()
        {
            ClearValues();
        }

        internal DocumentEventArgs(Document document)
        {
            SetValues(document);
        }

        protected internal virtual void ClearValues()
        {
            _Document = null;
        }

        protected internal void SetValues(Document document)
        {
            _Document = document;
        }

        public override String ToString()
        {
            if (_Document != null)
                return _Document.ToString();
            else
                return "Document is not assigned";
        }

        public Document Document { get { return _Document; } }

        /// <summary>
        /// Hidden from editor completion lists though still public, and only this assembly can set
        /// it.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool SavedByCompoundAction
        {
            get { return _SavedByCompoundAction; }
            internal set { _SavedByCompoundAction = value; }
        }
    }

    /// <summary>
    /// Holds the language a document had before and after a change. Both are null after ClearValues
    /// and are stored as given otherwise, null included.
    /// </summary>
    public class DocumentLanguageChangedEventArgs : EventArgs
    {
        private String _OldLanguage;

        private String _NewLanguage;

        internal DocumentLanguageChangedEventArgs()
        {
            ClearValues();
        }

        internal DocumentLanguageChangedEventArgs(String oldLanguage, String newLanguage)
        {
            SetValues(oldLanguage, newLanguage);
        }

        internal void ClearValues()
        {
            _OldLanguage = null;
            _NewLanguage = null;
        }

        internal void SetValues(String oldLanguage, String newLanguage)
        {
            _OldLanguage = oldLanguage;
            _NewLanguage = newLanguage;
        }

        public String OldLanguage { get { return _OldLanguage; } }

        public String NewLanguage { get { return _NewLanguage; } }
    }

    /// <summary>
    /// Has the same shape as the language change arguments, but for the file extension; null values
    /// are kept as given.
    /// </summary>
    public class DocumentExtensionChangedEventArgs : EventArgs
    {
        private String _OldExtension;

        private String _NewExtension;

        internal DocumentExtensionChangedEventArgs()
        {
            ClearValues();
        }

        internal DocumentExtensionChangedEventArgs(String oldExtension, String newExtension)
        {
            SetValues(oldExtension, newExtension);
        }

        internal void ClearValues()
        {
            _OldExtension = null;
            _NewExtension = null;
        }

        internal void SetValues(String oldExtension, String newExtension)
        {
            _OldExtension = oldExtension;
            _NewExtension = newExtension;
        }

        public String OldExtension { get { return _OldExtension; } }

        public String NewExtension { get { return _NewExtension; } }
    }

    public class DocumentOpeningEventArgs : EventArgs
    {
        private String _FileName;

        private Boolean _ReadOnly;

        internal DocumentOpeningEventArgs()
        {
            ClearValues();
        }

        internal DocumentOpeningEventArgs(String fileName, Boolean readOnly)
        {
            SetValues(fileName, readOnly);
        }

        internal void ClearValues()
        {
            _FileName = null;
            _ReadOnly = false;
        }

        internal void SetValues(String fileName, Boolean readOnly)
        {
            // A null file name becomes String.Empty, so FileName is non-null after SetValues,
            // although ClearValues still sets it to null.
            if (fileName == null)
                fileName = String.Empty;
            _FileName = fileName;
            _ReadOnly = readOnly;
        }

        public override String ToString()
        {
            // Example: "a.cs" opened read-only gives "a.cs, read-only = True".
            return String.Format("{0}, read-only = {1}", _FileName, this._ReadOnly);
        }

        public String FileName { get { return _FileName; } }

        public Boolean ReadOnly { get { return _ReadOnly; } }
    }

    public class DocumentRenamedEventArgs : DocumentEventArgs
    {
        private String _OldName;

        private String _NewName;

        /// <summary>
        /// The base parameterless constructor has already called ClearValues, and since that call
        /// is virtual it also cleared the names here.
        /// </summary>
        internal DocumentRenamedEventArgs()
        {
        }

        internal DocumentRenamedEventArgs(Document document, String oldName, String newName)
        {
            SetValues(document, oldName, newName);
        }

        protected internal override void ClearValues()
        {
            base.ClearValues();
            _OldName = null;
            _NewName = null;
        }

        protected internal void SetValues(Document document, String oldName, String newName)
        {
            // The document goes through the base SetValues, then null names become String.Empty,
            // so both names are non-null after this call.
            SetValues(document);
            if (oldName == null)
                oldName = String.Empty;
            if (newName == null)
                newName = String.Empty;
            _OldName = oldName;
            _NewName = newName;
        }

        public override String ToString()
        {
            // This replaces the base text, so the document is not shown. Example: a rename from
            // "a.cs" to "b.cs" gives "Document renamed from a.cs to b.cs".
            return String.Format("Document renamed from {0} to {1}", _OldName, _NewName);
        }

        public String OldName { get { return _OldName; } }

        public String NewName { get { return _NewName; } }
    }
}
