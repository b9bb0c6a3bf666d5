using System;
using System.Collections.Generic;
using System.Reflection;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// Knows the assemblies behind AssemblyServices: the core's own assembly, the loaded assemblies
    /// of the loader's system and plug-in folders, and the assemblies plug-ins register themselves.
    /// </summary>
    internal static class AssemblyManager
    {
        static readonly List<ZenmeRixAssembly> _Registered = new List<ZenmeRixAssembly>();
        static string _RawAssemblyDirectory;

        /// <summary>
        /// The folder of the plug-in the loader last loaded from its bytes: such an assembly has no
        /// location, so the assemblies it references are resolved from this folder.
        /// </summary>
        public static string RawAssemblyDirectory
        {
            get { return _RawAssemblyDirectory; }
            set
            {
                if (_RawAssemblyDirectory == null && value != null)
                    AppDomain.CurrentDomain.AssemblyResolve += ResolveFromRawAssemblyDirectory;
                _RawAssemblyDirectory = value;
            }
        }

        static Assembly ResolveFromRawAssemblyDirectory(object sender, ResolveEventArgs args)
        {
            string directory = _RawAssemblyDirectory;
            if (string.IsNullOrEmpty(directory))
                return null;
            string path = System.IO.Path.Combine(directory, new AssemblyName(args.Name).Name + ".dll");
            return System.IO.File.Exists(path) ? Assembly.LoadFrom(path) : null;
        }

        public static void RegisterAssembly(Assembly assembly)
        {
            if (assembly == null)
                throw new ArgumentNullException("assembly");
            lock (_Registered)
            {
                foreach (ZenmeRixAssembly known in _Registered)
                    if (known.Assembly == assembly)
                        return;
                _Registered.Add(new ZenmeRixAssembly(assembly, ZenmeRixAssemblyType.PlugIn));
            }
        }

        static bool _NativeExceptionFilterEnabled;

        /// <summary>
        /// Logs, at once, an exception that no one handles when it was thrown in one of the
        /// registered assemblies, before the process goes down.
        /// </summary>
        public static void EnableNativeExceptionFilter()
        {
            if (_NativeExceptionFilterEnabled)
                return;
            _NativeExceptionFilterEnabled = true;
            AppDomain.CurrentDomain.UnhandledException += LogUnhandledException;
        }

        static void LogUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Exception exception = e.ExceptionObject as Exception;
            if (exception == null || exception.TargetSite == null)
                return;
            Assembly thrownIn = exception.TargetSite.Module.Assembly;
            lock (_Registered)
                foreach (ZenmeRixAssembly registered in _Registered)
                    if (registered.Assembly == thrownIn)
                    {
                        DevExpress.CodeRush.Diagnostics.Core.Log.SendExceptionSync(exception);
                        return;
                    }
        }

        public static ZenmeRixAssembly[] CoreAssemblies()
        {
            return new ZenmeRixAssembly[] { new ZenmeRixAssembly(typeof(AssemblyManager).Assembly, ZenmeRixAssemblyType.DevExpress) };
        }

        public static ZenmeRixAssembly[] SystemPlugInAssemblies()
        {
            List<ZenmeRixAssembly> result = new List<ZenmeRixAssembly>();
            ILoaderEngine loader = CodeRush.LoaderEngine;
            if (loader != null)
            {
                AddLoaded(result, loader.SystemPlugIns, ZenmeRixAssemblyType.DevExpress);
                AddLoaded(result, loader.CommunitySystemAssemblies, ZenmeRixAssemblyType.DevExpress);
            }
            return result.ToArray();
        }

        public static ZenmeRixAssembly[] PlugInAssemblies()
        {
            List<ZenmeRixAssembly> result = new List<ZenmeRixAssembly>();
            ILoaderEngine loader = CodeRush.LoaderEngine;
            if (loader != null)
            {
                AddLoaded(result, loader.PlugIns, ZenmeRixAssemblyType.PlugIn);
                AddLoaded(result, loader.CommunityPlugIns, ZenmeRixAssemblyType.PlugIn);
            }
            lock (_Registered)
                foreach (ZenmeRixAssembly registered in _Registered)
                    if (!Contains(result, registered.Assembly))
                        result.Add(registered);
            return result.ToArray();
        }

        public static ZenmeRixAssembly[] GetAssemblies(ZenmeRixAssemblyType assemblyType)
        {
            List<ZenmeRixAssembly> result = new List<ZenmeRixAssembly>();
            foreach (ZenmeRixAssembly assembly in AllAssemblies())
                if (assembly.AssemblyType == assemblyType)
                    result.Add(assembly);
            return result.ToArray();
        }

#pragma warning disable 612, 618
        public static ZenmeRixAssembly[] GetAssemblies(CodeRushAssemblyType assemblyType)
        {
            return GetAssemblies((ZenmeRixAssemblyType)Enum.Parse(typeof(ZenmeRixAssemblyType), assemblyType.ToString()));
        }
#pragma warning restore 612, 618

        /// <summary>
        /// Finds an assembly by its simple name, ignoring case; null when none has it.
        /// </summary>
        public static ZenmeRixAssembly GetAssembly(string name)
        {
            foreach (ZenmeRixAssembly assembly in AllAssemblies())
                if (string.Equals(assembly.Name, name, StringComparison.OrdinalIgnoreCase))
                    return assembly;
            return null;
        }

        static List<ZenmeRixAssembly> AllAssemblies()
        {
            List<ZenmeRixAssembly> all = new List<ZenmeRixAssembly>(CoreAssemblies());
            all.AddRange(SystemPlugInAssemblies());
            all.AddRange(PlugInAssemblies());
            return all;
        }

        /// <summary>
        /// The loaded assemblies of one loader list; a plug-in assembly that declares its own kind
        /// keeps it, the others get the list's kind.
        /// </summary>
        static void AddLoaded(List<ZenmeRixAssembly> result, IPlugInAssemblyCollection assemblies, ZenmeRixAssemblyType listType)
        {
            if (assemblies == null)
                return;
            foreach (IPlugInAssembly plugInAssembly in assemblies)
            {
                if (plugInAssembly == null || !plugInAssembly.Loaded || plugInAssembly.Assembly == null || Contains(result, plugInAssembly.Assembly))
                    continue;
                ZenmeRixAssemblyType type = plugInAssembly.AssemblyType;
                if (type == ZenmeRixAssemblyType.None || type == ZenmeRixAssemblyType.DotNet)
                    type = listType;
                result.Add(new ZenmeRixAssembly(plugInAssembly.Assembly, type));
            }
        }

        static bool Contains(List<ZenmeRixAssembly> list, Assembly assembly)
        {
            foreach (ZenmeRixAssembly known in list)
                if (known.Assembly == assembly)
                    return true;
            return false;
        }
    }
}
