/*
 * Answers which Visual Studio extensions are installed or enabled by going through the Visual
 * Studio extension manager service, which is reached by reflection so that no compile-time
 * reference to its assembly is needed. The VsExtensionManager property picks an assembly version
 * from the running Visual Studio, reuses or loads that assembly, queries the service by interface
 * type and GUID, and caches the wrapper. Every lookup goes through that property and treats a null
 * manager as having no extensions. Errors from the service are logged and turned into false, null
 * or empty results, and the filtered list of enabled product extensions is built once and then
 * reused.
 */
using DevExpress.CodeRush.Diagnostics.General;
using System.Collections.Generic;
using System;
using System.Security.Policy;
using System.Reflection;
using DevExpress.CodeRush.Common;
using DevExpress.ZenmeRix.Interop;

namespace DevExpress.CodeRush.VSCore {
    public class ExtensionManager : IExtensionManager {
        #region Loading routine
        /// <summary>
        /// Returns a matching assembly already loaded in the AppDomain before asking the loader to
        /// load one by display name. Assembly.Load throws when no assembly with that name and
        /// version can be found, and this method does not catch that.
        /// </summary>
        protected Assembly RequestAssembly(string name, string version) {
            Assembly result = FindLoadedAssembly(name, version);
            if (result != null)
                return result;
            return Assembly.Load(String.Format("{0}, Version={1}", name, version));
        }
        Assembly FindLoadedAssembly(string name, string version) {
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (Assembly current in assemblies) {
                AssemblyName currentName = current.GetName();
                if (String.Compare(currentName.Name, name, true) == 0 && currentName.Version.ToString() == version)
                    return current;
            }
            return null;
        }
        #endregion
        VsExtensionManagerImpl _VsExtensionManagerImpl;

        // Get this GUID from public const Guid SVsExtensionManager inside the VS SDK assembly Microsoft.VisualStudio.ExtensionManager, 
        // because ExtensionManager is a VS service, not a class.
        const string STR_SVsExtensionManagerGUID = "316F4DE6-3CA4-4f0d-B003-962D28F65238";
        /// <summary>
        /// Only a successful lookup is cached; when the type can't be found, null is returned and
        /// the whole lookup runs again on the next access.
        /// </summary>
        VsExtensionManagerImpl VsExtensionManager {
            get {
                if (_VsExtensionManagerImpl != null)
                    return _VsExtensionManagerImpl;

                Type type = null;
                string vsVersion = "10.0.0.0";
                if (Manager.IsVs11())
                    vsVersion = "11.0.0.0";
                else if (Manager.IsVs12())
                    vsVersion = "12.0.0.0";
                else if (Manager.IsVs14())
                    vsVersion = "14.0.0.0";

                Assembly assembly = RequestAssembly("Microsoft.VisualStudio.ExtensionManager", vsVersion);
                if (assembly != null)
                    type = assembly.GetType("Microsoft.VisualStudio.ExtensionManager.IVsExtensionManager");
                if (type == null) {
                    Log.SendError("Can not get VS extension manager");
                    // no extesion manager
                    return null;
                }
                object svcObject = VisualStudioServices.Query(type, new Guid(STR_SVsExtensionManagerGUID));
                _VsExtensionManagerImpl = new VsExtensionManagerImpl(svcObject);
                return _VsExtensionManagerImpl;
            }
        }
        /// <summary>
        /// Returns null both when the manager is unavailable and when the service call throws, so
        /// callers can't tell a missing extension from a failed query.
        /// </summary>
        VsInstalledExtension GetInstalledExtensionById(string identifier) {
            try {
                if (VsExtensionManager == null)
                    return null;
                VsInstalledExtension ext = VsExtensionManager.GetInstalledExtension(identifier);
                return ext;
            } catch (Exception ex) {
                Log.SendException(ex);
                return null;
            }
        }
        /// <summary>
        /// Entries missing an identifier, author or name are skipped, and a match needs all three
        /// to equal the arguments ignoring case. A null list, which InstalledExtensions and
        /// EnabledExtensions return after an exception, counts as no match.
        /// </summary>
        bool ListContains(IEnumerable<VsInstalledExtension> list, string name, string identifier, string author) {
            if (list == null)
                return false;
            foreach (VsInstalledExtension extension in list) {
                string id = extension.Identifier;
                string auth = extension.Author;
                string ext_name = extension.Name;
                if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(auth) || string.IsNullOrEmpty(ext_name))
                    continue;
                if (id.Equals(identifier , System.StringComparison.OrdinalIgnoreCase) && auth.Equals(author, System.StringComparison.OrdinalIgnoreCase) && ext_name.Equals(name, System.StringComparison.OrdinalIgnoreCase)) 
                    return true;
            }
            return false;
        }
        List<VsInstalledExtension> _ZenmeRixEnabledExtensions;

        /// <summary>
        /// Copies the service's result into a new list on every read, returning an empty list when
        /// the manager is unavailable and null when the service throws.
        /// </summary>
        List<VsInstalledExtension> InstalledExtensions
        {
            get
            {
                try {
                    if (VsExtensionManager == null)
                        return new List<VsInstalledExtension>();
                    IEnumerable<VsInstalledExtension> list = VsExtensionManager.GetInstalledExtensions();
                    List<VsInstalledExtension> result = new List<VsInstalledExtension>(list);
                    return result;
                } catch (Exception ex) {
                    Log.SendException(ex);
                    return null;
                }
            }
        }
        /// <summary>
        /// Follows the same contract as InstalledExtensions but over enabled extensions, and
        /// because it is public, outside callers must handle the null it returns after an
        /// exception.
        /// </summary>
        public IEnumerable<VsInstalledExtension> EnabledExtensions
        {
            get
            {
                try {
                    if (VsExtensionManager == null)
                        return new List<VsInstalledExtension>();
                    IEnumerable<VsInstalledExtension> list = VsExtensionManager.GetEnabledExtensions();
                    List<VsInstalledExtension> result = new List<VsInstalledExtension>(list);
                    return result;
                } catch (Exception ex) {
                    Log.SendException(ex);
                    return null;
                }
            }
        }
        /// <summary>
        /// Accepts only extensions whose identifier starts with the fixed prefix ignoring case,
        /// whose author equals the fixed string case-sensitively, and whose name is in
        /// Common.PathConstants.ProductsNames.
        /// </summary>
        bool IsRightHeader(VsInstalledExtension extension) {
            string id = extension.Identifier;
            string auth = extension.Author;
            if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(auth) || string.IsNullOrEmpty(extension.Name))
                return false;
            return id.StartsWith("DevExpress", System.StringComparison.OrdinalIgnoreCase) && auth == "DevExpress" && Common.PathConstants.ProductsNames.Contains(extension.Name);
        }
        #region VsixPluginExtensionService Members

        public IVsixPluginExtensionService GetVsixPluginExtensionService() {
            return Manager.VsixPluginExtensionService;
        }

        #endregion

        #region IExtensionManager Members
        public bool IsExtensionInstalled(string name, string identifier, string author) {
            if (string.IsNullOrEmpty(identifier) || string.IsNullOrEmpty(author) || string.IsNullOrEmpty(name))
                return false;
            return ListContains(InstalledExtensions, name, identifier, author);
        }
        public bool IsExtensionEnabled(string name, string identifier, string author) {
            if (string.IsNullOrEmpty(identifier) || string.IsNullOrEmpty(author) || string.IsNullOrEmpty(name))
                return false;
            return ListContains(EnabledExtensions, name, identifier, author);
        }
        /// <summary>
        /// Any installed extension with this identifier counts, whatever its state.
        /// </summary>
        public bool IsExtensionInstalled(string identifier) {
            if (string.IsNullOrEmpty(identifier))
                return false;
            VsInstalledExtension extension = GetInstalledExtensionById(identifier);
            return extension != null;
        }
        public bool IsExtensionEnabled(string identifier) {
            if (string.IsNullOrEmpty(identifier))
                return false;
            VsInstalledExtension extension = GetInstalledExtensionById(identifier);
            // The extension must be installed and must also report the Enabled state.
            return extension != null && extension.State == VsInstalledExtensionState.Enabled;
        }


        /// <summary>
        /// Returns the first enabled extension whose name equals product exactly and
        /// case-sensitively, or null when none matches or the list couldn't be read.
        /// </summary>
        public VsInstalledExtension GetExtension(string product) {
            IEnumerable<VsInstalledExtension> enabled = EnabledExtensions;
            if (enabled == null)
                return null;
            foreach (var ext in enabled) {
                if (ext.Name == product)
                    return ext;
            }
            return null;
        }

        public IEnumerable<VsInstalledExtension> GetZenmeRixEnabledExtensions() {
            // The list is assigned before the service is queried, so the first result becomes
            // permanent. If the manager is unavailable or an exception occurs, the empty or partly
            // filled list is returned on every later call without asking the service again.
            if (_ZenmeRixEnabledExtensions == null) {
                _ZenmeRixEnabledExtensions = new List<VsInstalledExtension>();
                try {
                    if (VsExtensionManager == null)
                        return _ZenmeRixEnabledExtensions;
                    IEnumerable<VsInstalledExtension> list = VsExtensionManager.GetEnabledExtensions();
                    foreach(var extension in list) {
                        if (IsRightHeader(extension))
                            _ZenmeRixEnabledExtensions.Add(extension);
                    }
                } catch (Exception ex) {
                    Log.SendException(ex);
                }
            }
            return _ZenmeRixEnabledExtensions;
        }
        #endregion
    }
}
