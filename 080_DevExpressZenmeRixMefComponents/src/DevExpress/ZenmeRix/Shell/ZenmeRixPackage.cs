/*
 * Hosts the package that the shell loads, which keeps the ZenmeRix add-in's environment running
 * and wires the add-in into the IDE. Start-up is staged: the constructor registers this assembly,
 * SetSite stores the service provider and registers a priority command target and a marker
 * service, and startup proper waits until OnShellPropertyChange sees the shell leave its zombie
 * state. That step starts VisualStudioServices, fetches the DTE, initializes Manager and the
 * loaded/unloaded UI contexts, and may post a load of ZenmeRix. Exec and QueryStatus route this
 * package's command group and forward other commands to the loaded core. Close tears all of this
 * down in reverse and sets the zombie flag, after which every guarded entry point returns
 * E_UNEXPECTED.
 */
using Microsoft.Win32;
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Design;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Threading;
using System.Windows.Forms;

using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Update;
using DevExpress.CodeRush.VSCore;

using DevExpress.ZenmeRix.Common;
using DevExpress.ZenmeRix.Controls.LookAndFeel;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraBars;
using DevExpress.ZenmeRix.CRRegistry;
using DevExpress.ZenmeRix.Interop;
using DevExpress.ZenmeRix.Loader;
using DevExpress.ZenmeRix.Win32;

using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

namespace DevExpress.ZenmeRix.Shell
{
    /// <summary>
    /// This is the class that implements the package exposed by this assembly.
    /// </summary>
    /// <remarks>
    /// <para>The minimum requirement for a class to be considered a valid package for Visual Studio
    /// is to implement the IVsPackage interface and register itself with the shell. This package uses
    /// the helper classes defined inside the Managed Package Framework (MPF) to do it: it derives from the 
    /// Package class that provides the implementation of the IVsPackage interface and uses the
    /// registration attributes defined in the framework to register itself and its components with the shell.
    /// These attributes tell the pkgdef creation utility what data to put into .pkgdef file.</para>
    /// </remarks>
    [MarkerService]
    [DevExpress.CodeRush.Common.ProvideTextMarker("CR - Error", "44B08A0F-A4C5-43ba-81B9-39EAC1ECB1BC")]
    [DevExpress.CodeRush.Common.ProvideTextMarker("CR - Warning", "44B08A0F-A4C5-43ba-8F39-90474DE6EFA5")]
    [DevExpress.CodeRush.Common.ProvideTextMarker("CR - Hint", "44B08A0F-A4C5-43ba-B148-EAB4B36CBC42")]
    [DevExpress.CodeRush.Common.ProvideTextMarker("CR - Design Issue (light)", "44B08A0F-A4C5-43ba-A84C-7CC8F597E15E")]
    [DevExpress.CodeRush.Common.ProvideTextMarker("CR - Design Issue (moderate)", "44B08A0F-A4C5-43ba-B75B-378EAEA4AC52")]
    [DevExpress.CodeRush.Common.ProvideTextMarker("CR - Design Issue (severe)", "44B08A0F-A4C5-43ba-8288-98B6FEB52FC6")]
    [DevExpress.CodeRush.Common.ProvideTextMarker("CR - Dead Code", "44B08A0F-A4C5-43ba-BF7C-FD0DC4F82247")]
    [DevExpress.CodeRush.Common.ProvideTextMarker("CR - Duplicate Code", "0CA33EA0-A6D2-46ce-B67E-21EFEDBB9B13")]
    [ProvideBindingPath(SubPath = "Install")]
    [ProvideBindingPath(SubPath = "Controls")]
    // This attribute is used to register the information needed to show this package
    // in the Help/About dialog of Visual Studio.
    [InstalledProductRegistration("#110", "#112", "16.1.12.0", IconResourceID = 400)]
    // This attributes tells the registration utility (regpkg.exe) that this class needs
    // to be registered as package.
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [ProvideMenuResource("Menus.ctmenu", 2)]
    [ProvideToolboxItems(14)]
    // Package GUID.
    [Guid("BD359A86-BF88-4c4e-A7D2-6CDDA36C3B79")]
    // AutoLoad on UICONTEXT EmptySolution
    [ProvideAutoLoad("{ADFC4E65-0397-11D1-9F4E-00A0C911004F}")]
    // AutoLoad on UICONTEXT NoSolution
    [ProvideAutoLoad("{ADFC4E64-0397-11D1-9F4E-00A0C911004F}")]
    // AutoLoad on UICONTEXT SolutionExists
    [ProvideAutoLoad("{F1536EF8-92EC-443C-9ED7-FDADF150DA82}")]
    public sealed class ZenmeRixPackage : Package, IVsPackage, IVsInstalledProduct, IOleCommandTarget, IVsSelectionEvents, IVsShellPropertyEvents, IVsTextMarkerTypeProvider, Microsoft.VisualStudio.OLE.Interop.IServiceProvider
    {
        // Toolbox category name; it is also the filter string carried by the default
        // ToolboxItemFilterAttribute that GetDefaultFilter builds.
        const string STR_ZenmeRix = "ZenmeRix";
        // Toolbox category that receives the provider and extension components added by
        // LoadToolboxItems.
        const string STR_ZenmeRixExtensionsProviders = "ZenmeRix: Extensions & Providers";

        const string STR_ZenmeRixControlsWinLib = "ZenmeRix: Controls - DX WinLib";
        const string STR_ZenmeRixControlsWin = "ZenmeRix: Controls - DX Win";

        // Simple assembly names handed to GetZenmeRixType, which resolves them either as loaded or
        // as strong names built from this package assembly's identity.
        const string STR_DevExpressCodeRushCore = "DevExpress.CodeRush.Core";
        const string STR_DevExpressCodeRushPlugInCore = "DevExpress.CodeRush.PlugInCore";
        const string STR_DevExpressCodeRushUserControls = "DevExpress.CodeRush.UserControls";
        const string STR_DevExpressCodeRushExtensions = "DevExpress.CodeRush.Extensions";
        const string STR_DevExpressCodeRushLibrary = "DevExpress.CodeRush.Library";
        const string STR_DevExpressRefactorCore = "DevExpress.Refactor.Core";

        // Command IDs within Constants.CommandGroup. Exec and QueryStatus compare nCmdID and
        // prgCmds[0].cmdID against these four values; any other ID in the group is forwarded to
        // the core command handler.
        const uint cmdidLoadZenmeRix = 261;
        const uint cmdidLoadZenmeRixButton = 262;
        const uint cmdidOptionScheme = 263;
        const uint cmdidOptionSchemesList = 264;

        // Cookie returned by IProfferService.ProfferService in SetSite; Close passes it to
        // RevokeService.
        uint m_MarkerServiceCookie;
        // True only when ProfferService succeeded, so Close revokes the marker service only if it
        // was actually proffered.
        bool m_MarkerServiceRegistered;

        // Raw shell provider from SetSite, kept so OnShellPropertyChange can later pass it to
        // VisualStudioServices.Start.
        Microsoft.VisualStudio.OLE.Interop.IServiceProvider _pSP;
        // Managed wrapper over _pSP used by GetService<T>; null before SetSite and after Close, in
        // which case GetService<T> returns default(T).
        ServiceProvider _ServiceProvider;

        // DTE automation object, fetched only once the shell leaves the zombie state; until then
        // it is null, which GetTextMarkerType tolerates.
        EnvDTE.DTE _ApplicationObject;
        // Set by Close and never cleared, so after Close every guarded interface method, SetSite
        // included, rejects calls with E_UNEXPECTED.
        bool m_Zombie;
        // Cookie from AdviseSelectionEvents in OnShellPropertyChange; Close unadvises with it.
        uint m_SelectionEventsCookie;
        // Cookie for shell property advice; zeroed once advice is removed so Close does not
        // unadvise a second time.
        uint _ShellPropertyChangesEventCookie;
        // Cookie from RegisterPriorityCommandTarget in SetSite; Close unregisters with it.
        uint _RegisterPriorityCommandTargetCookie;
        // Holds boxed uint cookies for the configured auto-load UI contexts; OnCmdUIContextChanged
        // checks membership with Contains, which matches boxed uint values by value.
        ArrayList m_AutoLoadContextCookies = new ArrayList();
        // Cookie and success flag for the ZenmeRix loaded UI context; SetLoadedContext does
        // nothing unless the flag is true.
        uint m_LoadedContextCookie;
        bool m_HasLoadedContext;
        // Cookie and success flag for the ZenmeRix unloaded UI context, guarded the same way by
        // SetUnloadedContext.
        uint m_UnloadedContextCookie;
        bool m_HasUnloadedContext;

        // Default look-and-feel and bar/docking controller objects created in OnStartupComplete
        // and dropped in Close.
        DefaultLookAndFeel m_LookAndFeel;
        DefaultBarAndDockingController m_BarAndDockingController;

        /// <summary>
        /// Default constructor of the package.
        /// Inside this method you can place any initialization code that does not require 
        /// any Visual Studio service because at this point the package object is created but 
        /// not sited yet inside Visual Studio environment. The place to do all the other 
        /// initialization is the Initialize method
        /// </summary>
        public ZenmeRixPackage()
        {
            // Runs before the package is sited, so only process-wide setup that needs no shell
            // service happens here: registering this assembly, enabling the native exception
            // filter and adding the assembly folder.
            AssemblyManager.RegisterAssembly(System.Reflection.Assembly.GetExecutingAssembly());
            AssemblyManager.EnableNativeExceptionFilter();
            RegistryWrapper.AddAssemblyFolder();
        }

        private EnvDTE.DTE ApplicationObject
        {
            get { return _ApplicationObject; }
        }

        // Handlers for the four Connect lifecycle events keep the two UI contexts in step with the
        // add-in: Loading clears Unloaded, Loaded sets Loaded, Unloading clears Loaded and
        // Unloaded sets Unloaded.
        private void Connect_Loading(LoadingEventArgs ea)
        {
            SetUnloadedContext(false);
        }

        private void Connect_Loaded(LoadedEventArgs ea)
        {
            SetLoadedContext(true);
        }

        private void Connect_Unloading(UnloadingEventArgs ea)
        {
            SetLoadedContext(false);
        }

        private void Connect_Unloaded(UnloadedEventArgs ea)
        {
            SetUnloadedContext(true);
        }

        // Returns default(T) both when the package is not sited and when the service is absent; a
        // found service is cast directly to T.
        private T GetService<T>(Type type)
        {
 
            if (_ServiceProvider == null)
            {
                return default(T);
            }
            object service = _ServiceProvider.GetService(type);
            if (service == null)
            {
                return default(T);
            }
            return (T)service;
        }

        // Returns a three-way result so callers can tell a failed query from a real false; Failure
        // comes back when the shell service is missing or GetProperty returns a failing HRESULT.
        private CommandLineModeResult InCommandLineMode()
        {
            object s = VisualStudioServices.Query<SVsShell, IVsShell>();
            object ppVar;
            // The property value is unboxed as bool only after GetProperty succeeded.
            if (s == null || HResult.Failed(((IVsShell)s).GetProperty(-9022, out ppVar)))
                return CommandLineModeResult.Failure;
            else return (bool)ppVar ? CommandLineModeResult.True : CommandLineModeResult.False;
        }


        // Sets the loaded UI context active (1) or inactive (0). If the cookie was never obtained
        // this is a silent no-op; a failing HRESULT is logged as a warning and not raised.
        private void SetLoadedContext(bool active)
        {
            if (!m_HasLoadedContext)
            {
                return;
            }
            int hr = VisualStudioServices.VsShellMonitorSelection.SetCmdUIContext(m_LoadedContextCookie, active ? 1 : 0);
            if (HResult.Failed(hr))
            {
                Log.SendWarningWithStackTrace("Bad HRESULT (0x{0:x8} returned from IVsMonitorSelection.SetCmdUIContext() for UICONTEXT_ZenmeRixLoaded with value of {1}.", hr, active);
            }
        }

        // Same as SetLoadedContext but for the unloaded UI context and its own cookie and flag.
        private void SetUnloadedContext(bool active)
        {
            if (!m_HasUnloadedContext)
            {
                return;
            }
            int hr = VisualStudioServices.VsShellMonitorSelection.SetCmdUIContext(m_UnloadedContextCookie, active ? 1 : 0);
            if (HResult.Failed(hr))
            {
                Log.SendWarningWithStackTrace("Bad HRESULT (0x{0:x8} returned from IVsMonitorSelection.SetCmdUIContext() for UICONTEXT_ZenmeRixUnloaded with value of {1}.", hr, active);
            }
        }

        private string GetVersion()
        {
            Process process = System.Diagnostics.Process.GetCurrentProcess();
            if (process == null)
            {
                return string.Empty;
            }
            ProcessModule module = process.MainModule;
            if (module == null)
            {
                return string.Empty;
            }
            FileVersionInfo info = module.FileVersionInfo;
            if (info == null)
            {
                return string.Empty;
            }
            return info.ProductMajorPart + "." + info.ProductMinorPart;
        }

        private RegistryKey OpenKey(RegistryKey parentKey, string path)
        {
            if (parentKey == null)
            {
                return null;
            }
            if (path == null || path.Length == 0)
            {
                return null;
            }
            try
            {
                new RegistryPermission(RegistryPermissionAccess.Read, Path.Combine(parentKey.Name, path)).Demand();
                return parentKey.OpenSubKey(path);
            }
            catch
            {
                return null;
            }
        }

        // Auto-load contexts are ignored whenever ZenmeRixPaths reports IsFullProductsInstalled.
        private bool IsAutoLoadDisabled()
        {
            return ZenmeRixPaths.GetInstance().IsFullProductsInstalled();
        }

        // Converts each configured auto-load context string to a GUID and keeps the cookie for
        // each one the selection monitor resolves; contexts whose cookie lookup fails are skipped.
        private void LoadAutoLoadContexts()
        {
            // When auto-load is disabled the cookie list stays empty, so OnCmdUIContextChanged
            // never matches and never auto-loads.
            if (IsAutoLoadDisabled())
            {
                return;
            }
            string[] contexts = ZenmeRixPaths.GetInstance().GetAutoLoadContexts();
            if (contexts == null || contexts.Length == 0)
            {
                return;
            }
            for (int i = 0; i < contexts.Length; i++)
            {
                // A string that is not a valid GUID makes this constructor throw, which ends the
                // loop and propagates out of OnStartupComplete.
                Guid cmdUIContext = new Guid(contexts[i]);
                uint cookie;
                if (HResult.Succeeded(VisualStudioServices.VsShellMonitorSelection.GetCmdUIContextCookie(ref cmdUIContext, out cookie)))
                {
                    m_AutoLoadContextCookies.Add(cookie);
                }
            }
        }

        // Resolves a type in two steps. First it loads the assembly by its simple name and looks
        // the type up; any exception or a null type falls through. Second it builds a full
        // assembly name from this package assembly's version, culture and public key token with
        // assemblyName as the name, and calls Type.GetType with throwOnError set, so a type that
        // still cannot be found throws.
        private Type GetZenmeRixType(string typeName, string assemblyName)
        {
            #region Load from GAC if present
            // Load failures here are swallowed on purpose so the strong-name fallback below gets
            // its turn.
            try
            {
                Assembly asm = Assembly.Load(assemblyName);
                if (asm != null)
                {
                    Type type = asm.GetType(typeName);
                    if (type != null)
                    {
                        return type;
                    }
                }
            }
            catch
            {
            }
            #endregion

            // Version and culture are cloned before assignment so the target name never shares
            // mutable objects with this assembly's AssemblyName.
            AssemblyName thisAssemblyName = Assembly.GetExecutingAssembly().GetName();
            AssemblyName targetAssemblyName = new AssemblyName();
            if (thisAssemblyName.Version != null)
            {
                targetAssemblyName.Version = (System.Version)thisAssemblyName.Version.Clone();
            }
            if (thisAssemblyName.CultureInfo != null)
            {
                targetAssemblyName.CultureInfo = (System.Globalization.CultureInfo)thisAssemblyName.CultureInfo.Clone();
            }
            targetAssemblyName.SetPublicKeyToken(thisAssemblyName.GetPublicKeyToken());
            targetAssemblyName.Name = assemblyName;

            // For typeName "A.B" and assemblyName "C" this yields "A.B, C, Version=...,
            // Culture=..., PublicKeyToken=..." with the version, culture and token taken from this
            // assembly, so the target must share this assembly's identity apart from its name.
            return Type.GetType(String.Format("{0}, {1}", typeName, targetAssemblyName), true);
        }

        // Throws whatever GetZenmeRixType throws; AddToolboxItem catches it.
        private ToolboxItem GetZenmeRixToolboxItem(string typeName, string assemblyName)
        {
            return new ToolboxItem(this.GetZenmeRixType(typeName, assemblyName));
        }

        // Filter that allows the item in designers whose filter is "ZenmeRix".
        private ToolboxItemFilterAttribute GetDefaultFilter()
        {
            return new ToolboxItemFilterAttribute(STR_ZenmeRix, ToolboxItemFilterType.Allow);
        }

        // Convenience overload that applies only the default filter.
        private void AddToolboxItem(IToolboxService toolboxService, string category, string typeName, string assemblyName)
        {
            AddToolboxItem(toolboxService, category, typeName, assemblyName, new ToolboxItemFilterAttribute[] { this.GetDefaultFilter() });
        }

        // Any failure, whether resolving the type or adding it to the toolbox, is swallowed, so
        // one missing type skips just that item and the remaining items are still added.
        private void AddToolboxItem(IToolboxService toolboxService, string category, string typeName, string assemblyName, params ToolboxItemFilterAttribute[] filters)
        {
            try
            {
                ToolboxItem item = this.GetZenmeRixToolboxItem(typeName, assemblyName);
                item.Filter = filters;
                toolboxService.AddToolboxItem(item, category);
            }
            catch (Exception)
            {
            }
        }

        // Fills the toolbox with 28 components: 15 under the Extensions & Providers category and
        // 13 under the ZenmeRix category. Returns E_FAIL only when no toolbox service is
        // available; individual item failures do not change the S_OK result.
        private int LoadToolboxItems()
        {
            // Reached through ResetDefaults, so this runs when the shell asks the package to reset
            // its defaults.
            object toolboxService = VisualStudioServices.Query<IToolboxService, IToolboxService>();
            if (toolboxService == null)
            {
                return HResult.E_FAIL;
            }
            IToolboxService service = (IToolboxService)toolboxService;
            // Provider and extension types from the refactoring core, library, extensions and core
            // assemblies.
            this.AddToolboxItem(service, STR_ZenmeRixExtensionsProviders, "DevExpress.Refactor.Core.RefactoringProvider", STR_DevExpressRefactorCore);

            this.AddToolboxItem(service, STR_ZenmeRixExtensionsProviders, "DevExpress.CodeRush.Library.NavigationProvider", STR_DevExpressCodeRushLibrary);
            this.AddToolboxItem(service, STR_ZenmeRixExtensionsProviders, "DevExpress.CodeRush.Extensions.CodeMetricProvider", STR_DevExpressCodeRushExtensions);
            this.AddToolboxItem(service, STR_ZenmeRixExtensionsProviders, "DevExpress.CodeRush.Extensions.ContextProvider", STR_DevExpressCodeRushExtensions);
            this.AddToolboxItem(service, STR_ZenmeRixExtensionsProviders, "DevExpress.CodeRush.Extensions.DuplicateLineExtension", STR_DevExpressCodeRushExtensions);
            this.AddToolboxItem(service, STR_ZenmeRixExtensionsProviders, "DevExpress.CodeRush.Extensions.IntellassistExtension", STR_DevExpressCodeRushExtensions);
            this.AddToolboxItem(service, STR_ZenmeRixExtensionsProviders, "DevExpress.CodeRush.Extensions.LanguageExtension", STR_DevExpressCodeRushExtensions);
            this.AddToolboxItem(service, STR_ZenmeRixExtensionsProviders, "DevExpress.CodeRush.Extensions.SelectionInversionExtension", STR_DevExpressCodeRushExtensions);
            this.AddToolboxItem(service, STR_ZenmeRixExtensionsProviders, "DevExpress.CodeRush.Extensions.SmartPasteExtension", STR_DevExpressCodeRushExtensions);
            this.AddToolboxItem(service, STR_ZenmeRixExtensionsProviders, "DevExpress.CodeRush.Extensions.StringProvider", STR_DevExpressCodeRushExtensions);
            this.AddToolboxItem(service, STR_ZenmeRixExtensionsProviders, "DevExpress.CodeRush.Extensions.TutorialContentProvider", STR_DevExpressCodeRushExtensions);
            this.AddToolboxItem(service, STR_ZenmeRixExtensionsProviders, "DevExpress.CodeRush.Core.CodeProvider", STR_DevExpressCodeRushCore);
            this.AddToolboxItem(service, STR_ZenmeRixExtensionsProviders, "DevExpress.CodeRush.Core.IntellisenseCompletionProvider", STR_DevExpressCodeRushCore);
            this.AddToolboxItem(service, STR_ZenmeRixExtensionsProviders, "DevExpress.CodeRush.Core.IssueProvider", STR_DevExpressCodeRushCore);
            this.AddToolboxItem(service, STR_ZenmeRixExtensionsProviders, "DevExpress.CodeRush.Core.SearchProvider", STR_DevExpressCodeRushCore);

            // General components placed in the plain ZenmeRix category.
            this.AddToolboxItem(service, STR_ZenmeRix, "DevExpress.CodeRush.Core.Action", STR_DevExpressCodeRushCore);
            this.AddToolboxItem(service, STR_ZenmeRix, "DevExpress.CodeRush.PlugInCore.ActionHint", STR_DevExpressCodeRushPlugInCore);
            this.AddToolboxItem(service, STR_ZenmeRix, "DevExpress.CodeRush.PlugInCore.AnimatedArrow", STR_DevExpressCodeRushPlugInCore);
            this.AddToolboxItem(service, STR_ZenmeRix, "DevExpress.CodeRush.PlugInCore.AnimationFrame", STR_DevExpressCodeRushPlugInCore);
            this.AddToolboxItem(service, STR_ZenmeRix, "DevExpress.CodeRush.PlugInCore.BlockHighlighter", STR_DevExpressCodeRushPlugInCore);
            this.AddToolboxItem(service, STR_ZenmeRix, "DevExpress.CodeRush.Core.BigFeedback", STR_DevExpressCodeRushCore);
            this.AddToolboxItem(service, STR_ZenmeRix, "DevExpress.CodeRush.UserControls.CodeView", STR_DevExpressCodeRushUserControls);
            this.AddToolboxItem(service, STR_ZenmeRix, "DevExpress.CodeRush.UserControls.ContextPicker", STR_DevExpressCodeRushUserControls);
            // This item carries both the default Allow filter and a Prevent filter named
            // "ZenmeRixEvents", so it is kept out of designers that use that filter.
            this.AddToolboxItem(service, STR_ZenmeRix, "DevExpress.ZenmeRix.PlugInCore.ZenmeRixEvents", STR_DevExpressCodeRushPlugInCore, this.GetDefaultFilter(), new ToolboxItemFilterAttribute("ZenmeRixEvents", ToolboxItemFilterType.Prevent));
            this.AddToolboxItem(service, STR_ZenmeRix, "DevExpress.CodeRush.PlugInCore.LocatorBeacon", STR_DevExpressCodeRushPlugInCore);
            this.AddToolboxItem(service, STR_ZenmeRix, "DevExpress.CodeRush.Core.ShortcutsHint", STR_DevExpressCodeRushCore);
            this.AddToolboxItem(service, STR_ZenmeRix, "DevExpress.CodeRush.PlugInCore.SourceRangeHighlight", STR_DevExpressCodeRushPlugInCore);
            this.AddToolboxItem(service, STR_ZenmeRix, "DevExpress.CodeRush.Core.TextCommand", STR_DevExpressCodeRushCore);
            return HResult.S_OK;
        }

        private void AddControlsToToolbox(IToolboxService toolboxService)
        {
            string controlsPath = ZenmeRixPaths.GetInstance().GetPath(STR_ZenmeRix, PathType.Controls);
            if (string.IsNullOrEmpty(controlsPath))
                return;
            DirectoryInfo dirInfo = new DirectoryInfo(controlsPath);
            if (!dirInfo.Exists)
                return;
            foreach (FileInfo fileInfo in dirInfo.GetFiles("DevExpress.ZenmeRix.Controls*.dll"))
                this.AddControlsToToolboxFromFile(toolboxService, fileInfo.FullName);
        }

        private bool IsToolboxItem(Type type)
        {
            if (type == null)
                return false;
            object[] attributes = type.GetCustomAttributes(true);
            foreach (object attribute in attributes)
            {
                ToolboxItemAttribute toolboxItemAttribute = attribute as ToolboxItemAttribute;
                if (toolboxItemAttribute != null && toolboxItemAttribute.ToolboxItemType == null)
                    return false;
            }
            return true;
        }

        private void AddControlsToToolboxFromFile(IToolboxService toolboxService, string file)
        {
            try
            {
                Type BaseType = typeof(System.Windows.Forms.Control);
                Type ComponentType = typeof(Component);
                Assembly assembly = Assembly.LoadFrom(file);
                foreach (Type type in assembly.GetTypes())
                {
                    if (BaseType.IsAssignableFrom(type) && ComponentType.IsAssignableFrom(type) && type.IsPublic && type.IsClass && !type.IsAbstract && this.IsToolboxItem(type))
                        this.AddToolboxItem(toolboxService, STR_ZenmeRixControlsWin, type.FullName, assembly.GetName().Name);
                }
            }
            catch { }
        }

        // Startup completion must run before the updater is initialized.
        private void CheckInstallUpdatesAndRun()
        {
            this.OnStartupComplete();
            UpdateManager.InitializeUpdater();
        }

        // Called once the shell is no longer a zombie and the DTE is available. Order matters:
        // Manager needs the DTE, the context cookies must exist before the Connect handlers can
        // toggle them, and the load that LoadOnStartUpIfNeeded may post comes last, after the
        // handlers are attached.
        private void OnStartupComplete()
        {
            // ApplicationObject was fetched in OnShellPropertyChange just before this call.
            Manager.Initialize(ApplicationObject);
            Manager.InitializeZenmeRixPaths();
            Guid loadedCmdContext = Constants.ZenmeRixLoadedContext;
            // A failed cookie lookup leaves the flag false, which turns SetLoadedContext into a
            // no-op instead of calling SetCmdUIContext with a bad cookie.
            m_HasLoadedContext = HResult.Succeeded(VisualStudioServices.VsShellMonitorSelection.GetCmdUIContextCookie(ref loadedCmdContext, out m_LoadedContextCookie));
            Guid unloadedCmdContext = Constants.ZenmeRixUnloadedContext;
            m_HasUnloadedContext = HResult.Succeeded(VisualStudioServices.VsShellMonitorSelection.GetCmdUIContextCookie(ref unloadedCmdContext, out m_UnloadedContextCookie));
            // Drives the unloaded context inactive and then active, so it ends active before any
            // load starts.
            SetUnloadedContext(false);
            SetUnloadedContext(true);
            // These subscriptions are removed in Close; they keep the UI contexts in step with the
            // add-in's state.
            Connect.Loading += new LoadingEventHandler(this.Connect_Loading);
            Connect.Loaded += new LoadedEventHandler(this.Connect_Loaded);
            Connect.Unloading += new UnloadingEventHandler(this.Connect_Unloading);
            Connect.Unloaded += new UnloadedEventHandler(this.Connect_Unloaded);
            // Must run before the selection-event callbacks can auto-load, since
            // OnCmdUIContextChanged matches against the cookies collected here.
            this.LoadAutoLoadContexts();

            // Sets the process-wide visual defaults for the control library: Windows XP style
            // look-and-feel, an Office XP bar paint style that ignores the default look-and-feel,
            // and super tips for the default tooltip controller.
            this.m_LookAndFeel = new DefaultLookAndFeel();
            this.m_LookAndFeel.LookAndFeel.SetWindowsXPStyle();

            this.m_BarAndDockingController = new DefaultBarAndDockingController();
            this.m_BarAndDockingController.Controller.LookAndFeel.UseDefaultLookAndFeel = false;
            this.m_BarAndDockingController.Controller.PaintStyleName = "OfficeXP";

            ToolTipController.DefaultController.ToolTipType = ToolTipType.SuperTip;

            // Startup load is decided last, after every handler and context is ready.
            this.LoadOnStartUpIfNeeded();
        }

        // Posts the load to the current synchronization context rather than loading inline, so it
        // runs after the current shell callback returns.
        private void LoadZenmeRixOnPost()
        {
            SynchronizationContext.Current.Post(
                x => ZenmeRixLoader.Load(),
                null
            );
        }

        // Load requested explicitly; the cause is passed on to the loader, Exec passing
        // CodeRushStateCause.Command.
        private void LoadZenmeRix(CodeRushStateCause cause)
        {
            ZenmeRixLoader.Load(cause);
        }

        // Load triggered by a matching auto-load UI context.
        private void LoadZenmeRixOnAutoLoadContext()
        {
            ZenmeRixLoader.AutoLoad();
        }

        // Called from Close after the zombie flag is set.
        private void UnLoadZenmeRix()
        {
            ZenmeRixLoader.Unload();
        }

        // Skips the startup load only when the shell confirms command-line mode; a Failure result
        // is treated like not in command-line mode and still allows the load.
        private void LoadOnStartUpIfNeeded()
        {
            if (InCommandLineMode() == CommandLineModeResult.True)
            {
                return;
            }

            // When LoadManually is set, ZenmeRix waits for the load command or an auto-load
            // context instead.
            if (!ZenmeRixPaths.GetInstance().LoadManually)
            {
                LoadZenmeRixOnPost();
            }
        }

        #region IVsPackage Members

        // Sites the package. The shell provider is stored and shell property advice is set up so
        // startup can wait for the zombie state to clear; the priority command target and the
        // marker service are registered here. Failures from those two are logged and do not fail
        // SetSite, which returns S_OK once past the argument and zombie checks.
        int IVsPackage.SetSite(Microsoft.VisualStudio.OLE.Interop.IServiceProvider pSP)
        {
            #region SetSite

            // A null provider is rejected before any state changes.
            if (pSP == null)
            {
                return HResult.E_INVALIDARG;
            }
            // A closed package cannot be re-sited, because m_Zombie is never reset.
            if (m_Zombie)
            {
                return HResult.E_UNEXPECTED;
            }

            // Both the raw provider and the managed wrapper are kept: the raw one for
            // VisualStudioServices.Start later, the wrapper for GetService<T>.
            _pSP = pSP;
            _ServiceProvider = new ServiceProvider(pSP);
            // If the shell service is missing, no property advice is set, OnShellPropertyChange is
            // never called, and startup never proceeds.
            IVsShell Shell = GetService<IVsShell>(typeof(SVsShell));
            if (Shell != null)
            {
                Shell.AdviseShellPropertyChanges(this, out _ShellPropertyChangesEventCookie);
            }

            // Services.SetUp must precede the two Services.GetService lookups below.
            DevExpress.CodeRush.Shell.Services.SetUp(pSP);
            IVsRegisterPriorityCommandTarget priorityCommandTargetRegistrar = DevExpress.CodeRush.Shell.Services.GetService<SVsRegisterPriorityCommandTarget, IVsRegisterPriorityCommandTarget>();
            if (priorityCommandTargetRegistrar != null)
            {
                // Registering as a priority target lets this package's Exec and QueryStatus see
                // commands before ordinary targets do.
                int hr = priorityCommandTargetRegistrar.RegisterPriorityCommandTarget(0, this, out _RegisterPriorityCommandTargetCookie);
                if (HResult.Failed(hr))
                {
                    Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8} returned from IVsRegisterPriorityCommandTarget.RegisterPriorityCommandTarget().", hr);
                }
            }
            else
            {
                Log.SendErrorWithStackTrace("Could not register priority command target - IVsRegisterPriorityCommandTarget service not found.");
            }

            // Proffers this package under the marker service ID; QueryService below answers only
            // that ID.
            IProfferService profferService = DevExpress.CodeRush.Shell.Services.GetService<SProfferService, IProfferService>();
            if (profferService != null)
            {
                Guid IID_MarkerServiceId = Constants.IID_MarkerServiceId;
                int hr = profferService.ProfferService(ref IID_MarkerServiceId, this, out this.m_MarkerServiceCookie);
                if (HResult.Failed(hr))
                {
                    Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8} returned from IProfferService.ProfferService( {1:b} ).", hr, IID_MarkerServiceId);
                }
                // Recorded from the HRESULT so Close revokes only a service that was really
                // proffered; if the proffer service is missing the flag stays false.
                this.m_MarkerServiceRegistered = HResult.Succeeded(hr);
            }

            return HResult.S_OK;

            #endregion
        }

        // Populates the toolbox when the shell asks for defaults to be reset; grfFlags is not
        // examined.
        int IVsPackage.ResetDefaults(uint grfFlags)
        {
            #region ResetDefaults

            if (this.m_Zombie)
            {
                return HResult.E_UNEXPECTED;
            }
            // Passes LoadToolboxItems' HRESULT straight back to the shell.
            return LoadToolboxItems();

            #endregion
        }

        // Tool windows are not provided; after Close the zombie check comes first.
        int IVsPackage.CreateTool(ref Guid rguidPersistenceSlot)
        {
            #region CreateTool

            if (this.m_Zombie)
            {
                return HResult.E_UNEXPECTED;
            }
            return HResult.E_NOTIMPL;

            #endregion
        }

        // Shutdown in reverse of startup: stop the updater, detach Connect handlers, drop
        // selection advice and the priority command target, release the look-and-feel objects,
        // mark the package zombie, unload ZenmeRix, shut down Manager and VisualStudioServices,
        // then drop shell property advice, the provider and DTE, revoke the marker service and
        // tear down Services.
        int IVsPackage.Close()
        {
            #region Close

            if (this.m_Zombie)
            {
                return HResult.E_UNEXPECTED;
            }

            // The updater started last in CheckInstallUpdatesAndRun and is finalized first.
            UpdateManager.FinalizeUpdater();

            // Removing the handlers first keeps the unload below from toggling UI contexts through
            // them.
            Connect.Loading -= new LoadingEventHandler(this.Connect_Loading);
            Connect.Loaded -= new LoadedEventHandler(this.Connect_Loaded);
            Connect.Unloading -= new UnloadingEventHandler(this.Connect_Unloading);
            Connect.Unloaded -= new UnloadedEventHandler(this.Connect_Unloaded);

            // Uses the cookie stored in OnShellPropertyChange.
            VisualStudioServices.VsShellMonitorSelection.UnadviseSelectionEvents(m_SelectionEventsCookie);

            // Looked up through the managed provider, which is still set at this point; it is
            // cleared further down.
            IVsRegisterPriorityCommandTarget priorityCommandTargetRegistrar = this.GetService<IVsRegisterPriorityCommandTarget>(typeof(SVsRegisterPriorityCommandTarget));
            if (priorityCommandTargetRegistrar != null)
            {
                priorityCommandTargetRegistrar.UnregisterPriorityCommandTarget(_RegisterPriorityCommandTargetCookie);
            }

            this.m_BarAndDockingController = null;
            this.m_LookAndFeel = null;

            // Set before unloading, so any command or marker request arriving during teardown gets
            // E_UNEXPECTED.
            this.m_Zombie = true;
            // Unloading runs while VisualStudioServices is still started; Stop follows right after
            // Manager.ShutDown.
            this.UnLoadZenmeRix();
            Manager.ShutDown();
            VisualStudioServices.Stop();
            // A zero cookie means the advice was already removed in OnShellPropertyChange, so
            // nothing is unadvised twice.
            if (_ShellPropertyChangesEventCookie != 0)
            {
                IVsShell shell = GetService<IVsShell>(typeof(SVsShell));
                if (shell != null)
                {
                    shell.UnadviseShellPropertyChanges(_ShellPropertyChangesEventCookie);
                }
            }
            // Clearing the provider makes any later GetService<T> return default(T).
            _ServiceProvider = null;
            _ApplicationObject = null;
            _ShellPropertyChangesEventCookie = 0;
            // Revokes only if the proffer succeeded in SetSite; the flag and cookie are cleared
            // only when the proffer service was found.
            if (this.m_MarkerServiceRegistered)
            {
                IProfferService profferService = DevExpress.CodeRush.Shell.Services.GetService<SProfferService, IProfferService>();
                if (profferService != null)
                {
                    int hr = profferService.RevokeService(this.m_MarkerServiceCookie);
                    if (HResult.Failed(hr))
                    {
                        Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8} returned from IProfferService.RevokeService().", hr);
                    }
                    this.m_MarkerServiceCookie = 0;
                    this.m_MarkerServiceRegistered = false;
                }
            }
            // Services torn down last, after the revocation that used Services.GetService.
            DevExpress.CodeRush.Shell.Services.TearDown();
            return HResult.S_OK;

            #endregion
        }

        // No automation object is exposed; ppDisp is set to null before the zombie check so the
        // out value is defined on every path.
        int IVsPackage.GetAutomationObject(string pszPropName, out object ppDisp)
        {
            #region GetAutomationObject

            ppDisp = null;
            if (this.m_Zombie)
            {
                return HResult.E_UNEXPECTED;
            }
            return HResult.E_NOTIMPL;

            #endregion
        }

        // Property pages are not provided.
        int IVsPackage.GetPropertyPage(ref Guid rguidPage, VSPROPSHEETPAGE[] ppage)
        {
            #region GetPropertyPage

            if (this.m_Zombie)
            {
                return HResult.E_UNEXPECTED;
            }
            return HResult.E_NOTIMPL;

            #endregion
        }

        // The package never blocks shutdown: pfCanClose is 1 on every path, even when E_UNEXPECTED
        // is returned after Close.
        int IVsPackage.QueryClose(out int pfCanClose)
        {
            #region QueryClose

            pfCanClose = 1;
            if (this.m_Zombie)
            {
                return HResult.E_UNEXPECTED;
            }
            return HResult.S_OK;

            #endregion
        }

        #endregion

        #region IVsInstalledProduct Members

        // Resource IDs for the splash bitmap and About box icon; both methods return 0 (S_OK).
        int IVsInstalledProduct.IdBmpSplash(out uint pIdBmp)
        {
            pIdBmp = 101;
            return 0;
        }

        int IVsInstalledProduct.IdIcoLogoForAboutbox(out uint pIdIco)
        {
            pIdIco = 102;
            return 0;
        }

        int IVsInstalledProduct.ProductID(out string pbstrPID)
        {
            pbstrPID = Assembly.GetExecutingAssembly().GetName().Version.ToString(2);
            return 0;
        }

        int IVsInstalledProduct.OfficialName(out string pbstrName)
        {
            pbstrName = "ZenmeRix for Visual Studio";
            return 0;
        }

        int IVsInstalledProduct.ProductDetails(out string pbstrProductDetails)
        {
            pbstrProductDetails = "ZenmeRix for Visual Studio";
            return 0;
        }

        #endregion

        #region IOleCommandTarget Members

        // Handles four commands in Constants.CommandGroup directly and forwards every other ID in
        // that group to the core command handler. Commands from other groups get
        // OLECMDERR_E_UNKNOWNGROUP so the shell tries other targets.
        int IOleCommandTarget.Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            #region Exec

            if (this.m_Zombie)
            {
                return HResult.E_UNEXPECTED;
            }

            // Group check first, so commands from other groups never reach the forwarding path.
            if (pguidCmdGroup != Constants.CommandGroup)
            {
                return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_UNKNOWNGROUP;
            }

            // Both the menu command and the button load ZenmeRix with CodeRushStateCause.Command,
            // whether or not it is already loaded.
            if (nCmdID == cmdidLoadZenmeRix || nCmdID == cmdidLoadZenmeRixButton)
            {
                this.LoadZenmeRix(CodeRushStateCause.Command);
                return HResult.S_OK;
            }
            // Returns the scheme names as a native VARIANT holding a string array; with no output
            // buffer the list is built and discarded and S_OK is still returned.
            if (nCmdID == cmdidOptionSchemesList)
            {
                string[] schemesList = SchemesHelper.GetSchemesList().ToArray();
                if (pvaOut != IntPtr.Zero)
                {
                    Marshal.GetNativeVariantForObject(schemesList, pvaOut);
                }
                return HResult.S_OK;
            }
            // Acts as a combo: with an output buffer it reports the current scheme name, falling
            // back to "Default" when the setting is empty; otherwise, with an input value, it
            // switches scheme and reloads options.
            if (nCmdID == cmdidOptionScheme)
            {
                if (pvaOut != IntPtr.Zero)
                {
                    string schemeName = ZenmeRixPaths.GetInstance().OptionsSchemeName;
                    if (string.IsNullOrEmpty(schemeName))
                        schemeName = "Default";
                    Marshal.GetNativeVariantForObject(schemeName, pvaOut);
                }
                else if (pvaIn != IntPtr.Zero)
                {
                    // The input variant is converted with an as-cast, so a non-string value
                    // reaches SwitchScheme as null.
                    SchemesHelper.SwitchScheme(Marshal.GetObjectForNativeVariant(pvaIn) as string);
                    ReloadOptions();
                }
                return HResult.S_OK;
            }

            // Variants are converted to managed objects so the core handler can read and replace
            // them by ref.
            object sysVar;
            object execOutput;
            bool handled = false;

            sysVar = (pvaIn == IntPtr.Zero ? null : (object)Marshal.GetObjectForNativeVariant(pvaIn));
            execOutput = (pvaOut == IntPtr.Zero ? null : (object)(pvaIn == IntPtr.Zero ? null : (object)Marshal.GetObjectForNativeVariant(pvaIn)));

            // Before the core is loaded there is no Command object, handled stays false and the
            // result is OLECMDERR_E_NOTSUPPORTED.
            if (DevExpress.CodeRush.Core.CodeRush.Command != null)
            {
                DevExpress.CodeRush.Core.CodeRush.Command.ExecuteAction(pguidCmdGroup, nCmdID, (OLECMDEXECOPT)nCmdexecopt, ref sysVar, ref execOutput, ref handled);
            }

            // Only a handled command writes its output back into pvaOut.
            if (handled)
            {
                if (pvaOut != IntPtr.Zero)
                {
                    Marshal.GetNativeVariantForObject(execOutput, pvaOut);
                }
                return HResult.S_OK;
            }
            // Tells the shell to pass unhandled commands on to the next target.
            return HResult.OLECMDERR_E_NOTSUPPORTED;

            #endregion
        }

        // Reloads all options behind a wait cursor; finally restores the previous cursor even if
        // ReloadAll throws.
        private void ReloadOptions()
        {
            Cursor currentCursor = Cursor.Current;
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                DevExpress.CodeRush.Core.CodeRush.Options.ReloadAll();
            }
            finally
            {
                Cursor.Current = currentCursor;
            }
        }

        // Answers status only for single-command queries; a query for several commands at once
        // gets OLECMDERR_E_NOTSUPPORTED.
        int IOleCommandTarget.QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText)
        {
            #region QueryStatus

            if (this.m_Zombie)
            {
                return HResult.E_UNEXPECTED;
            }

            if (pguidCmdGroup != Constants.CommandGroup)
            {
                return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_UNKNOWNGROUP;
            }

            // Just prgCmds[0] is examined.
            if (cCmds == 1)
            {
                // The scheme command is shown and enabled while ZenmeRix is loaded, and reported
                // as supported but invisible otherwise.
                if (prgCmds[0].cmdID == cmdidOptionScheme)
                {
                    if (DevExpress.CodeRush.Core.CodeRush.IsLoaded)
                        prgCmds[0].cmdf = (uint)(OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED);
                    else
                        prgCmds[0].cmdf = (uint)(OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_INVISIBLE);
                    return HResult.S_OK;

                }
                else if (prgCmds[0].cmdID == cmdidLoadZenmeRix || prgCmds[0].cmdID == cmdidLoadZenmeRixButton || prgCmds[0].cmdID == cmdidOptionSchemesList)
                {
                    // For the load commands and the schemes list, S_OK is returned without
                    // touching cmdf, so their flags stay as the caller passed them.
                    return HResult.S_OK;
                }
                else
                {
                    // Other IDs in the group go to the core handler; before the core is loaded
                    // they fall through to not supported.
                    if (DevExpress.CodeRush.Core.CodeRush.Command != null)
                    {
                        return DevExpress.CodeRush.Core.CodeRush.Command.QueryStatus(pguidCmdGroup, cCmds, prgCmds, pCmdText);
                    }
                }
            }
            // Also returned for multi-command queries and for single commands the loaded core
            // cannot answer.
            return HResult.OLECMDERR_E_NOTSUPPORTED;

            #endregion
        }

        #endregion

        #region IVsSelectionEvents Members

        // Selection changes are accepted and ignored.
        int IVsSelectionEvents.OnSelectionChanged(IVsHierarchy pHierOld, uint itemidOld, IVsMultiItemSelect pMISOld, ISelectionContainer pSCOld, IVsHierarchy pHierNew, uint itemidNew, IVsMultiItemSelect pMISNew, ISelectionContainer pSCNew)
        {
            return HResult.S_OK;
        }

        // Two independent checks run on each UI context change: an auto-load check and, when
        // loaded, a per-project context check.
        int IVsSelectionEvents.OnCmdUIContextChanged(uint dwCmdUICookie, int fActive)
        {
            #region OnCmdUIContextChanged

            // Auto-loads only when all four hold: ZenmeRix is unloaded, the context became active,
            // its cookie is one collected by LoadAutoLoadContexts, and manual loading is off.
            if (DevExpress.CodeRush.Core.CodeRush.IsUnloaded && fActive == 1 && m_AutoLoadContextCookies.Contains(dwCmdUICookie) && !ZenmeRixPaths.GetInstance().LoadManually)
            {
                Log.SendMsg(ImageTypeClass.Success, "Auto-load context activated. Loading ZenmeRix...");
                this.LoadZenmeRixOnAutoLoadContext();
            }

            // Deactivations (fActive 0) are not forwarded.
            if (DevExpress.CodeRush.Core.CodeRush.IsLoaded && fActive == 1)
                VsProjectUIContextCheck.OnCmdUIContextChanged(dwCmdUICookie);

            return HResult.S_OK;

            #endregion
        }

        // Element value changes are accepted and ignored.
        int IVsSelectionEvents.OnElementValueChanged(uint elementid, object varValueOld, object varValueNew)
        {
            return HResult.S_OK;
        }

        #endregion

        #region IVsShellPropertyEvents Members

        // Drives deferred startup. The shell raises this while advice is registered; the work runs
        // when the zombie property turns false, meaning the shell is fully up.
        int IVsShellPropertyEvents.OnShellPropertyChange(int propid, object var)
        {
            #region OnShellPropertyChange

            // Other properties, and a zombie value of true, are ignored.
            if ((int)__VSSPROPID.VSSPROPID_Zombie == propid && !(bool)var)
            {
                // VisualStudioServices must be started before its selection monitor is used on the
                // next line.
                VisualStudioServices.Start(this._pSP);
                VisualStudioServices.VsShellMonitorSelection.AdviseSelectionEvents(this, out m_SelectionEventsCookie);
                _ApplicationObject = GetService<EnvDTE.DTE>(typeof(SDTE));
                IVsShell shell = GetService<IVsShell>(typeof(SVsShell));
                if (shell != null)
                {
                    // Advice is removed after the first transition so startup runs at most once;
                    // the zeroed cookie then tells Close there is nothing left to unadvise.
                    shell.UnadviseShellPropertyChanges(_ShellPropertyChangesEventCookie);
                }
                _ShellPropertyChangesEventCookie = 0;
                // The DTE is fetched just above because OnStartupComplete hands it to
                // Manager.Initialize.
                this.CheckInstallUpdatesAndRun();
            }
            return HResult.S_OK;

            #endregion
        }

        #endregion

        #region IServiceProvider Members

        // Answers only the marker service ID proffered in SetSite; any other service GUID gets
        // E_INVALIDARG with a null pointer.
        int Microsoft.VisualStudio.OLE.Interop.IServiceProvider.QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject)
        {
            ppvObject = IntPtr.Zero;
            // ppvObject is cleared first so it is defined on every return path.
            if (guidService != Constants.IID_MarkerServiceId)
            {
                return HResult.E_INVALIDARG;
            }
            // GetIUnknownForObject adds a reference; QueryInterface adds its own for the caller.
            IntPtr unknown = Marshal.GetIUnknownForObject(this);
            try
            {
                return Marshal.QueryInterface(unknown, ref riid, out ppvObject);
            }
            finally
            {
                // Releases the temporary IUnknown reference whether or not QueryInterface
                // succeeded, leaving the caller with exactly the one reference QueryInterface
                // gave.
                Marshal.Release(unknown);
            }
        }

        #endregion

        #region IVsTextMarkerTypeProvider Members

        // Maps each known marker GUID to a new marker type object; an unknown GUID yields null and
        // E_FAIL.
        public int GetTextMarkerType(ref Guid pguidMarker, out IVsPackageDefinedTextMarkerType ppMarkerType)
        {
            // True only when the DTE is present and its Version equals VSProcesses.VS90; before
            // the DTE is fetched it is false.
            bool e9 = (this.ApplicationObject != null) && (this.ApplicationObject.Version == VSProcesses.VS90);
            if (pguidMarker == Constants.IID_OnTheFlyErrorMarkerId)
            {
                ppMarkerType = new DevExpress.CodeRush.Shell.OnTheFlyErrorMarkerType();
            }
            else if (pguidMarker == Constants.IID_OnTheFlyWarningMarkerId)
            {
                ppMarkerType = new DevExpress.CodeRush.Shell.OnTheFlyWarningMarkerType();
            }
            else if (pguidMarker == Constants.IID_OnTheFlyHintMarkerId)
            {
                ppMarkerType = new DevExpress.CodeRush.Shell.OnTheFlyHintMarkerType();
            }
            else if (pguidMarker == Constants.IID_CodeSmellLightMarkerId)
            {
                ppMarkerType = new DevExpress.CodeRush.Shell.LightCodeSmellMarkerType();
            }
            else if (pguidMarker == Constants.IID_CodeSmellModerateMarkerId)
            {
                ppMarkerType = new DevExpress.CodeRush.Shell.ModerateCodeSmellMarkerType();
            }
            else if (pguidMarker == Constants.IID_CodeSmellSevereMarkerId)
            {
                ppMarkerType = new DevExpress.CodeRush.Shell.SevereCodeSmellMarkerType();
            }
            else if (pguidMarker == Constants.IID_DeadCodeMarkerId)
            {
                DevExpress.CodeRush.Shell.DeadCodeMarkerType deadCodeMarkerType = new DevExpress.CodeRush.Shell.DeadCodeMarkerType();
                // The dead-code marker is the single type whose visibility depends on the flag
                // computed above.
                deadCodeMarkerType.IsVisible = e9;
                ppMarkerType = deadCodeMarkerType;
            }
            else if (pguidMarker == Constants.IID_DuplicateCodeMarkerId)
            {
                ppMarkerType = new DevExpress.CodeRush.Shell.DuplicateCodeSmellMarkerType();
            }
            else if (pguidMarker == Constants.IID_ToolTipHidingMarkerType)
            {
                ppMarkerType = new DevExpress.Refactor.Shell.ToolTipHidingMarkerType();
            }
            else
            {
                // The out parameter is nulled on the failure path too, as COM callers expect.
                ppMarkerType = null;
                return HResult.E_FAIL;
            }
            return HResult.S_OK;
        }

        #endregion

        // Return type of InCommandLineMode; Failure lets callers tell a failed shell query from a
        // real false.
        private enum CommandLineModeResult
        {
            True,
            False,
            Failure
        }
    }
}
