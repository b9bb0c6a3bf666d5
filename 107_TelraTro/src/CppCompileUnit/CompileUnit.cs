/*
 * Tracks the state of one C++ compilation unit: its file name and directory, a macro table, extra
 * include directories and the full set of parsed include files. The macro table starts as a
 * shallow copy of the owner's global defines, so local define and undefine calls change only this
 * unit's table. AddInclude flattens an include and everything it includes into one list with no
 * repeats, and FindIncludeFile searches that list. PartialClone builds a new unit with the same
 * name, include directories and includes, but with fresh global defines. ClearDefines resets the
 * macros to the globals and empties the include list.
 */
namespace TelraTro.CppCompileUnit
{
    using System;
    using System.Collections;
    using System.Collections.Specialized;
    using DevExpress.CodeRush.StructuralParser;
    using TelraTro.ParsedFileCache;

    public class CompileUnit
    {
        private string _Name;
        /// <summary>
        /// Macro table keyed by name with DefineBase values. Hashtable.Clone copies only the table,
        /// so the DefineBase objects are shared with the globals but entries added or removed here
        /// are not.
        /// </summary>
        private Hashtable _Defines;
        /// <summary>
        /// Directory part of _Name, recomputed whenever the name changes.
        /// </summary>
        private string _Path;
        private CompileUnitManager _Owner;
        private StringCollection _AdditionalIncludeDirectories;
        private TypeInformationStorage _DeclaredTypes;
        /// <summary>
        /// Flattened list of ParsedFile includes, nested ones included, each held once.
        /// </summary>
        private ArrayList _IncludeFileList;
        private string _IncludeFilePath;
        private LanguageElement _IncludeFile;

        /// <summary>
        /// Called only by PartialClone, which fills in the name and path. The include directory
        /// collection is left null until the AdditionalIncludeDirectories getter creates it. The
        /// owner must not be null, because GlobalDefines is read from it.
        /// </summary>
        private CompileUnit(CompileUnitManager owner)
        {
            _Owner = owner;
            _IncludeFileList = new ArrayList();
            if (_Owner.GlobalDefines != null)
            {
                _Defines = (Hashtable)(owner.GlobalDefines.Clone());
            }
        }
        public CompileUnit(CompileUnitManager owner, string name)
        {
            _Owner = owner;
            _Name = name;
            _Path = GetCurrentDirPath(name);

            _IncludeFileList = new ArrayList();

            _AdditionalIncludeDirectories = new StringCollection();
            if (_Owner.GlobalDefines != null)
            {
                _Defines = (Hashtable)(owner.GlobalDefines.Clone());
            }
        }

        public ProjectElement Project
        {
            get
            {
                return (Owner != null) ? Owner.Project : null;
            }
        }
        /// <summary>
        /// Defines come from the owner's globals, not from this unit's local macros. Declared
        /// types, IncludeFilePath and IncludeFile are not carried over. Each include is re-added
        /// through AddInclude, which walks its nested includes again and drops repeats.
        /// </summary>
        public CompileUnit PartialClone()
        {
            CompileUnit retVal = new CompileUnit(Owner);

            retVal._Name = _Name;
            retVal._Path = _Path;
            if ((AdditionalIncludeDirectories != null) && (AdditionalIncludeDirectories.Count != 0))
            {
                int _Count = AdditionalIncludeDirectories.Count;
                for (int n = 0; n < _Count; n++)
                {
                    string path = AdditionalIncludeDirectories[n];
                    // Null or empty directory entries are dropped, so the clone can hold fewer
                    // directories than this unit.
                    if ((path != null) && (path != string.Empty))
                        retVal.AdditionalIncludeDirectories.Add(path);
                }
            }
            if ((_IncludeFileList != null) && (_IncludeFileList.Count != 0))
            {
                int _Count = _IncludeFileList.Count;
                for (int n = 0; n < _Count; n++)
                {
                    ParsedFile parsedFile = _IncludeFileList[n] as ParsedFile;
                    if (parsedFile != null)
                        retVal.AddInclude(parsedFile);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Example: "C:\src\a.cpp" has its last backslash at index 6, giving "C:\src". For "a.cpp",
        /// LastIndexOf returns -1, so the result is empty. For "\a.cpp" it returns 0, and the n
        /// &gt; 0 test also gives an empty string.
        /// </summary>
        private string GetCurrentDirPath(string fileName)
        {
            if (fileName == null)
                return string.Empty;

            string retVal = string.Empty;
            int n = fileName.LastIndexOf("\\");

            if (n > 0)
                retVal = fileName.Substring(0, n);

            return retVal;
        }

        /// <summary>
        /// Works depth first: the file is added, then each of its own includes. The IndexOf check,
        /// which uses Equals, drops repeats and also ends recursion on cycles. For example, if A
        /// includes B and B includes A, the list gets A and B, and the second visit to A returns at
        /// once.
        /// </summary>
        public void AddInclude(ParsedFile include)
        {
            if (include == null)
                return;

            if (_IncludeFileList.IndexOf(include) != -1)
                return;

            _IncludeFileList.Add(include);
            // add nested includes
            for (int i = 0; i < include.IncludeFileList.Count; i++)
            {
                // An entry that is not a ParsedFile becomes null through the cast and is ignored
                // by the null check on entry.
                AddInclude(include.IncludeFileList[i] as ParsedFile);
            }
        }
        /// <summary>
        /// Linear scan with a case-insensitive path comparison. The first match is returned, or
        /// null when nothing matches.
        /// </summary>
        public ParsedFile FindIncludeFile(string path)
        {
            int _Count = _IncludeFileList.Count;
            for (int n = 0; n < _Count; n++)
            {
                ParsedFile includePf = _IncludeFileList[n] as ParsedFile;
                if (String.Compare(includePf.Path, path, true) == 0)
                    return includePf;
            }
            return null;
        }

        public void DefineLocal(string name, SourceRange nameRange, string path)
        {
            if (name == null) return;
            // Interning makes repeated macro names share one string instance.
            string internedName = GlobalStringStorage.Intern(name);
            DefineBase Define = new DefineBase(internedName);
            DefineLocal(internedName, Define, nameRange, path);
        }
        /// <summary>
        /// Sets the interned path and the name range on the define, then stores it, replacing any
        /// earlier define of the same name.
        /// </summary>
        public void DefineLocal(string name, DefineBase define, SourceRange nameRange, string path)
        {
            if (define == null) return;
            if (name == null) return;
            define.Path = GlobalStringStorage.Intern(path);
            define.NameRange = nameRange;
            Defines[name] = define;
        }
        /// <summary>
        /// Stores the define as given, leaving its Path and NameRange untouched.
        /// </summary>
        public void DefineLocal(string name, DefineBase define)
        {
            if (define == null) return;
            if (name == null) return;
            Defines[name] = define;
        }

        /// <summary>
        /// A name that is not defined is ignored.
        /// </summary>
        public void UnDefineLocal(string name)
        {
            if (!Defines.ContainsKey(name)) return;
            Defines.Remove(name);
        }
        public bool IsDefinedLocal(string name)
        {
            return Defines.ContainsKey(name);
        }
        /// <summary>
        /// Compares the stored object by reference. If the name is absent and define is null, the
        /// lookup yields null, so the result is true.
        /// </summary>
        public bool IsDefinedLocal(string name, DefineBase define)
        {
            return (Defines[name] == define);
        }
        /// <summary>
        /// Returns null when the name is absent or its value is not a DefineBase.
        /// </summary>
        public DefineBase ReturnDefineLocal(string name)
        {
            return Defines[name] as DefineBase;
        }
        /// <summary>
        /// Clearing affects only the local copy, because the table was cloned from the globals. If
        /// the owner has no global defines, the table stays empty. Declared types and include
        /// directories are kept.
        /// </summary>
        public void ClearDefines()
        {
            if (_Defines != null)
            {
                _Defines.Clear();
            }
            if (_Owner.GlobalDefines != null)
            {
                _Defines = (Hashtable)(_Owner.GlobalDefines.Clone());
            }
            _IncludeFileList.Clear();
        }
        /// <summary>
        /// Only the name and the directory derived from it change.
        /// </summary>
        public void Rename(string fileName)
        {
            _Name = fileName;
            _Path = GetCurrentDirPath(fileName);
        }

        public string Name
        {
            get { return _Name; }
        }

        public string Path
        {
            get { return _Path; }
        }

        /// <summary>
        /// The list of directories that were passed as Additional Include Directories to the compiler
        /// </summary>
        public StringCollection AdditionalIncludeDirectories
        {
            get
            {
                if (_AdditionalIncludeDirectories == null)
                    _AdditionalIncludeDirectories = new StringCollection();
                return _AdditionalIncludeDirectories;
            }
            set
            {
                _AdditionalIncludeDirectories = value;
            }
        }

        public CompileUnitManager Owner
        {
            get { return _Owner; }
        }

        /// <summary>
        /// Created empty on first read.
        /// </summary>
        public TypeInformationStorage DeclaredTypes
        {
            get
            {
                if (_DeclaredTypes == null)
                {
                    _DeclaredTypes = new TypeInformationStorage();
                }
                return _DeclaredTypes;
            }
        }

        /// <summary>
        /// List of local macros
        /// </summary>
        public Hashtable Defines
        {
            // Created empty on first read when no global defines were copied in at construction.
            get
            {
                if (_Defines == null)
                {
                    _Defines = new Hashtable();
                }
                return _Defines;
            }
        }

        public ArrayList IncludeFileList
        {
            get { return _IncludeFileList; }
        }

        public string IncludeFilePath
        {
            get
            {
                return _IncludeFilePath;
            }
            set
            {
                _IncludeFilePath = value;
            }
        }
        public LanguageElement IncludeFile
        {
            get { return _IncludeFile; }
            set { _IncludeFile = value; }
        }
    }
}
