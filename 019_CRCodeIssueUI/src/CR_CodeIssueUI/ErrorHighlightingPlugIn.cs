/*
 * Drives code-issue analysis in the IDE. It registers itself as the issues process engine and
 * subscribes to solution, document, build, idle, options and parse-thread events, turning each
 * into calls on a single CodeIssueWorker. The worker reports results through ehIssuesInvalidated,
 * which caches them in IssuesCache on the UI thread and redraws the issue UI. A table of
 * lower-cased paths records open, inactive files whose results arrived, so their UI is redrawn
 * once they are active at editor idle. With solution-wide analysis on, cached issues are loaded
 * from disk when a solution opens and saved when it closes.
 */
using System;
using System.IO;
using System.Collections;
using System.ComponentModel;
using System.Threading;
using System.Collections.Generic;
using System.Diagnostics;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.CodeRush.StaticAnalysisTools;
using DevExpress.ZenmeRix.Threading;
using DevExpress.ZenmeRix.TextBuffers;
using EnvDTE;
using Document = DevExpress.CodeRush.Core.Document;
using TextDocument = DevExpress.CodeRush.Core.TextDocument;

namespace CR_CodeIssueUI {
	public class ErrorHighlightingPlugIn : StandardPlugIn, ICodeIssuesProcessEngine {
		/// <summary>
		/// Set to true only at the end of HandleSolutionParse and cleared on solution open and
		/// close, so parse-thread events before the first full parse leave the worker alone.
		/// </summary>
		bool _CanHandleParseThreadEvents;
		/// <summary>
		/// Gates starting and stopping the disk log in InitializePlugIn and FinalizePlugIn.
		/// </summary>
		bool _EnableDiagnostics = true;
		/// <summary>
		/// Created by Start only while options are enabled and nulled by Stop, so many members
		/// check it for null before use.
		/// </summary>
		CodeIssueWorker _Worker;
		/// <summary>
		/// Used as a set: keys are lower-cased file paths and values are null. Adding, removing and
		/// clearing lock the table itself.
		/// </summary>
		Hashtable _FileToInvalidateOnIdle = new Hashtable();
		/// <summary>
		/// Created lazily by the IssuesCache property.
		/// </summary>
		CodeIssuesCache _CodeIssuesCache;
		IContainer components;

		public ErrorHighlightingPlugIn() {
			InitializeComponent();
		}

		protected override void Dispose(bool disposing) {
			if(disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Hooks this plug-in's own OptionsChanged event to ehOptionsChanged between BeginInit and
		/// EndInit.
		/// </summary>
		private void InitializeComponent() {
			components = new System.ComponentModel.Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ErrorHighlightingPlugIn));
			((ISupportInitialize)this).BeginInit();
			this.OptionsChanged += new OptionsChangedEventHandler(this.ehOptionsChanged);
			((ISupportInitialize)this).EndInit();
		}

		/// <summary>
		/// The options listener starts before Options.CheckXAMLFiles is read, and the disk log
		/// starts last, so the first line it receives is the "InitializePlugIn" marker.
		/// </summary>
		public override void InitializePlugIn() {
			base.InitializePlugIn();
			CodeRush.Interfaces.RegisterCodeIssuesProcessEngine(this);
			// Captures the synchronization context of the thread that runs initialization.
			SuppressionScope.Context = SynchronizationContext.Current;
			StartOptions();
			CodeRush.Issues.CanCheckIssuesInXAML = Options.CheckXAMLFiles;
			EventNexus.CodeIssueSuppressionChanged += ehCodeIssueSuppressionChanged;
			EventNexus.ZenmeRixLoaded += ehZenmeRixLoaded;
			EventNexus.SolutionOpened += ehSolutionOpened;
			EventNexus.DocumentActivated += ehDocumentActivated;
			EventNexus.DocumentOpened += ehDocumentOpened;
			EventNexus.DocumentClosing += ehDocumentClosing;
			EventNexus.BeforeSolutionClosing += ehBeforeSolutionClosing;
			EventNexus.SolutionParsed += ehSolutionParsed;
			EventNexus.BuildBegin += ehBuildBegin;
			EventNexus.BuildDone += ehBuildDone;
			EventNexus.EditorIdle += EventNexus_EditorIdle;
			EventNexus.OptionsChanged += EventNexus_OptionsChanged;
			ParseWorkerThread.Instance.Started += ehParseThreadStarted;
			ParseWorkerThread.Instance.Finished += ehParseThreadFinished;
			if(_EnableDiagnostics)
				CodeIssuesDiskLog.Start();
			CodeIssuesDiskLog.SendLine("InitializePlugIn");
		}
		/// <summary>
		/// Stops the options listener and the worker before detaching handlers, and unregisters the
		/// engine just before the base call.
		/// </summary>
		public override void FinalizePlugIn() {
			StopOptions();
			Stop();
			EventNexus.ZenmeRixLoaded -= ehZenmeRixLoaded;
			EventNexus.SolutionOpened -= ehSolutionOpened;
			EventNexus.BeforeSolutionClosing -= ehBeforeSolutionClosing;
			EventNexus.SolutionParsed -= ehSolutionParsed;
			EventNexus.DocumentActivated -= ehDocumentActivated;
			EventNexus.DocumentOpened -= ehDocumentOpened;
			EventNexus.DocumentClosing -= ehDocumentClosing;
			EventNexus.BuildBegin -= ehBuildBegin;
			EventNexus.BuildDone -= ehBuildDone;
			EventNexus.EditorIdle -= EventNexus_EditorIdle;
			EventNexus.OptionsChanged -= EventNexus_OptionsChanged;
			EventNexus.CodeIssueSuppressionChanged -= ehCodeIssueSuppressionChanged;
			ParseWorkerThread.Instance.Started -= ehParseThreadStarted;
			ParseWorkerThread.Instance.Finished -= ehParseThreadFinished;
			if(_EnableDiagnostics)
				CodeIssuesDiskLog.Stop();
			CodeRush.Interfaces.UnregisterCodeIssuesProcessEngine();
			base.FinalizePlugIn();
		}
		
		#region Options
		void StartOptions() {
			CodeIssueUIOptionsImpl.Instance.AddChangedHandler(_Options_Changed);
		}
		void StopOptions() {
			CodeIssueUIOptionsImpl.StopInstance();
		}
		#endregion Options

		/// <summary>
		/// A null document or one with no text buffer counts as in sync. Otherwise the buffer is
		/// out of sync while it is changing or holds unsaved modifications.
		/// </summary>
		private bool InSync(TextDocument document) {
			if(document == null)
				return true;
			ITextBuffer buffer = CodeRush.TextBuffers.FromTextDocument(document);
			if(buffer == null)
				return true;
			return !buffer.IsChanging && !buffer.IsModified;
		}
		private bool InSync(SourceFile file) {
			// If the file's document is not a TextDocument, the cast yields null and the file
			// counts as in sync.
			return InSync(((LanguageElement)file).Document as TextDocument);
		}

		CodeIssueWorker WorkerInstance {
			get { return _Worker; }
		}
		CodeIssueUIOptionsImpl Options {
			get { return CodeIssueUIOptionsImpl.Instance; }
		}
		/// <summary>
		/// False when no worker exists.
		/// </summary>
		public bool CalculationIsActive {
			get { return _Worker != null && _Worker.CalculationIsActive; }
		}

		/// <summary>
		/// Builds a map from file name to cached issues for the active solution, or returns an
		/// empty map when none is open. Out-of-sync files have their cache invalidated before the
		/// cached-issues check.
		/// </summary>
		Dictionary<string, List<CodeIssue>> CollectIssues() {
			SolutionElement solution = CodeRush.Source.ActiveSolution;
			Dictionary<string, List<CodeIssue>> fileToIssue = new Dictionary<string, List<CodeIssue>>();
			if(solution == null)
				return fileToIssue;
			foreach(SourceFile file in solution.AllFiles) {
				if(!InSync(file))
					IssuesCache.InvalidateCache(file);
				if(IssuesCache.HasCachedCodeIssues(file)) {
					IEnumerable<CodeIssue> value = CodeRush.Issues.GetCachedCodeIssues(file);
					if(value != null) {
						List<CodeIssue> issues = new List<CodeIssue>(value);
						// When two files share a name, the first one's issues are kept and later
						// ones are skipped.
						if(!fileToIssue.ContainsKey(file.Name))
							fileToIssue.Add(file.Name, issues);
					}
				}
			}
			return fileToIssue;
		}

		/// <summary>
		/// Serializes the map from CollectIssues under the solution root and storage base path.
		/// Does nothing without an active solution.
		/// </summary>
		void SaveCodeIssues() {
			SolutionElement solution = CodeRush.Source.ActiveSolution;
			if(solution == null)
				return;
			CodeIssuesCacheManager manager = new CodeIssuesCacheManager();
			Dictionary<string, List<CodeIssue>> fileToIssue = CollectIssues();
			manager.SerializeCache(fileToIssue, solution.GetSolutionRoot(), solution.GetStorageBasePath());
		}

		/// <summary>
		/// Reads the serialized map back and caches the issues of each file still found in the
		/// solution. Entries with no matching file or a null list are skipped. Any exception is
		/// logged and swallowed, and the exit marker is logged in every case.
		/// </summary>
		void LoadCodeIssues() {
			CodeIssuesDiskLog.SendLine(">LoadCodeIssues");
			try {
				SolutionElement solution = CodeRush.Source.ActiveSolution;
				if(solution == null) {
					CodeIssuesDiskLog.SendLine("No active solution");
					return;
				}
				CodeIssuesCacheManager manager = new CodeIssuesCacheManager();
				Dictionary<string, List<CodeIssue>> fileToIssue =
					manager.DeserializeCache(solution.GetSolutionRoot(), solution.GetStorageBasePath());
				foreach(string fileName in fileToIssue.Keys) {
					List<CodeIssue> value = fileToIssue[fileName];
					SourceFile file = solution.FindSourceFile(fileName);
					if(file != null && value != null) {
						CodeIssuesDiskLog.SendLine("Read {0} issues from cached data file for {1}", value.Count, fileName);
						IssuesCache.CacheCodeIssues(file, value);
					}
				}
			} catch(Exception ex) {
				CodeIssuesDiskLog.SendException(ex);
			} finally {
				CodeIssuesDiskLog.SendLine("<LoadCodeIssues");
			}
		}

		/// <summary>
		/// Returns the source-file proxy of the document's file node. Returns null for a null
		/// document, a missing file node or a node that is not a SourceFile.
		/// </summary>
		internal static SourceFile GetSourceFile(TextDocument document) {
			if(document == null || document.FileNode == null)
				return null;
			SourceFile sourceFile = document.FileNode as SourceFile;
			if(sourceFile != null)
				sourceFile = sourceFile.GetSourceFileProxy();
			return sourceFile;
		}
		/// <summary>
		/// Collects every open text document whose source file has no cached issues yet.
		/// </summary>
		IEnumerable<SourceFile> GetOpenedFilesToCheck() {
			List<SourceFile> result = new List<SourceFile>();
			foreach(TextDocument document in CodeRush.Documents.AllTextDocuments) {
				SourceFile fileNode = GetSourceFile(document);
				if(fileNode != null && fileNode != null && !HasIssuesChecked(fileNode))
					result.Add(fileNode);
			}
			return result;
		}
		/// <summary>
		/// Queries CodeRush.Issues rather than the IssuesCache property. A null file counts as not
		/// checked.
		/// </summary>
		static bool HasIssuesChecked(SourceFile fileNode) {
			if(fileNode == null)
				return false;
			return CodeRush.Issues.HasCachedCodeIssues(fileNode);
		}
		
		public static bool HasIssuesChecked(TextDocument document) {
			if(document == null)
				return false;
			return HasIssuesChecked(GetSourceFile(document));
		}
		/// <summary>
		/// Returns an empty file name and 0 percent when options are missing, analysis is off, it
		/// is not solution-wide, there is no worker, or the worker reports no progress.
		/// </summary>
		public WideAnalysisProgressInfo GetWideAnalysisProgressInfo() {
			CodeIssueUIOptionsImpl options = CodeIssueUIOptionsImpl.Instance;
			if(options == null || !options.IsEnabled || !options.IsSolutionWide || WorkerInstance == null)
				return new WideAnalysisProgressInfo(string.Empty, 0);
			UpdateProgressInfo info = WorkerInstance.GetUpdateProgressInfo();
			if(info == null)
				return new WideAnalysisProgressInfo(string.Empty, 0);
			return new WideAnalysisProgressInfo(info.File, info.Percent);
		}
		/// <summary>
		/// Raises the event through EventNexus, which reaches ehCodeIssueSuppressionChanged on each
		/// subscribed instance.
		/// </summary>
		public static void OnCodeIssueSuppressionsChanged(object sender, CodeIssueSuppressionChanges changes) {
			EventNexus.OnCodeIssueSuppressionChanged(sender, new CodeIssueSuppressionChangedEventArgs(changes));
		}

		/// <summary>
		/// Has no effect unless solution-wide analysis is on and a worker exists.
		/// </summary>
		public void RunSolutionAnalysis() {
			ForceCheckSolution();
		}

		public void StopCalculation() {
			if(_Worker != null)
				_Worker.StopCalculation();
		}

		public CodeIssuesCache IssuesCache {
			get {
				if(_CodeIssuesCache == null)
					_CodeIssuesCache = new CodeIssuesCache();
				return _CodeIssuesCache;
			}
		}

		/// <summary>
		/// Repeated calls are harmless: it returns early when disabled or when a worker already
		/// exists. The new worker gets ehIssuesInvalidated as its result callback and an
		/// environment built from the current options.
		/// </summary>
		void Start() {
			if(!Options.IsEnabled)
				return;
			if(_Worker != null)
				return;
			CodeIssueWorkerEnvironment environment = new CodeIssueWorkerEnvironmentImpl(Options);
			_Worker = new CodeIssueWorker(ehIssuesInvalidated, environment);
			_Worker.Start();
			CodeIssuesDiskLog.SendLine("Started code issues worker");
		}
		/// <summary>
		/// Drops the worker after stopping it, so the next Start builds a fresh one from the
		/// options in force then.
		/// </summary>
		void Stop() {
			if(_Worker == null)
				return;
			_Worker.Stop();
			_Worker = null;
			CodeIssuesDiskLog.SendLine("Stopped code issues worker");
		}

		/// <summary>
		/// Empties the pending redraw set before forcing a solution-wide analysis.
		/// </summary>
		void RestartSolutionCheckIfNeeded() {
			ClearFilesToInvalidate();
			ForceCheckSolution();
		}

		/// <summary>
		/// Resets the pending set and the parse-thread flag, then ensures a worker exists and
		/// returns if options keep it from starting. The disk cache is loaded before the worker is
		/// disabled and invalidated. HandleSolutionParse re-enables it later.
		/// </summary>
		void HandleSolutionOpen() {
			CodeIssuesDiskLog.SendLine(">HandleSolutionOpen");
			ClearFilesToInvalidate();
			_CanHandleParseThreadEvents = false;
			if(_Worker == null) {
				CodeIssuesDiskLog.SendLine("Starting code issues worker");
				Start();
			}
			if(_Worker == null)
				return;
			if(Options.IsSolutionWide) {
				CodeIssuesDiskLog.SendLine("Solution wide analysis is enabled");
				LoadCodeIssues();
			}
			// A worker started before (an options change with no solution open) may hold a solution check of no files.
			_Worker.SolutionCheckIsAvailable = false;
			_Worker.Disable();
			_Worker.Invalidate();
			CodeIssuesDiskLog.SendLine("<HandleSolutionOpen");
		}

		/// <summary>
		/// Saves to disk only if a worker existed at close, and only after it has been stopped. The
		/// solution-wide setting is read at close time.
		/// </summary>
		void HandleSolutionClose() {
			CodeIssuesDiskLog.SendLine("Solution closed");
			ClearFilesToInvalidate();
			_CanHandleParseThreadEvents = false;
			if(_Worker == null)
				return;
			_Worker.SolutionCheckIsAvailable = false;
			Stop();
			if(Options.IsSolutionWide)
				SaveCodeIssues();
		}

		/// <summary>
		/// Enables the worker and makes a solution check available without forcing one.
		/// ForceCheckSolution below also starts the analysis right away.
		/// </summary>
		void CheckSolution() {
			if(!Options.IsSolutionWide)
				return;
			if(_Worker == null)
				return;
			CodeIssuesDiskLog.SendLine("Starting solution wide check");
			_Worker.Enable();
			_Worker.SolutionCheckIsAvailable = true;
		}

		void ForceCheckSolution() {
			if(!Options.IsSolutionWide)
				return;
			if(_Worker == null)
				return;
			_Worker.Enable();
			_Worker.SolutionCheckIsAvailable = true;
			_Worker.ForceSolutionAnalaysis();
		}

		/// <summary>
		/// _Worker is used without a null check here, so callers need a worker to exist.
		/// </summary>
		void CheckOpenedFiles() {
			IEnumerable<SourceFile> openedFolesToCheck = GetOpenedFilesToCheck();
			_Worker.CheckFilesOnIdle(openedFolesToCheck);
		}

		/// <summary>
		/// Enables the worker, queues the active document and offers the solution check. The
		/// parse-thread flag is set last, so later parse runs pause and resume the worker only from
		/// this point on.
		/// </summary>
		void HandleSolutionParse() {
			CodeIssuesDiskLog.SendLine(">HandleSolutionParse");
			if(_Worker == null)
				return;
			_Worker.Enable();
			CheckActiveDocument();
			CheckSolution();
			_CanHandleParseThreadEvents = true;
			CodeIssuesDiskLog.SendLine("<HandleSolutionParse");
		}

		/// <summary>
		/// Queues the activated document if it is unchecked, then redraws the issue UI.
		/// </summary>
		void HandleDocumentActivation(Document document) {
			CheckDocumentOnIdleIfNeeded(document);
			CodeRush.Issues.InvalidateUI();
		}

		void HandleDocumentOpen(Document document) { }

		/// <summary>
		/// Always removes the file from the pending set. Cached issues are dropped only if the
		/// buffer is changing or modified at close; a saved file keeps its issues.
		/// </summary>
		void HandleDocumentClose(Document document) {
			TextDocument textDocument = document as TextDocument;
			RemoveFromFilesToInvalidate(textDocument);
			if(textDocument == null)
				return;
			if(InSync(textDocument))
				return;
			IssuesCache.InvalidateCache(textDocument);
		}

		void CheckActiveDocument() {
			CodeIssuesDiskLog.SendLine(">CheckActiveDocument");
			CheckDocumentOnIdleIfNeeded(CodeRush.Documents.Active);
			CodeIssuesDiskLog.SendLine("<CheckActiveDocument");
		}

		/// <summary>
		/// Returns false without queuing when there is no worker or it is disabled. Queues the
		/// document for an idle check only if it resolves to a source file with no cached issues,
		/// and returns whether it queued. A null document just logs and ends with needCheck false.
		/// </summary>
		bool CheckDocumentOnIdleIfNeeded(Document document) {
			CodeIssuesDiskLog.SendLine(">CheckDocumentOnIdleIfNeeded");
			if(_Worker == null || !_Worker.Enabled) {
				if(_Worker == null)
					CodeIssuesDiskLog.SendLine("_Worker == null");
				else
					CodeIssuesDiskLog.SendLine("_Worker.Enabled returned false");
				return false;
			}
			if(document == null)
				CodeIssuesDiskLog.SendLine("document == null");
			var textDocument = document as TextDocument;
			if(textDocument == null)
				CodeIssuesDiskLog.SendLine("textDocument == null");
			else {
				CodeIssuesDiskLog.SendLine("textDocument.Name: {0}", textDocument.Name);
				CodeIssuesDiskLog.SendLine("textDocument.FullName: {0}", textDocument.FullName);
			}
			var fileNode = GetSourceFile(textDocument);
			if(fileNode == null)
				CodeIssuesDiskLog.SendLine("file == null");
			bool hasIssuesChecked = HasIssuesChecked(fileNode);
			CodeIssuesDiskLog.SendLine("hasIssuesChecked: {0}", hasIssuesChecked);
			bool needCheck = fileNode != null && !hasIssuesChecked;
			if(needCheck)
				_Worker.CheckFileOnIdle(fileNode);
			CodeIssuesDiskLog.SendLine("needCheck: {0}", needCheck);
			CodeIssuesDiskLog.SendLine("<CheckDocumentOnIdleIfNeeded");
			return needCheck;
		}

		/// <summary>
		/// Compares with the active file name ignoring case. Returns false for an empty name or
		/// when no documents service exists.
		/// </summary>
		bool IsActive(string fileName) {
			if(CodeRush.Documents == null || string.IsNullOrEmpty(fileName))
				return false;
			return string.Compare(CodeRush.Documents.ActiveFileName, fileName, true) == 0;
		}
		void InvalidateDocumentIfNeeded(TextDocument document) {
			if(document == null)
				return;
			InvalidateFileIfNeeded(document.FileNode as SourceFile);
		}
		/// <summary>
		/// Acts only when the lower-cased path is pending: it removes the entry and redraws the
		/// issue UI.
		/// </summary>
		void InvalidateFileIfNeeded(SourceFile fileNode) {
			if(fileNode == null)
				return;
			string filePath = fileNode.FilePath.ToLower();
			if(!_FileToInvalidateOnIdle.ContainsKey(filePath))
				return;
			RemoveFromFilesToInvalidate(fileNode);
			CodeRush.Issues.InvalidateUI();
		}
		/// <summary>
		/// Skips unopened files and the active file, because ehIssuesInvalidated has just redrawn
		/// the UI for the active one. Example: results for open src\Foo.cs arrive while another
		/// file is active. Then "src\foo.cs" is added, and the first editor idle after Foo.cs
		/// becomes active redraws it.
		/// </summary>
		void AddToFilesToInvalidate(SourceFile fileNode) {
			if(fileNode == null || !fileNode.IsOpened)
				return;
			if(IsActive(fileNode.FilePath))
				return;
			string filePath = fileNode.FilePath.ToLower();
			lock(_FileToInvalidateOnIdle) {
				if(_FileToInvalidateOnIdle.ContainsKey(filePath))
					return;
				_FileToInvalidateOnIdle.Add(filePath, null);
			}
		}
		/// <summary>
		/// An empty path logs a warning with a stack trace and returns. Lower-casing makes the key
		/// match the ones AddToFilesToInvalidate adds.
		/// </summary>
		void RemoveFromFilesToInvalidate(SourceFile fileNode) {
			if(fileNode == null)
				return;
			string filePath = fileNode.FilePath;
			if(string.IsNullOrEmpty(filePath)) {
				Log.SendWarningWithStackTrace(string.Format("FilePath is not set for the {0} file.", fileNode.Name));
				return;
			}
			string fileName = filePath.ToLower();
			lock(_FileToInvalidateOnIdle) {
				if(_FileToInvalidateOnIdle.ContainsKey(fileName))
					_FileToInvalidateOnIdle.Remove(fileName);
			}
		}
		void RemoveFromFilesToInvalidate(TextDocument doc) {
			if(doc == null)
				return;
			RemoveFromFilesToInvalidate(doc.FileNode as SourceFile);
		}
		void ClearFilesToInvalidate() {
			lock(_FileToInvalidateOnIdle)
				_FileToInvalidateOnIdle.Clear();
		}

		public void AbortActiveDocumentCheck() {
			if(WorkerInstance != null)
				WorkerInstance.AbortActiveDocumentCheck();
		}
		public void RefreshActiveDocumentIssues() {
			if(WorkerInstance != null)
				WorkerInstance.RefreshActiveDocumentIssues();
		}
			
		#region ICodeIssuesProcessEngine members
		/// <summary>
		/// The worker's result callback. The body is marshalled through
		/// CodeRush.Synchronization.Invoke, and aborted results are ignored. Issues are cached only
		/// when the file's language is enabled. Results for a file other than the active one redraw
		/// the solution-wide UI; otherwise the editor UI is redrawn.
		/// </summary>
		void ehIssuesInvalidated(SourceFile fileNode, IEnumerable<CodeIssue> oldCodeIssues, IEnumerable<CodeIssue> codeIssues, bool wasAborted) {
			try {
				CodeRush.Synchronization.Invoke(new SynchronizedInvoker(() => {
					if(wasAborted)
						return;
					if(!LanguageIsDisabled(fileNode))
						IssuesCache.CacheCodeIssues(fileNode, codeIssues);
					TextDocument textDocumnet = CodeRush.Documents.ActiveTextDocument;
					if(textDocumnet != null && textDocumnet.FileNode != null) {
						// Both nodes are reduced to their source-file proxies before the reference
						// comparison.
						SourceFile fileNodeProxy = SourceModelUtils.GetSourceFileProxy(textDocumnet.FileNode);
						SourceFile fileNodeProxy2 = SourceModelUtils.GetSourceFileProxy(fileNode);
						if(fileNodeProxy != fileNodeProxy2)
							CodeRush.Issues.InvalidateSolutionUI();
						else
							CodeRush.Issues.InvalidateUI();
					} else
						CodeRush.Issues.InvalidateUI();
					AddToFilesToInvalidate(fileNode);
				}));
			} catch(Exception ex) {
				// Thread aborts end silently; any other exception is logged.
				if(ex is ThreadAbortException)
					return;
				Log.SendExceptionSync(ex);
			}
		}
		public bool CanCheckCodeIssues(ISourceFile file) {
			return CodeIssueWorkerEnvironment.CanCheckCodeIssues(Options, file);
		}
		#endregion ICodeIssuesProcessEngine members
		
		#region Event Nexus event handlers
		void EventNexus_EditorIdle(EditorIdleEventArgs ea) {
			InvalidateDocumentIfNeeded(CodeRush.Documents.Active as TextDocument);
		}

		/// <summary>
		/// Finds the parser by the file name's extension. An extension with no parser counts as
		/// enabled.
		/// </summary>
		bool LanguageIsDisabled(SourceFile file) {
			string extension = Path.GetExtension(file.Name);
			ParserBase fileParser = CodeRush.Language.GetParserFromFileExt(extension);
			return fileParser != null && CodeRush.Language.IsLanguageDisabled(fileParser.Language);
		}
		/// <summary>
		/// For each file of a disabled language, drops its cached issues and, if a text document
		/// for it exists, asks for an idle check.
		/// </summary>
		void ExcludeDisabledFiles() {
			SolutionElement solution = CodeRush.Source.ActiveSolution;
			if(solution == null)
				return;
			foreach(SourceFile file in solution.AllFiles) {
				if(LanguageIsDisabled(file)) {
					if(IssuesCache.HasCachedCodeIssues(file))
						IssuesCache.InvalidateCache(file);
					TextDocument document = CodeRush.Documents.GetTextDocument(file.Name);
					if(document != null)
						CheckDocumentOnIdleIfNeeded(document);
				}
			}
		}
		/// <summary>
		/// True when any page name contains "Parsing", compared case-sensitively. A null or empty
		/// collection yields false.
		/// </summary>
		bool ParserOptionsChanged(OptionsPageCollection optionsPages) {
			if(optionsPages == null || optionsPages.Count == 0)
				return false;
			foreach(OptionsPageType optionsPage in optionsPages) {
				if(!string.IsNullOrEmpty(optionsPage.PageName) && optionsPage.PageName.Contains("Parsing"))
					return true;
			}
			return false;
		}
		/// <summary>
		/// Only changes to parser pages lead to excluding disabled files, checking the active
		/// document, restarting the solution check and a redraw.
		/// </summary>
		void EventNexus_OptionsChanged(OptionsChangedEventArgs ea) {
			if(!ParserOptionsChanged(ea.OptionsPages))
				return;
			ExcludeDisabledFiles();
			CheckActiveDocument();
			RestartSolutionCheckIfNeeded();
			CodeRush.Issues.InvalidateUI();
		}
		/// <summary>
		/// When enabled, Start guarantees a worker, so _Worker is non-null on the next lines.
		/// Solution-check availability then follows the current solution-wide setting.
		/// </summary>
		void OnIssuesOptionsChanged() {
			if(Options.IsEnabled) {
				Start();
				CheckActiveDocument();
				_Worker.SolutionCheckIsAvailable = Options.IsSolutionWide;
			} else
				Stop();
		}
		private void _Options_Changed(object sender, EventArgs e) {
			OnIssuesOptionsChanged();
		}
		void ehSolutionOpened() {
			HandleSolutionOpen();
		}
		void ehDocumentActivated(DocumentEventArgs ea) {
			HandleDocumentActivation(ea.Document);
		}
		void ehDocumentOpened(DocumentEventArgs ea) {
			HandleDocumentOpen(ea.Document);
		}
		void ehDocumentClosing(DocumentEventArgs ea) {
			HandleDocumentClose(ea.Document);
		}
		void ehBeforeSolutionClosing() {
			HandleSolutionClose();
		}
		void ehSolutionParsed(object sender, EventArgs e) {
			HandleSolutionParse();
		}
		/// <summary>
		/// A build aborts the active document's check. Nothing resumes it when the build is done.
		/// </summary>
		void ehBuildBegin(vsBuildScope scope, vsBuildAction action) {
			AbortActiveDocumentCheck();
		}
		void ehBuildDone(vsBuildScope scope, vsBuildAction action) { }
		/// <summary>
		/// Covers loading while a solution is already open by running the open handling. Otherwise
		/// it only logs why nothing was done.
		/// </summary>
		void ehZenmeRixLoaded(ZenmeRixLoadedEventArgs ea) {
			CodeIssuesDiskLog.SendLine("ehZenmeRixLoaded");
			Solution solution = CodeRush.Solution.Active;
			if(solution != null && solution.IsOpen)
				HandleSolutionOpen();
			else if(solution == null)
				CodeIssuesDiskLog.SendLine("solution == null");
			else
				CodeIssuesDiskLog.SendLine("solution.IsOpen returned false");
		}

		/// <summary>
		/// Pauses the worker while the parse thread runs, once the solution has been parsed.
		/// </summary>
		void ehParseThreadStarted(object sender, ProcessingStartedEventArgs e) {
			CodeIssuesDiskLog.SendLine("ehParseThreadStarted");
			if(!_CanHandleParseThreadEvents)
				return;
			if(_Worker != null)
				_Worker.Disable();
		}
		/// <summary>
		/// Resumes the worker and refreshes the active document's issues after parsing.
		/// </summary>
		void ehParseThreadFinished(object sender, EventArgs e) {
			CodeIssuesDiskLog.SendLine("ehParseThreadFinished");
			if(!_CanHandleParseThreadEvents)
				return;
			if(_Worker != null) {
				_Worker.Enable();
				RefreshActiveDocumentIssues();
			}
		}

		/// <summary>
		/// Reacts only when the code-issues catalog page changed. It loads provider options from
		/// storage, applies them to the providers, publishes them as current and refreshes the
		/// active document.
		/// </summary>
		void ehOptionsChanged(OptionsChangedEventArgs ea) {
			if(!ea.OptionsPages.Contains(typeof(OptCodeIssuesCatalog)))
				return;
			CodeIssueProviderOptions options = CodeIssueProviderOptions.Load(OptCodeIssuesCatalog.Storage);
			options.Apply(CodeRush.Issues.Providers);
			CodeIssueProviderOptions.SetNewOptions(options);
			RefreshActiveDocumentIssues();
		}
		/// <summary>
		/// Handled only in solution-wide mode and only when the changes disable issues or providers
		/// or change provider types. Other changes are ignored.
		/// </summary>
		void ehCodeIssueSuppressionChanged(object sender, CodeIssueSuppressionChangedEventArgs args) {
			if(CodeRush.Issues.IsSolutionWide && (args.Changes.HasDisabledCodeIssues() || args.Changes.HasDisabledProviders() || args.Changes.HasTypeChangedProviders())) {
				CodeIssueChangesProcessor processor = new CodeIssueChangesProcessor();
				processor.Process(args.Changes);
			}
		}
		#endregion
	}
}
