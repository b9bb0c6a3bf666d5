/*
 * Holds the plug-in's lifecycle, shared state, selection helpers, tile building, run pipeline and
 * filter builders. InitializePlugIn creates the searcher, counters and coverage executor, captures
 * the main-thread SynchronizationContext, registers the engine and subscribes to IDE events;
 * FinalizePlugIn reverses these steps. A run goes from Run to SetupStartTests, which resets
 * statuses, drops candidates, builds and records expected counts per project, and then to
 * TestRunner; TestsStarted is set only when the runner reports a start. Test discovery goes from
 * FindTestsInSolutionIfNeeded through FindTestsInProjectIfNeeded to the background searcher, and
 * _ProjectTestsSearched and _SolutionTestsSearched keep searches from repeating. Providers come
 * from the plug-in extension registry, and options and tile opacity come from option storage.
 */
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.UserControls;
using DevExpress.ZenmeRix.Parser;
using System;
using System.Collections;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;
using System.Security.Policy;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Common.Processing;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Testing;
using DevExpress.CodeRush.Interop;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.ZenmeRix.Platform;
using DevExpress.ZenmeRix.Utils;
using OutputWindowPane = EnvDTE.OutputWindowPane;
using TextDocument = DevExpress.CodeRush.Core.TextDocument;
using LogAgent = DevExpress.CodeRush.Diagnostics.Core.Log;
using Microsoft.VisualStudio;
using shell = Microsoft.VisualStudio.Shell.Interop;
using EnvDTE;
using CR_ContinuousTesting;

namespace CR_UnitTestRunner
{
	public partial class UnitTestService : StandardPlugIn, IUnitTestServiceEngine, IUnitTestExecuteListener
	{
		/// <summary>
		/// Shown as a large error when a filter is requested for a project that does not build in
		/// the active configuration.
		/// </summary>
		private const string STR_ProjectDoesntBuildInActiveConfiguration = "Project doesn't build\r\nin active configuration";
		/// <summary>
		/// Set by InitializePlugIn and cleared by CleanUp; the constructor skips
		/// InitializeComponent while an instance is set.
		/// </summary>
		public static UnitTestService Instance = null;
		private static UnitTestServiceOptions _Options = null;
		/// <summary>
		/// Derived in LoadOptions from the member icon opacity setting and copied onto every tile.
		/// </summary>
		private static float _TileOpacity;
		/// <summary>
		/// Created on first use through InternalTests, so code should go through that property
		/// rather than read this field directly.
		/// </summary>
		private TestMethodCollection _Tests = null;
		/// <summary>
		/// The tile whose menu was opened or that was Ctrl+clicked; the menu handlers read it and
		/// then clear it.
		/// </summary>
		private TileIconVisual _ActiveTile = null;
		private TestsBackgroundSearcher _TestsSearcher = null;
		private IProgressVisualizer _ProgressVisualizer = null;
		/// <summary>
		/// Captured in InitializePlugIn; InvokeInMainThread and the CoverageState setter post to
		/// it.
		/// </summary>
		private System.Threading.SynchronizationContext _MainThreadContext = null;

		/// <summary>
		/// Pending when idle, TestsSearching while the project search runs, Building inside
		/// SetupStartTests, and TestsStarted from a successful runner start until
		/// OnExecuteTestsFinished.
		/// </summary>
		private TestServiceState _ServiceState = TestServiceState.Pending;
		/// <summary>
		/// Number of results for tests that were Pending, used with _TotalTestCount to compute
		/// progress; it is reset in SetupStartTests and at run end.
		/// </summary>
		private int _TestsRunned = 0;
		/// <summary>
		/// Expected result count per project, set from the filtered tests before a run and from the
		/// providers' filtered counts.
		/// </summary>
		private TotalTestsCounter _TotalTestCount = null;
		private bool _SolutionParsed = false;
		/// <summary>
		/// Set once the solution-wide search has queued every project; reset by StopProccessing and
		/// ForceRefreshTests.
		/// </summary>
		private bool _SolutionTestsSearched = false;
		/// <summary>
		/// Set when the Tests property is read; until then only files touched by events are
		/// searched.
		/// </summary>
		private bool _NeedSearchAllTests = false;
		/// <summary>
		/// True between BuildBegin and BuildDone.
		/// </summary>
		private bool _BuildManually = false;
		/// <summary>
		/// Keyed by project full name; a non-null value marks the project as already searched or as
		/// having received collected tests.
		/// </summary>
		private Hashtable _ProjectTestsSearched = null;
		/// <summary>
		/// Names of opened documents, or "file*project" entries for files added before the solution
		/// was parsed.
		/// </summary>
		private List<string> _OpenedDocuments = null;
		/// <summary>
		/// True during a collecting phase. OnCollectingTestsStarted or GetElementAtPoint sets it,
		/// and OnCollectingTestsFinished or WaitEndOfSearch clears it.
		/// </summary>
		private bool _Updating = false;
		/// <summary>
		/// The last percentage reported, so an equal value is not reported twice.
		/// </summary>
		private int _PercentageComplete;
		/// <summary>
		/// Status images, in the order that ImagesHelper.GetIndexPlatform indexes.
		/// </summary>
		private List<DevExpress.ZenmeRix.Platform.Drawing.Image> _PlatformImages = null;
		/// <summary>
		/// Results waiting for the next main-thread flush. The list is guarded by
		/// _ExecutedTestsLockObject together with _ExecutedTestsLocked, which is true while a flush
		/// is queued.
		/// </summary>
		private List<ExecutedNativeTest> _ExecutedTests = null;
		private bool _ExecutedTestsLocked = false;
		private object _ExecutedTestsLockObject = null;
		private TestRunnerHelper _TestRunner = null;
		private OutputFeedbackHelper _OutputFeedback = null;
		private List<DevExpress.CodeRush.Core.Testing.ContextMenuItem> _CustomItems = null;
		private bool _TemplateExpanding = false;
		/// <summary>
		/// The test to focus in the runner window once collecting finishes.
		/// </summary>
		private TestMethod _TestToFocus = null;
		/// <summary>
		/// Built once, on first use, from the fixed element types plus the providers' member types.
		/// </summary>
		private LanguageElementType[] _SupportedLanguageElementTypes = null;
		private MultiCoverageExecutor coverageExecutor = null;
		/// <summary>
		/// True when a run finished while coverage communication was still open, so the
		/// CoverageState setter must complete the finish later.
		/// </summary>
		bool coverageTestsFinished;
		private CoverageState coverageState;
		private StringBuilder consoleOutputSb = null;
		private StringBuilder errorOutputSb = null;

		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
			Instance = this;
			_TestsSearcher = new TestsBackgroundSearcher(this);
			_ProjectTestsSearched = new Hashtable();
			_OpenedDocuments = new List<string>();
			_PlatformImages = CreatePlatformImages();
			_TotalTestCount = new TotalTestsCounter();
			_CustomItems = new List<DevExpress.CodeRush.Core.Testing.ContextMenuItem>();

			// This is set through the property. With the deferred-finish flag still false it posts
			// nothing, which matters because the main-thread context is not captured yet.
			CoverageState = CoverageState.NotCoverage;
			coverageExecutor = new MultiCoverageExecutor();

			_TestsSearcher.ScopeChecked += new TestsBackgroundSearcher.ScopeCheckedHandler(TestsSearcher_ScopeChecked);
			_TestsSearcher.SearchFinished += new TestsBackgroundSearcher.FinishCheckHandler(TestsSearcher_SearchFinished);
			// Captured on the thread running InitializePlugIn and before HandleEvents, so event
			// handlers that post through InvokeInMainThread already have a context.
			_MainThreadContext = SynchronizationContext.Current;
			_ExecutedTestsLockObject = new object();

			// FinalizePlugIn undoes this registration only after events are unhooked and state is
			// cleaned up.
			CodeRush.Interfaces.RegisterUnitTestEngine(this);

			TestRunnerWindow.Options.RegisterColorSettings();

			HandleEvents();
			// Options are loaded again even if the Options getter already loaded them, and the
			// toolbar then reflects them.
			LoadOptions();
			SetToolbarItemsState();
			SetImages();
		}

		/// <summary>
		/// Events are unhooked before state is cleared, so no handler runs against cleared fields.
		/// </summary>
		public override void FinalizePlugIn()
		{
			UnHandleEvents();
			CleanUp();
			CodeRush.Interfaces.UnRegisterUnitTestEngine();

			base.FinalizePlugIn();
		}

		/// <summary>
		/// The five toolbar actions are always placed on the toolbar, and their enabled state
		/// mirrors Options.Enabled; errors are logged rather than thrown.
		/// </summary>
		private void SetToolbarItemsState()
		{
			try
			{
				this.actRepeatLastTests.ToolbarItem.PlaceIntoToolbar = true;
				this.actRunSolutionTests.ToolbarItem.PlaceIntoToolbar = true;
				this.actRunTestsAtCursor.ToolbarItem.PlaceIntoToolbar = true;
				this.actDebugTestsAtCursor.ToolbarItem.PlaceIntoToolbar = true;
				this.actStopTests.ToolbarItem.PlaceIntoToolbar = true;

				this.actRepeatLastTests.ToolbarItem.Enabled = Options.Enabled;
				this.actRunSolutionTests.ToolbarItem.Enabled = Options.Enabled;
				this.actRunTestsAtCursor.ToolbarItem.Enabled = Options.Enabled;
				this.actDebugTestsAtCursor.ToolbarItem.Enabled = Options.Enabled;
				this.actStopTests.ToolbarItem.Enabled = Options.Enabled;

				this.actRepeatLastTests.Enabled = Options.Enabled;
				this.actRunSolutionTests.Enabled = Options.Enabled;
				this.actRunTestsAtCursor.Enabled = Options.Enabled;
				this.actDebugTestsAtCursor.Enabled = Options.Enabled;
				this.actStopTests.Enabled = Options.Enabled;
			}
			catch (Exception ex)
			{
				LogAgent.SendException(ex);
			}
		}

		private void SetImages()
		{
			// These image indices are the ones the matching actions use in InitializeComponent, so
			// menu items and toolbar buttons look alike.
			this.ctxTileRunItem.Image = Images16x16.Images[458];
			this.ctxTileDebugItem.Image = Images16x16.Images[504];
			this.ctxTileCoverageItem.Image = Images16x16.Images[514];
			this.ctxTileStopTests.Image = Images16x16.Images[91];
			this.ctxFocusOnTree.Image = Images16x16.Images[474];
		}

		private List<DevExpress.ZenmeRix.Platform.Drawing.Image> CreatePlatformImages()
		{
			// Tiles index this list with ImagesHelper.GetIndexPlatform(status), so the order of
			// the entries must match that mapping.
			return new List<DevExpress.ZenmeRix.Platform.Drawing.Image>()
			{
				DevExpress.ZenmeRix.Platform.Drawing.Image.ConvertFrom(Images16x16.Images[468]), //Muted
				DevExpress.ZenmeRix.Platform.Drawing.Image.ConvertFrom(Images16x16.Images[459]), //Success
				DevExpress.ZenmeRix.Platform.Drawing.Image.ConvertFrom(Images16x16.Images[462]), //Failed
				DevExpress.ZenmeRix.Platform.Drawing.Image.ConvertFrom(Images16x16.Images[470]), //Ignored
				DevExpress.ZenmeRix.Platform.Drawing.Image.ConvertFrom(Images16x16.Images[460]), //ObsoleteSuccess
				DevExpress.ZenmeRix.Platform.Drawing.Image.ConvertFrom(Images16x16.Images[463])  //ObsoleteFailed
		   };
		}

		private void CleanUp()
		{
			if (_TestsSearcher != null)
			{
				// The searcher is unhooked before Abort, so a last ScopeChecked or SearchFinished
				// callback cannot reach the cleared state.
				_TestsSearcher.ScopeChecked -= new TestsBackgroundSearcher.ScopeCheckedHandler(TestsSearcher_ScopeChecked);
				_TestsSearcher.SearchFinished -= new TestsBackgroundSearcher.FinishCheckHandler(TestsSearcher_SearchFinished);
				_TestsSearcher.Abort();
				_TestsSearcher.Dispose();
				_TestsSearcher = null;
			}

			if (_TestRunner != null)
			{
				_TestRunner.CleanUp();
			}

			if (_OutputFeedback != null)
			{
				_OutputFeedback.CleanUp();
			}

			if (_Tests != null)
			{
				_Tests.Clear();
			}

			if (_ActiveTile != null &&
				_ActiveTile.Data != null)
			{
				_ActiveTile.Data.CleanUp();
			}

			if (_ProjectTestsSearched != null)
			{
				_ProjectTestsSearched.Clear();
			}

			if (_OpenedDocuments != null)
			{
				_OpenedDocuments.Clear();
			}

			if (_PlatformImages != null)
			{
				_PlatformImages.Clear();
			}

			if (_TotalTestCount != null)
			{
				_TotalTestCount.Clear();
			}

			if (_CustomItems != null)
			{
				foreach (var item in _CustomItems)
				{
					item.Remove();
				}
				_CustomItems.Clear();
			}

			// Clearing Instance lets a later instance run InitializeComponent and initialize
			// again.
			Instance = null;
			_TestRunner = null;
			_OutputFeedback = null;
			_MainThreadContext = null;

			// Clearing the static options forces the next Options access to reload them from
			// storage.
			_Options = null;
			_ProjectTestsSearched = null;
			_OpenedDocuments = null;
			_PlatformImages = null;
			_Tests = null;
			_ActiveTile = null;
			_ProgressVisualizer = null;
			_MainThreadContext = null;
			_TotalTestCount = null;
			_CustomItems = null;
			CoverageState = CoverageState.NotCoverage;
			coverageExecutor = null;
		}

		/// <summary>
		/// Every subscription here has a matching removal in UnHandleEvents; ProjectItemLoaded
		/// shares the handler of ProjectItemParsed.
		/// </summary>
		private void HandleEvents()
		{
			EventNexus.DocumentRenamed += new DocumentRenamedEventHandler(EventNexus_DocumentRenamed);
			EventNexus.DocumentOpening += new DocumentOpeningEventHandler(EventNexus_DocumentOpening);
			EventNexus.ProjectItemRemoved += new ProjectItemHandler(EventNexus_ProjectItemRemoved);
			EventNexus.ProjectItemAdded += new ProjectItemHandler(EventNexus_ProjectItemAdded);
			EventNexus.AfterSolutionClosing += new DefaultHandler(EventNexus_AfterSolutionClosing);
			EventNexus.SolutionParsed += new EventHandler(EventNexus_SolutionParsed);
			EventNexus.SolutionOpened += new DefaultHandler(EventNexus_SolutionOpened);
			EventNexus.OptionsChanged += new OptionsChangedEventHandler(EventNexus_OptionsChanged);
			EventNexus.ProjectRenamed += new ProjectRenamedHandler(EventNexus_ProjectRenamed);
			AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
			EventNexus.DebuggerEnterDesignMode += new DebuggerEnterDesignModeHandler(EventNexus_DebuggerEnterDesignMode);
			EventNexus.EditorScrolled += new EditorScrolledEventHandler(EventNexus_EditorScrolled);
			EventNexus.ZenmeRixLoaded += new ZenmeRixLoadedEventHandler(EventNexus_ZenmeRixLoaded);
			EventNexus.DecorateLanguageElement += new DecorateLanguageElementEventHandler(EventNexus_DecorateLanguageElement);
			EventNexus.BuildBegin += new BuildEventHandler(EventNexus_BuildBegin);
			EventNexus.BuildDone += new BuildEventHandler(EventNexus_BuildDone);
			EventNexus.ProjectRemoved += new ProjectHandler(EventNexus_ProjectRemoved);
			EventNexus.ProjectAdded += new ProjectHandler(EventNexus_ProjectAdded);

			EventNexus.BeforeTemplateExpand += new BeforeTemplateExpandEventHandler(EventNexus_BeforeTemplateExpand);
			EventNexus.AfterTemplateExpand += new AfterTemplateExpandEventHandler(EventNexus_AfterTemplateExpand);

			EventNexus.ProjectItemParsed += new ProjectItemParsedEventHandler(EventNexus_ProjectItemParsed);
			EventNexus.ProjectItemLoaded += new ProjectItemLoadedEventHandler(EventNexus_ProjectItemParsed);
			EventNexus.AfterParse += new AfterParseEventHandler(EventNexus_AfterParse);
		}

		private void UnHandleEvents()
		{
			EventNexus.ProjectRenamed -= new ProjectRenamedHandler(EventNexus_ProjectRenamed);
			EventNexus.OptionsChanged -= new OptionsChangedEventHandler(EventNexus_OptionsChanged);
			EventNexus.ProjectItemRemoved -= new ProjectItemHandler(EventNexus_ProjectItemRemoved);
			EventNexus.ProjectItemAdded -= new ProjectItemHandler(EventNexus_ProjectItemAdded);
			EventNexus.AfterSolutionClosing -= new DefaultHandler(EventNexus_AfterSolutionClosing);
			EventNexus.SolutionParsed -= new EventHandler(EventNexus_SolutionParsed);
			EventNexus.SolutionOpened -= new DefaultHandler(EventNexus_SolutionOpened);
			EventNexus.DocumentRenamed -= new DocumentRenamedEventHandler(EventNexus_DocumentRenamed);
			EventNexus.DocumentOpening -= new DocumentOpeningEventHandler(EventNexus_DocumentOpening);
			AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
			EventNexus.DebuggerEnterDesignMode -= new DebuggerEnterDesignModeHandler(EventNexus_DebuggerEnterDesignMode);
			EventNexus.EditorScrolled -= new EditorScrolledEventHandler(EventNexus_EditorScrolled);
			EventNexus.ZenmeRixLoaded -= new ZenmeRixLoadedEventHandler(EventNexus_ZenmeRixLoaded);
			EventNexus.DecorateLanguageElement -= new DecorateLanguageElementEventHandler(EventNexus_DecorateLanguageElement);
			EventNexus.BuildBegin -= new BuildEventHandler(EventNexus_BuildBegin);
			EventNexus.BuildDone -= new BuildEventHandler(EventNexus_BuildDone);
			EventNexus.ProjectRemoved -= new ProjectHandler(EventNexus_ProjectRemoved);
			EventNexus.ProjectAdded -= new ProjectHandler(EventNexus_ProjectAdded);

			EventNexus.BeforeTemplateExpand -= new BeforeTemplateExpandEventHandler(EventNexus_BeforeTemplateExpand);
			EventNexus.AfterTemplateExpand -= new AfterTemplateExpandEventHandler(EventNexus_AfterTemplateExpand);

			EventNexus.ProjectItemParsed -= new ProjectItemParsedEventHandler(EventNexus_ProjectItemParsed);
			EventNexus.ProjectItemLoaded -= new ProjectItemLoadedEventHandler(EventNexus_ProjectItemParsed);
			EventNexus.AfterParse -= new AfterParseEventHandler(EventNexus_AfterParse);
		}

		/// <summary>
		/// Matches the exact ProviderName in a linear search; returns null for a null or empty name
		/// or an unknown provider.
		/// </summary>
		internal UnitTestProvider GetProviderByName(string providerName)
		{
			if (string.IsNullOrEmpty(providerName))
			{
				return null;
			}
			foreach (UnitTestProvider provider in Providers)
			{
				if (provider.ProviderName == providerName)
				{
					return provider;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns only the TestMethodCandidate entries, in their original order.
		/// </summary>
		private TestMethodCollection GetTestsCandidats(TestMethodCollection tests)
		{
			TestMethodCollection candidats = new TestMethodCollection();
			foreach (TestMethod test in tests)
			{
				if (test is TestMethodCandidate)
				{
					candidats.Add(test);
				}
			}
			return candidats;
		}

		/// <summary>
		/// Queues every open document that belongs to a project, then resolves the names recorded
		/// in _OpenedDocuments.
		/// </summary>
		private void EnqueueOpenedFiles()
		{
			if (_OpenedDocuments == null)
			{
				return;
			}
			List<string> processedFiles = new List<string>();
			foreach (TextDocument textDoc in CodeRush.Documents.AllTextDocuments)
			{
				if (textDoc.Project != null)
				{
					processedFiles.Add(textDoc.FullName);
					EnqueueUnique(textDoc.FileNode, textDoc.FullName);
				}
			}
			// Walks backwards because resolved entries are removed; unresolved entries stay for a
			// later call.
			for (int i = _OpenedDocuments.Count - 1; i >= 0; i--)
			{
				string docName = _OpenedDocuments[i];
				ProjectElement project = null;
				string name = docName;
				// A "file*project" entry carries its project; a plain path is matched against an
				// open document's Path to find the project.
				if (docName.Contains("*"))
				{
					string[] strParts = docName.Split(new char[] { '*' });
					project = FindProjectInActiveSolution(strParts[1]);
					name = strParts[0];
				}
				else
				{
					foreach (TextDocument textDoc in CodeRush.Documents.AllTextDocuments)
					{
						if (textDoc.Project != null && string.Compare(textDoc.Path, docName) == 0)
						{
							project = textDoc.ProjectElement;
							break;
						}
					}
				}
				// A file already queued by the first loop is not queued again.
				if (project != null && !processedFiles.Contains(name))
				{
					SourceFile srcFile = project.FindDiskFile(name);
					if (srcFile != null)
					{
						_OpenedDocuments.Remove(docName);
						EnqueueUnique(srcFile);
					}
				}
			}
		}

		/// <summary>
		/// Yields each selected project node, and each selected project item whose Object is itself
		/// a project; other selections are skipped.
		/// </summary>
		private IEnumerable<EnvDTE.Project> GetSelectedEnvDTEProject()
		{
			IEnumerable<UIHierarchyItem> items = GetSelectedItemInSolutionExplorer();
			if (items == null)
			{
				yield break;
			}
			foreach (UIHierarchyItem item in items)
			{
				EnvDTE.Project project = null;
				project = item.Object as EnvDTE.Project;
				if (project != null)
				{
					yield return project;
					continue;
				}
				ProjectItem projectItem = item.Object as ProjectItem;
				if (projectItem != null)
				{
					project = projectItem.Object as EnvDTE.Project;
				}
				if (project != null)
				{
					yield return project;
				}
			}
		}

		private string GetSelectedProjectName()
		{
			// The first selected project wins; the result is an empty string when there is none or
			// it has no name.
			EnvDTE.Project project = GetSelectedEnvDTEProject().FirstOrDefault();
			if (project == null || string.IsNullOrEmpty(project.FullName))
			{
				return string.Empty;
			}
			return project.FullName;
		}

		private ProjectElement FindProjectInActiveSolution(string projectName)
		{
			if (string.IsNullOrEmpty(projectName))
			{
				return null;
			}
			SolutionElement solution = CodeRush.Source.ActiveSolution;
			if (solution == null)
			{
				return null;
			}
			// Matches by full name in the active solution; returns null when there is no solution
			// or no name.
			return solution.GetProjectByFullName(projectName);
		}

		private bool CurrentIsTextDocument()
		{
			// Any failure while reading the active window is treated as having no text document.
			try
			{
				return CodeRush.Windows.Active.Document != null;
			}
			catch
			{
			}
			return false;
		}

		/// <summary>
		/// With a text document focused, its project is used even if Solution Explorer shows
		/// another selection.
		/// </summary>
		private IProjectElement GetSelectedProject()
		{
			if (CurrentIsTextDocument() &&
				TextDocument.Active != null)
			{
				return TextDocument.Active.ProjectElement;
			}
			string projectName = GetSelectedProjectName();
			return FindProjectInActiveSolution(projectName);
		}

		/// <summary>
		/// Lazily yields the parsed project for each selected DTE project, skipping unnamed ones
		/// and those missing from the active solution.
		/// </summary>
		private IEnumerable<IProjectElement> GetSelectedProjects()
		{
			foreach (EnvDTE.Project selectedProject in GetSelectedEnvDTEProject())
			{
				if (string.IsNullOrEmpty(selectedProject.FullName))
				{
					continue;
				}
				ProjectElement project = FindProjectInActiveSolution(selectedProject.FullName);
				if (project == null)
				{
					continue;
				}
				yield return project;
			}
		}

		/// <summary>
		/// When a text document is active, only the active source file is returned, without
		/// checking it for tests.
		/// </summary>
		private List<SourceFile> GetSelectedProjectItemsWithTests(bool forceSearch)
		{
			if (CurrentIsTextDocument())
			{
				return new List<SourceFile>() { CodeRush.Source.ActiveSourceFile };
			}
			IEnumerable<UIHierarchyItem> items = GetSelectedItemInSolutionExplorer();
			if (items == null)
			{
				return null;
			}
			List<SourceFile> files = new List<SourceFile>();
			foreach (UIHierarchyItem item in items)
			{
				ProjectItem projectItem = item.Object as ProjectItem;
				if (projectItem == null)
				{
					continue;
				}
				if (projectItem.ContainingProject == null)
				{
					continue;
				}
				ProjectElement project = FindProjectInActiveSolution(projectItem.ContainingProject.FullName);
				if (project == null)
				{
					continue;
				}
				// Folders are expanded recursively into their compilable files.
				files.AddRange(GetFilesForProjectItem(forceSearch, projectItem, project));
				if (forceSearch)
				{
					// With forceSearch, files were queued one by one, and this waits for the
					// search before the next item so the tests are up to date.
					WaitEndOfSearch();
				}
			}
			// The selection counts only if at least one known test has its fixture file among
			// these files; otherwise the result is null.
			TestMethodCollection testsInFiles = GetTestsInFiles(files);
			if (testsInFiles != null && testsInFiles.Count > 0)
			{
				return files;
			}
			return null;
		}

		/// <summary>
		/// Collects the compilable source files of a project item, expanding folders.
		/// </summary>
		private List<SourceFile> GetFilesForProjectItem(bool forceSearch, ProjectItem projectItem, ProjectElement project)
		{
			List<SourceFile> files = new List<SourceFile>();
			// DTE file-name indexes are 1-based.
			for (short i = 1; i <= projectItem.FileCount; i++)
			{
				string filename = projectItem.FileNames[i];
				if (string.IsNullOrEmpty(filename))
				{
					continue;
				}
				SourceFile srcFile = project.FindDiskFile(filename);
				if (srcFile == null)
				{
					// A name that is not a source file but is an existing directory is treated as
					// a folder, and its sub-items are walked.
					if (Directory.Exists(filename))
					{
						foreach (ProjectItem subItem in projectItem.ProjectItems)
						{
							files.AddRange(GetFilesForProjectItem(forceSearch, subItem, project));
						}
					}
				}
				else if (FileIsCompilable(srcFile))
				{
					files.Add(srcFile);
					if (forceSearch)
					{
						// Each file opens a collecting phase and is queued, so the caller's
						// WaitEndOfSearch blocks until the search ends.
						OnCollectingTestsStarted();
						EnqueueUnique(srcFile);
					}
				}
			}
			return files;
		}

		/// <summary>
		/// SelectedItems may hold one UIHierarchyItem or an object array of them. When it holds
		/// neither, the tree under the first root item is searched for a selected node, and that
		/// result can be null.
		/// </summary>
		private IEnumerable<UIHierarchyItem> GetSelectedItemInSolutionExplorer()
		{
			UIHierarchy slnExplorer = CodeRush.ApplicationObject.Windows.Item(Constants.vsWindowKindSolutionExplorer).Object as UIHierarchy;
			if (slnExplorer.SelectedItems == null)
			{
				yield break;
			}
			UIHierarchyItem item = slnExplorer.SelectedItems as UIHierarchyItem;
			if (item != null)
			{
				yield return item;
				yield break;
			}
			object[] items = slnExplorer.SelectedItems as object[];
			if (items != null)
			{
				foreach (object arrayItem in items)
				{
					item = arrayItem as UIHierarchyItem;
					if (item == null)
					{
						continue;
					}
					yield return item;
				}
				yield break;
			}
			if (slnExplorer != null &&
				slnExplorer.UIHierarchyItems.Count > 0)
			{
				yield return GetSelectedItemInSolutionExplorer(slnExplorer.UIHierarchyItems.Item(1));
				yield break;
			}
		}

		/// <summary>
		/// Depth-first over the children; returns the first selected node, or null.
		/// </summary>
		private UIHierarchyItem GetSelectedItemInSolutionExplorer(UIHierarchyItem item)
		{
			if (item.UIHierarchyItems.Count > 0)
			{
				for (int i = 1; i <= item.UIHierarchyItems.Count; i++)
				{
					UIHierarchyItem hierarchyItem = item.UIHierarchyItems.Item(i);
					if (hierarchyItem != null &&
						hierarchyItem.IsSelected)
					{
						return hierarchyItem;
					}
					UIHierarchyItem childItem = GetSelectedItemInSolutionExplorer(hierarchyItem);
					if (childItem != null &&
						childItem.IsSelected)
					{
						return childItem;
					}
				}
			}
			return null;
		}

		private bool FileIsCompilable(SourceFile fileNode)
		{
			if (fileNode == null)
			{
				return false;
			}
			// Only files whose build action is Compile count.
			return CodeRush.Source.GetBuildAction(fileNode) == SourceFileBuildAction.Compile;
		}


		private void RunTests(List<SourceFile> files)
		{
			if (files == null ||
				files.Count == 0)
				return;

			TestMethodCollection tests = GetTestsInFiles(files);
			if (tests == null || tests.Count <= 0)
				return;

			Execute(tests);
		}

		/// <summary>
		/// Converts source files to their names, skipping null entries.
		/// </summary>
		internal TestMethodCollection GetTestsInFiles(List<SourceFile> files)
		{
			List<string> fileNames = new List<string>();
			if (files != null)
			{
				for (int i = 0; i < files.Count; i++)
				{
					SourceFile sourceFile = files[i];
					if (sourceFile == null)
					{
						continue;
					}
					fileNames.Add(sourceFile.Name);
				}
			}
			return GetTestsInFiles(fileNames);
		}

		/// <summary>
		/// Returns the known tests whose fixture file is one of the names; tests are matched on
		/// File, not on MethodFile. The dictionary drops duplicate names, and empty names are
		/// ignored.
		/// </summary>
		internal TestMethodCollection GetTestsInFiles(List<string> fileNames)
		{
			TestMethodCollection tests = new TestMethodCollection();
			if (InternalTests == null)
			{
				return tests;
			}
			Dictionary<string, string> processedNames = new Dictionary<string, string>();
			foreach (string name in fileNames)
			{
				if (!string.IsNullOrEmpty(name) &&
					!processedNames.ContainsKey(name))
				{
					processedNames.Add(name, name);
				}
			}
			for (int i = 0; i < InternalTests.Count; i++)
			{
				TestMethod test = InternalTests[i];
				if (test == null)
				{
					continue;
				}
				if (string.IsNullOrEmpty(test.File))
				{
					continue;
				}
				if (!processedNames.ContainsKey(test.File))
				{
					continue;
				}
				tests.Add(test);
			}
			return tests;
		}

		/// <summary>
		/// Prepares a run and builds the filtered projects; true means the run may start.
		/// </summary>
		private bool SetupStartTests(TestFiltersByProject filters)
		{
			// Empty filters, or a build already in progress, return false with no state changed.
			if (filters == null || filters.IsEmpty)
			{
				return false;
			}
			if (ServiceState == TestServiceState.Building)
			{
				return false;
			}
			IProfilingTask task = CodeRush.Profiling.Task("Prepare tests before build.");
			TestMethodCollection testsToRebuild = new TestMethodCollection();
			// The matching tests are collected before any reset, so the count per project is still
			// available later for progress.
			testsToRebuild.AddRange(filters.FilterTests(InternalTests));
			// With ClearAllBeforeRun every test is reset and reported; otherwise only the matching
			// tests are.
			if (Options.ClearAllBeforeRun)
			{
				InternalTests.ResetTests();
				OnTestsReset(InternalTests);
			}
			else
			{
				testsToRebuild.ResetTests();
				OnTestsReset(testsToRebuild);
			}

			// Candidates in the filtered projects are removed from the list and reported before
			// the build.
			TestMethodCollection candidats = new TestMethodCollection();
			foreach (TestMethod test in InternalTests)
			{
				bool projectInFilters = false;
				foreach (string project in filters.Projects)
				{
					if (test.ProjectName == project)
					{
						projectInFilters = true;
						break;
					}
				}
				if (!projectInFilters)
				{
					continue;
				}
				if (test is TestMethodCandidate)
				{
					candidats.Add(test);
				}
			}
			if (candidats != null && candidats.Count > 0)
			{
				foreach (TestMethod test in candidats)
				{
					InternalTests.Remove(test);
				}
				OnTestsRemoved(candidats);
			}
			if (task != null)
			{
				task.End();
				task = null;
			}
			task = CodeRush.Profiling.Task("Build projects before run tests.");
			TestServiceState oldServiceState = ServiceState;
			// Building makes any nested SetupStartTests return false during the build;
			// finally restores the previous state.
			_ServiceState = TestServiceState.Building;
			StringBuilder sb = new StringBuilder("Build projects for filters:\r\n");
			foreach (string project in filters.Projects)
			{
				sb.AppendLine(string.Format("  Filters for project '{0}':", project));
				foreach (ITestFilter filter in filters[project])
				{
					sb.AppendLine(string.Format("    Filter type: {0}", filter.FilterType));
				}
			}
			LogAgent.SendStrings(DevExpress.CodeRush.Diagnostics.ImageTypeClass.Warning, "Build projects for filters", sb.ToString());
			try
			{
				// With builds disabled, the run proceeds as if the build had succeeded.
				if (Options.DisableBuild)
				{
					LogAgent.SendMsg(DevExpress.CodeRush.Diagnostics.ImageTypeClass.Warning, "Build disabled.");
					return true;
				}
				// The run proceeds only if the build succeeded.
				return BuildHelper.BuildProjects(filters.Projects);
			}
			finally
			{
				// This runs on success, on failure and when builds are disabled. Each filtered
				// project's expected count is its number of matched tests: with 3 matches in P1
				// and none in P2, P1 gets 3 and P2 gets 0, for a total of 3. SetCollectedTests may
				// later replace these counts.
				_ServiceState = oldServiceState;
				foreach (string project in filters.Projects)
				{
					int count = 0;
					foreach (var test in testsToRebuild)
					{
						if (test.ProjectName == project)
							count++;
					}
					_TotalTestCount.Set(project, count);
				}
				// Progress starts again from zero.
				_TestsRunned = 0;

				if (task != null)
				{
					task.End();
				}
			}
		}

		private IElement GetActiveValidElement()
		{
			return GetElementAtPoint(CodeRush.Caret.SourcePoint);
		}

		/// <summary>
		/// Returns the test-relevant element at a point, after bringing the active document's parse
		/// up to date.
		/// </summary>
		private IElement GetElementAtPoint(SourcePoint point)
		{
			if (point.IsEmpty)
			{
				return null;
			}
			TextDocument doc = TextDocument.Active;
			// When the active document has unparsed edits, it is reparsed and the resulting search
			// is awaited, so the element found and its tests reflect the current text. _Updating
			// is set first so WaitEndOfSearch has a phase to wait on.
			if (doc != null && doc.SourceModelCache.TextChanged)
			{
				_Updating = true;
				_TestToFocus = null;
				doc.ParseIfTextChanged();
				WaitEndOfSearch();
			}
			IElement element = CodeRush.Source.GetNodeAt(point);
			if (element == null)
			{
				return null;
			}
			return GetCorrectElement(element);
		}

		/// <summary>
		/// Accepts types, namespaces, members, and variables that are neither local nor detail
		/// nodes. Null is also accepted so the climb in GetCorrectElement stops at the root.
		/// </summary>
		private bool IsCorrectElement(IElement element)
		{
			if (element == null)
			{
				return true;
			}
			if (element is ITypeElement)
			{
				return true;
			}
			if (element is INamespaceElement)
			{
				return true;
			}
			Variable variable = element as Variable;
			if (variable != null)
			{
				return !variable.IsLocal && !variable.IsDetailNode;
			}
			if (element is IMemberElement)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Moves from an element to the nearest one that IsCorrectElement accepts. Attribute
		/// sections jump to their target, other support elements except attributes move to the next
		/// sibling, and anything else moves to its parent.
		/// </summary>
		private IElement GetCorrectElement(IElement element)
		{
			while (!IsCorrectElement(element))
			{
				AttributeSection attrSec = element as AttributeSection;
				if (attrSec != null)
				{
					element = attrSec.TargetNode;
					continue;
				}
				if (element is SupportElement && !(element is IAttributeElement))
				{
					element = element.NextSibling;
					continue;
				}
				element = element.Parent;
			}
			return element;
		}

		/// <summary>
		/// Returns the Failed and FailedWithChanges tests, in list order.
		/// </summary>
		private TestMethodCollection GetFailedTests()
		{
			TestMethodCollection failedTests = new TestMethodCollection();
			foreach (TestMethod test in InternalTests)
			{
				if (test.Status == TestStatus.FailedWithChanges ||
					test.Status == TestStatus.Failed)
				{
					failedTests.Add(test);
				}
			}
			return failedTests;
		}

		/// <summary>
		/// Resolves the tile's element point in the active text document.
		/// </summary>
		private IElement GetElementAtTile(TileIconVisual tile)
		{
			if (tile == null || tile.Data == null)
			{
				return null;
			}
			SourcePoint point = tile.Data.ElementPoint;
			if (point.IsEmpty)
			{
				return null;
			}
			TextDocument doc = CodeRush.Documents.ActiveTextDocument;
			if (doc == null)
			{
				return null;
			}
			IElement element = doc.GetNodeAt(point);
			return GetCorrectElement(element);
		}

		/// <summary>
		/// Resolves the end and the start of the tile range to elements and runs the more nested
		/// one.
		/// </summary>
		private void ExecuteItemAtTile(bool debug, bool coverage)
		{
			if (_ActiveTile == null ||
				_ActiveTile.Data == null)
			{
				return;
			}
			IElement element = null;
			IElement endElement = null;
			IElement execElement = null;
			SourcePoint pointE = _ActiveTile.Data.Range.End;
			SourcePoint pointS = _ActiveTile.Data.Range.Start;
			if (!pointE.IsEmpty)
			{
				element = GetElementAtPoint(pointE);
			}
			if (!pointS.IsEmpty)
			{
				endElement = GetElementAtPoint(pointS);
			}
			// In Visual Basic, when neither end resolves, the element is looked up again at a
			// point offset from the start.
			if (element == null && endElement == null && CodeRush.Language.IsBasic)
			{
				endElement = GetElementAtPoint(pointS.OffsetPoint(0, -2));
			}
			// When one element contains the other, the inner one is run, so a tile whose ends fall
			// in a method and in its class runs only the method.
			if (element != null && endElement != null)
			{
				if (element.IsParentedBy(endElement))
				{
					execElement = element;
				}
				else if (endElement != null
					&& endElement.IsParentedBy(element))
				{
					execElement = endElement;
				}
			}
			// Otherwise the element at the range end is preferred, then the one at the start.
			if (execElement == null)
			{
				execElement = element;
			}
			if (execElement == null)
			{
				execElement = endElement;
			}
			ExecuteItemAtElement(execElement, debug, coverage);
		}

		/// <summary>
		/// Dispatches by element kind in this order: types, members, namespaces, projects. Any
		/// other element does nothing, and nothing starts while collecting or during a run.
		/// </summary>
		private void ExecuteItemAtElement(IElement element, bool debug, bool coverage)
		{
			if (element == null ||
				_Updating ||
				ServiceState == TestServiceState.TestsStarted)
			{
				return;
			}
			ITypeElement type = element as ITypeElement;
			if (type != null)
			{
				if (debug)
				{
					Debug(type);
				}
				else if (coverage)
				{
					Coverage(type);
				}
				else
				{
					Execute(type);
				}
				return;
			}
			IMemberElement member = element as IMemberElement;
			if (member != null)
			{
				if (debug)
				{
					Debug(member);
				}
				else if (coverage)
				{
					Coverage(member);
				}
				else
				{
					Execute(member);
				}
				return;
			}
			INamespaceElement ns = element as INamespaceElement;
			if (ns != null)
			{
				if (debug)
				{
					Debug(ns);
				}
				else if (coverage)
				{
					Coverage(ns);
				}
				else
				{
					Execute(ns);
				}
				return;
			}
			IProjectElement project = element as IProjectElement;
			if (project != null)
			{
				if (debug)
				{
					Debug(project);
				}
				else if (coverage)
				{
					Coverage(project);
				}
				else
				{
					Execute(project);
				}
				return;
			}
		}

		/// <summary>
		/// Repaints each distinct fixture file once.
		/// </summary>
		private void RepaintIfNeeded(IEnumerable<TestMethod> tests)
		{
			if (tests == null)
			{
				return;
			}
			List<string> processedFileNames = new List<string>();
			foreach (TestMethod test in tests)
			{
				string fileName = test.File;
				if (processedFileNames.Contains(fileName))
				{
					continue;
				}
				processedFileNames.Add(fileName);
				RepaintIfNeeded(fileName);
			}
		}

		/// <summary>
		/// Updates the adornments of every open document whose file name matches, comparing
		/// case-sensitively.
		/// </summary>
		private void RepaintIfNeeded(string fileName)
		{
			if (string.IsNullOrEmpty(fileName))
			{
				return;
			}
			foreach (TextDocument textDoc in CodeRush.Documents.AllTextDocuments)
			{
				if (textDoc.FileNode != null)
				{
					if (string.Compare(textDoc.FileNode.Name, fileName) == 0)
					{
						textDoc.UpdateAdornments();
					}
				}
			}
		}

		private void RepaintIfNeeded(TestMethod test)
		{
			if (test == null)
			{
				return;
			}
			RepaintIfNeeded(test.File);
		}

		/// <summary>
		/// A single result is shown in full; several results, or a result with children, produce a
		/// failure summary instead.
		/// </summary>
		private ToolTipData GetFailedTooltipText(TestMethod test, bool changed)
		{
			string msg = changed ? "Test has failed, but the code has been modified since the last run." : "Test has failed.";
			if (test.TestResults == null || test.TestResults.Length == 0)
			{
				return new ToolTipData(msg);
			}
			if (test.TestResults.Length == 1)
			{
				return GetFailedTooltipText(test.TestResults[0], test.Name, changed);
			}
			return GetFailedTooltipText(test.TestResults, test.Name);
		}

		private ToolTipData GetFailedTooltipText(TestResult testResult, string testName, bool changed)
		{
			string msg = changed ? "Test has failed, but the code has been modified since the last run." : "Test has failed.";
			if (testResult == null)
			{
				return new ToolTipData(msg);
			}
			if (testResult.Children != null && testResult.Children.Length > 0)
			{
				return GetFailedTooltipText(testResult.Children, testName);
			}
			return new ToolTipData(msg, testResult);
		}

		private ToolTipData GetFailedTooltipText(TestResult[] results, string name)
		{
			int count = 0;
			List<TestResult> failedResults = new List<TestResult>();
			foreach (TestResult result in results)
			{
				if (result.Status == TestStatus.FailedWithChanges ||
					result.Status == TestStatus.Failed)
				{
					count++;
					// All failures are counted, but at most nine are attached: with 12 failed
					// results the header reads "Failed: 12 tests" and the first nine results
					// follow.
					if (count < 10)
					{
						failedResults.Add(result);
					}
				}
			}
			// The plural "s" is added only for counts above one.
			ToolTipData data = new ToolTipData(string.Format("Failed: {0} test{1}", count, count > 1 ? "s" : string.Empty));
			foreach (TestResult result in failedResults)
			{
				data.AddTestResult(result);
			}
			return data;
		}

		/// <summary>
		/// Shows the first Ignored result when there is one, otherwise the bare message.
		/// </summary>
		private ToolTipData GetIgnoredTooltipText(TestMethod test)
		{
			if (test == null)
			{
				return new ToolTipData("Test has been ignored.");
			}

			TestResult[] testResults = test.TestResults;
			if (testResults == null || testResults.Length == 0)
			{
				return new ToolTipData("Test has been ignored.");
			}

			foreach (TestResult result in testResults)
			{
				if (result.Status == TestStatus.Ignored)
				{
					return new ToolTipData("Test has been ignored.", result);
				}
			}
			return new ToolTipData("Test has been ignored.");
		}

		/// <summary>
		/// Maps the test's status to tooltip text; a status not listed here gives null.
		/// </summary>
		private ToolTipData GetTooltipText(TestMethod test)
		{
			if (test == null)
			{
				return null;
			}
			switch (test.Status)
			{
				case TestStatus.Pending:
					return new ToolTipData("Test is ready to run.");
				case TestStatus.Passed:
					return new ToolTipData("Test has passed.");
				case TestStatus.Failed:
					return GetFailedTooltipText(test, false);
				case TestStatus.Ignored:
					return GetIgnoredTooltipText(test);
				case TestStatus.PassedWithChanges:
					return new ToolTipData("Test has passed however there have\nbeen changes to code since the last run.");
				case TestStatus.FailedWithChanges:
					return GetFailedTooltipText(test, true);
			}
			return null;
		}

		/// <summary>
		/// Builds a fixture tooltip with coloured lines for the failed, ignored and passed counts,
		/// in that order and separated by line breaks. Returns null when the fixture has no tests
		/// or nothing to show.
		/// </summary>
		private ToolTipData GetTooltipText(ITypeElement type)
		{
			if (type == null)
			{
				return null;
			}
			string fullName = TestMethod.GetFullName(type);
			TestMethodCollection tests = InternalTests.GetTestsByFixture(fullName);
			if (tests == null || tests.Count == 0)
			{
				return null;
			}
			int passed = 0, failed = 0, ignored = 0, pending = 0, total = 0;
			// ProcessEveryTestStep decides how the counts are gathered.
			tests.GetCounts(out total, out failed, out passed, out ignored, Options.ProcessEveryTestStep);
			List<System.Windows.Documents.Inline> inlines = new List<System.Windows.Documents.Inline>();
			if (failed > 0)
			{
				inlines.Add(ToolTipData.GetColoredText(string.Format("{0} failed", failed), System.Windows.Media.Colors.Red));
			}
			if (ignored > 0)
			{
				if (inlines.Count > 0)
				{
					inlines.Add(new System.Windows.Documents.LineBreak());
				}
				inlines.Add(ToolTipData.GetColoredText(string.Format("{0} ignored", ignored), 255,148,0));
			}
			if (passed > 0)
			{
				if (inlines.Count > 0)
				{
					inlines.Add(new System.Windows.Documents.LineBreak());
				}
				inlines.Add(ToolTipData.GetColoredText(string.Format("{0} passed", passed), 0, 128, 0));
			}
			if (pending > 0)
			{
				if (inlines.Count > 0)
				{
					inlines.Add(new System.Windows.Documents.LineBreak());
				}
				inlines.Add(ToolTipData.GetColoredText(string.Format("{0} pending", pending), 100, 100, 100));
			}
			if (inlines.Count == 0)
			{
				return null;
			}
			return new ToolTipData(inlines.ToArray());
		}

		/// <summary>
		/// True when some ancestor of the element is a SourceFile.
		/// </summary>
		private bool HasValidParentsChainToSourceFile(LanguageElement element)
		{
			if (element == null)
			{
				return false;
			}
			LanguageElement parent = element.Parent;
			while (parent != null)
			{
				if (parent is SourceFile)
				{
					return true;
				}
				parent = parent.Parent;
			}
			return false;
		}

		/// <summary>
		/// Returns the member, class or namespace that a tile belongs to.
		/// </summary>
		private LanguageElement GetCorrectLanguageElement(LanguageElement element)
		{
			if (element == null)
			{
				return null;
			}
			LanguageElement languageElement = null;
			if (element is Member || element is Class || element is Namespace)
			{
				languageElement = element;
			}
			else
			{
				DevExpress.CodeRush.StructuralParser.Attribute attr = element as DevExpress.CodeRush.StructuralParser.Attribute;
				if (attr == null)
				{
					return null;
				}
				// The declaration an attribute is written for is its section's target.
				AttributeSection section = attr.Parent as AttributeSection;
				LanguageElement target = section == null ? null : section.TargetNode;
				if (target is Member || target is Class)
				{
					languageElement = target;
				}
			}
			return languageElement;
		}

		/// <summary>
		/// The tile covers two characters on one line, starting at the chosen position.
		/// </summary>
		private SourceRange GetBestTileRange(LanguageElement element, TextDocument doc)
		{
			SourcePoint point = GetBestTilePosition(element, doc);
			if (point.IsEmpty) { return SourceRange.Empty; }
			return new SourceRange(point.Line, point.Offset, point.Line, point.Offset + 2);
		}

		/// <summary>
		/// Without attributes, the tile goes at the end of the name's line. With attributes, the
		/// attribute section lowest in the file is used, and the first one wins a tie.
		/// </summary>
		private SourcePoint GetBestTilePosition(LanguageElement element, TextDocument doc)
		{
			if (element == null || doc == null)
			{
				return SourcePoint.Empty;
			}
			SourcePoint point = element.NameRange.Start;
			if (point.IsEmpty)
			{
				return SourcePoint.Empty;
			}
			IHasAttributes hasAttrs = element as IHasAttributes;
			if (hasAttrs != null && hasAttrs.Attributes != null && hasAttrs.Attributes.Count > 0)
			{
				IAttributeSectionElement[] attrSections = GetAttributeSections(hasAttrs.Attributes);
				for (int i = 0; i < attrSections.Length; i++)
				{
					SourcePoint newPoint = attrSections[i].FirstNameRange.Start;
					if (i == 0)
					{
						point = newPoint;
						continue;
					}
					if (point.Line < newPoint.Line)
					{
						point = newPoint;
					}
				}
				if (point.Line <= 0)
				{
					return SourcePoint.Empty;
				}
				int offset = doc.OffsetToTabColumn(point.Line, point.Offset);
				int elementEndLine = point.Line;
				SourceRange nameRange = element.NameRange;
				if (elementEndLine == nameRange.Start.Line || offset < 3)
				{
					return new SourcePoint(point.Line, doc.GetLastCharacterOffset(point.Line));
				}
				return new SourcePoint(point.Line, point.Offset - 2);
			}
			if (point.Line <= 0)
			{
				return SourcePoint.Empty;
			}
			return new SourcePoint(point.Line, doc.GetLastCharacterOffset(point.Line));
		}

		/// <summary>
		/// Chooses a failed tile when any test with the method's full name has failed, otherwise
		/// the plain status tile.
		/// </summary>
		private TileIconData GetMethodTile(IMemberElement method, SourceRange tileRange, out List<int> errorLines)
		{
			errorLines = new List<int>();
			if (method == null ||
				method.FirstFile == null ||
				tileRange.IsEmpty)
			{
				return null;
			}
			string fullName = TestMethod.GetFullName(method);
			string fileName = method.FirstFile.Name;
			SourceRange range = method.FirstNameRange.ToSourceRange();
			TestMethodCollection failedTests = new TestMethodCollection();
			// Several tests can share one full name, so all of them are checked.
			foreach (TestMethod test in InternalTests)
			{
				if (test.FullName != fullName)
				{
					continue;
				}
				if (test.Status == TestStatus.FailedWithChanges ||
					test.Status == TestStatus.Failed)
				{
					failedTests.Add(test);
				}
			}
			if (failedTests.Count == 0)
			{
				return GetNotFailedMethodTile(method, tileRange, fullName, fileName);
			}
			return GetFailedMethodTile(method, tileRange, errorLines, failedTests);
		}

		/// <summary>
		/// The tile takes the status of the last failed test and lists the results of all of them.
		/// With HighlightErrorLine, each Failed (not FailedWithChanges) test adds the line named in
		/// its first result's stack trace.
		/// </summary>
		private TileIconData GetFailedMethodTile(IMemberElement method, SourceRange tileRange, List<int> errorLines, TestMethodCollection failedTests)
		{
			List<TestResult> testResults = new List<TestResult>();
			TestStatus status = TestStatus.Failed;
			foreach (TestMethod test in failedTests)
			{
				status = test.Status;
				if (test.Status == TestStatus.Failed &&
					Options.HighlightErrorLine)
				{
					string stackTrace = (test.TestResults != null && test.TestResults.Length != 0) ? test.TestResults[0].StackTrace : string.Empty;
					int errorLine = GetErrorLine(method, stackTrace);
					if (!errorLines.Contains(errorLine))
					{
						errorLines.Add(errorLine);
					}
				}
				if (test.TestResults != null && test.TestResults.Length != 0)
				{
					testResults.AddRange(test.TestResults);
				}
			}
			return new TileIconData(tileRange, method.FirstRange.Start, _PlatformImages[ImagesHelper.GetIndexPlatform(status)], GetFailedTooltipText(testResults.ToArray(), method.Name));
		}

		/// <summary>
		/// Looks the test up by full name, then falls back to a test declared in the same file with
		/// the same name and name range; null means no tile.
		/// </summary>
		private TileIconData GetNotFailedMethodTile(IMemberElement method, SourceRange tileRange, string fullName, string fileName)
		{
			TestMethod test = InternalTests[fullName];
			SourceRange range = method.FirstNameRange.ToSourceRange();
			if (test == null)
			{
				foreach (TestMethod item in InternalTests)
				{
					if (item.MethodFile == fileName && item.Name == method.Name && item.NameRange == range)
					{
						test = item;
						break;
					}
				}
			}
			if (test == null)
			{
				return null;
			}
			return new TileIconData(tileRange, method.FirstRange.Start, _PlatformImages[ImagesHelper.GetIndexPlatform(test.Status)], GetTooltipText(test));
		}

		/// <summary>
		/// Returns the first stack-trace line number whose file matches the member's file, ignoring
		/// case, and that falls within the member's range; returns int.MinValue when there is none.
		/// </summary>
		private int GetErrorLine(IMemberElement member, string stackTrace)
		{
			if (member == null || string.IsNullOrEmpty(stackTrace))
			{
				return int.MinValue;
			}
			SourceRange range = member.FirstRange;
			string fileName = member.FirstFile.Name;
			// Frames are split on Environment.NewLine, and empty lines are dropped.
			string[] strings = stackTrace.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
			foreach (string str in strings)
			{
				string at;
				string methodName;
				string methodParams;
				string file;
				string lineNum;
				DevExpress.CodeRush.Core.Testing.TestResult.SplitStackLine(str, out at, out methodName, out methodParams, out file, out lineNum);
				int l;
				if (string.IsNullOrEmpty(lineNum) || string.IsNullOrEmpty(file) || string.Compare(file, fileName, true) != 0 ||
					!int.TryParse(lineNum, out l) || !range.Contains(l, 1))
				{
					continue;
				}
				return l;
			}
			return int.MinValue;
		}

		/// <summary>
		/// A fixture tile appears only when the fixture has tests, and it shows the fixture's
		/// combined status.
		/// </summary>
		private TileIconData GetTypeTile(ITypeElement type, SourceRange tileRange)
		{
			if (type == null || tileRange.IsEmpty)
			{
				return null;
			}
			string fullName = TestMethod.GetFullName(type);
			if (InternalTests.GetTestsByFixture(fullName).Count == 0)
			{
				return null;
			}
			TestStatus status = InternalTests.GetFixtureStatus(fullName);
			return new TileIconData(tileRange, type.FirstNameRange.Start, _PlatformImages[ImagesHelper.GetIndexPlatform(status)], GetTooltipText(type));
		}

		/// <summary>
		/// A namespace tile appears when any test has exactly this namespace; it has no tooltip.
		/// </summary>
		private TileIconData GetNamespaceTile(INamespaceElement ns, SourceRange tileRange)
		{
			if (ns == null || tileRange.IsEmpty)
			{
				return null;
			}
			string fullName = TestMethod.GetFullName(ns);
			bool testIsExists = false;
			for (int i = 0; i < InternalTests.Count; i++)
			{
				if (InternalTests[i].NamespaceFullName == fullName)
				{
					testIsExists = true;
					break;
				}
			}
			if (!testIsExists)
			{
				return null;
			}
			TestStatus status = InternalTests.GetNamespaceStatus(fullName);
			return new TileIconData(tileRange, ns.FirstNameRange.Start, _PlatformImages[ImagesHelper.GetIndexPlatform(status)], null);
		}

		/// <summary>
		/// Always posts asynchronously, even from the main thread, so the callback runs later; its
		/// exceptions are logged synchronously instead of reaching the message loop.
		/// </summary>
		private void InvokeInMainThread(System.Threading.SendOrPostCallback @delegate)
		{
			if (@delegate == null)
			{
				return;
			}
			_MainThreadContext.Post(state =>
			{
				try
				{
					@delegate(null);
				}
				catch (Exception ex)
				{
					LogAgent.SendExceptionSync(ex);
				}
			}, null);
		}

		/// <summary>
		/// Starts the solution-wide search once it is both needed and allowed.
		/// </summary>
		private void FindTestsInSolutionIfNeeded(bool enqueueOpenedFiles)
		{
			if (!Options.Enabled)
			{
				return;
			}
			// Requires enabled options, a parsed solution and no finished search; the Building and
			// TestsStarted states also defer the search.
			if (!_SolutionParsed || _SolutionTestsSearched)
			{
				return;
			}

			if (ServiceState != TestServiceState.Pending &&
				ServiceState != TestServiceState.TestsSearching)
			{
				return;
			}
			// The flag is checked again under the lock, so two callers cannot both queue the
			// solution.
			lock (this)
			{
				if (_SolutionTestsSearched)
				{
					return;
				}
				if (enqueueOpenedFiles)
				{
					// Opened files are queued even when no full search is wanted.
					EnqueueOpenedFiles();
				}
				if (!_NeedSearchAllTests)
				{
					return;
				}
				SolutionElement solution = CodeRush.Source.ActiveSolution;
				if (solution == null)
				{
					return;
				}
				LogAgent.SendWarningWithStackTrace("Search tests for solution '{0}'", solution.FilePath);
				// Files that already hold tests are skipped per project, so a repeated search
				// covers only new files.
				Dictionary<string, List<string>> existingFiles = GetExistingFiles();
				foreach (ProjectElement project in solution.AllProjects)
				{
					List<string> filesToSkip = existingFiles.ContainsKey(project.FullName) ? existingFiles[project.FullName] : null;
					FindTestsInProjectIfNeeded(project, filesToSkip);
				}
				// The search is marked done only after every project has been queued.
				_SolutionTestsSearched = true;
			}
		}

		/// <summary>
		/// Maps each project name to the distinct fixture files of its known tests.
		/// </summary>
		private Dictionary<string, List<string>> GetExistingFiles()
		{
			Dictionary<string, List<string>> existingFiles = new Dictionary<string, List<string>>();
			if (InternalTests == null)
			{
				return existingFiles;
			}
			for (int i = 0, testCount = InternalTests.Count; i < testCount; i++)
			{
				TestMethod test = InternalTests[i];
				List<string> files = null;
				if (existingFiles.ContainsKey(test.ProjectName))
				{
					files = existingFiles[test.ProjectName];
				}
				else
				{
					files = new List<string>();
					existingFiles.Add(test.ProjectName, files);
				}
				if (!files.Contains(test.File))
				{
					files.Add(test.File);
				}
			}
			return existingFiles;
		}

		/// <summary>
		/// Queues all files of a supported, buildable project that has not been searched yet.
		/// </summary>
		private void FindTestsInProjectIfNeeded(ProjectElement project, List<string> filesToSkip)
		{
			if (project == null ||
				_ProjectTestsSearched[project.FullName] != null)
			{
				return;
			}
			UnitTestProvider[] providers = GetProviderForProjects(project);
			if (providers == null || providers.Length == 0)
			{
				return;
			}
			if (!BuildHelper.ShouldBuild(project))
			{
				return;
			}
			string defaultNamespace = project.DefaultNamespace;
			// The project is marked before its files are queued, so a second call returns at once.
			_ProjectTestsSearched[project.FullName] = project.FullName;
			foreach (ISourceFile file in project.AllFiles)
			{
				if (filesToSkip != null)
				{
					// Skip names are compared with the file path for SourceFile entries and with
					// FullName otherwise.
					string name = file is SourceFile ? ((SourceFile)file).FilePath : file.FullName;
					if (filesToSkip.Contains(name))
					{
						continue;
					}
				}
				// The first file actually queued switches the state to TestsSearching and opens
				// the collecting phase; later files do not repeat this.
				if (_TestsSearcher.EnqueueUnique(file, false))
				{
					if (_ServiceState != TestServiceState.TestsSearching)
					{
						_ServiceState = TestServiceState.TestsSearching;
						OnCollectingTestsStarted();
					}
				}
			}
		}

		/// <summary>
		/// Pumps messages every 100 ms until collecting ends. Each poll that finds the searcher's
		/// queue empty is counted, and the loop gives up on the fourth such poll, about 400 ms of
		/// empty queue, even if _Updating is still set.
		/// </summary>
		private void WaitEndOfSearch()
		{
			int attemptCount = 0;
			while (_Updating)
			{
				System.Threading.Thread.Sleep(100);
				Application.DoEvents();
				if (_TestsSearcher.RemainingItems == 0)
				{
					attemptCount++;
				}
				if (attemptCount > 3)
				{
					break;
				}
			}
			// _Updating is forced off whether the search ended or the wait gave up.
			_Updating = false;
		}

		/// <summary>
		/// Uses the runner window instance; the tile menu handler creates the window first when it
		/// is missing.
		/// </summary>
		private void SetFocusOnTest(TestMethod test)
		{
			if (test == null)
			{
				return;
			}

			TestRunnerWindow.Instance.FocusTest(test);
			TestRunnerWindow.Instance.Show();
		}

		#region public methods
		public void Execute(TestFiltersByProject filters)
		{
			Run(filters, false, false);
		}

		public void Debug(TestFiltersByProject filters)
		{
			Run(filters, true, false);
		}

		/// <summary>
		/// Has the same idle and no-build guard as Run. A single project runs directly with
		/// coverage; several projects are handed to the multi-project coverage executor.
		/// </summary>
		public void Coverage(TestFiltersByProject filters)
		{
			if (filters == null || filters.IsEmpty
				|| ServiceState != TestServiceState.Pending || _BuildManually)
				return;

			if (filters.Projects.Count() == 1)
			{
				Run(filters, false, true);
				return;
			}

			coverageExecutor.Setup(filters);
			coverageExecutor.Start(true);
		}

		/// <summary>
		/// The main method for all runs (both debug, run and coverage runs).
		/// </summary>
		public void Run(TestFiltersByProject filters, bool debug, bool coverage)
		{
			// Every run, debug and coverage start passes through here, and nothing happens unless
			// the service is idle and no build is running.
			if (filters == null || filters.IsEmpty
				|| ServiceState != TestServiceState.Pending || _BuildManually)
				return;

			// The settings are recorded before setup, so RepeatLastTests reuses these filters even
			// if this build fails.
			TestRunner.LastRunIsDebug = debug;
			TestRunner.LastRunIsCoverage = coverage;
			TestRunner.LastRunnedFilters = filters;

			if (!SetupStartTests(filters))
				return;

			// Output buffers are dropped only after a successful setup.
			ClearOutputs();

			bool res = false;

			if (debug)
			{
				res = TestRunner.Debug(filters);
			}
			else if (coverage)
			{
				// When a profiling engine exists, a profiling session is started before the
				// coverage run.
				if (TestRunner.ProfilingEngine != null)
					TestRunner.ProfilingEngine.StartSession();
				res = TestRunner.Coverage(filters);
			}
			else
			{
				res = TestRunner.Run(filters);
			}

			// TestsStarted only when the runner reports a start; otherwise the state stays as it
			// was.
			if (res)
				_ServiceState = TestServiceState.TestsStarted;
		}

		/// <summary>
		/// Unlike Run, this does not require Pending. A profiling session is started only when
		/// first is true.
		/// </summary>
		public bool RunCoverage(TestFiltersByProject filters, bool first)
		{
			if (filters == null || filters.IsEmpty || _BuildManually)
				return false;

			TestRunner.LastRunIsDebug = false;
			TestRunner.LastRunIsCoverage = true;
			TestRunner.LastRunnedFilters = filters;

			if (!SetupStartTests(filters))
				return false;

			ClearOutputs();

			if (first && TestRunner.ProfilingEngine != null)
				TestRunner.ProfilingEngine.StartSession();

			// The state becomes TestsStarted only when the runner reports a start, and the result
			// is returned to the caller.
			bool res = TestRunner.Coverage(filters);

			if (res)
				_ServiceState = TestServiceState.TestsStarted;
			return res;
		}

		public void ClearOutputs()
		{
			consoleOutputSb = null;
			errorOutputSb = null;
		}

		/// <summary>
		/// Aborts any run and empties the search queue and bookkeeping. It also clears the data of
		/// the custom menu items, closes the progress window and returns to Pending. Finally it
		/// clears the tests with a TestsCleared event, so a later search starts over.
		/// </summary>
		private void StopProccessing()
		{
			AbortTestRun();
			_TestsSearcher.Clear();
			_ProjectTestsSearched.Clear();
			_OpenedDocuments.Clear();
			foreach (var customItem in _CustomItems)
			{
				customItem.SetData(null as IElement, null as TestMethodCollection);
			}
			_ServiceState = TestServiceState.Pending;
			if (_ProgressVisualizer != null)
			{
				_ProgressVisualizer.ProcessingFinished();
				_ProgressVisualizer = null;
			}
			_SolutionTestsSearched = false;
			InternalTests.Clear();
			OnTestsCleared();
		}
		#endregion
		#region private properties
		/// <summary>
		/// Created on first use, and null when the progress service is unavailable. SearchFinished
		/// and StopProccessing close it and drop it, so the next search gets a new one.
		/// </summary>
		private IProgressVisualizer ProgressVisualizer
		{
			get
			{
				if (_ProgressVisualizer != null)
				{
					return _ProgressVisualizer;
				}
				if (CodeRush.Progress == null)
				{
					return null;
				}
				_ProgressVisualizer = CodeRush.Progress.GetProgressVisualizer(VisualizerType.ToolWindow, true, true);
				if (_ProgressVisualizer == null)
				{
					return null;
				}
				_ProgressVisualizer.Description = "Searching for unit tests";
				return _ProgressVisualizer;
			}
		}

		/// <summary>
		/// Computed once, on first use, and then cached.
		/// </summary>
		private LanguageElementType[] SupportedLanguageElementTypes
		{
			get
			{
				if (_SupportedLanguageElementTypes == null)
				{
					List<LanguageElementType> supportedElements = new List<LanguageElementType>();
					supportedElements.Add(LanguageElementType.Class);
					supportedElements.Add(LanguageElementType.Namespace);
					supportedElements.Add(LanguageElementType.Member);

					foreach (UnitTestProvider provider in Providers)
					{
						foreach (LanguageElementType type in provider.MemberTypes)
						{
							if (!supportedElements.Contains(type))
							{
								supportedElements.Add(type);
							}
						}
					}
					_SupportedLanguageElementTypes = supportedElements.ToArray();
				}
				return _SupportedLanguageElementTypes;
			}
		}

		/// <summary>
		/// Created on first use; CleanUp drops it.
		/// </summary>
		internal TestRunnerHelper TestRunner
		{
			get
			{
				if (_TestRunner == null)
				{
					_TestRunner = new TestRunnerHelper();
				}
				return _TestRunner;
			}
		}
		#endregion

		/// <summary>
		/// Copies the registered extensions into a typed array; each extension must be a
		/// UnitTestProvider, otherwise the copy throws.
		/// </summary>
		public IEnumerable<UnitTestProvider> Providers
		{
			get
			{
				DevExpress.CodeRush.Core.PlugInExtension[] plugInExtensions = CodeRush.PlugInExtensions["UnitTestProvider"];
				DevExpress.CodeRush.Core.Testing.UnitTestProvider[] copyPlugInExtensions;
				copyPlugInExtensions = new UnitTestProvider[plugInExtensions.Length];
				plugInExtensions.CopyTo(copyPlugInExtensions, 0);
				return copyPlugInExtensions;
			}
		}

		internal SynchronizationContext MainThreadContext
		{
			get
			{
				return _MainThreadContext;
			}
		}

		#region internal accessors
		/// <summary>
		/// Never returns null, and the same instance is the lock target in SetCollectedTests.
		/// </summary>
		internal TestMethodCollection InternalTests
		{
			get
			{
				if (_Tests == null)
				{
					_Tests = new TestMethodCollection();
				}
				return _Tests;
			}
		}

		internal OutputFeedbackHelper OutputFeedback
		{
			get
			{
				if (_OutputFeedback == null)
				{
					_OutputFeedback = new OutputFeedbackHelper();
				}
				return _OutputFeedback;
			}
		}
		#endregion

		/// <summary>
		/// True while Ctrl is held, even when other modifiers are held too.
		/// </summary>
		private static bool ControlKeyIsDown
		{
			get
			{
				return (Control.ModifierKeys & Keys.Control) == Keys.Control;
			}
		}

		#region IUnitTestService Members
		/// <summary>
		/// Known tests are added directly. Each candidate is resolved to the member at its name
		/// position in its method file and added as a method filter, and it is skipped when that
		/// lookup fails. Tests of projects that do not build in the active configuration are left
		/// out.
		/// </summary>
		public void GetTestFiltersByProject(TestMethodCollection tests, TestFiltersByProject filters)
		{
			if (tests == null || filters == null)
			{
				return;
			}
			TestMethodCollection candidats = GetTestsCandidats(tests);
			foreach (TestMethod test in tests)
			{
				ProjectElement project = CodeRush.Source.ActiveSolution.GetProjectByFullName(test.ProjectName);
				if (!BuildHelper.ShouldBuild(project))
				{
					continue;
				}
				if (!candidats.Contains(test))
				{
					filters.Add(test);
				}
				else
				{
					SourceFile sourceFile = project.FindSourceFile(test.MethodFile);
					if (sourceFile != null)
					{
						IMemberElement member = sourceFile.GetNodeAt(test.NameRange.Start) as IMemberElement;
						if (member != null)
						{
							filters.Add(test.ProjectName, new MethodTestFilter(member));
						}
					}
				}
			}
		}

		/// <summary>
		/// Without a project name, the namespace is searched across the solution; otherwise one
		/// namespace filter is added for that project only.
		/// </summary>
		public void GetTestFiltersByProject(INamespaceElement @namespace, string project, TestFiltersByProject filters)
		{
			if (string.IsNullOrEmpty(project))
			{
				GetTestFiltersByProject(@namespace, filters);
				return;
			}
			filters.Add(project, new NamespaceTestFilter(TestMethod.GetFullName(@namespace)));
		}

		/// <summary>
		/// Adds one namespace filter for each project that declares the namespace or a namespace
		/// nested in it.
		/// </summary>
		public void GetTestFiltersByProject(INamespaceElement @namespace, TestFiltersByProject filters)
		{
			if (@namespace == null ||
				@namespace.Project == null ||
				filters == null ||
				ServiceState != TestServiceState.Pending || _BuildManually)
			{
				return;
			}
			if (!BuildHelper.ShouldBuild(@namespace.Project as ProjectElement))
			{
				BuildHelper.ShowBigError(STR_ProjectDoesntBuildInActiveConfiguration);
				return;
			}
			string fullName = TestMethod.GetFullName(@namespace);
			string suffix = fullName + ".";
			foreach (ProjectElement project in CodeRush.Source.ActiveSolution.AllProjects)
			{
				foreach (INamespaceElement testedNs in project.AllNamespaces)
				{
					string testedNsName = TestMethod.GetFullName(testedNs);
					// A dot is appended for the prefix test, so "NS" matches "NS" and "NS.Inner"
					// but not "NSOther".
					if (testedNsName != fullName && !testedNsName.StartsWith(suffix))
					{
						continue;
					}
					filters.Add(project.FullName, new NamespaceTestFilter(fullName));
					break;
				}
			}
		}


		/// <summary>
		/// Adds a category filter to each buildable project that some provider supports.
		/// </summary>
		public void GetTestFiltersByProject(IEnumerable<string> categories, TestFiltersByProject filters)
		{
			if (categories == null ||
				filters == null ||
				ServiceState != TestServiceState.Pending || _BuildManually)
			{
				return;
			}
			foreach (ProjectElement project in CodeRush.Source.ActiveSolution.AllProjects)
			{
				if (!BuildHelper.ShouldBuild(project) ||
					!ProjectSupported(project))
				{
					continue;
				}
				filters.Add(project.FullName, new CategoryTestFilter(categories));
			}
		}

		private bool ProjectSupported(ProjectElement project)
		{
			foreach (UnitTestProvider provider in Providers)
			{
				if (provider.SupportsProject(project))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Adds a type filter for the fixture in its own project.
		/// </summary>
		public void GetTestFiltersByProject(ITypeElement type, string parameters, TestFiltersByProject filters)
		{
			if (type == null ||
				type.Project == null ||
				ServiceState != TestServiceState.Pending || _BuildManually)
			{
				return;
			}
			if (!BuildHelper.ShouldBuild(type.Project as ProjectElement))
			{
				BuildHelper.ShowBigError(STR_ProjectDoesntBuildInActiveConfiguration);
				return;
			}
			// The background searcher's lite element replaces the type when one exists.
			ITypeElement liteElement = TestsBackgroundSearcher.GetLiteElement(type) as ITypeElement;
			if (liteElement != null)
			{
				type = liteElement;
			}
			string project = type.Project.FullName;
			string fullName = TestMethod.GetFullName(type);
			// With parameters, the generic backtick suffix is cut before they are appended:
			// "NS.Fixture`1" with parameters p becomes "NS.Fixture" + p. A backtick at index 0 is
			// kept.
			if (!string.IsNullOrEmpty(parameters))
			{
				int index = fullName.IndexOf('`');
				if (index > 0)
				{
					fullName = fullName.Substring(0, index);
				}
			}

			filters.Add(project, new TypeTestFilter(fullName + parameters));
		}

		/// <summary>
		/// Adds a method filter by full name, preferring the searcher's lite element.
		/// </summary>
		public void GetTestFiltersByProject(IMemberElement method, TestFiltersByProject filters)
		{
			if (method == null ||
				method.Project == null ||
				ServiceState != TestServiceState.Pending || _BuildManually)
			{
				return;
			}
			if (!BuildHelper.ShouldBuild(method.Project as ProjectElement))
			{
				BuildHelper.ShowBigError(STR_ProjectDoesntBuildInActiveConfiguration);
				return;
			}
			IMemberElement liteElement = TestsBackgroundSearcher.GetLiteElement(method) as IMemberElement;
			if (liteElement != null)
			{
				method = liteElement;
			}
			string project = method.Project.FullName;
			string fullName = TestMethod.GetFullName(method);
			filters.Add(project, new MethodTestFilter(fullName));
		}

		/// <summary>
		/// A whole-project run uses an assembly filter.
		/// </summary>
		public void GetTestFiltersByProject(IProjectElement project, TestFiltersByProject filters)
		{
			if (project == null ||
				filters == null ||
				ServiceState != TestServiceState.Pending ||
				_BuildManually)
			{
				return;
			}
			if (!BuildHelper.ShouldBuild(project as ProjectElement))
			{
				BuildHelper.ShowBigError(STR_ProjectDoesntBuildInActiveConfiguration);
				return;
			}
			filters.Add(project.FullName, new AssemblyTestFilter());
		}

		/// <summary>
		/// Adds an assembly filter for each buildable project that some provider supports; unlike
		/// the single-project overload, it shows no error for skipped projects.
		/// </summary>
		public void GetTestFiltersByProject(ISolutionElement solution, TestFiltersByProject filters)
		{
			if (solution == null ||
				filters == null ||
				ServiceState != TestServiceState.Pending ||
				_BuildManually)
			{
				return;
			}
			foreach (IProjectElement project in solution.Projects)
			{
				if (BuildHelper.ShouldBuild(project as ProjectElement))
				{
					bool projectSupported = false;
					foreach (UnitTestProvider provider in Providers)
					{
						if (provider.SupportsProject(project))
						{
							projectSupported = true;
							break;
						}
					}
					if (projectSupported)
					{
						filters.Add(project.FullName, new AssemblyTestFilter());
					}
				}
			}
		}

		/// <summary>
		/// Returns every provider that supports the project: an empty array when there is none, and
		/// null for a null project.
		/// </summary>
		public UnitTestProvider[] GetProviderForProjects(IProjectElement project)
		{
			if (project == null)
			{
				return null;
			}
			List<UnitTestProvider> result = new List<UnitTestProvider>();
			foreach (UnitTestProvider provider in Providers)
			{
				if (provider.SupportsProject(project))
				{
					result.Add(provider);
				}
			}
			return result.ToArray();
		}

		/// <summary>
		/// Behaves like GetProviderForProjects, except that it returns an empty sequence for null.
		/// </summary>
		public IEnumerable<UnitTestProvider> GetProvidersForProject(IProjectElement project)
		{
			if (project == null)
			{
				return Enumerable.Empty<UnitTestProvider>();
			}
			return GetProviderForProjects(project);
		}

		/// <summary>
		/// A null lease gives the remoted service an unlimited lifetime, so its lease never
		/// expires.
		/// </summary>
		public override object InitializeLifetimeService()
		{
			return null;
		}

		/// <summary>
		/// Reruns the recorded filters, including their reset and build; null filters make
		/// SetupStartTests return false.
		/// </summary>
		public void RepeatLastTests()
		{
			if (ServiceState != TestServiceState.Pending || _BuildManually)
				return;

			if (!SetupStartTests(TestRunner.LastRunnedFilters))
				return;

			if (TestRunner.Repeat())
				_ServiceState = TestServiceState.TestsStarted;
		}

		public bool CanRepeatLastTests()
		{
			return TestRunner.HasTestsForRun;
		}

		/// <summary>
		/// Merges the tests a provider reports for one project.
		/// </summary>
		public void SetCollectedTests(IEnumerable<NativeTestMethod> tests, int filteredCount, string providerName, string project)
		{
			if (tests == null)
			{
				return;
			}
			// The provider's filtered count replaces the project's expected count, even when the
			// provider name is unknown.
			_TotalTestCount.Set(project, filteredCount);
			UnitTestProvider provider = GetProviderByName(providerName);
			if (provider == null)
			{
				return;
			}
			TestMethodCollection added = new TestMethodCollection();
			lock (InternalTests)
			{
				foreach (NativeTestMethod nativeTest in tests)
				{
					TestMethod testMethod = InternalTests.FindByNativeTest(nativeTest, project);
					if (testMethod == null)
					{
						testMethod = TestMethod.FromNativeTestMethod(nativeTest, provider, project);
						if (testMethod == null)
						{
							continue;
						}
						// Projects that received collected tests are marked as searched, so the
						// project search skips them.
						if (!String.IsNullOrEmpty(testMethod.ProjectName))
                            _ProjectTestsSearched[testMethod.ProjectName] = testMethod.ProjectName;
						// Explicit tests are shown as Ignored with the message "Explicit".
						if (nativeTest.Explicit)
						{
							testMethod.SetResult(new TestResult(TestStatus.Ignored, "Explicit"));
						}
						added.Add(testMethod);
					}
					if (nativeTest.Explicit)
					{
						// An existing Explicit test that is still Pending is switched to Ignored,
						// and its update and repaint are posted to the main thread.
						if (testMethod.Status == TestStatus.Pending)
						{
							testMethod.SetResult(new TestResult(TestStatus.Ignored, "Explicit"));
							InvokeInMainThread((state) =>
							{
								OnTestUpdated(testMethod);
								RepaintIfNeeded(testMethod);
							});
						}
					}
				}
				// New tests are added in one batch under the lock and then announced on the main
				// thread.
				InternalTests.AddRange(added);
			}
			
			InvokeInMainThread((state) =>
			{
				OnTestsAdded(added);
			});
		}

		public void WriteCollectingTests()
		{
			OutputFeedback.WriteLine("Searching for tests...");
		}

		public void WriteCollectingTestsFinished(int totalFound, int filtered)
		{
			// Nothing is written when no tests were found.
			if (totalFound != 0)
			{
				OutputFeedback.WriteLine("Total tests: {0}, filtered: {1}\r\n", new object[] { totalFound, filtered });
			}
		}
		#endregion

		/// <summary>
		/// Clears the tests without a TestsCleared event and resets both search flags; the search
		/// restarts only if a full search was requested.
		/// </summary>
		public void ForceRefreshTests()
		{
			InternalTests.Clear();
			_SolutionTestsSearched = false; 
			if (_ProjectTestsSearched != null)
			{
				_ProjectTestsSearched.Clear();
			}
			FindTestsInSolutionIfNeeded(false);
		}

		public IDictionary<string, string> GetAssemblySearcherCache()
		{
			return AssemblySearcher.Cache;
		}

		public void LogException(string message, Exception ex)
		{
			LogAgent.SendException(message, ex);
			OutputFeedback.WriteException(ex);
		}

		/// <summary>
		/// _Options is assigned before LoadOptions runs, so the Options access inside LoadOptions
		/// returns this instance instead of recursing.
		/// </summary>
		public static UnitTestServiceOptions Options
		{
			get
			{
				if (_Options == null)
				{
					_Options = new UnitTestServiceOptions();
					LoadOptions();
				}
				return _Options;
			}
		}

		private static void LoadOptions()
		{
			using (DevExpress.CodeRush.Core.DecoupledStorage iconSettings = CodeRush.Options.GetStorage("Editor\\Painting", "Member Icons"))
			{
				// The stored value ranges from 0 to 255, with a default of 165. _TileOpacity = 1 -
				// value / 255, so 165 gives about 0.353, 255 gives 0 and 0 gives 1.
				int opacity = iconSettings.ReadInt32("Preferences", "MemberIconOpacity", 165);
				_TileOpacity = 1f - (float)opacity / 255;
			}
			using (DevExpress.CodeRush.Core.DecoupledStorage settings = OptUnitTestService.Storage)
			{
				Options.Load(settings);
			}
		}

		/// <summary>
		/// Disabling the service deletes the menu buttons of ten actions; enabling it registers the
		/// same ten actions with the IDE.
		/// </summary>
		private void UpdateButtonsForActions()
		{
			if (!Options.Enabled)
			{
				this.actDebugTest.DeleteMenuButton();
				this.actDebugTestsAtCursor.DeleteMenuButton();
				this.actRunFileTests.DeleteMenuButton();
				this.actRunFolderTests.DeleteMenuButton();
				this.actRunProjectTests.DeleteMenuButton();
				this.actRunSolutionTests.DeleteMenuButton();
				this.actRunTest.DeleteMenuButton();
				this.actRunTestsAtCursor.DeleteMenuButton();
				this.actRepeatLastTests.DeleteMenuButton();
				this.actShowCoverageAtCursor.DeleteMenuButton();
			}
			else
			{
				CodeRush.Command.RegisterWithIDE(this.actDebugTest);
				CodeRush.Command.RegisterWithIDE(this.actDebugTestsAtCursor);
				CodeRush.Command.RegisterWithIDE(this.actRunFileTests);
				CodeRush.Command.RegisterWithIDE(this.actRunFolderTests);
				CodeRush.Command.RegisterWithIDE(this.actRunProjectTests);
				CodeRush.Command.RegisterWithIDE(this.actRunSolutionTests);
				CodeRush.Command.RegisterWithIDE(this.actRunTest);
				CodeRush.Command.RegisterWithIDE(this.actRunTestsAtCursor);
				CodeRush.Command.RegisterWithIDE(this.actRepeatLastTests);
				CodeRush.Command.RegisterWithIDE(this.actShowCoverageAtCursor);
			}
		}

		#region TotalTestsCounter
		/// <summary>
		/// Holds the expected result count per project; Count is their sum, so P1 = 3 and P2 = 5
		/// give 8.
		/// </summary>
		class TotalTestsCounter
		{
			public void Set(string project, int count)
			{
				// A negative count is ignored, so the project keeps its previous value.
				if (count < 0)
					return;

				if (_CountByProject.ContainsKey(project))
					_CountByProject[project] = count;
				else
					_CountByProject.Add(project, count);
			}

			public void Clear()
			{
				_CountByProject.Clear();
			}

			public int Count
			{
				get
				{
					int sum = 0;
					foreach (KeyValuePair<string, int> pair in _CountByProject)
					{
						sum += pair.Value;
					}
					return sum;
				}
			}

			private Dictionary<string, int> _CountByProject = new Dictionary<string, int>();
		}

		#endregion
	}
}
