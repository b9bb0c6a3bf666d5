/*
 * Keeps a registry of C and C++ compile units keyed by file name, together with global defines,
 * user and system include path lists and a parsed-file cache. Add, Remove and Rename keep the
 * Units table in step with project file changes; AddIfNeeded only admits .c and .cpp files. Global
 * defines live in GlobalDefines, while the ToUnit methods look up the unit by file name and pass
 * per-file defines to it, silently doing nothing when the file is not registered.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;

using DevExpress.CodeRush.StructuralParser;
using TelraTro.ParsedFileCache;
#endregion

namespace TelraTro.CppCompileUnit
{
	/// <summary>
	/// Summary description for CompileUnitManager.
    /// Менеджер окна(проекта)
    /// контролирует все единицы компиляции
    /// добавляет или удаляет единицы компиляции
    /// а так же сам контролирует пути к файлам
	/// </summary>
	public class CompileUnitManager
	{
		private Hashtable _GlobalDefines;
	    private string _FullName = string.Empty;
        private Hashtable _Units;       
        private StringCollection _UserPathFilesList;
        private StringCollection _SystemPathFilesList;
        /// <summary>
        /// Null until assigned through ParsedFiles; nothing here creates it.
        /// </summary>
        private FilesCache _ParsedFiles;
        private ProjectElement _Project;

        public CompileUnitManager()
        {
            
            // Created eagerly here, and the getters also recreate an empty list if a setter stored
            // null.
            this._UserPathFilesList = new StringCollection();                       
            this._SystemPathFilesList = new StringCollection();
        }

        
        public ProjectElement Project
        {
            get { return this._Project; }
            set { this._Project = value; }
        }

        
        /// <summary>
        /// Compares the last extension without regard to case, so "Main.CPP" qualifies while
        /// "util.h" or "a.cpp.bak" does not.
        /// </summary>
        private bool IsCompileUnit(string fileName)
        {
            if (fileName == null || fileName.Length == 0)
                return false;

            string strExtension = Path.GetExtension(fileName);
            return (String.Compare(strExtension, ".cpp", true) == 0 ||
                    String.Compare(strExtension, ".c", true) == 0 ) ;

        }
        
        public CompileUnit AddIfNeeded(string fileName)
        {
            if (this.IsCompileUnit(fileName))
                return this.Add(fileName);
      
            return null;
        }
        
        public CompileUnit Add(string fileName)
        {
            // Returning an existing unit keeps a repeated Add from throwing on Hashtable.Add's
            // duplicate key and keeps one unit object per file.
            CompileUnit tempUnit = this.GetCompileUnit(fileName);
            if (tempUnit != null)
                return tempUnit;

            tempUnit = new CompileUnit(this, fileName);
            this.Units.Add(fileName, tempUnit);
            return tempUnit;
        }

        public void Remove(string fileName)
        {
            if (!this.IsAddedUnit(fileName))  return;
            this.Units.Remove(fileName);
        }

        public void Rename(string fileName, string newFileName)
        {
            if (!this.IsAddedUnit(fileName)) return;

            CompileUnit tempUnit = this.GetCompileUnit(fileName);
            if (tempUnit == null) return;

            // The unit is told its new name before it is re-keyed; newFileName must not already be
            // a key, because Hashtable.Add throws on duplicates after the old entry is gone.
            tempUnit.Rename(newFileName);

            this.Units.Remove(fileName);
            this.Units.Add(newFileName, tempUnit);
        }

        public CompileUnit GetCompileUnit(string fileName)
        {
            if (fileName == null || fileName.Length == 0)
                return null;

            // The Hashtable indexer yields null for a missing key, so an unknown name falls
            // through to return null.
            object tempUnit = this.Units[fileName];
            if (tempUnit != null)
                return (CompileUnit) tempUnit;

            return null;
        }

        public void Define(string name)
        {
            // Creates a define that carries only its name.
            DefineBase tempDefineBase = new DefineBase( name );
            this.Define(name, tempDefineBase);
        }

        public void Define(string name, DefineBase tempDefineBase)
        {
            // A null definition is ignored instead of stored.
            if (tempDefineBase == null) return;

            // A redefinition replaces the earlier entry instead of throwing on Add.
            if (this.IsDefined(name))
            {
                this.GlobalDefines[name] = tempDefineBase;
                return;
            }
            
            this.GlobalDefines.Add(name, tempDefineBase);
        }

        public bool IsDefined(string name)
        {
           return this.GlobalDefines.ContainsKey(name);
        }
        public bool IsDefined(string name, DefineBase tempDefineBase)
        {
            // The indexer returns object, so == here is reference equality: it is true only for
            // the very instance stored, not for an equal copy.
            return this.GlobalDefines.ContainsKey(name) && this.GlobalDefines[name] == tempDefineBase;
        }
        public bool IsAddedToUnitDefine(string fileName, string name)
        {
            // The && short-circuit keeps GetCompileUnit from being dereferenced for a file that is
            // not registered.
            return this.IsAddedUnit(fileName) && this.GetCompileUnit(fileName).IsDefinedLocal(name);
        }
        public bool IsAddedToUnitDefine(string fileName, string name,
            DefineBase fieldCompileUnit)
        {
            return this.IsAddedUnit(fileName) && this.GetCompileUnit(fileName).
                IsDefinedLocal(name, fieldCompileUnit);
        }
        public bool IsAddedUnit(string fileName)
        {
            return this.Units.ContainsKey(fileName);
        }     

        public void AddToUnitDefine(string fileName, string name)
        {
            CompileUnit tempUnit = GetCompileUnit(fileName);

            if (tempUnit == null) return;
            
            // Defines the name in the unit with an empty source range and empty text.
            tempUnit.DefineLocal(name, SourceRange.Empty, string.Empty);
        }
        public void AddToUnitDefine(string fileName, string name,
            DefineBase fieldCompileUnit)
        {
            CompileUnit tempUnit = GetCompileUnit(fileName);
            if (tempUnit == null) return;            
            tempUnit.DefineLocal(name, fieldCompileUnit);
        }

        public void AddToUnitUnDefine(string fileName, string name)
        {
            CompileUnit tempUnit = GetCompileUnit(fileName);
            if (tempUnit == null) return;
            tempUnit.UnDefineLocal(name);
        }

      
        public DefineBase ReturnDefine(string name)
        {
            // A missing name gives null from the indexer, so the cast returns null instead of
            // throwing.
            return (DefineBase) this.GlobalDefines[name];
        }
        public DefineBase ReturnDefineFromUnit(string fileName, string name)
        {
            if ( !this.IsAddedUnit(fileName) ) return null;
            CompileUnit tempUnit = GetCompileUnit(fileName);
            if (tempUnit == null) return null;
            {
                return tempUnit.ReturnDefineLocal(name);
            }
        }

        
        public Hashtable Units
        {
            get
            {
                // Created on first access, so Units is never null for callers.
                if(this._Units == null)
                    this._Units = HashtableUtils.CreateHashtable( false );
                return this._Units;
            }
        }        
        public Hashtable GlobalDefines
        {
            get
            {
                if(this._GlobalDefines == null)
                    this._GlobalDefines = new Hashtable();

                return this._GlobalDefines;
            }
        }        
        public StringCollection UserPathFileList
        {
            get
            {
                if (this._UserPathFilesList == null)
                    this._UserPathFilesList = new StringCollection();
                
                return this._UserPathFilesList;
            }
            set { this._UserPathFilesList = value; }

        }

        public StringCollection SystemPathFileList
        {
            get 
            {
                if (this._SystemPathFilesList == null)
                    this._SystemPathFilesList = new StringCollection();
                
                return this._SystemPathFilesList;
            }
            set { this._SystemPathFilesList = value; }
        }
        public FilesCache ParsedFiles
        {
            get 
            {
                return this._ParsedFiles;
            }
            set 
            {
                this._ParsedFiles = value;
            }
        }
        public string FullName
        {
            get
            {
                return this._FullName;
            }
            set
            {
                this._FullName=value;
            }
        }
        
	}
}
