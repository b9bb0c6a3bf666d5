/*
 * Discovers and loads code issue plug-ins for the stand-alone analyzer. LoadPlugIns searches each
 * folder and all of its subfolders for *.dll files and passes each one to LoadPlugIn. LoadPlugIn
 * skips any path or file name it has already accepted, loads the assembly, rejects it if it is
 * unauthorized or restricted, and keeps it only if its assembly attributes mark it as a plug-in or
 * plug-in SDK. From each accepted assembly it takes the non-abstract IPlugIn types that carry
 * StandAloneCodeIssuesPlugInAttribute and creates one instance of each. The lists of accepted
 * paths and names are the shared state that stops reloads, and UseRawAssemblyLoad and
 * LoadDXPlugInsOnly must be set before loading starts.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;

using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Win32;

namespace DevExpress.CodeRush.StaticAnalysisTools.StandAlone {
    /// <summary>
    /// A marker that applies to classes only, at most once per class, and is not inherited, so a
    /// subclass of a marked plug-in is not picked up unless it is marked itself.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class StandAloneCodeIssuesPlugInAttribute : Attribute {
        public StandAloneCodeIssuesPlugInAttribute() { }
    }
    // This class loads plug-in assemblies into AppDomain
    public partial class CodeIssuePlugInLoader {
        /// <summary>
        /// Used with SearchOption.AllDirectories, so DLLs in nested subfolders are found too.
        /// </summary>
        const string STR_AssemblyPattern = "*.dll";
        /// <summary>
        /// Receives the load and timing messages from LoadAssembly without a null check, so it must
        /// be non-null before anything is loaded.
        /// </summary>
        CodeRush.StructuralParser.CodeAnalysis.ITaskProgress _Progress;
        /// <summary>
        /// Both lists are created lazily by the FileNames and FilePaths properties, and entries are
        /// only ever added, never removed.
        /// </summary>
        List<string> _FileNames, _FilePaths;
        public CodeIssuePlugInLoader(CodeRush.StructuralParser.CodeAnalysis.ITaskProgress progress) {
            _Progress = progress;
        }
        /// <summary>
        /// Looks only at attributes declared on the assembly itself and returns the first match, or
        /// null when either argument is null or nothing matches.
        /// </summary>
        object GetCustomAttribute(Assembly assembly, Type attributeType) {
            if(assembly == null || attributeType == null) return null;

            object[] attributes = assembly.GetCustomAttributes(attributeType, false);

            if(attributes == null || attributes.Length == 0) return null;

            return attributes[0];
        }
        object[] GetCustomAttributes(Assembly assembly, Type attributeType) {
            if(assembly == null || attributeType == null) return new object[0];

            object[] attributes = assembly.GetCustomAttributes(attributeType, false);

            if(attributes == null || attributes.Length == 0) return new object[0];

            return attributes;
        }
        /// <summary>
        /// Returns the name part only, for example "C:\p\A.dll" becomes "A.dll", and returns an
        /// empty string for null or empty input.
        /// </summary>
        string GetFileName(string path) {
            if(string.IsNullOrEmpty(path)) return string.Empty;
            return Path.GetFileName(path);
        }
        bool IsPlugIn(Assembly assembly) {
            ZenmeRixAssemblyType assemblyType = GetAssemblyType(assembly);
            return
                assemblyType == ZenmeRixAssemblyType.PlugIn ||
                assemblyType == ZenmeRixAssemblyType.PlugInSDK;
        }
        /// <summary>
        /// ZenmeRixAssemblyAttribute wins over CodeRushAssemblyAttribute when both are present; any
        /// assembly without either counts as plain .NET.
        /// </summary>
        ZenmeRixAssemblyType GetAssemblyType(Assembly assembly) {
            if(assembly == null) return ZenmeRixAssemblyType.DotNet;
            if(assembly.IsDefined(typeof(ZenmeRixAssemblyAttribute), false)) {
                ZenmeRixAssemblyAttribute attr = GetCustomAttribute(assembly, typeof(ZenmeRixAssemblyAttribute)) as ZenmeRixAssemblyAttribute;
                if(attr == null) return ZenmeRixAssemblyType.DotNet;
                return attr.Type;
            }
            if(assembly.IsDefined(typeof(CodeRushAssemblyAttribute), false)) {
                CodeRushAssemblyAttribute attr = GetCustomAttribute(assembly, typeof(CodeRushAssemblyAttribute)) as CodeRushAssemblyAttribute;
                if(attr == null) return ZenmeRixAssemblyType.DotNet;
                return attr.AssemblyType;
            }
            return ZenmeRixAssemblyType.DotNet;
        }
        /// <summary>
        /// A missing file is reported as InternalException rather than as a separate result. Every
        /// path through the try block, including rejections and exceptions, reaches the finally
        /// block, which stops the timer and reports the load and its time. loadedAssembly can still
        /// be set when the result is Unauthorized or Restricted, so callers must check the result
        /// first.
        /// </summary>
        PlugInLoadResult LoadAssembly(string path, out Assembly loadedAssembly) {
            loadedAssembly = null;
            if(string.IsNullOrEmpty(path) || !File.Exists(path)) return PlugInLoadResult.InternalException;

            HighResolutionTimer timer = new HighResolutionTimer(true);

            try {
                // The raw option reads the whole file and loads it from memory, so the loaded
                // assembly is not bound to its path the way an Assembly.LoadFrom load is.
                if(UseRawAssemblyLoad) {
                    byte[] content = File.ReadAllBytes(path);
                    loadedAssembly = Assembly.Load(content);
                } else {
                    loadedAssembly = Assembly.LoadFrom(path);
                }

                // A missing authorization attribute is treated the same as an explicit
                // Unauthorized value.
                if(LoadDXPlugInsOnly) {
                    ZenmeRixAuthorizedAssemblyAttribute assemblyAttr = GetCustomAttribute(loadedAssembly, typeof(ZenmeRixAuthorizedAssemblyAttribute)) as ZenmeRixAuthorizedAssemblyAttribute;
                    if(assemblyAttr == null || assemblyAttr.Authorization == LoadAuthorization.Unauthorized) {
                        CodeIssuesDiskLog.SendLine("Attempted to load \"{0}\" but it is not authorized.", path);
                        return PlugInLoadResult.Unauthorized;
                    }
                }

                // Checked only after authorization, so an assembly that fails both checks is
                // reported as Unauthorized.
                if(HasRestrictions(loadedAssembly)) {
                    CodeIssuesDiskLog.SendLine(string.Format("Assembly \"{0}\" has restrictions", GetFileName(path)));
                    return PlugInLoadResult.Restricted;
                }

                return PlugInLoadResult.Success;
            } catch(Exception e) {
                CodeIssuesDiskLog.SendException(e);
                return PlugInLoadResult.InternalException;
            } finally {
                timer.Stop();
                _Progress.ProgressMessage(string.Format("Assembly loaded: {0}", GetFileName(path)));
                _Progress.ProgressMessage(string.Format("Load time: {0}", timer.ToString()));
            }
        }
        /// <summary>
        /// Returns null only for a null assembly. If GetTypes throws, for example because a
        /// dependency cannot be resolved, it returns an empty list. If the filter loop throws, it
        /// returns the types collected before the failure.
        /// </summary>
        List<Type> GetCodeIssuePluginTypes(Assembly assembly) {
            if(assembly == null) return null;

            List<Type> types = new List<Type>();
            Type[] assemblyTypes;

            try {
                assemblyTypes = assembly.GetTypes();
            } catch(Exception e) {
                CodeIssuesDiskLog.SendException("Exception raised while retrieving types", e);
                return types; /* returns empty list */
            }
            try {
                for(int i = 0; i < assemblyTypes.Length; i++) {
                    Type curType = assemblyTypes[i];
                    if(IsCodeIssuePluginType(curType))
                        types.Add(curType);
                }
            } catch(Exception e) {
                CodeIssuesDiskLog.SendException("Exception raised while loading types", e);
            }
            return types;
        }
        /// <summary>
        /// Any reflection exception is logged and treated as meaning the attribute is absent.
        /// </summary>
        bool HasAttribute(Type type, Type attrType) {
            if(type == null || attrType == null) return false;

            try {
                object[] attrs = type.GetCustomAttributes(typeof(StandAloneCodeIssuesPlugInAttribute), false);
                return (attrs != null && attrs.Length != 0);
            } catch(Exception e) {
                CodeIssuesDiskLog.SendException(e);
                return false;
            }
        }
        /// <summary>
        /// Abstract types are rejected first because they cannot be instantiated later by Activate.
        /// </summary>
        bool IsCodeIssuePluginType(Type type) {
            if(type == null) return false;
            if(type.IsAbstract) return false;

            if(!ImplementsInterface(type, typeof(IPlugIn))) return false;

            return HasAttribute(type, typeof(StandAloneCodeIssuesPlugInAttribute));
        }
        bool ImplementsInterface(Type type, Type interfaceType) {
            if(type == null || interfaceType == null) return false;
            // The match is made by full name with case ignored, not by type identity, so an
            // IPlugIn interface from another loaded copy with the same name also matches.
            return type.GetInterface(interfaceType.FullName, true) != null;
        }
        List<string> FileNames {
            get {
                if(_FileNames == null)
                    _FileNames = new List<string>();

                return _FileNames;
            }
        }
        List<string> FilePaths {
            get {
                if(_FilePaths == null)
                    _FilePaths = new List<string>();

                return _FilePaths;
            }
        }
        public void LoadPlugIn(string file) {
            if(string.IsNullOrEmpty(file)) return;

            // The file name check means a second DLL with the same name in a different folder is
            // skipped, even if its contents differ.
            if(FilePaths.Contains(file) || FileNames.Contains(GetFileName(file))) return;

            Assembly assembly;
            if(LoadAssembly(file, out assembly) != DevExpress.CodeRush.Common.PlugInLoadResult.Success || assembly == null)
                return;


            if(!IsPlugIn(assembly)) return;

            // A file is recorded only after it loads and passes the plug-in check, so a rejected
            // file can be tried again on a later call.
            FilePaths.Add(file);
            FileNames.Add(GetFileName(file));

            List<Type> types = GetCodeIssuePluginTypes(assembly);
            Activate(types);
        }
        /// <summary>
        /// Each created instance is discarded immediately. A constructor that throws is logged and
        /// does not stop the remaining types.
        /// </summary>
        void Activate(List<Type> types) {
            foreach(Type type in types) {
                try {
                    Activator.CreateInstance(type);
                } catch(Exception e) {
                    CodeIssuesDiskLog.SendException(string.Format("Exception raised while registering plug-in: {0}", type.Name), e);
                }
            }
        }
        /// <summary>
        /// Read by LoadAssembly on each load, so changing it partway through a scan affects only
        /// the files loaded after the change.
        /// </summary>
        public bool UseRawAssemblyLoad { get; set; }
        public bool LoadDXPlugInsOnly { get; set; }
        /// <summary>
        /// Folders are processed in order and share the duplicate lists, so a DLL found in an
        /// earlier folder wins over one with the same name found later. A null sequence is ignored.
        /// </summary>
        public void LoadPlugIns(IEnumerable<string> folders) {
            if(folders == null) return;
            foreach(string folder in folders) {
                LoadPlugIns(folder);
            }
        }
        /// <summary>
        /// A null, empty or missing directory is logged and skipped. An exception from the file
        /// search is caught and logged, and the scan of that folder ends there.
        /// </summary>
        public void LoadPlugIns(string sourcePath) {
            try {
                if(string.IsNullOrEmpty(sourcePath) || !Directory.Exists(sourcePath)) {
                    CodeIssuesDiskLog.SendLine(string.Format("Directory: {0} doesn't exist.", sourcePath));
                    return;
                }

                string[] assemblyPaths = Directory.GetFiles(sourcePath, STR_AssemblyPattern, SearchOption.AllDirectories);
                foreach(string assemblyPath in assemblyPaths) {
                    LoadPlugIn(assemblyPath);
                }
            } catch(Exception e) {
                CodeIssuesDiskLog.SendException(string.Format("Exception occurs while loading plug-ings from {0}", sourcePath), e);
            }
        }
    }
}
