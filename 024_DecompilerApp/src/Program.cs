/*
 * Starts a WPF desktop application as a single instance. The arguments go to an existing remote
 * object when one accepts them; otherwise this process registers its own remote object, prepares
 * services and themes, and runs App. An AssemblyResolve handler, attached for the whole run,
 * probes a fixed list of folders for missing DLLs. Those folders are relative to the executable or
 * come from environment variables. MainWindow answers the embedded control's service requests with
 * options storage built on first use and an XML documentation service imported through MEF, and it
 * shuts the application down when it closes.
 */
using DevExpress.CodeRush.Decompiler.ViewModel;
using DevExpress.CodeRush.Platform.Options;
using DevExpress.CodeRush.VisualStudio.Services;
using DevExpress.CodeRush.Wpf;
using DevExpress.Xpf.Core;
using Microsoft.CodeAnalysis;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.ComponentModel.Composition;
using System.Reflection;
using DevExpress.CodeRush.Platform.Diagnostics;

namespace DecompilerApp {
    class Program {
        [STAThread]
        public static void Main(string[] strArgs) {
            try {
                // Attached before anything else runs so that the types used below can already be
                // resolved from the probed folders. The finally block removes it once the app
                // exits.
                AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
                RunAppWithRemoteArgs(strArgs);
            } finally {
                AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve;
            }
        }
        static void RunAppWithRemoteArgs(string[] strArgs) { 
            try {
                // If an existing remote object accepts the arguments, this process returns at
                // once. Only a RemotingException leads to starting the UI here.
                ArgsRemoteObject.GetRemoteObject().Args = strArgs;
            } catch(System.Runtime.Remoting.RemotingException) {
                try {
                    ArgsRemoteObject.CreateRemoteObject().Args = strArgs;
                    ImportServices();
                    App app = new App();
                    // Themes are registered before InitializeComponent loads the application's
                    // markup.
                    RegisterThemes();
                    app.InitializeComponent();
                    app.Run();
                } catch(Exception e) {
                    UnhandledExceptionForm.ShowException(e);
                }
            } finally {
                // Runs on both paths: after app.Run returns, or after the arguments have been
                // forwarded.
                ArgsRemoteObject.CloseChannel();
            }
        }
        protected static void RegisterThemes() {
            RegisterThemeCore("VS2017Blue");
            RegisterThemeCore("VS2017Dark");
            RegisterThemeCore("VS2017Light");
        }
        protected static void RegisterThemeCore(string themeName) {
            // For "VS2017Dark" this gives DevExpress.Xpf.Themes.VS2017Dark.v15.3, the assembly the
            // theme is loaded from.
            var assemblyName = $"DevExpress.Xpf.Themes.{themeName}.v15.3";
            Theme.RegisterTheme(new Theme(themeName, assemblyName, "Standard Themes", null, null) { AssemblyName = assemblyName });
        }
        private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args) {
            // Requests for satellite .resources assemblies are declined without probing.
            if(args.Name.Contains(".resources"))
                return null;
            AssemblyName assemblyToResolve = new AssemblyName(args.Name);
            // Only the simple name is kept, so a request for any version or culture maps to, for
            // example, Microsoft.CodeAnalysis.dll. The first folder in order that holds the file
            // wins, and null is returned when none does.
            string assemblyFileName = string.Format("{0}.dll", assemblyToResolve.Name);
            foreach(string folder in AssemblyFolders()) {
                Assembly result;
                if(TryLoadAssembly(Path.Combine(folder, assemblyFileName), out result))
                    return result;
            }
            return null;
        }
        static IEnumerable<string> AssemblyFolders() {
            string location = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            yield return Path.GetFullPath(Path.Combine(location, @".."));
            yield return Path.GetFullPath(Path.Combine(location, @"..\..\..\Lib"));
            yield return Path.GetFullPath(Path.Combine(location, @"..\..\..\Lib\Controls"));
            yield return Path.GetFullPath(Path.Combine(location, @"..\..\..\Lib\Roslyn"));

            // When VS140COMNTOOLS is unset, the three IDE folders derived from it are skipped, but
            // the SDK path is still yielded if that variable is set.
            string roslynPath = Environment.GetEnvironmentVariable("VS140COMNTOOLS");
            string vsSDKPath = Environment.GetEnvironmentVariable("VSSDK140Install");
            if(roslynPath != null)
                yield return roslynPath;
            if(vsSDKPath != null)
                yield return vsSDKPath;
            if(roslynPath == null)
                yield break;
            yield return Path.GetFullPath(Path.Combine(roslynPath, @"..\IDE"));
            yield return Path.GetFullPath(Path.Combine(roslynPath, @"..\IDE\PrivateAssemblies"));
            yield return Path.GetFullPath(Path.Combine(roslynPath, @"..\IDE\CommonExtensions\Microsoft\Editor"));
        }
        static bool TryLoadAssembly(string filePath, out Assembly assembly) {
            assembly = null;
            if(!File.Exists(filePath))
                return false;
            // Loading is attempted only for files that exist. An exception from LoadFrom
            // propagates out of the resolve handler instead of moving on to the next folder.
            assembly = Assembly.LoadFrom(filePath);
            return assembly != null;
        }
        static Assembly GetAssembly(string name) {
            Assembly[] assemblys = AppDomain.CurrentDomain.GetAssemblies();
            foreach(Assembly each in assemblys)
                if(each.GetName().Name == name) return each;
            return AppDomain.CurrentDomain.Load(name);
        }
        static void ImportServices() {
            // Any failure here is swallowed so that startup continues. Creating the discarded
            // AdhocWorkspace makes the runtime load the workspace assemblies now, through the
            // resolver when needed.
            try {
                IconService.GlyphService = new VSGlyphService();
                var adhocWorkspace1 = new AdhocWorkspace();
            } catch { }
        }
    }
    public partial class MainWindow: DXWindow {
        [Import]
        DevExpress.CodeAnalysis.XmlDocumentation.IXmlDocumentationService XmlDocumentationService { get; set; }

        public MainWindow() {
            InitializeComponent();
            // Imports are satisfied right after the markup is built, before the handlers are
            // attached, so XmlDocumentationService is already set when the control asks for it.
            ImportServices();
            this.decompilerUIControl.RequestOptionService += DecompilerUIControl_RequestOptionService;
            this.decompilerUIControl.RequestXmlDocumentationService += DecompilerUIControl_RequestXmlDocumentationService;
            this.decompilerUIControl.Activated += DecompilerUIControl_Activated;
        }
        void DecompilerUIControl_Activated(object sender, EventArgs e) {
            Dispatcher.BeginInvoke(new Action(() => {
                this.WindowState = System.Windows.WindowState.Normal;
                this.Activate();
            }));
        }
        void RemoteObject_NewPathsReceived(object sender, IEnumerable<string> e) {
            IDecompilerViewModel model = decompilerUIControl.DataContext as IDecompilerViewModel;
            model.AssemblyLoader.Load(e);
        }
        IOptionsStorageService optionsService;
        void DecompilerUIControl_RequestOptionService(object sender, RequestOptionServiceEventArgs e) {
            // Built on the first request and reused afterwards. Options are stored through a file
            // streamer rooted at the executable's folder.
            e.OptionService = optionsService ?? (optionsService = new OptionsStorageService(new FileStorageStreamer(null, GetAppFolder())));
        }
        void DecompilerUIControl_RequestXmlDocumentationService(object sender, RequestXmlDocumentationServiceEventArgs e) {
            e.XmlDocumentationService = XmlDocumentationService;
        }
        string GetAppFolder() {
            return Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
        }
        protected override void OnClosed(EventArgs e) {
            // State is saved before the base close runs, and Shutdown then ends the whole
            // application.
            decompilerUIControl.SaveState();
            base.OnClosed(e);
            System.Windows.Application.Current.Shutdown();
        }
        void ImportServices() {
            try {
                // A catalog holding only this one type supplies the [Import] on
                // XmlDocumentationService. On failure the property stays null, and that null is
                // what the control receives.
                var typeCatalog = new TypeCatalog(new[] { typeof(DevExpress.CodeAnalysis.XmlDocumentation.XmlDocumentationService) });
                AttributedModelServices.SatisfyImportsOnce(typeCatalog.CreateCompositionService(), this);
            } catch { }
        }
    }
}
