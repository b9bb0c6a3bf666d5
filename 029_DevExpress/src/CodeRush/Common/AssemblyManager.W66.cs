using System;
using System.Reflection;

namespace DevExpress.CodeRush.Common
{
    /// <summary>
    /// The plug-ins' way to the core's assemblies (DevExpress.CodeRush.Core.AssemblyManager, internal to the core).
    /// </summary>
    public static class AssemblyManager
    {
        /// <summary>
        /// The assembly of a name ("Name" or a full "Name, Version=..."): one of the core's, the system plug-ins' or the
        /// plug-ins' assemblies, else one loaded in the domain; null when none has it.
        /// </summary>
        public static Assembly ResolveAssembly(string assemblyName)
        {
            if (string.IsNullOrEmpty(assemblyName))
                return null;
            string name = new AssemblyName(assemblyName).Name;
            DevExpress.CodeRush.Core.ZenmeRixAssembly known = DevExpress.CodeRush.Core.AssemblyManager.GetAssembly(name);
            if (known != null)
                return known.Assembly;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                if (string.Equals(assembly.GetName().Name, name, StringComparison.OrdinalIgnoreCase))
                    return assembly;
            return null;
        }
    }
}
