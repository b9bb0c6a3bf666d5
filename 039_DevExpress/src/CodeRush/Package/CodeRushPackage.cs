/*
 * Hosts the package inside Visual Studio as an async package that decides in its constructor, from
 * the license, trial and preview status, whether its features load. InitializeAsync starts logging
 * first. Then it either composes MEF imports and starts workspace services, or, when features are
 * off, clears key bindings and imports a fallback command chain. Either way it subscribes to shell
 * property and package-load events. When the shell reports this package loaded, OnPackageLoaded
 * starts the engine, activates UI contexts and registers the package as a priority command target,
 * whose Exec and QueryStatus try the imported listener chain first. Workspace change events are
 * coalesced onto the WPF dispatcher to update solution options, which QueryClose saves, and Close
 * tears everything down before running the base package's own Close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell.Settings;
using Microsoft.VisualStudio.Settings;
using Microsoft.VisualStudio;
using DevExpress.CodeRush.Package.Trial;
//using DevExpress.CodeRush.References;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.VisualStudio;
using DevExpress.CodeRush.VisualStudio.ToolWindows;
//using DevExpress.CodeRush.VSContinuousTesting.CodeCoverage;
//using DevExpress.CodeRush.VSTestRunner;
using DevExpress.CodeRush.Engine;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Composition;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.Platform.Options;
using DevExpress.CodeRush.Platform.Setup;
using DevExpress.CodeRush.Foundation;
using Microsoft.VisualStudio.ComponentModelHost;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Diagnostics;
using System.Threading.Tasks;
using DevExpress.CodeAnalysis.Workspaces;
//using DevExpress.CodeRush.VSCodeIssues;
using DevExpress.CodeRush.Package.Restorer;
using EnvDTE;
using Microsoft.CodeAnalysis;
using Microsoft.VisualStudio.LanguageServices;
using Application = System.Windows.Application;
using DevExpress.CodeRush.Foundation.About;
using DevExpress.CodeRush.Foundation.Support;
using AttributedModelServices = System.ComponentModel.Composition.AttributedModelServices;
using IOleCommandTarget = Microsoft.VisualStudio.OLE.Interop.IOleCommandTarget;
using OLECMD = Microsoft.VisualStudio.OLE.Interop.OLECMD;
using IServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace DevExpress.CodeRush.Package {
	/// <summary>
	/// This is the class that implements the package exposed by this assembly.
	/// The minimum requirement for a class to be considered a valid package for Visual Studio
	/// is to implement the IVsPackage interface and register itself with the shell.
	/// This package uses the helper classes defined inside the Managed Package Framework (MPF)
	/// to do it: it derives from the Package class that provides the implementation of the
	/// IVsPackage interface and uses the registration attributes defined in the framework to
	/// register itself and its components with the shell. These attributes tell the pkgdef
	/// creation utility what data to put into .pkgdef file.
	/// <para>
	/// To get loaded into VS, the package must be referred by &lt;Asset Type="Microsoft.VisualStudio.VsPackage" ...&gt; in .vsixmanifest file.
	/// </para>
	/// </summary>
	[PackageRegistration(UseManagedResourcesOnly = true, AllowsBackgroundLoading = true)]
	[InstalledProductRegistration("#110", "#112", "17.1.7.0", IconResourceID = 400)]
	[ProvideAutoLoad(UIContextGuids80.NoSolution, PackageAutoLoadFlags.BackgroundLoad)]
	[ProvideAutoLoad(UIContextGuids80.SolutionExists, PackageAutoLoadFlags.BackgroundLoad)]
	[ProvideMenuResource("Menus.ctmenu", 1)]
	[ProvideMenuResource("Menus.ctmenu", 2)]
	[Guid("0784ca5f-4712-4b94-9141-671d424ee6cc")]
	[Export(typeof(ICodeRushPackage))]
	[Export(typeof(IPackageToolWindowService))]
	[Export(typeof(IOleServiceProvider))]
	[Export(typeof(IVsServiceProvider))]
	[Export(typeof(ICompositionServiceProvider))]
	// Left out until their parts build (062, 055, 041, 032, 054: each window stands on its part's engine and views):
	// the registrations of their tool windows, which the IDE reads from the package's registry entries only.
	//[ProvideToolWindow(typeof(TestRunnerToolWindow), 
	//	Style = VsDockStyle.none)]
	//[ProvideToolWindow(typeof(CodeCoverageToolWindow), 
	//	Style = VsDockStyle.none)]
	//[ProvideToolWindow(typeof(ReferencesToolWindow), 
	//	Style = VsDockStyle.none)]
	//[ProvideToolWindow(typeof(Decompiler.Plugin.DecompilerToolWindow), 
	//	Style = VsDockStyle.none)]
	//[ProvideToolWindow(typeof(CodeIssuesToolWindow), 
	//	Style = VsDockStyle.none)]
	public sealed class CodeRushPackage : AsyncPackage, ICodeRushPackage, IPackageToolWindowService, 
		IOleServiceProvider, IOleCommandTarget, IVsServiceProvider, 
		IVsShellPropertyEvents, IVsPersistSolutionOpts, ICompositionServiceProvider, 
		IVsPackageLoadEvents, IVsPackage {

		/// <summary>
		/// Source name under which the activity-log logger writes its entries.
		/// </summary>
		private const string StrLogSource = "CodeRush";
		private ActivityLogLogger activityLog;

		/// <summary>
		/// Cookie returned by RegisterPriorityCommandTarget; UnRegisterPriorityCommandTarget passes
		/// it back, so it is only meaningful after a successful registration.
		/// </summary>
		private uint commandTargetCookie;
		private FileLogger fileLogger;
		private PerformanceLogger performanceLogger;
		/// <summary>
		/// Set in InitializeAsync from the setup manager's update check;
		/// DisableExtensionAutoUpdateSync writes the auto-update opt-out only when this is true.
		/// </summary>
		private bool disablePackageUpdate;
		/// <summary>
		/// Lazily created wrapper around the shell's OLE service provider, reused by
		/// GetVsServiceProvider and GetComponentModel.
		/// </summary>
		private ServiceProvider provider;
		private IComponentModel componentModel;
		private PackageAssemblyResolver resolver;
		/// <summary>
		/// OLE service provider that QueryService fetches on first use; Close sets it back to null.
		/// </summary>
		private IServiceProvider serviceProvider;
		private uint shellPropertyChangesEventCookie;
		private SolutionOptionsStorage solutionOptions;
		/// <summary>
		/// True while one HandleWorkspaceChangedCore call is queued on the dispatcher; it is read
		/// and written only under workspaceChangedLock.
		/// </summary>
		private bool handleWorkspaceChangedCoreInvoked;
		private readonly object workspaceChangedLock = new object();

		private const string STR_UICONTEXT_CODERUSH_LOADED = "6FFF10E6-9BA2-4BEE-AB61-B3002F7B4EEC";

		private const string STR_UICONTEXT_WHEN_IS_NOT_COMMUNITY = "{2C0933AD-72A8-4B08-B89C-600C7883C6FD}";

		/// <summary>
		/// The UI-context cookies are nullable so that a cookie the shell never returned can be
		/// told apart from a valid zero.
		/// </summary>
		private uint? codeRushLoadedCookie;
		private uint? isNotCommunityEditionCookie;
		/// <summary>
		/// Set when the package subscribes to package-load events in InitializeAsync;
		/// OnPackageLoaded uses it to unsubscribe once its own load has been seen.
		/// </summary>
		private uint? packageLoadEventsCookie;

		/// <summary>
		/// Set to true at the end of the startup steps in OnPackageLoaded for this package.
		/// </summary>
		public bool IsLoaded;

		/// <summary>
		/// Filled by MEF when imports are satisfied; RecomposePartsIfNeeded satisfies each entry's
		/// imports a second time against extra catalogs.
		/// </summary>
		[ImportMany]
		public List<IRecomposablePart> RecomposableParts { get; set; }

		/// <summary>
		/// Adds version-specific analysis assemblies when the loaded Roslyn is new enough. For
		/// example, a Roslyn assembly of version 1.3 adds no catalogs and returns early, while 2.0
		/// or later loads the two "2.0" assemblies from this package's own folder. A container is
		/// built over them that falls back to the default export provider, and each recomposable
		/// part's imports are satisfied again against it. Any failure is logged and swallowed.
		/// </summary>
		private void RecomposePartsIfNeeded(ExportProvider defaultExportProvider) {
			try {
				List<ComposablePartCatalog> additionalCatalogs = new List<ComposablePartCatalog>();

				if (typeof(SyntaxNode).Assembly.GetName().Version >= new Version(2, 0)) {
					string assemblyDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
					additionalCatalogs.Add(new AssemblyCatalog(Path.Combine(assemblyDirectory, @"DevExpress.CodeAnalysis.CSharp.2.0.dll")));
					additionalCatalogs.Add(new AssemblyCatalog(Path.Combine(assemblyDirectory, @"DevExpress.CodeAnalysis.VisualBasic.2.0.dll")));
				}

				if (additionalCatalogs.Count == 0) return;

				// The default export provider is passed as the parent, so imports not found in the
				// extra assemblies still resolve from the shell's composition.
				CompositionContainer devExpressRecompositionContainer = new CompositionContainer(new AggregateCatalog(additionalCatalogs), defaultExportProvider);
				foreach (IRecomposablePart part in RecomposableParts) {
					AttributedModelServices.SatisfyImportsOnce(devExpressRecompositionContainer, part);
				}
			} catch (Exception e) {
				Log.SendException(e);
			}
		}

		[Import]
		internal IVsServices VSServices { get; set; }
		internal IProcessExecutor processExecutor = new NativeProcessExecutor();

		[Import]
		internal ITextViewServices TextViewService { get; set; }

		public const string STR_VsixId = "81b8f465-6112-407e-a05a-44e3188746af";

		private bool shouldLoadCodeRushFeatures = true;

		LicenseType licenseType;
		TrialStatus trialStatus;
		PreviewStatus previewStatus;

		
		readonly CodeRushStateManager codeRushStateManager = new CodeRushStateManager();

		/// <summary>
		/// Runs before initialization and fixes shouldLoadCodeRushFeatures for the package's
		/// lifetime. Features load for Activated or Registered licenses, and for Trial or Preview
		/// licenses only while their status is NotExpired. For example, an expired Trial gives
		/// false, so InitializeAsync takes the reduced path.
		/// </summary>
		public CodeRushPackage() {
			licenseType = SetupManager.Default.GetLicenseType();
			trialStatus = SetupManager.Default.GetTrialStatus();
			previewStatus = SetupManager.Default.GetPreviewStatus();
			shouldLoadCodeRushFeatures = licenseType == LicenseType.Activated ||
										  licenseType == LicenseType.Registered ||
										  licenseType == LicenseType.Trial && trialStatus == TrialStatus.NotExpired ||
										  licenseType == LicenseType.Preview && previewStatus == PreviewStatus.NotExpired;
			if (shouldLoadCodeRushFeatures) {
				codeRushStateManager.SetCodeRushStateFlag(CodeRushStateFlags.IsErrorFree);
			}
		}

		/// <summary>
		/// Re-implements IVsPackage.Close so that the package's own services stop before the base
		/// package closes. Each stop step checks for null itself, and the whole sequence is in one
		/// try, so an exception stops the remaining steps but is logged rather than thrown.
		/// </summary>
		int IVsPackage.Close() {
			try {
				StopCodeRushEngine();
				StopPackageAssemblyResolver();
				StopWorkspaceServices();
				UnRegisterPriorityCommandTarget();
				// Loggers are removed near the end, so failures in the earlier stop steps can
				// still reach them.
				StopActivityLog();
				StopFileLog();
				StopPerformanceLog();
				LogifyService.Stop();
				// Runs after every other teardown step, when VSServices has been imported, and
				// only does work for an unknown host version.
				ExecutePackageCheckerIfNeeded();
			}
			catch (Exception ex) {
				Log.SendException(ex);
			}
			serviceProvider = null;
			try {
				// Because this class re-declares IVsPackage, an ordinary call to Close would land
				// back in this method. Instead, the base Package's non-public explicit
				// implementation is found by its name ending and invoked by reflection, and its
				// result is returned. If it is not found, S_OK is returned.
				string methodName = "IVsPackage.Close";
				var closeMethodInfo = typeof(Microsoft.VisualStudio.Shell.Package).GetMethods(BindingFlags.NonPublic | BindingFlags.Instance).
					FirstOrDefault(x => x.Name.EndsWith(methodName));
				if (closeMethodInfo != null)
					return (int)closeMethodInfo.Invoke(this, null);
			}
			catch (Exception ex) {
				Log.SendException(ex);
			}
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Coalesces workspace change notifications. Without a WPF Application, each event is
		/// handled at once on the calling thread. Otherwise, only one background-priority dispatch
		/// is queued at a time. For example, three events arriving before the dispatcher runs
		/// produce a single HandleWorkspaceChangedCore call carrying the first event's arguments,
		/// and the later two are not forwarded. All exceptions are swallowed.
		/// </summary>
		void ehWorkspaceChanged(object sender, WorkspaceChangeEventArgs e) {
			try {
				Application currentApplication = Application.Current;
				if (currentApplication == null)
					HandleWorkspaceChangedCore(e);
				else
					lock (workspaceChangedLock) {
						if (!handleWorkspaceChangedCoreInvoked) {
							handleWorkspaceChangedCoreInvoked = true;
							currentApplication.Dispatcher.BeginInvoke((Action)(() => HandleWorkspaceChangedCore(e)), System.Windows.Threading.DispatcherPriority.Background);
						}
					}
			}
			catch {
				// nop
			}
		}

		/// <summary>
		/// Passes the change to the solution options storage, if one exists, and then clears the
		/// pending flag under the lock so that the next event can queue a new dispatch.
		/// </summary>
		void HandleWorkspaceChangedCore(WorkspaceChangeEventArgs e) {
			SolutionOptionsStorage?.HandleWorkspaceChanged(e);
			lock (workspaceChangedLock) {
				handleWorkspaceChangedCoreInvoked = false;
			}
		}

		/// <summary>
		/// The imported listener chain gets the first chance, and a return of 0 (S_OK) means it
		/// handled the command. Otherwise the command goes to whatever IOleCommandTarget service
		/// GetService returns. UNKNOWNGROUP is reported when neither is available.
		/// </summary>
		int IOleCommandTarget.Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut) {
			if (OleCommandListenerChain != null && OleCommandListenerChain.Exec(ref pguidCmdGroup, nCmdID,
				nCmdexecopt, pvaIn, pvaOut) == 0)
				return VSConstants.S_OK;
			object objService = GetService(typeof(IOleCommandTarget));
			IOleCommandTarget dteCommandTarget = objService as IOleCommandTarget;
			if (dteCommandTarget != null)
				return dteCommandTarget.Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);
			return VSConstants.OLECMDERR_E_UNKNOWNGROUP;
		}

		/// <summary>
		/// DTE is a main-thread COM service, so the call first switches to the UI thread.
		/// </summary>
		async Task<DTE> GetDTEService() {
			await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
			return GetService(typeof(DTE)) as DTE;
		}

		/// <summary>
		/// Assumes the caller is already on the main thread, as OnPackageLoaded is when the shell
		/// raises it.
		/// </summary>
		DTE GetDTEServiceSync() {
			return GetService(typeof(DTE)) as DTE;
		}

		async Task<string> GetHostVersionString() {
			await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
			DTE dte = await GetDTEService().ConfigureAwait(false);
			return dte?.Version;
		}

		/// <summary>
		/// Returns the global DTE service object, which GetVsServiceProvider and QueryService cast
		/// to an OLE service provider.
		/// </summary>
		object GetOleServiceProvider() {
			return GetGlobalService(typeof(SDTE));
		}

		async Task<IComponentModel> GetComponentModelAsync() {
			object obj = await GetServiceAsync(typeof(SComponentModel)).ConfigureAwait(false);
			return obj as IComponentModel;
		}

		/// <summary>
		/// Synchronous form of composition plus workspace start. It differs from
		/// StartWorkspaceServices in two ways: it loads solution settings without checking for a
		/// solution file path, and it sets the IsErrorFree state flag afterwards. It returns early,
		/// without subscribing to workspace changes, when WorkspaceServices or the component model
		/// is missing.
		/// </summary>
		void StartCompositionAndWorkspaceSync() {
			if (componentModel == null) {
				componentModel = GetComponentModel();
			}

			if (componentModel != null && componentModel.DefaultCompositionService != null) {
				AttributedModelServices.SatisfyImportsOnce(componentModel.DefaultCompositionService, this);
				RecomposePartsIfNeeded(componentModel.DefaultExportProvider);
			}

			if (WorkspaceServices == null) return;
			if(componentModel == null) return;

			VisualStudioWorkspace workspace = componentModel.GetService<VisualStudioWorkspace>();
			WorkspaceServices.Start(workspace);
			if (solutionOptions == null) {
				DTE dte = GetService(typeof(DTE)) as DTE;
				solutionOptions = new SolutionOptionsStorage(dte, PersistEngine);
			} 
			SolutionOptionsStorage?.LoadSolutionSettings(workspace.CurrentSolution);
			WorkspaceServices.WorkspaceChanged += ehWorkspaceChanged;
			codeRushStateManager.SetCodeRushStateFlag(CodeRushStateFlags.IsErrorFree);
		}

		/// <summary>
		/// Fetches the component model off the main thread, then switches to it before satisfying
		/// this package's imports and re-composing parts. Once this finishes, WorkspaceServices,
		/// PersistEngine and the other [Import] members are set. Returns null when no component
		/// model is available.
		/// </summary>
		async Task<VisualStudioWorkspace> StartCompositionAsync() {
			componentModel = await GetComponentModelAsync().ConfigureAwait(false);

			if (componentModel != null && componentModel.DefaultCompositionService != null) {
				await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
				AttributedModelServices.SatisfyImportsOnce(componentModel.DefaultCompositionService, this);
				RecomposePartsIfNeeded(componentModel.DefaultExportProvider);
			}

			return componentModel?.GetService<VisualStudioWorkspace>();
		}

		/// <summary>
		/// Any exception from composition or the workspace start is logged here, so InitializeAsync
		/// carries on to its shell subscriptions.
		/// </summary>
		async Task StartCompositionAndStartCore(DTE dte) {
			try {
				VisualStudioWorkspace workspace = await StartCompositionAsync().ConfigureAwait(false);
				StartWorkspaceServices(workspace, dte);
			}
			catch (Exception ex) {
				Log.SendException(ex);
			}
		}

		/// <summary>
		/// The shell raises this for every package load, and only this package's own GUID triggers
		/// the startup. The engine starts first, then the loaded and edition UI contexts are set,
		/// then commands are hooked. After that the subscription is dropped, so the steps run at
		/// most once per subscription.
		/// </summary>
		void IVsPackageLoadEvents.OnPackageLoaded(ref Guid packageGuid, IVsPackage package) {
			try {
				if (packageGuid == GuidList.PackageGuid) {
					StartCodeRushEngine();
					SetupCodeRushLoadedUIContextSync();
					DisableExtensionAutoUpdateSync();
					RegisterPriorityCommandTargetSync();
					SetIsNotCommunityEditionSync();
					// GetDTEServiceSync may return null; any resulting exception lands in the
					// catch below and stops the steps that follow.
					ReportAnIssueAction.InitLink(licenseType, GetDTEServiceSync().Version);
					IsLoaded = true;

					IVsShell6 shell = GetService(typeof(SVsShell)) as IVsShell6;
					if (shell != null && packageLoadEventsCookie.HasValue) {
						shell.UnadvisePackageLoadEvents(packageLoadEventsCookie.Value);
					}
				}
			}
			catch (Exception ex) {
				Log.SendException(ex);
			}
		}

		/// <summary>
		/// Mirrors Exec: the listener chain answers first, and only when it does not return S_OK
		/// does the query go to the IOleCommandTarget service.
		/// </summary>
		int IOleCommandTarget.QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText) {
			if (OleCommandListenerChain != null && OleCommandListenerChain.QueryStatus(ref pguidCmdGroup, cCmds, prgCmds, pCmdText) == VSConstants.S_OK) {
				return VSConstants.S_OK;
			}
			object objService = GetService(typeof(IOleCommandTarget));
			if (objService is IOleCommandTarget target) {
				return target.QueryStatus(ref pguidCmdGroup, cCmds, prgCmds, pCmdText);
			}

			return VSConstants.OLECMDERR_E_UNKNOWNGROUP;
		}

		/// <summary>
		/// Registering as a priority command target routes shell commands through this package's
		/// IOleCommandTarget methods before normal handlers. A missing registrar is ignored, and a
		/// failed registration is only logged.
		/// </summary>
		void RegisterPriorityCommandTargetSync() {
			IVsRegisterPriorityCommandTarget priorityCommandTarget = GetService(typeof(SVsRegisterPriorityCommandTarget)) as IVsRegisterPriorityCommandTarget;
			if (priorityCommandTarget == null)
				return;
			if (ErrorHandler.Failed(priorityCommandTarget.RegisterPriorityCommandTarget(0, this, out commandTargetCookie)))
				Log.SendError("Can not register command target");
		}

		/// <summary>
		/// Activates the UI context named by STR_UICONTEXT_WHEN_IS_NOT_COMMUNITY (value 1 means
		/// active). The cookie is looked up once and cached, and nothing happens if the lookup
		/// fails.
		/// </summary>
		void SetIsNotCommunityEditionSync() {
			IVsMonitorSelection monitorSelection = GetService(typeof(IVsMonitorSelection)) as IVsMonitorSelection;
			if (monitorSelection == null) {
				return;
			}

			if (!isNotCommunityEditionCookie.HasValue) {
				Guid uiGuid = new Guid(STR_UICONTEXT_WHEN_IS_NOT_COMMUNITY);
				if (monitorSelection.GetCmdUIContextCookie(ref uiGuid, out uint cookie) == VSConstants.S_OK) {
					isNotCommunityEditionCookie = cookie;
				}
			}

			if (!isNotCommunityEditionCookie.HasValue) {
				return;
			}

			monitorSelection.SetCmdUIContext(isNotCommunityEditionCookie.Value, 1);
		}

		/// <summary>
		/// Same pattern as SetIsNotCommunityEditionSync, for the context that marks the package as
		/// loaded, so menu items bound to that context can appear.
		/// </summary>
		void SetupCodeRushLoadedUIContextSync() {
			IVsMonitorSelection monitorSelection = GetService(typeof(IVsMonitorSelection)) as IVsMonitorSelection;
			if (monitorSelection == null)
				return;
			if (!codeRushLoadedCookie.HasValue) {
				Guid guid = new Guid(STR_UICONTEXT_CODERUSH_LOADED);
				if (monitorSelection.GetCmdUIContextCookie(ref guid, out uint cookie) == VSConstants.S_OK) {
					codeRushLoadedCookie = cookie;
				}
			}

			if (!codeRushLoadedCookie.HasValue)
				return;
			monitorSelection.SetCmdUIContext(codeRushLoadedCookie.Value, 1);
		}

		/// <summary>
		/// A logger that fails to construct is skipped silently, so logging setup never blocks
		/// initialization; the same holds for the file and performance loggers.
		/// </summary>
		void StartActivityLog() {
			try {
				activityLog = new ActivityLogLogger(StrLogSource);
				Log.AddLogger(activityLog);
			}
			catch (Exception) {
			}
		}

		/// <summary>
		/// codeRushEngine is an MEF import and stays null when composition did not run, so the call
		/// is skipped then.
		/// </summary>
		void StartCodeRushEngine() {
			if (codeRushEngine != null)
				codeRushEngine.Start(this);
		}

		void StartFileLog() {
			try {
				fileLogger = new FileLogger("Package");
				Log.AddLogger(fileLogger);
			}
			catch (Exception) {
			}
		}

		/// <summary>
		/// Resolves assembly loads against the package's own directory. InitializeAsync starts it
		/// before composition, so composed parts can find their dependencies.
		/// </summary>
		void StartPackageAssemblyResolver() {
			string assemblyDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			resolver = new PackageAssemblyResolver(assemblyDirectory);
			resolver.Start();
		}

		void StartPerformanceLog() {
			try {
				performanceLogger = new PerformanceLogger();
				Log.AddLogger(performanceLogger);
			}
			catch (Exception) {
			}
		}

		/// <summary>
		/// Starts workspace services on the given workspace and creates the options storage once.
		/// Saved settings are loaded only when a solution with a file path is open. Every call adds
		/// another WorkspaceChanged handler, so it is meant to run once.
		/// </summary>
		void StartWorkspaceServices(VisualStudioWorkspace workspace, DTE dte) {
			if (WorkspaceServices == null) return;
			
			WorkspaceServices.Start(workspace);
			if (solutionOptions == null) {
				solutionOptions = new SolutionOptionsStorage(dte, PersistEngine);
			}

			if (workspace.CurrentSolution != null && workspace.CurrentSolution.FilePath != null) {
				SolutionOptionsStorage?.LoadSolutionSettings(workspace.CurrentSolution);
			}
			WorkspaceServices.WorkspaceChanged += ehWorkspaceChanged;
		}

		void StopActivityLog() {
			if (activityLog != null)
				Log.RemoveLogger(activityLog);
		}

		void StopCodeRushEngine() {
			if (codeRushEngine != null)
				codeRushEngine.Stop();
		}

		void StopFileLog() {
			if (fileLogger != null) {
				Log.RemoveLogger(fileLogger);
			}
		}

		/// <summary>
		/// Clears the field so that a second Stop call does nothing.
		/// </summary>
		void StopPackageAssemblyResolver() {
			if (resolver == null) return;
			resolver.Stop();
			resolver = null;
		}

		void StopPerformanceLog() {
			if (performanceLogger != null) {
				Log.RemoveLogger(performanceLogger);
			}
		}

		void StopWorkspaceServices() {
			if (WorkspaceServices == null) return;
			WorkspaceServices.Stop();
		}

		/// <summary>
		/// Uses the cookie stored at registration; if registration never happened, the cookie is
		/// still its default and the unregister result is only logged on failure.
		/// </summary>
		void UnRegisterPriorityCommandTarget() {
			IVsRegisterPriorityCommandTarget priorityCommandTargetRegistrar = GetService(typeof(SVsRegisterPriorityCommandTarget)) as IVsRegisterPriorityCommandTarget;
			if (priorityCommandTargetRegistrar == null)
				return;
			if (ErrorHandler.Failed(priorityCommandTargetRegistrar.UnregisterPriorityCommandTarget(commandTargetCookie)))
				Log.SendError("Can not unregister command target");
		}

		private SolutionOptionsStorage SolutionOptionsStorage {
			get { return solutionOptions; }
		}

		[Import]
		IEditorNotificationService Notifications { get; set; }

		/// <summary>
		/// Adds one fallback to the base lookup: when the package's own provider has no SVsUIShell,
		/// the global provider is asked instead.
		/// </summary>
		protected override object GetService(Type serviceType) {
			object service = base.GetService(serviceType);
			if (service == null && serviceType == typeof(SVsUIShell))
				service = Microsoft.VisualStudio.Shell.Package.GetGlobalService(serviceType);
			return service;
		}

		/// <summary>
		/// Writes an entry that opts this extension out of auto-update. The key is the VSIX id and
		/// the real version joined by a comma, for example "81b8f465-…,V" for version V, stored
		/// with value "0". Three ExtensionManager timestamps are then set to the current file time,
		/// so the shell treats the extension configuration as changed.
		/// </summary>
		void WriteDisableValueInSettings() {
			try {
				WritableSettingsStore userSettingsStore = new ShellSettingsManager(this).GetWritableSettingsStore(SettingsScope.UserSettings);
				string realVersion = new DefaultCodeRushVersionService().GetRealVersion();
				if (string.IsNullOrEmpty(realVersion))
					realVersion = "17.1.7";
				string key = string.Format("{0},{1}", STR_VsixId, realVersion);
				userSettingsStore.SetString(@"ExtensionManager\ExtensionAutoUpdateEnrollment", key, @"0");

				long tickCount = DateTime.Now.ToFileTime();
				userSettingsStore.SetInt64("ExtensionManager", "ExtensionsChanged", tickCount);
				userSettingsStore.SetInt64("ExtensionManager", "LastConfigurationChangedTimestamp", tickCount);
				userSettingsStore.SetInt64(string.Empty, "ConfigurationChanged", tickCount);
			}
			catch (Exception ex) {
				Log.SendException(ex);
			}
		}

		/// <summary>
		/// Skipped for Trial and NonActivated licenses, and unless the setup check in
		/// InitializeAsync set disablePackageUpdate.
		/// </summary>
		void DisableExtensionAutoUpdateSync() {
			try {
				if (licenseType == LicenseType.Trial || licenseType == LicenseType.NonActivated) return;
				if (!disablePackageUpdate) return;
				WriteDisableValueInSettings();
			}
			catch (Exception ex) {
				Log.SendException(ex);
			}
		}

		/// <summary>
		/// Called once by the shell on a background thread. Loggers start first so that later steps
		/// can log. A NonActivated license shows the trial welcome. Licensed runs start the
		/// assembly resolver and composition, while unlicensed runs clear key bindings and may
		/// prompt to unlock. Both paths then subscribe to shell property changes and package-load
		/// events on the main thread. One catch logs any failure, so the remaining steps are
		/// skipped after an exception.
		/// </summary>
		protected override async Task InitializeAsync(CancellationToken cancellationToken, IProgress<ServiceProgressData> progress) {
			await base.InitializeAsync(cancellationToken, progress);
			try {
				disablePackageUpdate = SetupManager.Default.CanUpdateToLatestVersion();

				LogifyService.Start();

				StartActivityLog();
				StartFileLog();
				StartPerformanceLog();

				DTE dte = await GetDTEService().ConfigureAwait(false);
				string vsVersion = await GetHostVersionString().ConfigureAwait(false);

				CREventTrackerService.RegisterTracker();

				if (licenseType == LicenseType.NonActivated)
					await ShowTrialWelcome(vsVersion).ConfigureAwait(false);

				if (shouldLoadCodeRushFeatures) {
					StartPackageAssemblyResolver();
					componentModel = await GetComponentModelAsync().ConfigureAwait(false);
					await StartCompositionAndStartCore(dte).ConfigureAwait(false);

					Log.SendInfo("Initializing CodeRush package");
				} else {
					await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
					// Without features, the package's command key bindings are cleared so they do
					// not point at commands that will not run.
					CommandServices.ClearAllCommandKeyBindings(this, ServiceProvider.GlobalProvider);
					if (licenseType != LicenseType.NonActivated) {
						UserDialogManager.Instance.ShowDialog(DialogKind.Unlock, false);
					}
				}
				await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
				IVsShell shell = GetService(typeof(SVsShell)) as IVsShell;
				if (shell != null) {
					shell.AdviseShellPropertyChanges(this, out shellPropertyChangesEventCookie);
				}
				// Package-load events need IVsShell6; without it OnPackageLoaded is never raised,
				// and the engine is not started from here.
				if (shell is IVsShell6 shell6) {
					packageLoadEventsCookie = shell6.AdvisePackageLoadEvents(this);
				}
				// When composition is skipped, OleCommandListenerChain is never imported, so a
				// fallback chain is imported through EmergencyImporter; Exec and QueryStatus then
				// use it first.
				if (!shouldLoadCodeRushFeatures) {
					IEmergencyServices services = EmergencyImporter.ImportEmergency();
					if (services != null && services.OleCommandListenerChain != null)
						OleCommandListenerChain = services.OleCommandListenerChain;
				}
			}
			catch (Exception ex) {
				Log.SendException(ex);
			}
		}

		/// <summary>
		/// The dialog is a WPF window owned by the main window, so it has to be built on the UI
		/// thread.
		/// </summary>
		async Task ShowTrialWelcome(string vsVersion) {
			await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
			TrialWelcome welcomeDialog = new TrialWelcome {
				HostVersion = vsVersion,
				Owner = Application.Current.MainWindow,
				WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner,
			};
			welcomeDialog.ShowTrialWelcome();
		}

		/// <summary>
		/// Saves the active workspace's solution settings before the shell closes, then defers to
		/// the base for canClose. A failed save is logged and does not block closing.
		/// </summary>
		protected override int QueryClose(out bool canClose) {
			try {
				Workspace workspace = WorkspaceServices?.GetActiveWorkspace();
				if (workspace != null) {
					SolutionOptionsStorage?.SaveSolutionSettings(workspace.CurrentSolution);
				}
			}
			catch (Exception ex) {
				Log.SendException(ex);
			}
			return base.QueryClose(out canClose);
		}

		
		/// <summary>
		/// Does work only when the host version is unknown and there are multiple package installs.
		/// It also stops if another process of the same executable is running, or if no latest
		/// checker path is found. It then launches the checker executable from that path with the
		/// host path quoted and QUIET, with no window and redirected output.
		/// </summary>
		internal void ExecutePackageCheckerIfNeeded() {
			try {
				if (VSServices == null || VSServices.VSVersion != VisualStudioVersions.Unknown) return;
				var currentProcess = System.Diagnostics.Process.GetCurrentProcess();
				string applicationPath = currentProcess.MainModule.FileName;
				PackageChecker checker = new PackageChecker();
				if (!checker.HasMultiplePackages()) return;
				if (ProcessWatcher.HasAnotherProcesses(applicationPath)) return;
				string checkerDirectory = checker.GetLatestVersionPath();
				if (string.IsNullOrEmpty(checkerDirectory)) return;
				ProcessStartInfo checkerInfo = new ProcessStartInfo(
					Path.Combine(checkerDirectory, Path.GetFileName(typeof(PackageChecker).Assembly.Location)),
					$"\"{applicationPath}\" QUIET");
				checkerInfo.RedirectStandardOutput = true;
				checkerInfo.RedirectStandardError = true;
				checkerInfo.UseShellExecute = false;
				checkerInfo.CreateNoWindow = true;
				processExecutor.Execute(checkerInfo);
			} catch (Exception ex) {
				Log.SendException(ex);
			}
		}

		/// <summary>
		/// Looks up a tool window by the GUID of its type.
		/// </summary>
		public IVsWindowFrame FindToolWindowFrame(Type type) {
			return FindToolWindowFrame(type.GUID);
		}
		public IVsWindowFrame FindToolWindowFrame(Guid guid) {
			var shellUI = Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(IVsUIShell)) as IVsUIShell;
			if (shellUI == null) return null;
			// 0 asks the shell only to find an existing frame, so this returns null for a window
			// that was never created.
			const int NOT_CREATE = 0;
			Guid id = guid;
			shellUI.FindToolWindow(NOT_CREATE, ref id, out var windowFrame);
			return windowFrame;
		}

		[Import]
		public ICodeRushEngine codeRushEngine { get; set; }

		public ActivityLogLogger ActivityLog {
			get { return activityLog; }
		}

		[Import]
		private IOleCommandListenerChain OleCommandListenerChain { get; set; }
		[Import]
		public ISolutionPersistEngine PersistEngine { get; set; }
		public ICodeRushEngine GetCodeRushEngine() {
			return codeRushEngine;
		}

		public Guid GetCommandGroupGuid() {
			return GuidList.PackageCmdSetGuid;
		}

		/// <summary>
		/// Goes through the cached OLE provider wrapper; returns null when that wrapper cannot be
		/// built.
		/// </summary>
		public IComponentModel GetComponentModel() {
			ServiceProvider vsServiceProvider = GetVsServiceProvider();
			if (vsServiceProvider == null) return null;
			return vsServiceProvider.GetService(typeof(SComponentModel)) as IComponentModel;
		}

		public ICompositionService GetCompositionService() {
			IComponentModel model = GetComponentModel();
			if (model != null)
				return model.DefaultCompositionService;
			return null;
		}

		public Guid GetPackageGuid() {
			return GuidList.PackageGuid;
		}

		/// <summary>
		/// Created on first call from the global DTE service object and reused afterwards.
		/// </summary>
		public ServiceProvider GetVsServiceProvider() {
			if (provider == null)
				provider = new ServiceProvider(GetOleServiceProvider() as IServiceProvider);
			return provider;
		}

		/// <summary>
		/// Handles two shell properties named by their numeric ids. When the shell leaves the
		/// zombie state (-9014 turning false), a warning is logged if features were disabled by
		/// license. When the shell reports itself initialized (-9053 turning true), the
		/// subscription is dropped and the cookie cleared.
		/// </summary>
		public int OnShellPropertyChange(int propId, object var) {
			if (-9014 == propId /* VSSPROPID.VSSPROPID_Zombie */ && !(bool)var) {
				try {
					if (!shouldLoadCodeRushFeatures) {
						Log.SendWarning("CodeRush doesn't allowed to load. Info: L - {0}, T - {1}, P - {2}", licenseType, trialStatus, previewStatus);
					}
				}
				catch (Exception ex) {
					Log.SendException(ex);
				}
			}

			if (-9053 == propId /* VSSPROPID4.VSSPROPID_ShellInitialized */ && (bool)var) {
				IVsShell shell = GetService(typeof(SVsShell)) as IVsShell;
				if (shell != null) {
					shell.UnadviseShellPropertyChanges(shellPropertyChangesEventCookie);
				}

				shellPropertyChangesEventCookie = 0;
			}

			return VSConstants.S_OK;
		}

		/// <summary>
		/// Forwards OLE service queries to the global DTE object viewed as an OLE service provider,
		/// fetched on first use.
		/// </summary>
		public int QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject) {
			if (serviceProvider == null)
				serviceProvider = GetOleServiceProvider() as IServiceProvider;
			return serviceProvider.QueryService(ref guidService, ref riid, out ppvObject);
		}

		[Import]
		public IWorkspaceServices WorkspaceServices { get; set; }

		/// <summary>
		/// Load and read delegate to the options storage once it exists; before composition creates
		/// it, both report success without reading.
		/// </summary>
		int IVsPersistSolutionOpts.LoadUserOptions(IVsSolutionPersistence pPersistence, uint grfLoadOpts) {
			if (SolutionOptionsStorage == null) return VSConstants.S_OK;
			return SolutionOptionsStorage.LoadUserOptions(this, pPersistence);
		}

		int IVsPersistSolutionOpts.ReadUserOptions(Microsoft.VisualStudio.OLE.Interop.IStream pOptionsStream, string pszKey) {
			if (SolutionOptionsStorage == null) return VSConstants.S_OK;
			return SolutionOptionsStorage.ReadUserOptions(pOptionsStream, pszKey);
		}

		/// <summary>
		/// Saving and writing are no-ops that report success; solution settings are saved in
		/// QueryClose instead.
		/// </summary>
		int IVsPersistSolutionOpts.SaveUserOptions(IVsSolutionPersistence pPersistence) {
			return VSConstants.S_OK;
		}

		int IVsPersistSolutionOpts.WriteUserOptions(Microsoft.VisualStudio.OLE.Interop.IStream pOptionsStream, string pszKey) {
			return VSConstants.S_OK;
		}

		public ToolWindowPane ShowToolWindow(Type type) {
			return ShowToolWindow(type, 0, true);
		}

		/// <summary>
		/// Uses the runtime type of the given instance, or TToolWindowType when it is null. The
		/// instance itself is not shown; the shell's pane for that type is returned.
		/// </summary>
		public TToolWindowType ShowToolWindow<TToolWindowType>(TToolWindowType toolWindow) where TToolWindowType : ToolWindowPane {
			return ShowToolWindow(toolWindow != null ? toolWindow.GetType() : typeof(TToolWindowType)) as TToolWindowType;
		}

		/// <summary>
		/// Returns null when no pane or frame exists (for example, create false and the window
		/// never opened) or when showing the frame fails; otherwise returns the visible pane.
		/// </summary>
		public ToolWindowPane ShowToolWindow(Type type, int id, bool create) {
			ToolWindowPane toolWindowPane = FindToolWindow(type, id, create);
			if (toolWindowPane == null || toolWindowPane.Frame == null)
				return null;
			if (!ErrorHandler.Succeeded(((IVsWindowFrame)toolWindowPane.Frame).Show()))
				return null;
			return toolWindowPane;
		}
	}
}
