/*
 * Limits which assemblies the base resolver may load from its folder. Only names that begin with
 * "DevExpress." and also start with one of the listed control or component prefixes qualify.
 */
using DevExpress.CodeRush.Platform;
using System.Collections.Generic;

namespace DevExpress.CodeRush.Package {
    class PackageAssemblyResolver : BaseAssemblyResolver {
        List<string> controlsAssemblies = new List<string>() { "DevExpress.Data", "DevExpress.Printing", "DevExpress.Xpf.Core", "DevExpress.Xpf", "DevExpress.Mvvm", "DevExpress.SpellChecker" };
        List<string> componentsAssemblies = new List<string>() { "DevExpress.CodeAnalysis", "DevExpress.CodeRush" };
        public PackageAssemblyResolver(string folder) : base(folder) { }
        protected override bool CanResolveAssembly(string assemblyName) {
            return IsComponentsAssembly(assemblyName);
        }
        public bool IsComponentsAssembly(string assemblyName) {
            // Matching is by plain prefix. For example, "DevExpress.Xpf.Grid" passes through
            // "DevExpress.Xpf", while "DevExpress.Utils" passes neither list and returns false.
            if (!assemblyName.StartsWith("DevExpress."))
                return false;
            foreach (string controlsAssembly in controlsAssemblies)
                if (assemblyName.StartsWith(controlsAssembly))
                    return true;
            foreach (string componentsAssembly in componentsAssemblies)
                if (assemblyName.StartsWith(componentsAssembly))
                    return true;
            return false;
        }
  }
}
