/*
 * Creates a service factory by type name. The type comes from an assembly that is either already
 * loaded in the current AppDomain or found as "<name>.dll" beside the executing assembly.
 * GetOrLoadAssembly prefers the loaded copy, so the same assembly is not loaded again from disk.
 * LoadServiceFactory then instantiates the type through its parameterless constructor and casts
 * the result to the requested factory type.
 */
using System;
using System.Reflection;
using System.IO;

namespace DevExpress.Notifications
{
    public class ServiceFactoryLoader
    {
        string GetAssemblyPath(string assemblyName)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            string codeBase = assembly.Location;
            string appDirectory = Path.GetDirectoryName(codeBase);
            // The ".dll" extension is appended here, so assemblyName must be the bare simple name.
            return Path.Combine(appDirectory, assemblyName + ".dll");
        }

        Assembly LoadAssembly(string assemblyName)
        {
            string fileName = GetAssemblyPath(assemblyName);
            if (!File.Exists(fileName))
                return null;
            return Assembly.LoadFrom(fileName);
        }

        Assembly GetLoadedAssembly(string assemblyName)
        {
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (Assembly assembly in assemblies)
            {
                // An exact, case-sensitive match on the simple name; the first loaded match wins.
                if(assembly.GetName().Name == assemblyName)
                    return assembly;
            }
            return null;
        }

        Assembly GetOrLoadAssembly(string assemblyName)
        {
            if (string.IsNullOrEmpty(assemblyName))
                return null;
            Assembly result = GetLoadedAssembly(assemblyName);
            if (result != null)
                return result;
            return LoadAssembly(assemblyName);
        }

        public TServiceFactory LoadServiceFactory<TServiceFactory>(string assemblyName, string typeName) where TServiceFactory : class
        {
            Assembly assembly = GetOrLoadAssembly(assemblyName);
            if (assembly == null)
                return null;
            Type t = assembly.GetType(typeName);
            // "as" gives null when the created type does not implement TServiceFactory.
            return Activator.CreateInstance(t) as TServiceFactory;
        }
    }
}
