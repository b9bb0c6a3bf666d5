/*
 * Creates a child AppDomain whose base directory is the folder of the first registered assembly.
 * While it runs, it answers failed assembly loads in the current domain from the registered list,
 * matched by simple name and ignoring case. Callers run Start, then CreateInstanceAndUnwrap to get
 * an object that lives in the child domain, then Stop. Stop detaches the resolve handler, unloads
 * the domain and forgets the assemblies. Before Start or after Stop, CreateInstanceAndUnwrap gives
 * null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
namespace DevExpress.Notifications {
    public class AppDomainHelper {
        List<Assembly> assemblyList;
        AppDomain appDomain;
        public AppDomainHelper() {
            assemblyList = new List<Assembly>();
        }
        bool CheckAssemblyName(Assembly assembly, string name) {
            AssemblyName assemblyName1 = assembly.GetName();
            AssemblyName assemblyName2 = new AssemblyName(name);
            return string.Compare(assemblyName1.Name, assemblyName2.Name, true) == 0;
        }
        Assembly ehAssemblyResolve(object sender, ResolveEventArgs args) {
            return FindRegisteredAssembly(args.Name);
        }
        /// <summary>
        /// The first match in registration order wins; null leaves the runtime's normal load
        /// failure in place.
        /// </summary>
        Assembly FindRegisteredAssembly(string fullName) {
            foreach(Assembly assembly in assemblyList) {
                if(CheckAssemblyName(assembly, fullName))
                    return assembly;
            }
            return null;
        }
        void RegisterAssemblies(IEnumerable<Assembly> assemblies) {
            foreach(Assembly assembly in assemblies) {
                // An ApplicationBase set before Start is kept; otherwise the first assembly in the
                // sequence sets it.
                if(string.IsNullOrEmpty(ApplicationBase))
                    ApplicationBase = Path.GetDirectoryName(assembly.Location);
                assemblyList.Add(assembly);
            }
        }
        public void Start(string domainName, IEnumerable<Assembly> assemblies) {
            this.DomainName = domainName;
            RegisterAssemblies(assemblies);
            // The handler is attached to the current domain, not the child, so only load requests
            // raised in this domain are served from the list.
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(ehAssemblyResolve);

            AppDomainSetup setup = new AppDomainSetup();
            setup.ApplicationBase = this.ApplicationBase;
            appDomain = AppDomain.CreateDomain(this.DomainName, null, setup);
        }
        public void Stop() {
            // A fresh delegate still removes the earlier one, because delegates compare equal by
            // target and method.
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(ehAssemblyResolve);
            if(appDomain != null)
                AppDomain.Unload(appDomain);
            appDomain = null;
            assemblyList.Clear();
        }
        public TResult CreateInstanceAndUnwrap<TResult>() where TResult : class {
            if(appDomain == null)
                return null;
            Type type = typeof(TResult);
            Assembly assembly = type.Assembly;
            // TResult's own assembly is loaded in the child domain; "as" gives null when the
            // created object or its proxy is not a TResult.
            return appDomain.CreateInstanceAndUnwrap(assembly.FullName, type.FullName) as TResult;
        }
        public string DomainName { get; set; }
        public string ApplicationBase { get; set; }
    }
}
