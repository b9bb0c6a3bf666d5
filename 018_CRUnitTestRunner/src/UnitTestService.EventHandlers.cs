/*
 * Reacts to IDE events so that the test list, the search queue and the editor tiles follow the
 * solution. Opening or closing a solution stops processing and clears the tests, and the parsed
 * event triggers the solution-wide search; before that event, opened and added files are only
 * recorded. File parses, renames, additions and removals either patch tests in place or queue
 * files for the background searcher. The searcher's ScopeChecked callback swaps in the tests found
 * for a file, fixture or member and posts removal, addition and repaint work to the main thread.
 * DecorateLanguageElement draws a status tile for each test element, and the tile menu handlers
 * act on the element under _ActiveTile.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Testing;
using DevExpress.CodeRush.StructuralParser;
using LogAgent = DevExpress.CodeRush.Diagnostics.Core.Log;

namespace CR_UnitTestRunner
{
	partial class UnitTestService
	{
		public double LastDuration
		{
			get
			{
				return OutputFeedback.LastDuration;
			}
		}

		/// <summary>
		/// Any run is aborted and all tests are cleared. _SolutionParsed stays false until
		/// SolutionParsed fires, so parse-driven handlers and tile decoration wait for that event.
		/// </summary>
		private void EventNexus_SolutionOpened()
		{
			StopProccessing();
			_SolutionParsed = false;
			AttributeCache.ClearCache();
			SetToolbarItemsState();
		}

		private void EventNexus_SolutionParsed(object sender, EventArgs e)
		{
			_SolutionParsed = true;
			if (!Options.Enabled)
			{
				return;
			}
			// True makes the search first queue the documents recorded before the solution was
			// parsed.
			FindTestsInSolutionIfNeeded(true);
		}

		private void EventNexus_AfterSolutionClosing()
		{
			StopProccessing();
			_SolutionParsed = false;
		}

		private void EventNexus_DocumentOpening(DocumentOpeningEventArgs ea)
		{
			// The name is remembered so that EnqueueUnique can skip re-searching this file on its
			// first parse if it already has known tests.
			_OpenedDocuments.Add(ea.FileName);
			SetToolbarItemsState();
		}

		private void EventNexus_ProjectItemParsed(CacheElementUpdateEventArgs ea)
		{
			// Both the item-parsed and the item-loaded events land here. Nothing is queued while a
			// template expansion runs, that is, between the BeforeTemplateExpand and
			// AfterTemplateExpand events.
			if (!Options.Enabled || !Options.EnableTiles || !_SolutionParsed || _TemplateExpanding)
			{
				return;
			}
			// An idle searcher means this file opens a new collecting phase.
			if (_TestsSearcher.RemainingItems == 0)
			{
				OnCollectingTestsStarted();
			}
			EnqueueUnique(ea.Project.FindDiskFile(ea.FileName), ea.FileName);
		}

		/// <summary>
		/// After a complete parse, project symbols are synchronized for ordinary code files; ASPX,
		/// Razor and XAML views are skipped.
		/// </summary>
		private void EventNexus_AfterParse(AfterParseEventArgs ea)
		{
			if (!Options.Enabled || !Options.EnableTiles || !ea.AllChangesParsed)
			{
				return;
			}
			LanguageElement parseResult = ea.ParseResult;
			if (parseResult == null)
			{
				return;
			}
			SourceFile sourceFile = parseResult as SourceFile;
			if (sourceFile == null)
			{
				sourceFile = parseResult.FileNode;
			}
			if (sourceFile != null)
			{
				if (SourceModelUtils.IsAspxFile(sourceFile) ||
					SourceModelUtils.IsRazorFile(sourceFile) ||
					SourceModelUtils.IsXamlFile(sourceFile))
				{
					return;
				}
			}
			ProjectElement project = parseResult.Project as ProjectElement;
			if (project == null)
			{
				return;
			}
			ProjectSourceModelCache sourceModel = project.SourceModel;
			if (sourceModel == null)
			{
				return;
			}
			sourceModel.SyncProjectSymbols();
		}

		private void EnqueueUnique(ISourceFile file)
		{
			if (file == null)
			{
				return;
			}
			EnqueueUnique(file, file.Name);
		}

		/// <summary>
		/// Queues a changed file for test search, together with other files whose tests depend on
		/// it.
		/// </summary>
		private void EnqueueUnique(IElement element, string filePath)
		{
			if (element == null)
			{
				return;
			}
			if (element.Project != null)
			{
				// Files of projects that no provider supports are never searched.
				UnitTestProvider[] providers = GetProviderForProjects(element.Project);
				if (providers == null || providers.Length == 0)
				{
					return;
				}
			}
			// The first parse of a just-opened file is skipped when the file already owns tests,
			// either as fixture file or as method file. The entry is removed, so later parses are
			// searched normally.
			if (_OpenedDocuments.Contains(filePath))
			{
				_OpenedDocuments.Remove(filePath);
				for (int i = 0; i < InternalTests.Count; i++)
				{
					TestMethod test = InternalTests[i];
					if (test.File == filePath || test.MethodFile == filePath)
					{
						return;
					}
				}
			}
			// The file's attribute cache is dropped so the search reads the current attributes.
			AttributeCache.ClearFileCache(filePath);
			Hashtable dependentFiles = new Hashtable();
			Namespace ns = element as Namespace;
			if (ns != null)
			{
				element = ns.FileNode;
			}
			// Collects other fixture files whose tests have their method in this file, for example
			// a test listed under fixture file B but declared in this file A. A Hashtable keyed by
			// file keeps each such file only once.
			for (int i = 0; i < InternalTests.Count; i++)
			{
				TestMethod test = InternalTests[i];
				if (test.File == null ||
					dependentFiles.Contains(test.File) ||
					test.MethodFile != filePath ||
					test.File == filePath)
				{
					continue;
				}
				ProjectElement project = FindProjectInActiveSolution(test.ProjectName);
				if (project == null)
				{
					continue;
				}
				IElement dependentFile = project.FindDiskFile(test.File);
				if (dependentFile != null)
				{
					dependentFiles.Add(test.File, dependentFile);
				}
			}
			// The changed element is queued with true, and each dependent file with false.
			_TestsSearcher.EnqueueUnique(element, true);
			foreach (IElement dependentFile in dependentFiles.Values)
			{
				_TestsSearcher.EnqueueUnique(dependentFile, false);
			}
		}

		private void EventNexus_DocumentRenamed(DocumentRenamedEventArgs ea)
		{
			// Both paths are rewritten because a test stores its fixture file and its method file
			// separately.
			AttributeCache.RenameFile(ea.OldName, ea.NewName);
			foreach (TestMethod test in InternalTests)
			{
				if (test.File == ea.OldName)
				{
					test.SetFile(ea.NewName);
				}
				if (test.MethodFile == ea.OldName)
				{
					test.SetMethodFile(ea.NewName);
				}
			}
		}

		private void EventNexus_DecorateLanguageElement(object sender, DecorateLanguageElementEventArgs args)
		{
			// No tiles are drawn while the service is disabled, before the solution is parsed, or
			// while a test search runs.
			if (!Options.Enabled ||
				!Options.EnableTiles ||
				args.LanguageElement == null ||
				!_SolutionParsed ||
				_ServiceState == TestServiceState.TestsSearching)
			{
				return;
			}
			LanguageElementType elementType = args.LanguageElement.ElementType;
			// SupportedLanguageElementTypes holds class, namespace and member, plus any extra
			// member types that providers declare.
			if (Array.IndexOf(SupportedLanguageElementTypes, elementType) < 0)
			{
				return;
			}
			TextDocument doc = args.TextDocument;
			// Attributes map to the member or class they decorate; other element kinds yield null
			// and get no tile.
			LanguageElement element = GetCorrectLanguageElement(args.LanguageElement);
			if (doc == null || element == null)
			{
				return;
			}
			SourceRange tileRange = GetBestTileRange(element, doc);
			if (tileRange.IsEmpty)
			{
				return;
			}
			TileIconData tileData = null;
			List<int> errorLines = new List<int>();
			bool isNamespace = element is INamespaceElement;
			if (element is ITypeElement)
			{
				tileData = GetTypeTile(element as ITypeElement, tileRange);
			}
			else if (element is IMemberElement)
			{
				tileData = GetMethodTile(element as IMemberElement, tileRange, out errorLines);
			}
			else if (isNamespace)
			{
				tileData = GetNamespaceTile(element as INamespaceElement, tileRange);
			}
			if (tileData == null)
			{
				return;
			}
			tileData.MouseDown = new MouseDownHandler(UnitTestService_TileMouseDown);
			tileData.IsNamespace = isNamespace;
			tileData.TileOpacity = _TileOpacity;
			// Namespace tiles are anchored at the start of the tile range, all others at its end.
			DocumentTileIcon tileIcon = new DocumentTileIcon(DocPoint.From(isNamespace ? tileRange.Start : tileRange.End), this);
			tileIcon.Object = tileData;
			args.AddAdornment(tileIcon);
			// Each line found in the stack traces of failed methods gets a background in the error
			// colour.
			foreach (int errorLine in errorLines)
			{
				args.AddBackgroundAdornment(new ErrorHighlighterEditorAdornment(errorLine, Options.ErrorBackgroundColor));
			}
		}

		private void EventNexus_OptionsChanged(OptionsChangedEventArgs ea)
		{
			// Only this service's options page and the member icon painting page matter; the
			// latter supplies the tile opacity.
			if (!ea.OptionsPages.Contains(typeof(OptUnitTestService)) &&
				!ea.OptionsPages.Contains("Editor\\Painting\\Member Icons"))
			{
				return;
			}
			bool wasEnabled = Options.Enabled;
			LoadOptions();
			// Enabling the service starts the solution search; disabling it stops processing and
			// clears the tests.
			if (!wasEnabled && Options.Enabled)
			{
				FindTestsInSolutionIfNeeded(true);
			}
			if (wasEnabled && !Options.Enabled)
			{
				StopProccessing();
			}
			SetToolbarItemsState();
			UpdateButtonsForActions();
		}

		private void EventNexus_ProjectRenamed(EnvDTE.Project project, string oldLocation)
		{
			if (project == null)
			{
				return;
			}
			string projectName = project.FullName;
			string projectLocation = project.FullName;
			TestMethodCollection renamedTests = new TestMethodCollection();
			for (int i = 0; i < InternalTests.Count; i++)
			{
				TestMethod test = InternalTests[i];
				if (test.ProjectLocation == oldLocation)
				{
					test.SetProjectName(projectName);
					test.SetProjectLocation(projectLocation);
					renamedTests.Add(test);
				}
			}
			// The renamed tests are reported as removed and then as added, so listeners rebuild
			// their entries with the new project values.
			OnTestsRemoved(renamedTests);
			OnTestsAdded(renamedTests);
		}

		private void EventNexus_DebuggerEnterDesignMode(DebuggerEnterModeEventArgs ea)
		{
			// Leaving debug mode is taken as the end of the debugged run.
			OnExecuteTestsFinished();
			TestRunner.DebuggerStoped();
		}

		private void EventNexus_EditorScrolled(EditorScrolledEventArgs ea)
		{
			ctxTileMenu.Hide();
			ToolTipWindowWPF.HideVisible();
		}

		private void EventNexus_ProjectItemRemoved(EnvDTE.ProjectItem projectItem)
		{
			if (projectItem == null || projectItem.FileCount == 0)
			{
				return;
			}
			short fileCount = projectItem.FileCount;
			TestMethodCollection removedTests = new TestMethodCollection();
			// DTE file-name indexes are 1-based, so the loop runs from 1 to FileCount.
			for (short i = 1; i <= fileCount; i++)
			{
				string fileName = projectItem.FileNames[i];
				if (string.IsNullOrEmpty(fileName))
				{
					continue;
				}
				// Replacing a file's tests with an empty collection removes them, and the call
				// returns the tests it replaced.
				removedTests.AddRange(InternalTests.ReplaceMethodsInFileOrFixture(fileName, true, new TestMethodCollection()));
			}
			OnTestsRemoved(removedTests);
		}

		private void EventNexus_ProjectItemAdded(EnvDTE.ProjectItem projectItem)
		{
			if (!Options.Enabled ||
				projectItem == null ||
				projectItem.FileCount == 0 ||
				projectItem.ContainingProject == null)
			{
				return;
			}
			string projectName = projectItem.ContainingProject.FullName;
			ProjectElement project = FindProjectInActiveSolution(projectName);
			if (project == null)
			{
				return;
			}
			short fileCount = projectItem.FileCount;
			for (short i = 1; i <= fileCount; i++)
			{
				string fileName = projectItem.FileNames[i];
				// Before the solution is parsed, the file is stored as "file*project", for example
				// "A.cs*P.csproj", so EnqueueOpenedFiles can later split at the asterisk and find
				// the project.
				if (!_SolutionParsed)
				{
					_OpenedDocuments.Add(string.Format("{0}*{1}", fileName, projectName));
				}
				else
				{
					SourceFile srcFile = project.FindDiskFile(fileName);
					if (srcFile != null)
					{
						EnqueueUnique(srcFile);
					}
				}
			}
		}

		private void EventNexus_ZenmeRixLoaded(ZenmeRixLoadedEventArgs ea)
		{
			UpdateButtonsForActions();
		}

		private void EventNexus_BuildDone(EnvDTE.vsBuildScope scope, EnvDTE.vsBuildAction action)
		{
			_BuildManually = false;
		}

		private void EventNexus_BuildBegin(EnvDTE.vsBuildScope scope, EnvDTE.vsBuildAction action)
		{
			// _BuildManually stays true from BuildBegin until BuildDone. During that span Run,
			// Coverage and the filter builders return early, and the tile menu's run items are
			// disabled.
			_BuildManually = true;
			ctxTileMenu.Hide();
		}

		private void EventNexus_ProjectAdded(EnvDTE.Project project)
		{
			if (!Options.Enabled)
			{
				return;
			}
			// The project is looked up 1500 ms later by a one-shot timer that carries it in Tag;
			// the timer stops and unhooks itself on its first tick.
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer() { Interval = 1500 };
			timer.Tick += new EventHandler(tmrProjectAdded_Tick);
			timer.Tag = project;
			timer.Start();
		}

		private void tmrProjectAdded_Tick(object sender, EventArgs e)
		{
			System.Windows.Forms.Timer timer = sender as System.Windows.Forms.Timer;
			if (timer == null)
			{
				return;
			}
			try
			{
				timer.Stop();
				timer.Tick -= new EventHandler(tmrProjectAdded_Tick);
				EnvDTE.Project dteProject = timer.Tag as EnvDTE.Project;
				ProjectElement project = FindProjectInActiveSolution(dteProject.FullName);
				// The new project is searched, with no files skipped, only when a full search has
				// been requested.
				if (project != null && _NeedSearchAllTests)
				{
					FindTestsInProjectIfNeeded(project, new List<string>());
				}
			}
			catch (Exception ex)
			{
				LogAgent.SendException(ex);
			}
		}

		private void EventNexus_ProjectRemoved(EnvDTE.Project project)
		{
			string projectName = project.FullName;
			TestMethodCollection removedTests = new TestMethodCollection();
			// Walks backwards because matching tests are removed from the list inside the loop.
			for (int i = InternalTests.Count - 1; i >= 0; i--)
			{
				TestMethod test = InternalTests[i];
				if (string.Compare(test.ProjectName, projectName) == 0)
				{
					removedTests.Add(test);
					InternalTests.Remove(test);
				}
			}
			OnTestsRemoved(removedTests);
			// A null entry lets FindTestsInProjectIfNeeded search the project again if it is added
			// back.
			_ProjectTestsSearched[projectName] = null;
		}

		private void EventNexus_AfterTemplateExpand(AfterTemplateExpandEventArgs ea)
		{
			_TemplateExpanding = false;
		}

		private void EventNexus_BeforeTemplateExpand(BeforeTemplateExpandEventArgs ea)
		{
			_TemplateExpanding = true;
		}

		private void UnitTestService_TileMouseDown(TileIconVisual tile, System.Drawing.Point menuPoint)
		{
			// The clicked tile is kept for the menu handlers, which clear it after acting.
			// Ctrl+click runs the tile's tests at once instead of opening the menu.
			_ActiveTile = tile;
			ToolTipWindowWPF.HideVisible();
			if (ControlKeyIsDown)
			{
				ExecuteItemAtTile(false, false);
				return;
			}
			ctxTileMenu.Show(menuPoint);
		}

		private void ctxTileMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			bool canCopyMessage = false;
			try
			{
				// Run, debug and coverage are enabled only when the service is idle and no build
				// is running; stop is enabled only during a run.
				bool canRun = ServiceState == TestServiceState.Pending && !_BuildManually;
				ctxTileDebugItem.Enabled = canRun;
				ctxTileRunItem.Enabled = canRun;
				ctxTileCoverageItem.Enabled = canRun;
				ctxTileStopTests.Enabled = ServiceState == TestServiceState.TestsStarted;
				IElement element = GetElementAtTile(_ActiveTile);
				if (element == null)
				{
					return;
				}
				string fullName = TestMethod.GetFullName(element);
				TestMethodCollection tests = null;
				// A class element is checked explicitly because it may also be a member element.
				// Class and namespace tiles get plural captions and hide Go to Runner.
				if (!(element is IMemberElement) || element is IClassElement)
				{
					if (element is IClassElement)
					{
						tests = InternalTests.GetTestsByFixture(fullName);
					}
					else if (element is Namespace)
					{
						tests = InternalTests.GetTestsByNamespace(fullName, true);
					}
					// With no tests under the class or namespace, the method returns early and
					// leaves the captions from the previous opening.
					if (tests == null || tests.Count == 0)
					{
						return;
					}
					ctxTileRunItem.Text = "Run tests";
					ctxTileDebugItem.Text = "Debug tests";
					ctxTileCoverageItem.Text = "Run tests with coverage";
					ctxFocusOnTree.Visible = false;
				}
				else
				{
					ctxTileRunItem.Text = "Run test";
					ctxTileDebugItem.Text = "Debug test";
					ctxTileCoverageItem.Text = "Run test with coverage";
					// Go to Runner is shown for a member tile only when a run could start.
					ctxFocusOnTree.Visible = canRun;
					TestMethod test = InternalTests[fullName];
					if (test != null)
					{
						if (test.Status == TestStatus.FailedWithChanges ||
							test.Status == TestStatus.Failed ||
							test.Status == TestStatus.Ignored)
						{
							// Copy message is offered only for a single test that is in a failed
							// or ignored state.
							canCopyMessage = true;
						}
					}
					tests = new TestMethodCollection();
					if (test != null)
					{
						tests.Add(test);
					}
				}
				foreach (ContextMenuItem item in _CustomItems)
				{
					item.SetData(element, tests);
				}
			}
			catch (Exception ex)
			{
				LogAgent.SendException(ex);
			}
			finally
			{
				// Visibility is set in finally, so the item is hidden whenever the checks return
				// early or throw.
				ctxTileCopyMessage.Visible = canCopyMessage;
			}
		}

		private void ctxTileRunItem_Click(object sender, EventArgs e)
		{
			try
			{
				ExecuteItemAtTile(false, false);
			}
			catch (Exception ex)
			{
				LogAgent.SendException(ex);
			}
			finally
			{
				_ActiveTile = null;
			}
		}

		private void ctxTileDebugItem_Click(object sender, EventArgs e)
		{
			try
			{
				ExecuteItemAtTile(true, false);
			}
			catch (Exception ex)
			{
				LogAgent.SendException(ex);
			}
			finally
			{
				_ActiveTile = null;
			}
		}

		private void ctxTileCoverageItem_Click(object sender, EventArgs e)
		{
			try
			{
				ExecuteItemAtTile(false, true);
			}
			catch (Exception ex)
			{
				LogAgent.SendException(ex);
			}
			finally
			{
				_ActiveTile = null;
			}
		}

		private void ctxTileCopyMessage_Click(object sender, EventArgs e)
		{
			if (_ActiveTile == null ||
				_ActiveTile.Data == null ||
				_ActiveTile.Data.Tooltip == null)
			{
				return;
			}
			try
			{
				// Copies the tile's tooltip text; for failed tests this text holds the failure
				// messages.
				System.Windows.Forms.Clipboard.SetText(_ActiveTile.Data.Tooltip.ToString());
			}
			catch (Exception ex)
			{
				LogAgent.SendException(ex);
			}
			finally
			{
				_ActiveTile = null;
			}
		}

		private void ctxTileStopTests_Click(object sender, EventArgs e)
		{
			if (ServiceState != TestServiceState.TestsStarted)
			{
				return;
			}
			try
			{
				AbortTestRun();
			}
			catch (Exception ex)
			{
				LogAgent.SendException(ex);
			}
		}

		private void ctxFocusOnTree_Click(object sender, EventArgs e)
		{
			try
			{
				// A request left over from a previous click is dropped first.
				_TestToFocus = null;
				IMemberElement member = GetElementAtTile(_ActiveTile) as IMemberElement;
				if (member == null)
				{
					return;
				}
				TestMethod test = InternalTests[TestMethod.GetFullName(member)];
				if (test == null)
				{
					return;
				}
				if (TestRunnerWindow.Instance == null)
				{
					TestRunnerWindow.ShowWindow();
				}
				if (TestRunnerWindow.Instance == null)
				{
					return;
				}
				// While tests are being collected, the focus request is stored, and
				// OnCollectingTestsFinished applies it after the list is rebuilt.
				if (_Updating)
				{
					_TestToFocus = test;
				}
				else
				{
					SetFocusOnTest(test);
				}
			}
			catch (Exception ex)
			{
				LogAgent.SendException(ex);
			}
		}

		private void DeleteTestCandidates(TestMethodCollection tests)
		{
			// Removes TestMethodCandidate entries, walking backwards because items are removed in
			// place.
			for (int i = tests.Count - 1; i >= 0; i--)
			{
				TestMethod test = tests[i];
				if (test is TestMethodCandidate)
				{
					tests.Remove(test);
				}
			}
		}

		private void TestsSearcher_ScopeChecked(IElement scope, TestMethodCollection tests)
		{
			if (scope == null || tests == null)
			{
				return;
			}
			// The progress window is updated only when more than five items remain and no
			// IntelliSense session is active.
			if (!CodeRush.Intellisense.IsAnyIntellisenseSessionActive &&
				_TestsSearcher.RemainingItems > 5 &&
				ProgressVisualizer != null)
			{
				int totalCount = _TestsSearcher.TotalCount;
				int remainingItems = _TestsSearcher.RemainingItems;
				ProgressVisualizer.ItemProcessed(string.Empty, totalCount, remainingItems);
			}
			string repaintScope = string.Empty;
			TestMethodCollection removed = null;
			if (scope is ISourceFile)
			{
				// When BuildHelper reports the file as saved, candidate entries are removed from
				// the found tests before those tests replace the file's old ones.
				if (BuildHelper.HasSavedFile(scope.Name))
				{
					DeleteTestCandidates(tests);
				}
				// Replacement depends on the scope: a file replaces all tests in that file, a type
				// replaces all tests of that fixture, and a member replaces only its own test.
				removed = InternalTests.ReplaceMethodsInFileOrFixture(scope.Name, true, tests);
				repaintScope = scope.Name;
			}
			else if (scope is ITypeElement)
			{
				removed = InternalTests.ReplaceMethodsInFileOrFixture(TestMethod.GetFullName(scope), false, tests);
			}
			else if (scope is IMemberElement && tests.Count > 0)
			{
				removed = InternalTests.ReplaceMethod(tests[0]);
			}
			if (removed != null)
			{
				// The removal is posted before the addition, so listeners see old entries go
				// before new ones arrive.
				InvokeInMainThread((state) =>
				{
					OnTestsRemoved(removed);
				});
			}
			InvokeInMainThread((state) =>
			{
				OnTestsAdded(tests);
			});
			// When the scope has a first file, that file is the repaint target, so type and member
			// scopes repaint too.
			if (scope.FirstFile != null)
			{
				repaintScope = scope.FirstFile.Name;
			}
			if (!string.IsNullOrEmpty(repaintScope))
			{
				InvokeInMainThread((state) =>
				{
					RepaintIfNeeded(repaintScope);
				});
			}
		}

		private void TestsSearcher_SearchFinished()
		{
			if (_ProgressVisualizer != null)
			{
				_ProgressVisualizer.ProcessingFinished();
				_ProgressVisualizer = null;
			}
			// Search completion returns the state to Pending and closes the collecting phase that
			// was opened when searching began.
			_ServiceState = TestServiceState.Pending;
			OnCollectingTestsFinished();
		}

		private System.Reflection.Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
		{
			string assemblyName = args.Name;
			// Requests for assemblies whose name starts with CR_UnitTestRunner resolve to the
			// assembly that contains RemoteUnitTestService. Satellite resource requests return
			// null, so the runtime's normal failure for an unresolved assembly applies.
			if (assemblyName != null && assemblyName.StartsWith("CR_UnitTestRunner"))
			{
				if (assemblyName.StartsWith("CR_UnitTestRunner.resources"))
				{
					return null;
				}
				return typeof(RemoteUnitTestService).Assembly;
			}
			return null;
		}
	}
}
