/*
 * Keeps per-project cache records in step with the active solution by queuing ProjectScanningTask
 * work on a background task service. A full pass, reached through the base Execute after a
 * solution parse or a watched table invalidation or miss, reloads the records from the Projects
 * table into a path-keyed hashtable and queues one task per solution project. Editor events queue
 * a task for a single project: a save marks the project for the next idle moment, item adds and
 * removes scan it at once, and per-project parse events scan only after a solution parse has been
 * seen. Removal and rename edit the stored record directly, and every table change takes the cache
 * lock before the task-service lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

using EnvDTE;
using Project = EnvDTE.Project;

using CR_ImportNamespace.Caching;
using CR_ImportNamespace.Threading;

namespace CR_ImportNamespace.CustomImplementation
{
	public class ProjectTaskProvider : SyncCacheTaskProvider {
		private const string STR_DisplayName = "Projects from Active Solution";
		/// <summary>
		/// Maps a project full path to its ProjectRecord; rebuilt by ReloadProjects and kept in
		/// step by the remove and rename handlers.
		/// </summary>
		private Hashtable _Projects = new Hashtable();
		private ICachedTable _ProjectTable;
		private ICachedTable _QualifiedNamesTable;
		/// <summary>
		/// Set when a solution parse finishes and cleared after the solution closes, so per-project
		/// parse events before a solution load are ignored.
		/// </summary>
		private bool _HandleSingleProjectParsed;
		/// <summary>
		/// Project last saved, held until the next idle pass so several saves collapse into one
		/// scan; reset to null once that pass runs.
		/// </summary>
		private ProjectElement _ProjectForScanning;

		public ProjectTaskProvider(IBackgroundTaskService owner, ICachingService cache, IImportNamespaceOptionsProvider optProvider)
			: this(owner, cache, optProvider, "ProjectTaskProvider") {
		}
		public ProjectTaskProvider(IBackgroundTaskService owner, ICachingService cache, IImportNamespaceOptionsProvider optProvider, string providerName)
			: base(owner, cache, optProvider, providerName) {
			// Each subscription is matched by an unsubscribe in Dispose; delegates compare equal
			// by target and method, so removing a newly built delegate detaches the original.
			EventNexus.DocumentSaved += new DocumentEventHandler(EventNexus_DocumentSaved);
			EventNexus.EditorIdle += new EditorIdleEventHandler(EventNexus_EditorIdle);
			EventNexus.ProjectItemAdded += new ProjectItemHandler(EventNexus_ProjectItemAdded);
			EventNexus.ProjectItemRemoved += new ProjectItemHandler(EventNexus_ProjectItemRemoved);
			EventNexus.ProjectParsed += new ProjectParsedEventHandler(EventNexus_ProjectParsed);
			EventNexus.ProjectRemoved += new ProjectHandler(EventNexus_ProjectRemoved);
			EventNexus.ProjectRenamed += new ProjectRenamedHandler(EventNexus_ProjectRenamed);
			EventNexus.SolutionParsed += new EventHandler(EventNexus_SolutionParsed);
			EventNexus.AfterSolutionClosing += new DefaultHandler(EventNexus_AfterSolutionClosing);
		}
		public override void Dispose() {
			EventNexus.DocumentSaved -= new DocumentEventHandler(EventNexus_DocumentSaved);
			EventNexus.EditorIdle -= new EditorIdleEventHandler(EventNexus_EditorIdle);
			EventNexus.ProjectItemAdded -= new ProjectItemHandler(EventNexus_ProjectItemAdded);
			EventNexus.ProjectItemRemoved -= new ProjectItemHandler(EventNexus_ProjectItemRemoved);
			EventNexus.ProjectParsed -= new ProjectParsedEventHandler(EventNexus_ProjectParsed);
			EventNexus.ProjectRemoved -= new ProjectHandler(EventNexus_ProjectRemoved);
			EventNexus.ProjectRenamed -= new ProjectRenamedHandler(EventNexus_ProjectRenamed);
			EventNexus.SolutionParsed -= new EventHandler(EventNexus_SolutionParsed);
			EventNexus.AfterSolutionClosing -= new DefaultHandler(EventNexus_AfterSolutionClosing);
		}
		/// <summary>
		/// Drops the cached table references so the ProjectTable and QualifiedNamesTable properties
		/// fetch them again through RequestTable, then refills _Projects inside a read bracket that
		/// the finally closes even if enumeration throws.
		/// </summary>
		private void ReloadProjects() {
			_ProjectTable = null;
			_QualifiedNamesTable = null;
			_Projects = new Hashtable();
			try {
				ProjectTable.BeginRead();
				foreach (ProjectRecord r in ProjectTable.GetRecords())
					_Projects[r.Path] = r;
			}
			finally {
				ProjectTable.EndRead();
			}
		}

		#region Records
		/// <summary>
		/// Returns the known record for a path, or creates one, remembers it and adds it to the
		/// Projects table; a second call with the same path reuses the first record, so no
		/// duplicate is added.
		/// </summary>
		private ProjectRecord RequestProjectRecord(string projectFullName) {
			ProjectRecord record = (ProjectRecord)_Projects[projectFullName];
			if (record == null) {
				record = new ProjectRecord { Path = projectFullName };
				_Projects[projectFullName] = record;
				_ProjectTable.AddRecord(record);
			}
			return record;
		}
		#endregion

		#region Helper methods
		/// <summary>
		/// Lazy iterator: records are requested and tasks built only as the sequence is enumerated,
		/// not when this method is called.
		/// </summary>
		private IEnumerable<IBackgroundTask> GetTasks() {
			foreach (ProjectElement project in CodeRush.Source.ActiveSolution.AllProjects) {
				ProjectRecord record = RequestProjectRecord(project.FullName);
				yield return new ProjectScanningTask(this, project, record, _ProjectTable, _QualifiedNamesTable);
			}
		}
		/// <summary>
		/// Single-project form of GetTasks, yielding exactly one task.
		/// </summary>
		private IEnumerable<IBackgroundTask> GetTasksForProjectItem(ProjectElement project) {
			ProjectRecord record = RequestProjectRecord(project.FullName);
			yield return new ProjectScanningTask(this, project, record, _ProjectTable, _QualifiedNamesTable);
		}

		/// <summary>
		/// Raises TaskAvailable under the cache lock and then the task-service lock, with both
		/// tables in an update bracket while the event runs; the finally closes both even if a
		/// handler throws. The queue is named by the provider Name and prioritised by GetPriority.
		/// </summary>
		private void ProvideTasks(IEnumerable<IBackgroundTask> tasks) {
			lock (Cache.SyncObject) {
				lock (TaskServiceSyncObject) {
					try {
						ProjectTable.BeginUpdate();
						QualifiedNamesTable.BeginUpdate();
						RaiseTaskAvailable(new TaskAvailableEventArgs { QueueMoniker = Name, Priority = GetPriority(), Tasks = tasks });
					}
					finally {
						ProjectTable.EndUpdate();
						QualifiedNamesTable.EndUpdate();
					}
				}
			}
		}
		/// <summary>
		/// A null project or one without a source model is skipped. The source model, cache and
		/// task-service locks are all held while project symbols are synced and the task is queued.
		/// </summary>
		private void ProvideTaskForSingleProject(DevExpress.CodeRush.StructuralParser.ProjectElement project) {
			if (project == null || project.SourceModel == null)
				return;
			lock (project.SourceModel) {
				lock (Cache.SyncObject) {
					lock (TaskServiceSyncObject) {
						project.SyncProjectSymbols();
						ProvideTasks(GetTasksForProjectItem(project));
					}
				}
			}
		}
		#endregion
		#region Event handlers
		private void EventNexus_AfterParse(AfterParseEventArgs ea) {
			if (ea.ParseResult != null)
			{
				_ProjectForScanning = ea.ParseResult.Project as ProjectElement;
			}
		}
		private void EventNexus_DocumentSaved(DocumentEventArgs ea) {
			if (ea.Document == null)
				return;
			_ProjectForScanning = ea.Document.ProjectElement;
		}
		private void EventNexus_EditorIdle(EditorIdleEventArgs ea) {
			// While the service is busy or has queued work the idle event returns before the try,
			// so _ProjectForScanning stays set for a later idle.
			if (Owner.ProcessingTask || Owner.HasUnprocessedTasks)
				return;

			try
			{
				if (_ProjectForScanning != null)
					ProvideTaskForSingleProject(_ProjectForScanning);
			}
			catch (Exception ex)
			{
				// Scan errors are logged instead of escaping into the editor idle event.
				DevExpress.CodeRush.StructuralParser.Diagnostics.Log.SendException(ex);
			}
			finally
			{
				// Cleared even after a failure, so a failing project is not retried on every idle.
				_ProjectForScanning = null;
			}
		}
		private void EventNexus_ProjectItemAdded(ProjectItem projectItem) {
			Project project = projectItem.ContainingProject;
			// Maps the DTE project to the parser's project by full name; a null lookup result is
			// ignored by ProvideTaskForSingleProject.
			ProjectElement projectElement = CodeRush.Source.ActiveSolution.GetProjectByFullName(project.FullName);
			ProvideTaskForSingleProject(projectElement);
		}
		private void EventNexus_ProjectItemRemoved(ProjectItem projectItem) {
			Project project = projectItem.ContainingProject;
			ProjectElement projectElement = CodeRush.Source.ActiveSolution.GetProjectByFullName(project.FullName);
			ProvideTaskForSingleProject(projectElement);
		}
		private void EventNexus_ProjectParsed(ProjectParsedEventArgs ea) {
			if (_HandleSingleProjectParsed) {
				ProvideTaskForSingleProject(ea.Project);
			}
		}
		private void EventNexus_ProjectRemoved(Project project) {
			// A project never recorded, or whose record belongs to no table, is left alone.
			ProjectRecord record = _Projects[project.FullName] as ProjectRecord;
			if (record == null || record.Table == null)
				return;
			lock (Cache.SyncObject) {
				lock (TaskServiceSyncObject) {
					try {
						ProjectTable.BeginUpdate();
						QualifiedNamesTable.BeginUpdate();
						// Record and map entry are removed inside update brackets on both tables,
						// which close in reverse order.
						record.Table.RemoveRecord(record);
						_Projects.Remove(project.FullName);
					}
					finally {
						QualifiedNamesTable.EndUpdate();
						ProjectTable.EndUpdate();
					}
				}
			}
		}
		private void EventNexus_ProjectRenamed(Project project, string oldName) {
			// Looks up by the old path and re-keys under the new one: renaming path A to B leaves
			// only key B, pointing at the same record with Path set to B.
			ProjectRecord record = _Projects[oldName] as ProjectRecord;
			if (record == null || record.Table == null)
				return;
			lock (Cache.SyncObject) {
				lock (TaskServiceSyncObject) {
					try {
						ProjectTable.BeginUpdate();
						record.Path = project.FullName;
						record.Table.UpdateRecord(record, false);
						_Projects.Remove(oldName);
						_Projects[record.Path] = record;
					}
					finally {
						ProjectTable.EndUpdate();
					}
				}
			}
		}
		private void EventNexus_SolutionParsed(object sender, EventArgs e) {
			_HandleSingleProjectParsed = true;
			// Starts the full pass; from now on per-project parse events also queue scans.
			Execute();
		}
		private void EventNexus_AfterSolutionClosing() {
			_HandleSingleProjectParsed = false;
		}
		#endregion
		#region Properties
		public string ProjectsTableName { get { return "Projects"; } }
		public string QualifiedNamesTableName { get { return "ProjectQualifiedNames"; } }

		public override ICollection<string> TableNames {
			// The base class matches these names against invalidation and cache-miss events.
			get { return new List<string> { ProjectsTableName, QualifiedNamesTableName }; }
		}

		protected ICachedTable ProjectTable {
			get {
				// Fetched on first use and kept until ReloadProjects clears it.
				return _ProjectTable ?? (_ProjectTable = RequestTable(ProjectsTableName));
			}
		}
		protected ICachedTable QualifiedNamesTable {
			get {
				return _QualifiedNamesTable ?? (_QualifiedNamesTable = RequestTable(QualifiedNamesTableName));
			}
		}


		#endregion
		protected override void ExecuteInternal() {
			ReloadProjects();
			ProvideTasks(GetTasks());
		}
		public override BackgroundQueuePriority GetPriority() {
			return BackgroundQueuePriority.High;
		}
		public override string DisplayName { get { return STR_DisplayName; } }
	}

}
