/*
 * Keeps code issue checking in step with editor activity. It subscribes to parser, text, file,
 * reference and cache events and reacts by invalidating displayed results, aborting checks of
 * files whose content changed, or scanning further files. Files requested through CheckFileOnIdle
 * collect in a list that is drained only on EditorIdle, where each distinct file goes through
 * CheckFileFirst before the active document is considered. The active document is checked on idle
 * only when checking is enabled, a check is needed and the parse worker thread is neither parsing
 * nor holding files to parse. Progress and completion from the base worker are forwarded to
 * EventNexus and SummaryHint.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StaticAnalysisTools;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
	public class CodeIssueWorker : CodeIssueWorkerBase
	{
		/// <summary>
		/// Files waiting for the next EditorIdle. It may hold duplicates, which HandleIdleFiles
		/// collapses; CheckFileOnIdle appends to it and HandleIdleFiles trims it from the front.
		/// </summary>
		List<SourceFile>					_FilesToCheckOnIdle;

		public CodeIssueWorker(CodeIssueWorkerCallback callback, CodeIssueWorkerEnvironment environment)
			: base(callback, environment)
		{
			this._FilesToCheckOnIdle = new List<SourceFile>();
		}
		/// <summary>
		/// The subscriptions here must mirror UnhookEvents one for one; a handler added here but
		/// not removed there would keep firing and keep this worker referenced by EventNexus after
		/// it stops.
		/// </summary>
		protected override void HookEvents()
		{
			base.HookEvents();
			EventNexus.AfterParse					+= ehAfterParse;
			EventNexus.TextChanged					+= ehTextChanged;
			EventNexus.EditorIdle					+= ehEditorIdle;
			EventNexus.ReferenceAdded				+= ehReferenceAdded;
			EventNexus.ReferenceRemoved				+= ehReferenceRemoved;
			EventNexus.ReferenceChanged				+= ehReferenceChanged;
			EventNexus.StructureChanged				+= ehStructureChanged;
			EventNexus.FileChanged					+= ehFileChanged;
			EventNexus.AfterCacheElementUpdate		+= ehAfterCacheElementUpdate;
		}
		protected override void UnhookEvents()
		{
			base.UnhookEvents();
			EventNexus.AfterParse					-= ehAfterParse;
			EventNexus.TextChanged					-= ehTextChanged;
			EventNexus.EditorIdle					-= ehEditorIdle;
			EventNexus.ReferenceAdded				-= ehReferenceAdded;
			EventNexus.ReferenceRemoved				-= ehReferenceRemoved;
			EventNexus.ReferenceChanged				-= ehReferenceChanged;
			EventNexus.StructureChanged				-= ehStructureChanged;
			EventNexus.FileChanged					-= ehFileChanged;
			EventNexus.AfterCacheElementUpdate		-= ehAfterCacheElementUpdate;
		}

		#region routines
		/// <summary>
		/// Decides whether a structural change warrants rescanning other files. It requires
		/// analysis to be enabled and solution-wide; an Unknown level always scans, while a None
		/// level or None visibility never does. For a private change the modified element must be a
		/// member, and if its parent is also a member, that parent must be partial. For example, a
		/// private change inside a non-partial member parent returns false.
		/// </summary>
		bool CanScanDependentFiles(StructureChangedEventArgs ea)
		{
			if (!Environment.Options.IsEnabled || !Environment.Options.IsSolutionWide)
				return false;

			if (ea.Level == LevelType.Unknown)
				return true;

			if (ea.Level == LevelType.None)
				return false;

			if (ea.Visibility == VisibilityType.None)
				return false;

			if (ea.Visibility == VisibilityType.Private)
			{
				// scan only partial elements
				IMemberElement member = ea.ModifiedElement as IMemberElement;
				if (member == null)
					return false;

				if (member.Parent is IMemberElement && ((IMemberElement)member.Parent).IsPartial == false)
					return false;
			}

			return true;
		}
		/// <summary>
		/// Maps the extension to a language ID through the parser services and accepts only Basic
		/// and C#. A null or empty path returns false before any lookup.
		/// </summary>
		bool IsLanguageSupported(string path)
		{
			if (string.IsNullOrEmpty(path))
				return false;
			
			string ext			= System.IO.Path.GetExtension(path);
			string languageID	= ParserServices.LanguageService.GetLanguageID(ext);
			return IsLanguageIDSupported(languageID);
		}
		bool IsLanguageIDSupported(string languageID)
		{
			return	ParserServices.LanguageService.IsBasicLanguage(languageID) ||
					ParserServices.LanguageService.IsCSharpLanguage(languageID);
		}
		void HandleIdleFiles()
		{
			CodeIssuesDiskLog.SendLine(">HandleIdleFiles");

			if (this._FilesToCheckOnIdle == null || this._FilesToCheckOnIdle.Count == 0)
				return;

			// Works on a snapshot, so files queued while checks run are not visited now. The
			// dictionary skips repeats: a queue of A, B, A checks A and B once each, yet all three
			// entries are removed.
			SourceFile[] files = this._FilesToCheckOnIdle.ToArray();
			try
			{
				Dictionary<SourceFile, SourceFile> touchedFiles = new Dictionary<SourceFile, SourceFile>();
				foreach (SourceFile file in files)
				{
					if (!touchedFiles.ContainsKey(file))
					{
						touchedFiles.Add(file, file);

						CodeIssuesDiskLog.SendLine("Calling CheckFileFirst for {0}", file.Name);
						CheckFileFirst(file);
					}
				}
			}
			finally
			{
				// The snapshot is removed even if a check throws, so a failing file is not retried
				// on every idle; files queued meanwhile stay for the next idle.
				this._FilesToCheckOnIdle.RemoveRange(0, files.Length);

				CodeIssuesDiskLog.SendLine("<HandleIdleFiles");
			}
		}
		void CheckCodeIssuesIfNeeded()
		{
			// Returning while the parser is busy only postpones the check, because the next
			// EditorIdle calls this again once parsing has settled.
			if (Enabled == false || NeedCheck == false)
				return;
			
			if (ParseWorkerThread.Instance.IsParsing || ParseWorkerThread.Instance.HasFilesToParse)
				return;

			// This may be null; CheckCodeIssues then leaves the decision to Environment.CanCheck.
			TextDocument document = CodeRush.Documents.ActiveTextDocument;
			CheckCodeIssues(document);
		}
		static bool HasCompileBuildAction(SourceFile fileNode)
		{
			if (fileNode == null)
				return false;

			return fileNode.LoadBuildAction == SourceFileBuildAction.Compile;
		}
		static bool IsAspxPage(SourceFile fileNode)
		{
			return fileNode != null && fileNode.IsAspFile;
		}
        static bool IsJavaScriptFile(SourceFile document)
        {
            if (document == null)
                return false;
            // The comparison ignores case, so .JS matches as well.
            return String.Compare(Path.GetExtension(document.Name), ".js", true) == 0;
        }
		static bool IsAspxFile(SourceFile document)
		{
			if (document == null)
				return false;
			return String.Compare(Path.GetExtension(document.Name), ".aspx", true) == 0;
		}
		static bool IsXamlFile(SourceFile fileNode)
		{
			if (fileNode == null)
				return false;

			return String.Compare(Path.GetExtension(fileNode.Name), ".xaml", true) == 0;
		}
		/// <summary>
		/// Matches a name containing .aspx. anywhere, such as Default.aspx.cs or
		/// Default.aspx.designer.cs.
		/// </summary>
		static bool IsAspxCodeBehind(SourceFile fileNode)
		{
			if (fileNode == null)
				return false;

			string name = fileNode.Name;
			return name != null && name.Contains(".aspx.");
		}
		/// <summary>
		/// Returns false for a missing file, a file outside a ProjectElement and any file in a
		/// website project. Otherwise it excludes ASP files and .js, .aspx, .aspx code-behind and
		/// .xaml files.
		/// </summary>
		static bool CanCheckBuildAction(SourceFile fileNode)
		{
			if (fileNode == null)
				return false;

			ProjectElement project = fileNode.Project as ProjectElement;
			if (project == null)
				return false;

			if (project.IsWebSite)
				return false;

			return !IsAspxPage(fileNode) && !IsJavaScriptFile(fileNode) && !IsAspxFile(fileNode) && !IsAspxCodeBehind(fileNode) && !IsXamlFile(fileNode);
		}
		void CheckCodeIssues(TextDocument document)
		{
			SourceFile fileNode = null;
			if (document != null)
				fileNode = (SourceFile)document.FileNode;
			// The proxy is what gets compared against the idle queue and placed in the change
			// item.
			if (fileNode != null)
				fileNode = fileNode.GetSourceFileProxy();

			if (Environment.CanCheck(document) == false)
				return;

			// A file already waiting for idle is not enqueued a second time; only the sync state
			// is set.
			if (this._FilesToCheckOnIdle.Contains(fileNode))
			{
				SetCheckInSync();
			}
			else
			{
				// A change item with no element and the whole file is scoped and pushed to the
				// front of the queue, so the active document is checked ahead of pending work.
				ChangeDescriptorItem item = new ChangeDescriptorItem(null, fileNode);
				SetChangeScope(item);
				EnqueueFirst(item);
				SetCheckInSync();
			}
		}

		/// <summary>
		/// Base handling runs first; then the file-checked and code-issues-checked notifications
		/// are raised with the same arguments.
		/// </summary>
		protected override void OnFileChecked(object sender, CodeIssuesCheckedEventArgs e)
		{
			base.OnFileChecked(sender, e);
			EventNexus.OnFileChecked(sender, e);
			EventNexus.OnCodeIssuesChecked(sender, e);
		}
		protected override void OnChangeChecked(object sender, ChangeCheckedEventArgs e)
		{
			base.OnChangeChecked(sender, e);
			EventNexus.OnChangeChecked(sender, e);
		}
		#endregion

		#region Analysis event handling
		protected override void OnSolutionWideAnalysisStarted(IEnumerable<SourceFile> files)
		{
			EventNexus.OnSolutionWideAnalysisStarted();
		}
		protected override void OnSolutionWideAnalysisStopped()
		{
			EventNexus.OnSolutionWideAnalysisStopped();
		}
		protected override void OnProgressUpdated(UpdateProgressInfo info)
		{
			if (info == null)
				return;
			
			// Triggered when analysis ends
			if (info.ChangeCount == 0)
			if (info.ItemCount == 0)
			if (info.Percent >= 100)
				EventNexus.OnSolutionWideAnalysisDone();

            // The summary hint is updated on every report. The done event above fires only when
            // all three hold: no changes, no items, and at least 100 percent.
            SummaryHint.UpdateProgress(info);
		}
		#endregion

		#region API #1
		/// <summary>
		/// Invalidate runs first, so the display drops stale results before a fresh check may
		/// start.
		/// </summary>
		public void RefreshActiveDocumentIssues()
		{
			Invalidate();
			CheckCodeIssuesIfNeeded();
		}
		#endregion

		#region API #2
		/// <summary>
		/// This only queues the file, and nothing is checked until the next EditorIdle. Queuing the
		/// same file again is accepted and collapsed later.
		/// </summary>
		public void CheckFileOnIdle(SourceFile file)
		{
			CodeIssuesDiskLog.SendLine(">CheckFileOnIdle");

			if (file == null)
			{
				CodeIssuesDiskLog.SendLine("file == null");
				return;
			}

			this._FilesToCheckOnIdle.Add(file);
			CodeIssuesDiskLog.SendLine("Add file: {0}", file.Name);

			CodeIssuesDiskLog.SendLine("<CheckFileOnIdle");
		}
		public void CheckFilesOnIdle(IEnumerable<SourceFile> files)
		{
			if (files == null)
				return;

			foreach (SourceFile file in files)
				CheckFileOnIdle(file);
		}
		public void AbortActiveDocumentCheck()
		{
			TextDocument document = CodeRush.Documents.ActiveTextDocument;
			AbortDocumentCheck(document);
		}
		public void AbortDocumentCheck(TextDocument document)
		{
			if (document == null)
				return;

			// A document whose node is not a SourceFile is ignored; the abort itself goes by file
			// path.
			SourceFile file = document.FileNodeWithoutParse as SourceFile;
			if (file == null)
				return;

			AbortFileCheck(file.FilePath);
		}
		#endregion

		#region Event handling
		void ehEditorIdle(EditorIdleEventArgs ea)
		{
			CodeIssuesDiskLog.SendLine(">ehEditorIdle");

			// Queued idle files are handled before the active document, so files requested
			// explicitly come first.
			HandleIdleFiles();
			CheckCodeIssuesIfNeeded();

			CodeIssuesDiskLog.SendLine("<ehEditorIdle");
		}
		void CheckFileWhenStructureChanged(SourceFile file)
		{
			if (Environment.Options.IsEnabled == false || Environment.Options.IsSolutionWide == false)
				return;

			SourceFile activeFileNode = CodeRush.Source.ActiveFileNode as SourceFile;
			// The active file is skipped here because CheckCodeIssuesIfNeeded checks it separately
			// on idle.
			if (activeFileNode != null && activeFileNode == file)
				return;
			CheckUnicFile(file);
		}
		void ehStructureChanged(StructureChangedEventArgs ea)
		{
			// Invalidation comes before the Enabled test, so the display is refreshed even while
			// checking is off.
			Invalidate();

			if (!Enabled)
				return;

			#region validation
			if (!IsLanguageSupported(ea.Path))
				return;
			#endregion

			// The changed file itself is queued for a check first; dependent files are processed
			// only for changes that CanScanDependentFiles accepts.
			CheckFileWhenStructureChanged(ea.File);

			#region Element Changed
			if (!CanScanDependentFiles(ea))
				return;

			ProcessChange(ea.Path, ea.ModifiedElement, ea.NewElement);
			UpdateProgress();
			#endregion

		}
		void ehTextChanged(TextChangedEventArgs ea)
		{
			if (!this.Enabled)
				return;

			// Editing text aborts the running check of that document, so a check over outdated
			// text does not go on.
			AbortDocumentCheck(ea.TextDocument);
		}
		void ehFileChanged(FileChangedEventArgs ea)
		{
			if (!Enabled)
				return;

			AbortFileCheck(ea.FilePath);
		}

		void ehAfterParse(AfterParseEventArgs ea)
		{
			// Unlike the other handlers, this one passes its event arguments on, and like the
			// reference handlers it runs whether or not checking is enabled.
			Invalidate(ea);
		}

		void ehReferenceChanged(ReferenceEventArgs ea)
		{
			Invalidate();
		}
		void ehReferenceRemoved(ReferenceEventArgs ea)
		{
			Invalidate();
		}
		void ehReferenceAdded(ReferenceEventArgs ea)
		{
			Invalidate();
		}

		void ehAfterCacheElementUpdate(CacheElementUpdateEventArgs ea)
		{
			if (!Enabled)
				return;

			AbortFileCheck(ea.FileName);
		}
		#endregion
	}
}
