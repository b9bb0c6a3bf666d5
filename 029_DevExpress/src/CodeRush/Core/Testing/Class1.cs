using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using EnvDTE;

using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Diagnostics.Core;
using Version = System.Version;

namespace DevExpress.CodeRush.Core.Testing
{
    /// <summary>
    /// Being Serializable requires every field type, including TestState and
    /// TestReportItemCollection, to be serializable too.
    /// </summary>
    [Serializable]
    public class TestReportItem
    {
        string _Name;
        string _Log;
        TestState _Status;
        TestReportItemCollection _Items;

        public TestReportItem(string name)
        {
            _Name = name;
            _Items = new TestReportItemCollection();
            // A new item starts as Pending with an empty log, never a null one.
            _Status = TestState.Pending;
            _Log = string.Empty;
        }

        public string Log
        {
            get { return _Log; }
            set { _Log = value; }
        }
        public TestState Status
        {
            get { return _Status; }
            set { _Status = value; }
        }
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                if (_Name == value)
                    return;

                _Name = value;
            }
        }
        public TestReportItemCollection Items
        {
            get { return _Items; }
        }

        public override string ToString() { return _Name; }
        /// <summary>
        /// The separator doubles at each level down. Example: with "-", the root line starts with
        /// "-", its children with "--" and its grandchildren with "----". Log text is emitted as
        /// is, without indentation.
        /// </summary>
        public string ToStringWithNodes(string separator)
        {
            string ret = "";
            ret = ret + separator + _Name + "\r\n" + _Log + "\r\n";
            foreach (TestReportItem item in Items)
                ret += item.ToStringWithNodes(separator + separator);

            return ret;
        }

        /// <summary>
        /// The clone gets its own collection, filled with the existing children. The children
        /// themselves are not cloned here.
        /// </summary>
        public TestReportItem Clone()
        {
            TestReportItem clone = new TestReportItem(Name);
            clone.Status = Status;
            clone.Log = Log;
            clone.Items.AddRange(Items);

            return clone;
        }
    }

    /// <summary>
    /// Holds two static caches. The first maps each element to attribute full names and the
    /// attributes found for them. The second maps each file name to attribute names, each with a
    /// true marker meaning it was already seen in that file.
    /// </summary>
    public static class AttributeCache
    {
        static Hashtable _ElementAttributesCache = new Hashtable();
        static Hashtable _FilesAttributesCache = new Hashtable();

        static string GetFileName(IAttributeElement element)
        {
            if (element == null || element.FirstFile == null)
                return String.Empty;

            return element.FirstFile.Name;
        }

        /// <summary>
        /// Returns null when the element has no file, so callers skip file caching for such
        /// elements.
        /// </summary>
        static Hashtable GetFileCache(IAttributeElement element)
        {
            string file = GetFileName(element);

            if (String.IsNullOrEmpty(file))
                return null;

            return GetFileCache(file);
        }

        /// <summary>
        /// Creates an empty cache for the file on a miss, so even a lookup leaves an entry behind.
        /// </summary>
        static Hashtable GetFileCache(string file)
        {
            Hashtable fileCache = _FilesAttributesCache[file] as Hashtable;

            if (fileCache == null)
            {
                fileCache = new Hashtable();
                _FilesAttributesCache[file] = fileCache;
            }

            return fileCache;
        }

        /// <summary>
        /// Returns null both when the element has no entry and when the name has none. A list that
        /// exists always holds at least one attribute. The cached list itself is returned, so
        /// changes made to it change the cache.
        /// </summary>
        internal static List<IAttributeElement> GetCachedAttributes(IHasAttributes element, string attrFullName)
        {
            if (element == null)
                return null;

            Hashtable elementCache = _ElementAttributesCache[element] as Hashtable;

            if (elementCache == null)
                return null;

            return elementCache[attrFullName] as List<IAttributeElement>;
        }

        internal static void AddCachedAttribute(IHasAttributes element, string attrFullName, IAttributeElement attribute)
        {
            if (element == null || attribute == null)
                return;

            Hashtable elementCache = _ElementAttributesCache[element] as Hashtable;

            if (elementCache == null)
            {
                elementCache = new Hashtable();
                _ElementAttributesCache[element] = elementCache;
            }

            List<IAttributeElement> attrList = elementCache[attrFullName] as List<IAttributeElement>;

            if (attrList == null)
            {
                attrList = new List<IAttributeElement>();
                elementCache[attrFullName] = attrList;
            }

            // Duplicates are not filtered, so adding the same attribute twice lists it twice.
            attrList.Add(attribute);
        }

        internal static bool HasInFileCache(IAttributeElement element, string attributeName)
        {
            if (element == null || String.IsNullOrEmpty(attributeName))
                return false;

            Hashtable fileCache = GetFileCache(element);

            if (fileCache == null)
                return false;

            return fileCache[attributeName] != null;
        }

        internal static void AddToFileCache(IAttributeElement element, string attributeName)
        {
            if (element == null || String.IsNullOrEmpty(attributeName))
                return;

            Hashtable fileCache = GetFileCache(element);

            if (fileCache == null)
                return;

            // Only the key's presence matters, since HasInFileCache tests for a non-null value.
            fileCache[attributeName] = true;
        }

        public static void ClearCache()
        {
            _ElementAttributesCache.Clear();
            _FilesAttributesCache.Clear();
        }

        public static void ClearFileCache(string fileName)
        {
            // Storing null instead of removing works because lookups use "as Hashtable". The next
            // access builds a fresh cache for the file.
            _FilesAttributesCache[fileName] = null;
        }

        public static void RenameFile(string oldName, string newName)
        {
            // Cached file can be slightly out of sync with reality.
            // That's OK since attributes are drivven by the class declarations 
            // and we don't care about stale entries.

            Hashtable targetFileCache = GetFileCache(oldName);

            if (targetFileCache == null)
                return;

            // Any cache already held under newName is replaced by the one moved from oldName.
            _FilesAttributesCache[oldName] = null;
            _FilesAttributesCache[newName] = targetFileCache;
        }
    }

    /// <summary>
    /// Provides data for the CanExecute event.
    /// </summary>
    public class CanExecuteEventArgs : EventArgs
    {        
        const string STR_DllExtension = ".dll";
        string _FrameworkPath;
        ProjectElement _ProjectElement;

        internal CanExecuteEventArgs(string frameWorkPath, ProjectElement projectElement)
            : base()
        {
            _FrameworkPath = frameWorkPath;
            _ProjectElement = projectElement;
        }

        /// <summary>Tests for the presence of assemblies in the target framework.
        /// </summary>
        /// <param name="assemblies">List of the assemblies.</param>
        /// <returns>True if they are installed and of the valid version; false otherwise.</returns>
        public bool CheckFrameworkAssemblies(params string[] assemblies)
        {
            // The null literal binds to the Version overload. A null version skips the version
            // check, so only presence is tested.
            return CheckFrameworkAssemblies(null, assemblies);
        }

        /// <summary>Tests for the presence of assemblies in the target framework.
        /// </summary>
        /// <param name="major">The Framework Major version number.</param>
        /// <param name="minor">The Framework Minor version number.</param>
        /// <param name="assemblies">List of the assemblies.</param>
        /// <returns>True if they are installed and of the valid version; false otherwise.</returns>
        public bool CheckFrameworkAssemblies(int major, int minor, params string[] assemblies)
        {
            return CheckFrameworkAssemblies(major, minor, false, assemblies);
        }

        /// <summary>Tests for the presence of assemblies in the target framework.
        /// </summary>
        /// <param name="major">The Framework Major version number.</param>
        /// <param name="minor">The Framework Minor version number.</param>
        /// <param name="canBeHighter">If True, higher Framework Major and Minor version numbers are accepted too.</param>
        /// <param name="assemblies">List of the assemblies.</param>
        /// <returns>True if they are installed and of the valid version; false otherwise.</returns>
        public bool CheckFrameworkAssemblies(int major, int minor, bool canBeHighter, params string[] assemblies)
        {
            // Version throws ArgumentOutOfRangeException for a negative major or minor.
            Version ver = new Version(major, minor);
            return CheckFrameworkAssemblies(ver, canBeHighter, assemblies);
        }

        /// <summary>Tests for the presence of assemblies in the target framework.
        /// </summary>
        /// <param name="frameworkVersion">The Framework version (could be null).</param>
        /// <param name="assemblies">List of the assemblies.</param>
        /// <returns>True if they are installed and of the valid version; false otherwise.</returns>
        public bool CheckFrameworkAssemblies(Version frameworkVersion, params string[] assemblies)
        {
            return CheckFrameworkAssemblies(frameworkVersion, false, assemblies);
        }

        /// <summary>Tests for the presence of assemblies in the target framework.
        /// </summary>
        /// <param name="frameworkVersion">The Framework version (could be null).</param>
        /// <param name="canBeHighter">If True, higher Framework versions are accepted too.</param>
        /// <param name="assemblies">List of the assemblies.</param>
        /// <returns>True if they are installed and of the valid version; false otherwise.</returns>
        public bool CheckFrameworkAssemblies(Version frameworkVersion, bool canBeHighter, params string[] assemblies)
        {
            // A null or empty list returns false rather than a vacuous true.
            if (String.IsNullOrEmpty(FrameworkPath) || assemblies == null || assemblies.Length == 0)
                return false;

            if (!Directory.Exists(FrameworkPath))
                return false;
           
            try
            {                
                foreach (string assembly in assemblies)
                {
                    string extension = Path.GetExtension(assembly);
                    string assemblyFile = String.Empty;

                    // The comparison is case-sensitive. "System.Core" has the extension ".Core",
                    // so both it and "System.Core.dll" look for "System.Core.dll", but
                    // "System.Core.DLL" looks for "System.Core.DLL.dll".
                    if (String.Compare(extension, STR_DllExtension) == 0)
                        assemblyFile = assembly;
                    else
                        assemblyFile = assembly + STR_DllExtension;

                    // The name is used as a search pattern, so wildcards are allowed, and every
                    // matching file must pass the version check.
                    string[] fileNames = Directory.GetFiles(FrameworkPath, assemblyFile);

                    if (fileNames == null || fileNames.Length == 0)
                        return false;                    

                    if (frameworkVersion != null)
                    {
                        foreach (string fileName in fileNames)
                        {
                            System.Reflection.AssemblyName currAssemblyName = System.Reflection.AssemblyName.GetAssemblyName(fileName);
                            // Build and revision are ignored. Example: for 3.5, exact mode accepts
                            // any 3.5.x.x and rejects 4.0. With canBeHighter it accepts 3.5, 3.6
                            // and 4.0 and rejects 3.0.
                            if (!canBeHighter)
                            {
                                if (currAssemblyName.Version.Major == frameworkVersion.Major && currAssemblyName.Version.Minor == frameworkVersion.Minor)
                                    continue;
                                else
                                    return false;
                            }
                            else
                            {
                                bool bIsGreater = currAssemblyName.Version.Major > frameworkVersion.Major
                                    || (currAssemblyName.Version.Major == frameworkVersion.Major && currAssemblyName.Version.Minor >= frameworkVersion.Minor);

                                if (!bIsGreater)
                                    return false;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.SendExceptionSync(e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets or sets the path to the framework with which this project is compatible.
        /// </summary>
        public string FrameworkPath
        {
            // Handlers may change the path before calling CheckFrameworkAssemblies, which reads it
            // through this property.
            get { return _FrameworkPath; }
            set { _FrameworkPath = value; }
        }

        public ProjectElement Project
        {
            get { return _ProjectElement; }
        }
    }
}
