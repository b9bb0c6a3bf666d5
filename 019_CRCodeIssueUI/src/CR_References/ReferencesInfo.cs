/*
 * Groups a flat collection of reference elements by the file each belongs to, keeping the files in
 * first-seen order so a file can be addressed by index. References are keyed by file name, which
 * is the path for path elements and the full name otherwise. Both collections are created on first
 * use.
 */
namespace CR_References
{
    using System.Collections;
    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.StructuralParser;

    public class ReferencesInfo
    {
        private Hashtable ReferencesMap
        {
            get
            {
                if (_ReferencesMap == null)
                    _ReferencesMap = new Hashtable();
                return _ReferencesMap;
            }
        }

        private ArrayList Files
        {
            get
            {
                if (_Files == null)
                    _Files = new ArrayList();
                return _Files;
            }
        }

        public static string GetFileName(ISourceFile sourceFile)
        {
            PathElement path = sourceFile as PathElement;
            string result = (path != null) ? path.FilePath : sourceFile.FullName;
            return result;
        }

        private void AddReference(IElement reference)
        {
            // Null elements and elements with no file are skipped; only an element's first file is
            // used.
            if (reference == null)
                return;

            if (reference.Files.Count == 0)
                return;

            ISourceFile key = (ISourceFile)reference.Files[0];
            string fileName = GetFileName(key);
            IElementCollection list = ReferencesMap[fileName] as IElementCollection;
            // A file name seen for the first time adds its file to Files once, so Files keeps the
            // order in which files first appeared.
            if (list == null)
            {
                list = new IElementCollection();
                list.Add(reference);
                Files.Add(key);
                ReferencesMap.Add(fileName, list);
            }
            else
                list.Add(reference);
        }

        public void AddReferences(IElementCollection references)
        {
            if (references == null)
                return;
            int count = references.Count;
            for (int index = 0; index < count; index++)
            {
                IElement reference = references[index];
                AddReference(reference);
            }
        }

        /// <summary>
        /// Returns null when the stored file is not a SourceFile; an out-of-range index throws from
        /// ArrayList.
        /// </summary>
        public SourceFile GetFile(int index)
        {
            return Files[index] as SourceFile;
        }

        /// <summary>
        /// Looked up by the same file-name rule as AddReference; null when the file has no
        /// references.
        /// </summary>
        public IElementCollection GetReferences(SourceFile file)
        {
            string fileName = GetFileName(file);
            return ReferencesMap[fileName] as IElementCollection;
        }

        public int FileCount
        {
            get
            {
                // Reports 0 without creating the list when nothing was added.
                if (_Files == null)
                    return 0;
                else
                    return _Files.Count;
            }
        }

        private Hashtable _ReferencesMap;
        private ArrayList _Files;
    }
}
