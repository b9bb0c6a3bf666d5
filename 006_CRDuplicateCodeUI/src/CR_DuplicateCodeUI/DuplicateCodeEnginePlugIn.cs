/*
 * Runs duplicate-code analysis for the open solution on a background engine and publishes the
 * found clusters as code issues in the editor. Host events set flags or suspend and resume the
 * engine: a parsed solution marks an analysis as pending, the next editor idle starts the engine
 * and queues a search, and later issue checks either run a fresh search and wait for it or hand
 * out cached per-file issues. Each search is a queued task that loads the solution and calls back
 * with a result; the callback drops suppressed items, rebuilds the lowercase-path issue cache and
 * syncs it into the issue service. Text edits remove the edited file's issues, shrink or drop
 * their clusters and clean up partner issues in other files. A corner adornment and hover dialogs
 * show the current animation mode.
 */
namespace CR_DuplicateCodeUI {
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Threading;
	using System.ComponentModel;
	using System.Windows.Forms;
	using EnvDTE;
	using DevExpress.CodeRush.Common;
	using DevExpress.CodeRush.Core;
	using DevExpress.CodeRush.Common.Timers;
	using DevExpress.CodeRush.PlugInCore;
	using DevExpress.CodeRush.Menus;
	using DevExpress.CodeRush.StructuralParser;
	using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
	using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication;
	using DevExpress.CodeRush.StaticAnalysisTools;
	using DevExpress.CodeRush.StaticAnalysisTools.DuplicateCode;
	using DevExpress.CodeRush.StaticAnalysisTools.StandAlone;
	using DevExpress.CodeRush.UserControls;
	using DevExpress.ZenmeRix.Adornments;
	using DevExpress.ZenmeRix.Threading;
	using Project = EnvDTE.Project;

	/// <summary>
	/// Plug-in that owns the duplicate-code engine, serves as its analysis engine through
	/// IDuplicateCodeAnalysisEngine, and supplies the corner status hint through
	/// ITextViewHintContainer.
	/// </summary>
	[StandAloneCodeIssuesPlugIn]
	public class DuplicateCodeEnginePlugIn : StandardPlugIn, IDuplicateCodeAnalysisEngine, ITextViewHintContainer {
		/// <summary>
		/// Once the editor has been idle at least this many seconds and no analysis is pending,
		/// ehEditorIdle asks the engine to release data it is not using.
		/// </summary>
		const double DefaultIdleSecForDataRelease = 300.0;
		const double DefaultDelaySecBeforeAnalysis = 5.0;

		/// <summary>
		/// Set in InitializePlugIn and cleared in FinalizePlugIn; exposed through the static
		/// Instance property.
		/// </summary>
		static DuplicateCodeEnginePlugIn _Instance;

		/// <summary>
		/// Pending-analysis flag, set when a solution is parsed or real-time analysis is switched
		/// on; the next editor idle clears it, starts the engine and runs an analysis.
		/// </summary>
		bool _InitiateAnalysis;
		/// <summary>
		/// True between OnAnalysisStarted and OnAnalysisStopped; while it is set CanRunAnalysis
		/// refuses new runs, and text-change deletion skips cluster bookkeeping.
		/// </summary>
		bool _AnalysisIsActive;
		/// <summary>
		/// This flag and the two below are read by the CanSearchBecause... checks and cleared by
		/// ResetAnalysisFlags when a search result arrives.
		/// </summary>
		bool _FilesWereAddedOrRemovedSinceLastCheck;
		bool _ProjectsWereAddedOrRemovedSinceLastCheck;
		bool _ChangesWereMadeSinceLastCheck;
		DuplicateCodeDiskLog _DiskLog;
		DuplicateCodeEngine _Engine;
		DuplicateCodeOptions _Options;
		/// <summary>
		/// Current status mode; it drives the corner adornment, the hover dialog type and
		/// HintTarget. The saved copy is what Resume restores after a pause.
		/// </summary>
		AnimationMode _AnimationMode;
		AnimationMode _SavedAnimationMode;
		bool _IsSuspended;
		SynchronizationContext _Context;
		/// <summary>
		/// DateTime.MinValue means no time-span check has happened yet, so the first check triggers
		/// a search at once.
		/// </summary>
		DateTime _LastChek;
		/// <summary>
		/// Lines touched since the last count-triggered search; reset to zero only when the
		/// threshold is reached.
		/// </summary>
		int _ChangedLines;

		SolutionElement _CurrentSolution;
		DuplicateCodeSearchTaskResult _CurrentResult;
		/// <summary>
		/// Cache of issues per file, keyed by lowercased file path. The lists are handed out by
		/// reference and edited in place when text changes.
		/// </summary>
		Dictionary<string, List<CodeIssue>> _DuplicateCodeIssuesByFile;
		ITaskProgress _AnalysisProgress;
		/// <summary>
		/// Issue provider whose CheckCodeIssues event is the entry point for analysis on demand.
		/// </summary>
		CodeIssueProvider ipDuplicateCode;

		#region Component Designer generated code
		private System.ComponentModel.IContainer components;
		private DevExpress.CodeRush.Core.Action actShowDuplicateCodeWindow;

		/// <summary>
		/// Builds only the designer components; events and the engine are wired later in
		/// InitializePlugIn.
		/// </summary>
		public DuplicateCodeEnginePlugIn() {
			InitializeComponent();
		}

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer wiring: the ShowDuplicateCodeWindow action plus the OptionsChanged and
		/// TextChanged handlers. The text handler keeps cached issues in step with edits.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DuplicateCodeEnginePlugIn));
			this.actShowDuplicateCodeWindow = new DevExpress.CodeRush.Core.Action();
			((System.ComponentModel.ISupportInitialize)(this.actShowDuplicateCodeWindow)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// actShowDuplicateCodeWindow
			// 
			this.actShowDuplicateCodeWindow.ActionName = "ShowDuplicateCodeWindow";
			this.actShowDuplicateCodeWindow.ButtonText = "ShowDuplicateCodeWindow";
			this.actShowDuplicateCodeWindow.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actShowDuplicateCodeWindow.ImageBackColor = System.Drawing.Color.FromArgb(0, 254, 0);
			this.actShowDuplicateCodeWindow.ToolbarItem.ButtonIsPressed = false;
			this.actShowDuplicateCodeWindow.ToolbarItem.Caption = null;
			this.actShowDuplicateCodeWindow.ToolbarItem.Image = null;
			this.actShowDuplicateCodeWindow.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actShowDuplicateCodeWindow_Execute);
			// 
			// DuplicateCodeEnginePlugIn
			// 
			this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.DuplicateCodeEnginePlugIn_OptionsChanged);
			this.TextChanged += new DevExpress.CodeRush.Core.TextChangedEventHandler(this.DuplicateCodeEnginePlugIn_TextChanged);
			((System.ComponentModel.ISupportInitialize)(this.actShowDuplicateCodeWindow)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion
		
		public override void InitializePlugIn() {
			base.InitializePlugIn();
			// The issue provider is created before the plug-in registers itself with
			// DuplicateCodeService, so ipDuplicateCode already exists when the service can call
			// back.
			InitializeCodeIssueProvider();

			_Instance = this;
			// Captures the context of the initializing thread. UpdateCornerAdornment posts redraws
			// to it and does nothing if it is null.
			_Context = SynchronizationContext.Current;
			_LastChek = DateTime.MinValue;
			_AnimationMode = AnimationMode.None;
			EventNexus.ZenmeRixUnloading += new ZenmeRixUnloadingEventHandler(ehZenmeRixUnloading);
			EventNexus.BeforeSolutionClosing += new DefaultHandler(ehBeforeSolutionClosing);
			EventNexus.SolutionParsed += new EventHandler(ehSolutionParsed);
			EventNexus.AfterCacheElementUpdate += new AfterCacheElementUpdateEventHandler(ehAfterCacheElementUpdate);
			EventNexus.EditorIdle += new EditorIdleEventHandler(ehEditorIdle);
			EventNexus.ProjectAdded += new ProjectHandler(ehProjectAdded);
			EventNexus.ProjectRemoved += new ProjectHandler(ehProjectRemoved);
			EventNexus.ProjectItemAdded += new ProjectItemHandler(ehProjectItemAdded);
			EventNexus.ProjectItemRemoved += new ProjectItemHandler(ehProjectItemRemoved);
			EventNexus.DebuggerEnterBreakMode += new DebuggerEnterBreakModeHandler(ehDebuggerEnterBreakMode);
			EventNexus.DebuggerEnterRunMode += new DebuggerEnterRunModeHandler(ehDebuggerEnterRunMode);
			EventNexus.DebuggerEnterDesignMode += new DebuggerEnterDesignModeHandler(ehDebuggerEnterDesignMode);
			EventNexus.BuildBegin += new BuildEventHandler(ehBuildBegin);
			EventNexus.BuildDone += new BuildEventHandler(ehBuildDone);
			EventNexus.DecorateEditor += new DecorateEditorEventHandler(EventNexus_DecorateEditor);
			// The margin event is only hooked when the host is initialized; FinalizePlugIn unhooks
			// under the same check.
			if (CodeRush.Initialized)
				CodeRush.Margins.CornerMarginSizeChanged += new EventHandler(Margins_CornerMarginSizeChanged);
			EventNexus.FilesInvalidatedAfterConfigurationChange += EventNexus_FilesInvalidatedAfterConfigurationChange;
			DuplicateCodeService.RegisterDuplicateCodeEngine(this);
		}

		/// <summary>
		/// Tears down in reverse: closes the disk log, stops the engine, unhooks every handler and
		/// unregisters from the service. Removing with new delegate instances works because
		/// delegates compare equal by target and method.
		/// </summary>
		public override void FinalizePlugIn() {
			if(_DiskLog != null) {
				_DiskLog.Close();
				_DiskLog = null;
			}
			StopEngine();
			EventNexus.ZenmeRixUnloading -= new ZenmeRixUnloadingEventHandler(ehZenmeRixUnloading);
			EventNexus.BeforeSolutionClosing -= new DefaultHandler(ehBeforeSolutionClosing);
			EventNexus.SolutionParsed -= new EventHandler(ehSolutionParsed);
			EventNexus.AfterCacheElementUpdate -= new AfterCacheElementUpdateEventHandler(ehAfterCacheElementUpdate);
			EventNexus.EditorIdle -= new EditorIdleEventHandler(ehEditorIdle);
			EventNexus.ProjectAdded -= new ProjectHandler(ehProjectAdded);
			EventNexus.ProjectRemoved -= new ProjectHandler(ehProjectRemoved);
			EventNexus.ProjectItemAdded -= new ProjectItemHandler(ehProjectItemAdded);
			EventNexus.ProjectItemRemoved -= new ProjectItemHandler(ehProjectItemRemoved);
			EventNexus.DebuggerEnterBreakMode -= new DebuggerEnterBreakModeHandler(ehDebuggerEnterBreakMode);
			EventNexus.DebuggerEnterRunMode -= new DebuggerEnterRunModeHandler(ehDebuggerEnterRunMode);
			EventNexus.DebuggerEnterDesignMode -= new DebuggerEnterDesignModeHandler(ehDebuggerEnterDesignMode);
			EventNexus.BuildBegin -= new BuildEventHandler(ehBuildBegin);
			EventNexus.BuildDone -= new BuildEventHandler(ehBuildDone);
			EventNexus.DecorateEditor -= EventNexus_DecorateEditor;
			if (CodeRush.Initialized)
				CodeRush.Margins.CornerMarginSizeChanged -= new EventHandler(Margins_CornerMarginSizeChanged);
			EventNexus.FilesInvalidatedAfterConfigurationChange -= EventNexus_FilesInvalidatedAfterConfigurationChange;
			// Passing null clears the service's registration of this engine.
			DuplicateCodeService.RegisterDuplicateCodeEngine(null);
			_Instance = null;
			base.FinalizePlugIn();
		}

		/// <summary>
		/// Builds a registered, enabled provider for the DuplicateCode issue type; the property
		/// sets are bracketed by BeginInit/EndInit through the ISupportInitialize cast.
		/// </summary>
		public static CodeIssueProvider CreateCodeIssueProvider() {
			CodeIssueProvider result = new CodeIssueProvider();
			ISupportInitialize dxObj = result as ISupportInitialize;
			dxObj.BeginInit();
			result.DefaultIssueType = CodeIssueType.DuplicateCode;
			result.Description = ("Duplicate Code Issue Searcher");
			result.ProviderName = ("Duplicate code");
			result.Register = (true);
			result.Enabled = (true);
			dxObj.EndInit();
			return result;
		}

		/// <summary>
		/// The three handlers hooked here filter by language, answer issue checks and react to
		/// suppression changes.
		/// </summary>
		void InitializeCodeIssueProvider() {
			ipDuplicateCode = CreateCodeIssueProvider();
			ipDuplicateCode.LanguageSupported += ipDuplicateCode_LanguageSupported;
			ipDuplicateCode.CheckCodeIssues += ipDuplicateCode_CheckCodeIssues;
			ipDuplicateCode.SuppressChanged += ipDuplicateCode_SuppressChanged;
		}

		/// <summary>
		/// Pushes the configured analysis level into the engine's static settings provider; a new
		/// provider replaces the old one on each reload.
		/// </summary>
		void SetDuplicateCodeSettingsProvider(DuplicateCodeOptions options) {
			DuplicateCodeSettingsProvider provider = new DuplicateCodeSettingsProvider();
			provider.Level = options.AnalysisLevel;
			DuplicateCodeEngine.RegisterSettingsProvider(provider);
		}

		/// <summary>
		/// Pushes DrawLinks to the tool window, then passes the old and new options to it. Nothing
		/// happens if the window plug-in is not loaded.
		/// </summary>
		void ReloadToolWindow(DuplicateCodeOptions oldOptions, DuplicateCodeOptions newOptions) {
			DuplicateCodeToolWindow plugIn = CodeRush.ToolWindows.GetPlugIn(typeof(DuplicateCodeToolWindow)) as DuplicateCodeToolWindow;
			if(plugIn == null)
				return;
			plugIn.DrawLinks = this.Options.DrawLinks;
			if(newOptions != null) {
				plugIn.OptionsChanged(oldOptions, newOptions);
			}
		}

		/// <summary>
		/// _Options is assigned before the helpers run, so when ReloadToolWindow reads this.Options
		/// it sees the new value and does not reload again. Only a change in UseRealTimeAnalysis
		/// starts or stops the engine. On the first load oldOptions is null, so neither happens.
		/// </summary>
		void ReLoadOptions() {
			DuplicateCodeOptions oldOptions = _Options;
			_Options = OptDuplicateCode.LoadOptions();
			SetDuplicateCodeSettingsProvider(_Options);
			ReloadToolWindow(oldOptions, _Options);
			if(oldOptions != null && _Options != null) {
				if(oldOptions.UseRealTimeAnalysis && !_Options.UseRealTimeAnalysis) {
					StopEngine();
				}
				else if(!oldOptions.UseRealTimeAnalysis && _Options.UseRealTimeAnalysis) {
					// Turning real-time analysis on starts the engine and marks an analysis as
					// pending; the search itself runs on the next editor idle.
					StartEngine();
					InitiateAnalysis();
				}
			}
		}

		/// <summary>
		/// Lazy accessor: the first read triggers ReLoadOptions, which also registers the settings
		/// provider.
		/// </summary>
		DuplicateCodeOptions Options {
			get {
				if (_Options == null)
					ReLoadOptions();
				return _Options; 
			}
		}

		/// <summary>
		/// The provider handles only C# and Visual Basic; see ipDuplicateCode_LanguageSupported.
		/// </summary>
		bool IsCSharpOrBasic(string languageID) {
			LanguageServices languageServices = CodeRush.Language;
			return languageServices.IsCSharpLanguage(languageID) || languageServices.IsBasicLanguage(languageID);
		}

		/// <summary>
		/// Returns the open tool window's progress sink, or null when the window or its plug-in is
		/// missing.
		/// </summary>
		ITaskProgress GetTaskProgressFromToolWindow() {
			ToolWindow toolWindow = CodeRush.ToolWindows[typeof(DuplicateCodeToolWindow)];
			if (toolWindow == null)
				return null;
			DuplicateCodeToolWindow plugIn = toolWindow.PlugIn as DuplicateCodeToolWindow;
			if (plugIn != null)
				return plugIn.GetTaskProgress();
			return null;
		}

		/// <summary>
		/// Falls back to the disk log, which is null until LogDiskMsg has been called at least
		/// once.
		/// </summary>
		ITaskProgress GetTaskProgress() {
			ITaskProgress progress = GetTaskProgressFromToolWindow();
			if (progress != null)
				return progress;
			return _DiskLog;
		}

		/// <summary>
		/// Creates the disk log on first use, so every later progress fallback has a target.
		/// </summary>
		void LogDiskMsg(string msg, params object[] args) {
			if(_DiskLog == null)
				_DiskLog = new DuplicateCodeDiskLog();
			_DiskLog.SendMsg(msg, args);
		}

		/// <summary>
		/// Looks up the lowercased path in the cache. It returns the live list, so callers that
		/// remove entries change the cache itself. Null is returned for an empty path, a missing
		/// cache or an unknown file.
		/// </summary>
		List<CodeIssue> GetDuplicateCodeIssues(string filePath) {
			if (string.IsNullOrEmpty(filePath))
				return null;
			if (_DuplicateCodeIssuesByFile == null)
				return null;
			filePath = filePath.ToLower();
			List<CodeIssue> issues;
			if (!_DuplicateCodeIssuesByFile.TryGetValue(filePath, out issues))
				return null;
			return issues;
		}

		/// <summary>
		/// Copies the issue's range back onto its duplicate item, so the item follows the issue's
		/// current position after edits.
		/// </summary>
		void UpdateItemRangeFromIssue(DuplicateCodeIssue codeIssue) {
			if (codeIssue == null)
				return;
			DuplicateCodeItem item = codeIssue.DuplicateCodeItem;
			if (item != null)
				item.Range = codeIssue.Range;
		}

		/// <summary>
		/// Copies the solution's files into a list, then removes their issues through the
		/// path-based overload.
		/// </summary>
		void DeleteDuplicateCodeIssuesFromAllFiles(SolutionElement solution) {
			if (solution == null)
				return;
			List<SourceFile> files = new List<SourceFile>();
			foreach (SourceFile file in solution.AllFiles)
				files.Add(file);
			DeletedDuplicateCodeIssuesFromFiles(files);
		}

		void DeletedDuplicateCodeIssuesFromFiles(IEnumerable<SourceFile> files) {
			if (files == null)
				return;
			List<string> fileNames = new List<string>();
			foreach (SourceFile file in files)
				fileNames.Add(file.Name);
			DeletedDuplicateCodeIssuesFromFiles(fileNames);
		}

		/// <summary>
		/// A single args object collects removals across all files. After that, one
		/// DuplicateCodeItemsRemoved event is raised and only the affected files are resynced with
		/// the issue service.
		/// </summary>
		void DeletedDuplicateCodeIssuesFromFiles(IEnumerable<string> filePaths) {
			if (filePaths == null)
				return;
			if (_DuplicateCodeIssuesByFile == null)
				return;
			DuplicateCodeItemsRemovedEventArgs args = new DuplicateCodeItemsRemovedEventArgs();
			foreach(string filePath in filePaths)
				DeleteDuplicateCodeIssuesFromFile(args, filePath);
			OnRemovedDuplicateCodeItems(args);
			UpdateDuplicateCodeIssuesInService(args.GetAffectedFiles());
		}

		/// <summary>
		/// With an empty range, every duplicate issue in the file is removed; otherwise only issues
		/// whose item range intersects the change. Entries that are not DuplicateCodeIssue stay.
		/// The returned list is in reverse order.
		/// </summary>
		List<CodeIssue> DeleteCodeIssuesOnTextChangeFromFile(string filePath, SourceRange textChangeRange) {
			List<CodeIssue> duplicateCodeIssues = GetDuplicateCodeIssues(filePath);
			if (duplicateCodeIssues == null)
				return null;
			List<int> removedIndexes = new List<int>();
			for (int i = 0; i < duplicateCodeIssues.Count; ++i) {
				DuplicateCodeIssue issue = duplicateCodeIssues[i] as DuplicateCodeIssue;
				if (issue != null) {
					DuplicateCodeItem item = issue.DuplicateCodeItem;
					if (!textChangeRange.IsEmpty) {
						if (!item.Range.IntersectsWith(textChangeRange))
							continue;
					}
					removedIndexes.Add(i);
				}
			}
			List<CodeIssue> removedIssues = new List<CodeIssue>();
			// Indices are collected in ascending order and removed from the end, so each RemoveAt
			// leaves the later indices valid. For example, [1, 3] removes 3 first and then 1.
			for (int i = removedIndexes.Count - 1; i >= 0; --i) {
				int index = removedIndexes[i];
				CodeIssue issue = duplicateCodeIssues[index];
				if (issue != null)
					removedIssues.Add(issue);
				duplicateCodeIssues.RemoveAt(index);
			}
			return removedIssues;
		}

		/// <summary>
		/// Only the file name is passed on, which means an empty range, so every duplicate issue of
		/// the edited file is dropped rather than only those that intersect the edit.
		/// </summary>
		void DeleteDuplicateCodeIssuesOnTextChange(TextChangedEventArgs ea) {
			List<string> files = new List<string>();
			files.Add(ea.TextDocument.FullName);
			DeletedDuplicateCodeIssuesFromFiles(files);
		}

		void DeleteDuplicateCodeIssuesFromFile(DuplicateCodeItemsRemovedEventArgs args, string filePath) {
			DeleteDuplicateCodeIssuesFromFile(args, filePath, SourceRange.Empty);
		}

		void DeleteDuplicateCodeIssuesFromFile(DuplicateCodeItemsRemovedEventArgs args, string filePath, SourceRange textChangeRange) {
			List<CodeIssue> removedIssues = DeleteCodeIssuesOnTextChangeFromFile(filePath, textChangeRange);
			// While an analysis is running, only the cache entries are removed. The callback
			// replaces the cache wholesale, so cluster and partner bookkeeping would be thrown
			// away.
			if (_AnalysisIsActive) return;

			// Issues that remain in the file get their item ranges refreshed from the issue
			// ranges.
			List<CodeIssue> ownIssues = GetDuplicateCodeIssues(filePath);
			if (ownIssues != null) {
				foreach (DuplicateCodeIssue codeIssue in ownIssues)
					UpdateItemRangeFromIssue(codeIssue);
			}
			if (removedIssues != null && removedIssues.Count > 0) {
				foreach (DuplicateCodeIssue codeIssue in removedIssues)
					DeleteCodeIssueOnTextChangeFromResults(args, codeIssue);
				DeleteDuplicateCodeIssuesFromOtherRelatedFiles(args, removedIssues);
			}
		}

		/// <summary>
		/// For each cluster that was dropped, removes its surviving partner issues from the other
		/// files' cache lists. Issues that were already removed are skipped, and so are items with
		/// no CodeIssue in their Tag.
		/// </summary>
		void DeleteDuplicateCodeIssuesFromOtherRelatedFiles(DuplicateCodeItemsRemovedEventArgs args, List<CodeIssue> removedIssues) {
			DictionaryBasedHashSet<CodeIssue> removedIssueSet = new DictionaryBasedHashSet<CodeIssue>(removedIssues);
			foreach (DuplicateCodeCluster cluster in args.RemovedClusters) {
				foreach (DuplicateCodeItem otherRelatedItem in cluster.Duplicates) {
					CodeIssue otherRelatedIssue = otherRelatedItem.Tag as CodeIssue;
					if (otherRelatedIssue == null || removedIssueSet.Contains(otherRelatedIssue))
						continue;
					List<CodeIssue> otherRelatedIssues = GetDuplicateCodeIssues(otherRelatedItem.FilePath);
					if (otherRelatedIssues == null)
						continue;
					otherRelatedIssues.Remove(otherRelatedIssue);
				}
			}
		}

		/// <summary>
		/// Takes the item out of its cluster and records it. A cluster that still has two or more
		/// items stays; otherwise it leaves the current result. Example: a cluster in files A, B
		/// and C loses A and keeps B and C; if B is then edited, it falls to one item, is dropped,
		/// and C's issue goes in the partner pass.
		/// </summary>
		void DeleteCodeIssueOnTextChangeFromResults(DuplicateCodeItemsRemovedEventArgs args, DuplicateCodeIssue codeIssue) {
			if (codeIssue == null)
				return;
			DuplicateCodeCluster cluster = codeIssue.GetCluster();
			if (cluster == null)
				return;
			DuplicateCodeItem item = codeIssue.DuplicateCodeItem;
			if (item == null)
				return;
			cluster.Remove(item);
			RemovedDuplicateCodeItem removedItem = new RemovedDuplicateCodeItem();
			removedItem.Cluster = cluster;
			removedItem.Item = item;
			if (args != null)
				args.RegisterRemovedItem(removedItem);
			if (cluster.DuplicatesCount > 1)
				return;
			_CurrentResult.Remove(cluster);
			if (args != null)
				args.RegisterRemovedCluster(cluster);

		}

		/// <summary>
		/// Resyncs each affected file that the service can resolve, then invalidates the issue UI
		/// once if any of those files is open.
		/// </summary>
		void UpdateDuplicateCodeIssuesInService(IEnumerable<string> filePaths) {
			if (filePaths == null || _DuplicateCodeIssuesByFile == null)
				return;
			bool invalidateCodeIssuesUI = false;
			foreach(string filePath in filePaths) {
				SourceFile sourceFile = DuplicateCodeService.GetSourceFile(filePath);
				if (sourceFile == null)
					continue;
				List<CodeIssue> issues = GetDuplicateCodeIssues(filePath);
				if(SyncFileIssues(ipDuplicateCode, sourceFile, issues)) {
					invalidateCodeIssuesUI = true;
				}
			}
			if(invalidateCodeIssuesUI) {
				InvalidateCodeIssuesUI();
			}
		}

		#region Animation
		/// <summary>
		/// Ten seconds, in milliseconds, after which the "found" animation stops playing.
		/// </summary>
		const int DefaultAnimationInterval = 10000;
		ITimer _AnimationTimer;
		/// <summary>
		/// Created on first use; the Tick handler is attached exactly once.
		/// </summary>
		ITimer AnimationTimer {
			get {
				if(_AnimationTimer == null) {
					_AnimationTimer = CodeRush.VSSettings.CreateTimer(DefaultAnimationInterval);
					_AnimationTimer.Tick += new EventHandler(AnimationTimer_Tick);
				}
				return _AnimationTimer;
			}
		}

		/// <summary>
		/// Acts as a one-shot: it stops itself, turns off the found animation and forces a redraw
		/// in the same mode.
		/// </summary>
		void AnimationTimer_Tick(object sender, EventArgs e) {
			if(_AnimationTimer != null)
				_AnimationTimer.Stop();
			_PlayAnimationForFoundState = false;
			UpdateCornerAdornment(this._AnimationMode, true);
		}

		void StartAnimationTimer() {
			AnimationTimer.Start();
		}

		bool _PlayAnimationForFoundState = true;
		/// <summary>
		/// Any cluster gives Found; zero clusters, or a null result passed as 0, gives Clean.
		/// </summary>
		void UpdateCornerAdornment(int clusterCount) {
			if (clusterCount > 0)
				UpdateCornerAdornment(AnimationMode.Found);
			else
				UpdateCornerAdornment(AnimationMode.Clean);
		}

		void UpdateCornerAdornment(AnimationMode animationMode) {
			UpdateCornerAdornment(animationMode, false);
		}


		/// <summary>
		/// Returns early if the mode is unchanged, unless forced. The field is updated at once, but
		/// the redraw is posted to the captured context. An unforced switch to Found turns the
		/// animation flag on and starts the timer, so the animation plays until the tick. Redraws
		/// happen only when real-time analysis is on.
		/// </summary>
		void UpdateCornerAdornment(AnimationMode animationMode, bool forceUpdate) {
			if (_Context == null)
				return;
			if (!forceUpdate && _AnimationMode == animationMode)
				return;
			this._AnimationMode = animationMode;
			_Context.Post(
				delegate {
					if (!forceUpdate && this._AnimationMode == AnimationMode.Found) {
						_PlayAnimationForFoundState = true;
						StartAnimationTimer();
					}
					if (CodeRush.TextViews != null && NeedCornerAdornmentDraw)
						CodeRush.TextViews.Refresh();
					if (CodeRush.Adornments != null && NeedCornerAdornmentDraw)
						CodeRush.Adornments.RefreshAll();
				},
				null
			);
		}
		#endregion Animation

		/// <summary>
		/// Clearing the cache here is why the callback collects the old file keys first.
		/// </summary>
		void ResetAnalysisFlags() {
			_DuplicateCodeIssuesByFile = null;
			_ChangesWereMadeSinceLastCheck = false;
			_ProjectsWereAddedOrRemovedSinceLastCheck = false;
			_FilesWereAddedOrRemovedSinceLastCheck = false;
		}

		/// <summary>
		/// An analysis is refused while one is running, while the engine is stopped, or while the
		/// debugger is in break or run mode.
		/// </summary>
		bool CanRunAnalysis() {
			if (_AnalysisIsActive) return false;
			if (_Engine == null) return false;
			if (CodeRush.Debugger.InBreakMode || CodeRush.Debugger.InRunMode)
				return false;
			return true;
		}

		void RunAnalysis(ITaskProgress progress) {
			RunAnalysis(progress: progress, ea: null, threadSync: null);
		}

		/// <summary>
		/// Adds each non-empty path in lowercase, skipping duplicates. The Contains lookup is
		/// linear in the list size.
		/// </summary>
		void AddFiles(List<string> list, IEnumerable<string> files) {
			if (list == null || files == null)
				return;
			foreach(string item in files) {
				if (string.IsNullOrEmpty(item))
					continue;
				string file = item.ToLower();
				if (list.Contains(file))
					continue;
				list.Add(file);
			}
		}

		/// <summary>
		/// Adds the files that had issues in the last result, so their stale issues are cleared
		/// even if the new result has none there.
		/// </summary>
		void AddOldFiles(List<string> files) {
			if (_DuplicateCodeIssuesByFile == null)
				return;
			AddFiles(files, _DuplicateCodeIssuesByFile.Keys);
		}

		void AddNewFiles(List<string> files, DuplicateCodeCodeIssueCollection issues) {
			if (issues == null)
				return;
			AddFiles(files, issues.GetFilesWithIssues());
		}

		/// <summary>
		/// When an analysis cannot run, the sync object is released anyway, so an issue check
		/// waiting on it does not block.
		/// </summary>
		void RunAnalysis(ITaskProgress progress, CheckCodeIssuesEventArgs ea, ThreadSyncTaskObject threadSync) {
			if (!CanRunAnalysis()) {
				if (threadSync != null)
					threadSync.Run();
				return;
			}
			// The engine's solution is closed before each run; the queued search reopens it.
			_Engine.CloseSolution();
			IDuplicateCodeAnalysisEngine engine = this;
			ISolutionInfo solutionInfo = engine.GetSolutionInfo();
			if (solutionInfo == null)
				return;
			// The mode is set to Searching and the active flag raised before the task is queued,
			// so text edits made during the search take the reduced deletion path.
			UpdateCornerAdornment(AnimationMode.Searching);
			OnAnalysisStarted();
			_AnalysisProgress = progress;

			// Shared by both delegates: the queued task assigns it and the callback stores it as
			// the current solution.
			SolutionElement solution = null;
			// Steps run in order: suppressed items are removed before the result is stored, old
			// file keys are read before ResetAnalysisFlags nulls the cache, and issues are synced
			// before the adornment changes and the analysis is marked stopped.
			Action<DuplicateCodeSearchTaskResult> callback =
				delegate(DuplicateCodeSearchTaskResult result) {
					_CurrentSolution = solution;
					RemoveSuppressedItems(result);
					_CurrentResult = result;
					List<string> files = new List<string>();
					AddOldFiles(files);
					ResetAnalysisFlags();
					NewResultsFound(result);
					AddDuplicateCodeIssuesOnSearchComplete(ea, threadSync, solution, result, files);
					UpdateCornerAdornment(clusterCount: result != null ? result.ClusterCount : 0);
					engine.EndSolutionAnalysis();
					OnAnalysisStopped();
					_ChangesWereMadeSinceLastCheck = false;
					_AnalysisProgress = null;
				};
			// If loading or starting the search throws, the message is shown and the callback runs
			// with a null result. That still ends the analysis and releases any waiting issue
			// check.
			SimpleAction action = new SimpleAction(
				delegate {
					try {
						solution = engine.BeginSolutionAnalysis(progress, solutionInfo);
						engine.SearchForDuplicateCodeAsync(solution, progress, callback);
					}
					catch (Exception e) {
						progress.ShowMessage(e.Message);
						if (callback != null)
							callback(null);
					}
				}
			);
			// Goes through the explicit EnqueueTask below, which wraps the action for the engine's
			// task queue.
			engine.EnqueueTask(action);
		}

		/// <summary>
		/// Iterates over a copy of the clusters so result.Remove does not disturb the loop, and
		/// walks items from the end so RemoveAt keeps lower indices valid. A cluster is removed
		/// only when it becomes empty; one left with a single item stays.
		/// </summary>
		void RemoveSuppressedItems(DuplicateCodeSearchTaskResult result) {
			if (CodeRush.Issues == null || result == null)
				return;
			List<DuplicateCodeCluster> allClusters = new List<DuplicateCodeCluster>(result.Clusters);
			for(int clusterIndex = allClusters.Count - 1; clusterIndex >= 0; --clusterIndex) {
				DuplicateCodeCluster cluster = allClusters[clusterIndex];
				for(int itemIndex = cluster.DuplicatesCount - 1; itemIndex >= 0; --itemIndex) {
					DuplicateCodeItem item = cluster.GetDuplicateItem(itemIndex);
					if(CodeRush.Issues.IsSuppressed(ipDuplicateCode, item.FirstNode)) {
						cluster.RemoveAt(itemIndex);
					}
				}
				if(cluster.DuplicatesCount == 0)
					result.Remove(cluster);
			}
		}

		/// <summary>
		/// Creates the engine only once but calls Start on every call, logging before starting and
		/// raising Started after.
		/// </summary>
		void StartEngine() {
			if(_Engine == null) {
				_Engine = new DuplicateCodeEngine();
			}
			LogDiskMsg("Starting duplicate code engine thread...");
			_Engine.Start();
			OnStarted();
		}

		/// <summary>
		/// Clears the adornment and drops the engine, so IsActive becomes false. It also clears the
		/// pending and active flags, so a later idle does not restart analysis.
		/// </summary>
		void StopEngine() {
			UpdateCornerAdornment(AnimationMode.None);
			if(_Engine != null) {
				LogDiskMsg("Stopping duplicate code engine thread...");
				_Engine.Stop();
				_Engine = null;
			}
			_InitiateAnalysis = false;
			_AnalysisIsActive = false;
			OnStopped();
		}

		void RestartEngine() {
			if (_Engine != null)
				StopEngine();
			StartEngine();
		}

		void HandleSolutionOpen() {
		}

		/// <summary>
		/// Runs from the idle handler when an analysis is pending; nothing starts if real-time
		/// analysis is off.
		/// </summary>
		void StartEngineAndCheckDuplicateCodeOnSolutionParse() {
			if (!Options.UseRealTimeAnalysis)
				return;
			StartEngine();
			CheckDuplicateCodeOnSolutionParse();
		}

		void InitiateAnalysis() {
			_InitiateAnalysis = true;
		}
		/// <summary>
		/// Invalidation is posted asynchronously through SynchronizationManager rather than run on
		/// the calling thread.
		/// </summary>
		void InvalidateCodeIssuesUI() {
			IssueServices issueServices = CodeRush.Issues;
			if (issueServices == null)
				return;
			SynchronizationManager.BeginInvoke(
				new EventHandler((o, args) => issueServices.InvalidateUI()),
				null,
				EventArgs.Empty
			);
		}

		/// <summary>
		/// Replaces only this provider's issues in the file's cached list and keeps issues from
		/// other providers. Example: cached [x(other), y(dup)] with new [z] gives [x, z].
		/// OnFileChecked is raised with the old and new lists. The method returns true only when
		/// the file is open in an editor.
		/// </summary>
		bool SyncFileIssues(CodeIssueProvider provider, SourceFile fileNode, IEnumerable<CodeIssue> fileIssues) {
			IssueServices issueServices = CodeRush.Issues;
			if (issueServices == null)
				return false;
			bool invalidateFileCodeIssuesUI = false;

			IEnumerable<CodeIssue> prevIssues = issueServices.GetCachedCodeIssues(fileNode);
			if (prevIssues == null)
				prevIssues = new CodeIssue[] {};
			List<CodeIssue> oldIssues = new List<CodeIssue>(prevIssues);
			List<CodeIssue> allIssues = new List<CodeIssue>(prevIssues);
			RemoveIssuesForProvider(allIssues, provider);
			if (fileIssues != null)
				allIssues.AddRange(fileIssues);

			issueServices.CacheCodeIssues(fileNode, allIssues);
			if (fileNode.Document != null && fileNode.IsOpened)
				invalidateFileCodeIssuesUI = true;
			CodeIssuesCheckedEventArgs ea = new CodeIssuesCheckedEventArgs(new ChangeDescriptorItem(null, fileNode), oldIssues, allIssues);
			EventNexus.OnFileChecked(this, ea);
			return invalidateFileCodeIssuesUI;
		}

		/// <summary>
		/// Rebuilds the cache from scratch. Each path is resolved to its source-file proxy, and
		/// issues are cached under the proxy's lowercased name. Files with no new issues are still
		/// synced with null, which clears their old duplicate issues.
		/// </summary>
		void SyncIssues(CheckCodeIssuesEventArgs ea, CodeIssueProvider provider, SolutionElement solution, DuplicateCodeCodeIssueCollection issues, IEnumerable<string> files) {
			if(CodeRush.Issues == null || solution == null || files == null)
				return;
			bool invalidateCodeIssuesUI = false;
			_DuplicateCodeIssuesByFile = new Dictionary<string, List<CodeIssue>>();
			foreach (string filePath in files) {
				SourceFile fileNode = solution.FindSourceFile(filePath);
				if (fileNode == null)
					continue;
				fileNode = fileNode.GetSourceFileProxy() as SourceFile;
				if (fileNode == null)
					continue;
				IEnumerable<CodeIssue> fileIssues = issues.GetFileIssues(filePath);
				if (fileIssues != null) {
					string key = fileNode.Name;
					if (!string.IsNullOrEmpty(key)) {
						key = key.ToLower();
						List<CodeIssue> chachedIssues = new List<CodeIssue>(fileIssues);
						_DuplicateCodeIssuesByFile.Add(key, chachedIssues);
					}
					// The file being checked gets its issues added straight to the check arguments
					// and skips the service sync, since the caller's check reports them.
					if(ea != null && InsideSameFile(fileNode, ea.Scope)) {
						AddIssues(ea, fileIssues);
						continue;
					}
				}
				if (SyncFileIssues(provider, fileNode, fileIssues))
					invalidateCodeIssuesUI = true;
			}
			if (invalidateCodeIssuesUI) {
				InvalidateCodeIssuesUI();
			}
		}

		void RemoveIssuesForProvider(List<CodeIssue> oldIssuesList, CodeIssueProvider provider) {
			if (oldIssuesList == null || provider == null)
				return;
			// Iterates backward so RemoveAt does not skip the element that shifts into the freed
			// index.
			for (int index = oldIssuesList.Count - 1; index >= 0; index--) {
				if (oldIssuesList[index].Provider == provider)
					oldIssuesList.RemoveAt(index);
			}
		}

		/// <summary>
		/// Scans every cluster for items in this file, comparing paths without regard to case, and
		/// creates a new issue object for each match.
		/// </summary>
		List<CodeIssue> GetDuplicateCodeIssueInFile(string filePath, DuplicateCodeSearchTaskResult result) {
			if (result == null)
				return null;
			List<CodeIssue> issues = new List<CodeIssue>();
			foreach (DuplicateCodeCluster cluster in result.Clusters) {
				foreach (DuplicateCodeItem item in cluster.Duplicates) {
					if (string.Compare(filePath, item.FilePath, true) == 0) { // ignore case to be sure to find all issues
						CodeIssue currentIssue = CreateDuplicateCodeIssue(cluster, item);
						issues.Add(currentIssue);
					}
				}
			}
			return issues;
		}

		void AddIssues(CheckCodeIssuesEventArgs ea, IEnumerable<CodeIssue> issues) {
			if (issues == null)
				return;
			foreach (CodeIssue issue in issues)
				ea.AddIssue(issue);
		}

		/// <summary>
		/// Fills the cache for the checked file from the current result on first request. Later
		/// checks reuse that list, including the edits made to it since.
		/// </summary>
		void AddDuplicateCodeIssuesForFile(CheckCodeIssuesEventArgs ea, SolutionElement solution, DuplicateCodeSearchTaskResult result) {
			if (result == null || solution == null)
				return;
			if (_DuplicateCodeIssuesByFile == null)
				_DuplicateCodeIssuesByFile = new Dictionary<string, List<CodeIssue>>();
			string filePath = GetScopeFilePath(ea.Scope);
			if (string.IsNullOrEmpty(filePath))
				return;
			filePath = filePath.ToLower();
			List<CodeIssue> issues;
			if (!_DuplicateCodeIssuesByFile.TryGetValue(filePath, out issues)) {
				issues = GetDuplicateCodeIssueInFile(filePath, result);
				_DuplicateCodeIssuesByFile.Add(filePath, issues);
			}
			AddIssues(ea, issues);
		}

		/// <summary>
		/// The finally block releases the sync object even if issue creation or syncing throws, so
		/// a waiting issue check always resumes.
		/// </summary>
		void AddDuplicateCodeIssuesOnSearchComplete(CheckCodeIssuesEventArgs ea, ThreadSyncTaskObject threadSync, SolutionElement solution, DuplicateCodeSearchTaskResult result, List<string> files) {
			LogDiskMsg("Finish searching for duplicate code...");
			try {
				DuplicateCodeCodeIssueCollection issues = DuplicateCodeCodeIssueCollection.Create(solution, result, ipDuplicateCode, Options.AnalysisLevel);
				AddNewFiles(files, issues);
				SyncIssues(ea, ipDuplicateCode, solution, issues, files);
			}
			finally {
				if (threadSync != null)
					threadSync.Run();
			}
		}

		/// <summary>
		/// Runs only when real-time analysis is on, the engine exists and analysis on solution open
		/// is enabled.
		/// </summary>
		void CheckDuplicateCodeOnSolutionParse() {
			if(!Options.UseRealTimeAnalysis)
				return;
			if(_Engine == null)
				return;
			if (!Options.AnalyzeOnSolutionOpen)
				return;
			RunAnalysis(progress: GetTaskProgress());
		}

		/// <summary>
		/// When a trigger fires, the search runs and this thread blocks in WaitOne until the
		/// callback, or an early exit in RunAnalysis, calls Run. Otherwise the cached issues for
		/// the file are returned straight away.
		/// </summary>
		void CheckDuplicateCodeOnIssueCheck(CheckCodeIssuesEventArgs ea) {
			if (_Engine == null)
				return;
			if (Options.UseRealTimeAnalysis) {
				if (CanSearchOnIssueCheck()) {
					LogDiskMsg("Start searching for duplicate code...");
					ThreadSyncTaskObject threadSync = new ThreadSyncTaskObject();
					RunAnalysis(GetTaskProgress(), ea, threadSync);
					LogDiskMsg("Wait for duplicate code thread...");
					threadSync.WaitOne();
					LogDiskMsg("In sync with duplicate code thread...");
				}
				else {
					AddDuplicateCodeIssuesForFile(ea, _CurrentSolution, _CurrentResult);
				}
			}
			else {
				AddDuplicateCodeIssuesForFile(ea, _CurrentSolution, _CurrentResult);
			}
		}

		/// <summary>
		/// Resolves the scope to its source-file proxy and returns that name, which matches the
		/// keys SyncIssues uses.
		/// </summary>
		string GetScopeFilePath(IElement scope) {
			if (scope == null)
				return null;
			SourceFile fileScope = scope as SourceFile;
			if (fileScope == null)
				fileScope = scope.FirstFile as SourceFile;
			if (fileScope == null)
				return null;
			fileScope = fileScope.GetSourceFileProxy() as SourceFile;
			if (fileScope == null)
				return null;
			return fileScope.Name;
		}

		/// <summary>
		/// Two files match when their source-file proxies are the same object; names are not
		/// compared.
		/// </summary>
		bool InsideSameFile(SourceFile fileNode, IElement scope) {
			if (fileNode == null)
				return false;
			SourceFile fileScope = scope as SourceFile;
			if (fileScope == null)
				fileScope = scope.FirstFile as SourceFile;
			if (fileScope == null)
				return false;
			SourceFile fileNodeProxy = fileNode.GetSourceFileProxy() as SourceFile;
			SourceFile fileScopeProxy = fileScope.GetSourceFileProxy() as SourceFile;
			return object.ReferenceEquals(fileNodeProxy, fileScopeProxy);
		}

		/// <summary>
		/// Short-circuit order matters: the first two checks reset their counters when they pass.
		/// If the line count triggers, the time check is not run and _LastChek keeps its old stamp.
		/// </summary>
		bool CanSearchOnIssueCheck() {
			return CanSearchBecauseOfTextChangedCount()
				|| CanSearchBecauseOfSpan()
				|| CanSearchBecauseOfFileAddRemove()
				|| CanSearchBecauseOfProjectAddRemove();
		}

		/// <summary>
		/// Example: threshold 50 with 53 changed lines resets the counter to 0 and returns true; 49
		/// returns false and keeps counting.
		/// </summary>
		bool CanSearchBecauseOfTextChangedCount() {
			if (!Options.ChangedLinesCountCheckingEnabled)
				return false;
			if (_ChangedLines >= Options.ChangedLinesCountChecking) {
				_ChangedLines = 0;
				return true;
			}
			return false;
		}

		/// <summary>
		/// The first call stamps the time and triggers. Later calls trigger only when strictly more
		/// than TimeSpan minutes have passed: with TimeSpan 10, exactly 10 minutes returns false.
		/// </summary>
		bool CanSearchBecauseOfSpan() {
			if (!Options.TimeSpanEnabled)
				return false;
			if (_LastChek == DateTime.MinValue) {
				_LastChek = DateTime.Now;
				return true;
			}
			TimeSpan ts = DateTime.Now - _LastChek;
			if (ts > TimeSpan.MaxValue || ts < TimeSpan.MinValue || ts.TotalMinutes <= Options.TimeSpan)
				return false;
			_LastChek = DateTime.Now;
			return true;
		}

		bool CanSearchBecauseOfFileAddRemove() {
			if (!Options.AnalyzeOnFileAddRemove)
				return false;
			return _FilesWereAddedOrRemovedSinceLastCheck;
		}

		bool CanSearchBecauseOfProjectAddRemove() {
			if (!Options.AnalyzeOnProjectAddRemove)
				return false;
			return _ProjectsWereAddedOrRemovedSinceLastCheck;
		}

		/// <summary>
		/// Searches the host's active solution.
		/// </summary>
		ITaskSyncObject SearchForDuplicateCodeAsync(ITaskProgress progress, Action<DuplicateCodeSearchTaskResult> callback) {
			SolutionElement solution = CodeRush.Source.ActiveSolution;
			return SearchForDuplicateCodeAsync(progress, solution, callback);
		}

		/// <summary>
		/// Returns null if the engine is stopped. The open-solution step is queued on the engine
		/// before the search is requested, and the queued step does nothing when the solution is
		/// null.
		/// </summary>
		ITaskSyncObject SearchForDuplicateCodeAsync(ITaskProgress progress, SolutionElement solution, Action<DuplicateCodeSearchTaskResult> callback) {
			if (_Engine == null)
				return null;
			Action<int> openSolutionAction = (a) => {
				if (solution == null) return;
				_Engine.OpenSolution(solution);
			};
			_Engine.EnqueueTask<int>(openSolutionAction, 0);
			return _Engine.SearchForDuplicateCodeAsync(progress, callback);
		}
	
		#region IDuplicateCodeAnalysisEngine
		#region IDuplicateCodeFindEngine implementation
		/// <summary>
		/// Wraps the parameterless action in an Action&lt;int&gt; with a dummy argument of 0 to fit
		/// the engine's generic queue. Nothing is queued while the engine is stopped.
		/// </summary>
		void IDuplicateCodeAnalysisEngine.EnqueueTask(SimpleAction taskAction) {
			if (_Engine == null)
				return;
			Action<int> byFileAction = (a) => {
				if (taskAction != null)
					taskAction();
			};
			_Engine.EnqueueTask<int>(byFileAction, 0);
		}
		ITaskSyncObject IDuplicateCodeAnalysisEngine.SearchForDuplicateCodeAsync(SolutionElement solution, ITaskProgress progress, Action<DuplicateCodeSearchTaskResult> callback) {
			return SearchForDuplicateCodeAsync(progress, solution, callback);
		}
		#endregion IDuplicateCodeAnalysisEngine

		#region IDuplicateCodeResultsProvider implementation
		/// <summary>
		/// Clears the result, the solution and the cache even when the engine is already gone.
		/// </summary>
		void CloseSolution() {
			_CurrentResult = null;
			_CurrentSolution = null;
			_DuplicateCodeIssuesByFile = null;
			if (_Engine == null)
				return;
			_Engine.CloseSolution();
		}
		#endregion IDuplicateCodeResultsProvider

		/// <summary>
		/// Counts touched lines only while real-time analysis is on. Other change types are
		/// ignored.
		/// </summary>
		void TrackTextChangesForTimeAnalysis(TextChangedEventArgs ea) {
			if (!Options.UseRealTimeAnalysis)
				return;
			TextChangeType changeType = ea.ChangeType;
			switch (changeType) {
				case TextChangeType.EditRange: IncreaseChangedLines(ea.Insertion, ea.Deletion); break;
				case TextChangeType.InsertRange: IncreaseChangedLines(ea.Insertion); break;
				case TextChangeType.RemoveRange: IncreaseChangedLines(ea.Deletion); break;
			}
		}

		/// <summary>
		/// An edit counts the larger of its two ranges: inserting 3 lines over 5 deleted adds 5. A
		/// single non-empty range adds its own count.
		/// </summary>
		void IncreaseChangedLines(SourceRange range1, SourceRange range2) {
			if (range1.IsEmpty && range2.IsEmpty)
				return;
			if (range1.IsEmpty) {
				_ChangedLines += (int)range2.LineCount;
				return;
			}
			if (range2.IsEmpty) {
				_ChangedLines += (int)range1.LineCount;
				return;
			}
			int r1 = (int)range1.LineCount;
			int r2 = (int)range2.LineCount;
			_ChangedLines += (r1 >= r2 ? r1 : r2);
		}

		void IncreaseChangedLines(SourceRange range) {
			if (range.IsEmpty)
				return;
			_ChangedLines += (int)range.LineCount;
		}

		/// <summary>
		/// Does nothing if already paused or if the engine is stopped. The current mode is saved so
		/// Resume can restore it.
		/// </summary>
		void Suspend() {
			if (_IsSuspended)
				return;
			if (_Engine == null)
				return;
			_Engine.Suspend();
			_IsSuspended = true;
			_SavedAnimationMode = this._AnimationMode;
			UpdateCornerAdornment(AnimationMode.Paused);
			OnSuspended();
		}
		/// <summary>
		/// Works only after a real Suspend; restores the mode that was shown before the pause.
		/// </summary>
		void Resume() {
			if (!_IsSuspended)
				return;
			if (_Engine == null)
				return;
			_Engine.Resume();
			_IsSuspended = false;
			UpdateCornerAdornment(_SavedAnimationMode);
			OnResumed();
		}
		#region Events
		public event EventHandler Started;
		protected virtual void OnStarted() {
			OnStarted(this, EventArgs.Empty);
		}

		protected virtual void OnStarted(object sender, EventArgs e) {
			var evt = Started;
			if (evt != null) evt(sender, e);
		}
		public event EventHandler Stopped;
		protected virtual void OnStopped() {
			OnStopped(this, EventArgs.Empty);
		}

		protected virtual void OnStopped(object sender, EventArgs e) {
			var evt = Stopped;
			if (evt != null) evt(sender, e);
		}
		public event EventHandler AnalysisStarted;
		/// <summary>
		/// The active flag is set before subscribers are notified, so their handlers already see
		/// the analysis as running.
		/// </summary>
		protected virtual void OnAnalysisStarted() {
			_AnalysisIsActive = true;
			if (AnalysisStarted != null)
				AnalysisStarted(this, EventArgs.Empty);
		}

		public event EventHandler AnalysisStopped;
		/// <summary>
		/// The flag is cleared before notifying, so a handler can start another analysis.
		/// </summary>
		protected virtual void OnAnalysisStopped() {
			_AnalysisIsActive = false;
			if (AnalysisStopped != null)
				AnalysisStopped(this, EventArgs.Empty);
		}

		public event RemovedDuplicateItemsEventHandler DuplicateCodeItemsRemoved;
		protected virtual void OnRemovedDuplicateCodeItems(DuplicateCodeItemsRemovedEventArgs args) {
			if (DuplicateCodeItemsRemoved != null)
				DuplicateCodeItemsRemoved(this, args);
		}

		public event EventHandler NewResultsWereFound;

		public event EventHandler Suspended;
		protected virtual void OnSuspended() {
			if (Suspended != null)
				Suspended(this, EventArgs.Empty);
		}
		public event EventHandler Resumed;
		protected virtual void OnResumed() {
			if (Resumed != null)
				Resumed(this, EventArgs.Empty);
		}
		#endregion Events

		/// <summary>
		/// Host unload and solution close both drop the results and then stop the engine.
		/// </summary>
		void ehZenmeRixUnloading(ZenmeRixUnloadingEventArgs ea) {
			CloseSolution();
			StopEngine();
		}
		void ehBeforeSolutionClosing() {
			CloseSolution();
			StopEngine();
		}

		/// <summary>
		/// Only marks an analysis as pending; the work waits for the next editor idle.
		/// </summary>
		void ehSolutionParsed(object sender, EventArgs e) {
			InitiateAnalysis();
		}

		/// <summary>
		/// Keeps the engine's per-file data in step with the parser cache. Updates outside a
		/// project, for unknown files, or while the engine is stopped are ignored.
		/// </summary>
		void ehAfterCacheElementUpdate(CacheElementUpdateEventArgs ea) {
			ProjectElement project = ea.Project;
			if (project == null)
				return;
			SourceFile fileNode = project.FindSourceFile(ea.FileName);
			if (fileNode == null)
				return;
			if (_Engine == null)
				return;
			LogDiskMsg("Sync {0}", fileNode.Name);
			_Engine.SyncSourceFileData(fileNode);
		}
		/// <summary>
		/// A pending initiation always wins. Otherwise, after 300 or more seconds of idle time, the
		/// engine frees unused data.
		/// </summary>
		void ehEditorIdle(EditorIdleEventArgs ea) {
			TimeSpan idleTime = TimeSpan.FromMilliseconds((double)ea.MillisecondsIdle);
			if (_InitiateAnalysis) {
				_InitiateAnalysis = false;
				StartEngineAndCheckDuplicateCodeOnSolutionParse();
			}
			else if (_Engine != null && idleTime.TotalSeconds >= DefaultIdleSecForDataRelease) {
				_Engine.ReleaseUnusedData();
			}
		}

		/// <summary>
		/// This handler and the three below only set flags; a search happens at the next issue
		/// check if the matching option is enabled.
		/// </summary>
		void ehProjectAdded(Project project) {
			_ProjectsWereAddedOrRemovedSinceLastCheck = true;
		}

		void ehProjectRemoved(Project project) {
			_ProjectsWereAddedOrRemovedSinceLastCheck = true;
		}

		void ehProjectItemAdded(ProjectItem projectItem) {
			_FilesWereAddedOrRemovedSinceLastCheck = true;
		}

		void ehProjectItemRemoved(ProjectItem projectItem) {
			_FilesWereAddedOrRemovedSinceLastCheck = true;
		}

		/// <summary>
		/// Handled is reset to false first, so other languages are explicitly declined.
		/// </summary>
		void ipDuplicateCode_LanguageSupported(LanguageSupportedEventArgs ea) {
			ea.Handled = false;
			if (!IsCSharpOrBasic(ea.LanguageID))
				return;
			ea.Handled = true; // true if current provider supports input file language
		}

		void ipDuplicateCode_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea) {
			CheckDuplicateCodeOnIssueCheck(ea);
		}

		/// <summary>
		/// Lets the tool window drop the items newly covered by a suppression.
		/// </summary>
		void ipDuplicateCode_SuppressChanged(object sender, ISuppressionScope scope) {
			DuplicateCodeToolWindow plugIn = CodeRush.ToolWindows.GetPlugIn(typeof(DuplicateCodeToolWindow)) as DuplicateCodeToolWindow;
			if (plugIn == null)
				return;
			plugIn.RemoveSuppressedItems(ipDuplicateCode);
		}

		private void DuplicateCodeEnginePlugIn_OptionsChanged(OptionsChangedEventArgs ea) {
			ReLoadOptions();
		}

		/// <summary>
		/// Order: mark that changes were made, show WaitingToCheck only if clusters exist, drop the
		/// edited file's issues, then count the changed lines for the line-count trigger.
		/// </summary>
		private void DuplicateCodeEnginePlugIn_TextChanged(TextChangedEventArgs ea) {
			_ChangesWereMadeSinceLastCheck = true;
			if(_CurrentResult != null && _CurrentResult.ClusterCount > 0)
				UpdateCornerAdornment(AnimationMode.WaitingToCheck);
			DeleteDuplicateCodeIssuesOnTextChange(ea);
			TrackTextChangesForTimeAnalysis(ea);
		}

		private void actShowDuplicateCodeWindow_Execute(ExecuteEventArgs ea) {
			CodeRush.ToolWindows.Show<DuplicateCodeToolWindow>();
		}

		/// <summary>
		/// A new adornment is added on each decoration with the current mode and animation flag.
		/// Nothing is drawn when real-time analysis is off or the mode is None.
		/// </summary>
		private void EventNexus_DecorateEditor(object sender, DecorateEditorEventArgs args) {
			if (!NeedCornerAdornmentDraw || _AnimationMode == AnimationMode.None)
				return;
			DuplicateCodeProgressAdornment adornment = new DuplicateCodeProgressAdornment(this, this._AnimationMode, _PlayAnimationForFoundState);
			args.AddRightBottomCornerAdornment(adornment);
		}

		/// <summary>
		/// A forced update with the same mode makes the adornment redraw at the new margin size.
		/// </summary>
		private void Margins_CornerMarginSizeChanged(object sender, EventArgs e) {
			UpdateCornerAdornment(this._AnimationMode, true);
		}

		/// <summary>
		/// Files invalidated by a configuration change lose their issues and are removed from the
		/// engine's cache.
		/// </summary>
		private void EventNexus_FilesInvalidatedAfterConfigurationChange(IEnumerable<SourceFile> files) {
			DeletedDuplicateCodeIssuesFromFiles(files);
			if (_Engine != null)
				_Engine.RemoveFilesFromCache(files);
		}

		/// <summary>
		/// Debugger break and run modes pause the engine; returning to design mode resumes it.
		/// </summary>
		void ehDebuggerEnterBreakMode(DebuggerEnterBreakModeEventArgs ea) {
			this.Suspend();
		}
		void ehDebuggerEnterRunMode(DebuggerEnterModeEventArgs ea) {
			this.Suspend();
		}
		void ehDebuggerEnterDesignMode(DebuggerEnterModeEventArgs ea) {
			this.Resume();
		}


		/// <summary>
		/// Builds pause the engine for their duration.
		/// </summary>
		void ehBuildBegin(vsBuildScope scope, vsBuildAction action) {
			this.Suspend();
		}
		void ehBuildDone(vsBuildScope scope, vsBuildAction action) {
			this.Resume();
		}
		#endregion Events

		#region IDuplicateCodeEngine implementation

		#region IDuplicateCodeSearchEngine implementation
		/// <summary>
		/// Wraps one item of a cluster as an issue over the item's range, tagged with this provider
		/// and the current analysis level.
		/// </summary>
		public CodeIssue CreateDuplicateCodeIssue(DuplicateCodeCluster cluster, DuplicateCodeItem duplicateItem) {
			return new DuplicateCodeIssueInternal(ipDuplicateCode, duplicateItem.Range, duplicateItem, cluster, Options.AnalysisLevel);
		}
		#endregion IDuplicateCodeSearchEngine

		#region IDuplicateCodeResultsProvider implentation
		/// <summary>
		/// Returns a fresh info object on each call, so RunAnalysis never sees null from it.
		/// </summary>
		public ISolutionInfo GetSolutionInfo() {
			return new CodeRushActiveSolutionInfo();
		}

		/// <summary>
		/// Loads the solution described by solutionInfo, reporting to progress; null info gives a
		/// null solution.
		/// </summary>
		public SolutionElement BeginSolutionAnalysis(ITaskProgress progress, ISolutionInfo solutionInfo) {
			if (solutionInfo == null)
				return null;
			return solutionInfo.Load(progress);
		}

		public void EndSolutionAnalysis() {
		}
		#endregion IDuplicateCodeResultsProvider implentation

		#region IDuplicateCodehintProvider implementation
		public void ShowCode(INodeInfo nodeInfo) {
			if (nodeInfo == null)
				return;
			ShowCode(nodeInfo.File, nodeInfo.Range);
		}

		public void ShowCodeAndHint(INodeInfo nodeInfo) {
			if (nodeInfo == null)
				return;
			ShowCodeAndHint(nodeInfo.File, nodeInfo.Range);
		}

		/// <summary>
		/// Does nothing for a null file or an empty range.
		/// </summary>
		public void ShowCode(SourceFile file, SourceRange range) {
			if (file == null || range.IsEmpty)
				return;
			CodeRush.Documents.ShowCode(file, range);
		}

		/// <summary>
		/// Shows the code first, then asks the issue service to navigate to that position with no
		/// specific issue.
		/// </summary>
		public void ShowCodeAndHint(SourceFile file, SourceRange range) {
			ShowCode(file, range);
			ShowHint(file, range);
		}

		void ShowHint(SourceFile file, SourceRange range) {
			if (file == null || range.IsEmpty)
				return;
			CodeRush.Issues.NavigateToIssue(file.Name, range.Start, (CodeIssue)null, true, TargetButtonMouseCursorPosition.LeftTop);
		}

		public void ShowOptions(IWin32Window parent) {
			CodeRush.Options.Show(typeof(OptDuplicateCode));
		}
		#endregion IDuplicateCodeHintProvider

		#region IDuplicateCodeResultsSubscriber implementation
		/// <summary>
		/// Raises NewResultsWereFound with empty arguments; the result is not forwarded.
		/// </summary>
		public void NewResultsFound(DuplicateCodeSearchTaskResult result) {
			if (NewResultsWereFound != null)
				NewResultsWereFound(this, EventArgs.Empty);
		}

		/// <summary>
		/// Returns null when no solution is open.
		/// </summary>
		public SourceFile FindSourceFile(string filePath) {
			SolutionElement solution = CodeRush.Source.ActiveSolution;
			if (solution == null)
				return null;
			return solution.FindSourceFile(filePath);
		}
		#endregion

		public bool CheckChangesWereMadeSinceLastCheck() {
			return _ChangesWereMadeSinceLastCheck;
		}

		public void ForceAnalysis() {
			this.ForceAnalysis(GetTaskProgress());
		}

		public void ForceAnalysis(ITaskProgress progress) {
			this.RunAnalysis(progress);
		}

		public void ForceAnalysis(ITaskProgress progress, SolutionElement solution) {
			this.ForceAnalysis(progress);
		}

		public DuplicateCodeSearchTaskResult GetCurrentResults() {
			return _CurrentResult;
		}

		public SolutionElement GetCurrentResultsSolution() {
			return _CurrentSolution;
		}

		/// <summary>
		/// Issues are deleted while _CurrentSolution is still set, because CloseSolution clears it.
		/// The engine is then restarted, and every flag, counter and the adornment are reset.
		/// </summary>
		public void ResetState() {
			DeleteDuplicateCodeIssuesFromAllFiles(_CurrentSolution);
			CloseSolution();
			RestartEngine();
			_InitiateAnalysis = false;
			_AnalysisIsActive = false;
			_FilesWereAddedOrRemovedSinceLastCheck = false;
			_ProjectsWereAddedOrRemovedSinceLastCheck = false;
			_ChangesWereMadeSinceLastCheck = false;
			UpdateCornerAdornment(AnimationMode.None);
			_ChangedLines = 0;
			_CurrentSolution = null;
			_CurrentResult = null;
			if (_DuplicateCodeIssuesByFile != null)
				_DuplicateCodeIssuesByFile.Clear();

		}

		#endregion

		/// <summary>
		/// True whenever an engine instance exists, whether running or suspended.
		/// </summary>
		public bool IsActive {
			get { return _Engine != null; }
		}

		/// <summary>
		/// Reading this loads the options on first use.
		/// </summary>
		public bool NeedCornerAdornmentDraw {
			get { return Options.UseRealTimeAnalysis; }
		}

		public bool CanConsolidateCode {
			get { return true; }
		}

		public bool CanSortClustersByConsolidationAvailability {
			get { return Options.SortByConsolidationAvailability; }
		}

		public static DuplicateCodeEnginePlugIn Instance {
			get { return _Instance; }
		}

		#region ITextViewHintContainer
		#region IEditorHintContainer
		public event EventHandler HintLocationChanged;
		/// <summary>
		/// Places the hint in the bottom-right corner of the hint view, or of the active view, with
		/// a 2-pixel margin. Example: bounds right 1000 and bottom 800 with a 200×100 hint give
		/// (798, 698). The location is left unchanged when no bounds are found.
		/// </summary>
		void InitHintLocation(MessageHintBase hint) {
			Rectangle rect = Rectangle.Empty;
			TextView view = (_HintView != null) ? _HintView : CodeRush.TextViews.Active;
			if (view != null)
				rect = view.ScreenBounds;
			if (rect.IsEmpty)
				return;
			Point location = new Point(rect.Right, rect.Bottom);
			location.Offset(-hint.Width - 2, -hint.Height - 2);
			hint.Location = location;
		}

		/// <summary>
		/// One dialog per status mode; None and any other value return null, and then no hint is
		/// shown.
		/// </summary>
		MessageHintBase CreatePreviewDialog() {
			switch (_AnimationMode) {
				case AnimationMode.Searching:
					return new DuplicateCodeSearchingPreviewDialog();
				case AnimationMode.Found:
					return new DuplicateCodeFoundPreviewDialog();
				case AnimationMode.Clean:
					return new DuplicateCodeCleanPreviewDialog();
				case AnimationMode.Paused:
					return new DuplicateCodeSearchPausedPreviewDialog();
				case AnimationMode.WaitingToCheck:
					return new DuplicateCodeWaitingPreviewDialog();
				default:
					return null;
			}
		}

		MessageHintBase _PreviewDialog;
		/// <summary>
		/// A new dialog is created on each show, positioned and displayed; returns false when the
		/// current mode has none.
		/// </summary>
		bool IEditorHintContainer.ShowHint() {
			_PreviewDialog = CreatePreviewDialog();
			if (_PreviewDialog == null)
				return false;
			InitHintLocation(_PreviewDialog);
			_PreviewDialog.Show();
			return true;
		}

		void IEditorHintContainer.CloseHint() {
			_HintView = null;
			if (_PreviewDialog != null) {
				_PreviewDialog.Close();
				_PreviewDialog = null;
			}
		}

		/// <summary>
		/// The bounds grow 20 pixels on every side, so a 200×100 dialog reports a 240×140 area.
		/// </summary>
		Rectangle IEditorHintContainer.HintBounds {
			get {
				if (_PreviewDialog == null)
					return Rectangle.Empty;
				Rectangle result = _PreviewDialog.Bounds;
				result.Inflate(20, 20);
				return result;
			}
		}

		bool IEditorHintContainer.HintIsActive {
			get { return _PreviewDialog != null; }
		}
		double IEditorHintContainer.HintOpacity {
			get {
				if (_PreviewDialog == null)
					return 0.0;
				return _PreviewDialog.Opacity;
			}
			set {
				if (_PreviewDialog == null)
					return;
				_PreviewDialog.Opacity = value;
			}
		}

		/// <summary>
		/// The current status mode, boxed, serves as the hint target.
		/// </summary>
		object IEditorHintContainer.HintTarget {
			get { return _AnimationMode; }
		}

		public bool CursorTrackingEnabled {
			get { return true; }
		}
		
		bool IEditorHintContainer.HasDelayIntervalBeforeClose {
			get { return false; }
		}

		int IEditorHintContainer.DelayIntervalBeforeClose {
			get { return 100; }
		}

		bool IEditorHintContainer.ExtendAvailabilityBoundsToCursor {
			get { return true; }
		}

		bool IEditorHintContainer.ExtendAvailabilityBoundsToTarget {
			get { return false; }
		}
		Rectangle IEditorHintContainer.HintTargetBounds {
			get { return Rectangle.Empty; }
		}
		#endregion IEditorHintContainer

		/// <summary>
		/// Set by the host through HintView; InitHintLocation uses it before the active view, and
		/// CloseHint clears it.
		/// </summary>
		TextView _HintView;
		TextView ITextViewHintContainer.HintView {
			get { return _HintView; }
			set { _HintView = value; }
		}
		protected virtual void OnHintLocationChanged() {
			if (HintLocationChanged != null)
				HintLocationChanged(this, EventArgs.Empty);
		}
		#endregion ITextViewHintContainer
	}
}
