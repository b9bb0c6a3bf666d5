/*
 * Trims cached parse data held by CodeRush source models and assembly metadata, and scales how
 * hard it trims to the size of the managed heap. A one-minute timer measures the heap and stores a
 * MemoryUsage level. Editor-idle events turn that level into release criteria, milder for the
 * active project and harsher for all other projects. A ten-second timer removes unused project and
 * metadata data, and a freshly parsed project has its members fully released unless few are still
 * loaded. The SolutionOpened and SolutionParsed handlers set the flags that hold back most of this
 * work until the whole solution has been parsed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;

using System.Windows.Forms;

namespace TorsaTix {
    /// <summary>
    /// Ordered from smallest to largest heap; UpdateMemoryUsageStatus picks the first level whose
    /// threshold is not exceeded, and Huge is the fallback.
    /// </summary>
    public enum MemoryUsage { Low, Average, High, Huge }

	public partial class MemoryManagerPlugIn : StandardPlugIn {
		/// <summary>
		/// Byte thresholds compared with GC.GetTotalMemory; a heap of 120,000,000 bytes exceeds Low
		/// and Average and lands in High.
		/// </summary>
		const long LowMemoryUsage = 50000000;
		const long AverageMemoryUsage = 100000000;
		const long HighMemoryUsage = 150000000;
		/// <summary>
		/// A manager or cache whose rounded share of entries still holding data falls below this
		/// percent counts as mostly released and is skipped.
		/// </summary>
		const int ShouldReleaseMembersPercentage = 10;
		/// <summary>
		/// Set only by SolutionParsed and cleared by SolutionOpened; idle, periodic and
		/// metadata-member releases all return early while it is false.
		/// </summary>
		bool _SolutionParsed;
		/// <summary>
		/// Starts at the enum default, Low, until timer1 first ticks.
		/// </summary>
		MemoryUsage _MemoryUsage;
		/// <summary>
		/// Lets only the first ProjectParsed after a solution opens or finishes parsing also purge
		/// metadata.
		/// </summary>
		bool _IsFirstProjectParsed;

		public MemoryManagerPlugIn() {
			InitializeComponent();
		}

		#region IPlugIn Members

		/// <summary>
		/// Subscribes to editor events and starts both timers; FinalizePlugIn stops the timers and
		/// removes the same handlers.
		/// </summary>
		public override void InitializePlugIn() {
			base.InitializePlugIn();
			EventNexus.EditorIdle += new EditorIdleEventHandler(ehEditorIdle);
			EventNexus.SolutionOpened += new DefaultHandler(ehSolutionOpened);
			EventNexus.SolutionParsed += new EventHandler(ehSolutionParsed);
			EventNexus.ProjectParsed += new ProjectParsedEventHandler(ehProjectParsed);
			timer1.Start();
			tmrClearUnusedData.Start();
		}

		/// <summary>
		/// Uses the harshest criteria, ReleaseAllMembers, but only when the project has a members
		/// manager that still holds enough loaded types.
		/// </summary>
		void ReleaseMembersForProject(ProjectElement project) {
			TypeMembersManager manager = GetMembersManagerIfCanReleaseMembers(project);
			if (manager == null)
				return;
			ReleaseMembers(manager, new MembersReleaseCriteria(MembersReleaseLogic.ReleaseAllMembers));
		}
		/// <summary>
		/// Runs for each parsed project: a full member release, then removal of unused source data,
		/// then on the first project after open or parse a metadata purge called with true.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
		void ehProjectParsed(ProjectParsedEventArgs ea) {
			if (ea == null || ea.Project == null)
				return;
			ReleaseMembersForProject(ea.Project);
			ReleaseUnusedProjectData(ea.Project);
			if (!_IsFirstProjectParsed) {
				_IsFirstProjectParsed = true;
				ReleaseUnusedMetaData(true);
			}
		}
		public override void FinalizePlugIn() {
			timer1.Stop();
			tmrClearUnusedData.Stop();
			// Removing with a new delegate works because delegate removal matches on target and
			// method, not on instance.
			EventNexus.EditorIdle -= new EditorIdleEventHandler(ehEditorIdle);
			EventNexus.SolutionOpened -= new DefaultHandler(ehSolutionOpened);
			EventNexus.SolutionParsed -= new EventHandler(ehSolutionParsed);
			EventNexus.ProjectParsed -= new ProjectParsedEventHandler(ehProjectParsed);
			base.FinalizePlugIn();
		}

		#endregion
		/// <summary>
		/// Returns the project's parsed files cache, or null for a null project; it does not check
		/// how full the cache is.
		/// </summary>
		FilesCacheBase GetCacheIfCanReleaseData(ProjectElement project) {
			if (project == null)
				return null;
			return project.ParsedFilesCache;
		}
		/// <summary>
		/// Returns true when the cache has no files, no files with data, or under 10 percent with
		/// data after rounding; 4 of 50 files is 8 percent, so true.
		/// </summary>
		bool MostDataAreAlreadyReleased(FilesCacheBase cache) {
			if (cache.FileCount == 0 || cache.FileWithDataCount == 0)
				return true;
			if(Convert.ToInt32(Math.Round(cache.FileWithDataCount / (decimal)cache.FileCount * 100)) < ShouldReleaseMembersPercentage) {
				return true;
			}
			return false;
		}
		void ReleaseCppDataMembers(FilesCacheBase projectCache, MembersReleaseCriteria releaseLogic) {
			if (projectCache == null || releaseLogic == null)
				return;
			projectCache.ReleaseData(releaseLogic);
		}
		/// <summary>
		/// Applies the same criteria to each cache in turn; null entries are skipped by the
		/// single-cache overload.
		/// </summary>
		void ReleaseCppDataMembers(List<FilesCacheBase> projectsCaches, MembersReleaseCriteria releaseLogic) {
			if (projectsCaches == null || releaseLogic == null)
				return;
			for (int i = 0; i < projectsCaches.Count; i++) {
				ReleaseCppDataMembers(projectsCaches[i], releaseLogic);
			}
		}
		/// <summary>
		/// Releases parsed-file cache data, using active criteria for the active project's cache
		/// and inactive criteria for every other project's cache.
		/// </summary>
		void TryReleaseCppData() {
			if (!_SolutionParsed)
				return;
			SolutionElement solution = CodeRush.Source.ActiveSolution;
			if (solution == null)
				return;
			ProjectElement activeProject = CodeRush.Source.ActiveProject;
			FilesCacheBase projectActiveCache = GetCacheIfCanReleaseData(activeProject);
			List<FilesCacheBase> projectInactiveCaches = new List<FilesCacheBase>();
			NodeList nodes = solution.ProjectElements;
			if (nodes == null)
				return;
			for (int i = 0; i < nodes.Count; i++) {
				// Entries that are not ProjectElement become null and yield no cache.
				ProjectElement project = nodes[i] as ProjectElement;
				if (project != activeProject) {
					FilesCacheBase cache = GetCacheIfCanReleaseData(project);
					if (cache != null)
						projectInactiveCaches.Add(cache);
				}
			}
			if (projectInactiveCaches.Count == 0 && projectActiveCache == null)
				return;
			MembersReleaseCriteria activeProjectLogic = GetReleaseCriteriaForActiveProject();
			MembersReleaseCriteria inactiveProjectLogic = GetReleaseCriteriaForInactiveProject();
			ReleaseCppDataMembers(projectActiveCache, activeProjectLogic);
			ReleaseCppDataMembers(projectInactiveCaches, inactiveProjectLogic);
		}
		/// <summary>
		/// Metadata members never belong to the active project, so every manager gets the inactive
		/// criteria.
		/// </summary>
		void TryReleaseMetaDataMembers() {
			if (!_SolutionParsed || AssemblyReferenceManager.Instance == null)
				return;
			List<TypeMembersManager> managers = AssemblyReferenceManager.Instance.GetTypeManagers();
			if (managers == null || managers.Count == 0)
				return;
			managers = GetManagersIfCanReleaseMembers(managers);
			if (managers == null || managers.Count == 0)
				return;

			MembersReleaseCriteria logic = GetReleaseCriteriaForInactiveProject();
			ReleaseMembers(managers, logic);
		}
		/// <summary>
		/// Builds a new list and leaves the input alone; entries must be non-null because their
		/// counts are read.
		/// </summary>
		List<TypeMembersManager> GetManagersIfCanReleaseMembers(List<TypeMembersManager> typeManagers) {
			List<TypeMembersManager> result = new List<TypeMembersManager>();
			for (int i = 0; i < typeManagers.Count; i++) {
				TypeMembersManager manager = typeManagers[i];
				if (MostMembersAreAlreadyReleased(manager))
					continue;
				result.Add(manager);
			}
			return result;
		}

		void ReleaseUnusedProjectData(ProjectElement currentProject) {
			if (currentProject == null || currentProject.SourceModel == null)
				return;
			currentProject.SourceModel.RemoveUnusedData(true);
		}
		/// <summary>
		/// Calls RemoveUnusedData(true) on every project's source model, active project included.
		/// </summary>
		void ReleaseUnusedProjectData() {
			SolutionElement solution = CodeRush.Source.ActiveSolution;
			if (solution == null)
				return;
			ProjectElement activeProject = CodeRush.Source.ActiveProject;
			NodeList nodes = solution.ProjectElements;
			if (nodes == null)
				return;
			for (int i = 0; i < nodes.Count; i++) {
				ProjectElement project = nodes[i] as ProjectElement;
				ReleaseUnusedProjectData(project);
			}
		}
		/// <summary>
		/// The flag is passed through as given: true from the first ProjectParsed, false from the
		/// ten-second timer.
		/// </summary>
		void ReleaseUnusedMetaData(bool skipTimeCheck) {
			AssemblyReferenceManager.Instance.RemoveUnusedData(skipTimeCheck);
		}
		/// <summary>
		/// Periodic cleanup driven by tmrClearUnusedData; nothing happens before the solution has
		/// been parsed.
		/// </summary>
		void ReleaseUnusedData() {
			if (!_SolutionParsed) {
				return;
			}
			ReleaseUnusedProjectData();
			ReleaseUnusedMetaData(false);
		}
		#region Events
		/// <summary>
		/// Runs four passes in turn: type members, script data, file caches, then metadata members.
		/// Each pass checks _SolutionParsed itself.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
		void ehEditorIdle(EditorIdleEventArgs ea) {
			TryReleaseMembers();
			TryReleaseScriptData();
			TryReleaseCppData();
			TryReleaseMetaDataMembers();
		}
		/// <summary>
		/// Clearing both flags suspends idle and periodic release while the new solution loads.
		/// </summary>
		void ehSolutionOpened() {
			_SolutionParsed = false;
			_IsFirstProjectParsed = false;
		}
		/// <summary>
		/// Resetting the first-project flag makes the next ProjectParsed trigger a metadata purge.
		/// </summary>
		void ehSolutionParsed(object sender, EventArgs e) {
			_SolutionParsed = true;
			_IsFirstProjectParsed = false;
		}
		#endregion
		/// <summary>
		/// Same active/inactive split as TryReleaseCppData, but for type members managers, and
		/// managers that are already mostly released are filtered out.
		/// </summary>
		void TryReleaseMembers() {
			if (!_SolutionParsed)
				return;
			SolutionElement solution = CodeRush.Source.ActiveSolution;
			if (solution == null)
				return;
			ProjectElement activeProject = CodeRush.Source.ActiveProject;
			TypeMembersManager activeManager = GetMembersManagerIfCanReleaseMembers(activeProject);
			List<TypeMembersManager> inactiveManagers = new List<TypeMembersManager>();
			NodeList nodes = solution.ProjectElements;
			if (nodes == null)
				return;
			for (int i = 0; i < nodes.Count; i++) {
				ProjectElement project = nodes[i] as ProjectElement;
				if (project != activeProject) {
					TypeMembersManager manager = GetMembersManagerIfCanReleaseMembers(project);
					if (manager != null)
						inactiveManagers.Add(manager);
				}
			}
			if (inactiveManagers.Count == 0 && activeManager == null)
				return;
			MembersReleaseCriteria activeLogic = GetReleaseCriteriaForActiveProject();
			MembersReleaseCriteria inactiveLogic = GetReleaseCriteriaForInactiveProject();
			ReleaseMembers(activeManager, activeLogic);
			ReleaseMembers(inactiveManagers, inactiveLogic);
		}
		/// <summary>
		/// Same split for script data managers, with no fill-level filter; a project counts as
		/// inactive only if it has a script manager.
		/// </summary>
		void TryReleaseScriptData() {
			if (!_SolutionParsed)
				return;
			SolutionElement solution = CodeRush.Source.ActiveSolution;
			if (solution == null)
				return;
			ProjectElement activeProject = CodeRush.Source.ActiveProject;
			ScriptDataManager scriptManagerActive = null;
			if (activeProject != null && activeProject != null && activeProject.SourceModel != null)
				scriptManagerActive = activeProject.SourceModel.ScriptManager;
			List<ScriptDataManager> scriptManagersInactive = new List<ScriptDataManager>();
			NodeList nodes = solution.ProjectElements;
			if(nodes == null)
				return;
			for (int i = 0; i < nodes.Count; i++) {
				ProjectElement project = nodes[i] as ProjectElement;
				if (project != null && project.SourceModel != null && project.SourceModel.ScriptManager != null && project != activeProject)
					scriptManagersInactive.Add(project.SourceModel.ScriptManager);
			}
			if (scriptManagersInactive.Count == 0 && scriptManagerActive == null)
				return;
			MembersReleaseCriteria activeLogic = GetReleaseCriteriaForActiveProject();
			MembersReleaseCriteria inactiveLogic = GetReleaseCriteriaForInactiveProject();
			ReleaseScriptData(scriptManagerActive, activeLogic);
			ReleaseScriptData(scriptManagersInactive, inactiveLogic);
		}
		void ReleaseScriptData(ScriptDataManager manager, MembersReleaseCriteria logic) {
			if (manager == null || logic == null)
				return;
			manager.ReleaseUnusedData(logic);
		}
		void ReleaseScriptData(List<ScriptDataManager> managers, MembersReleaseCriteria logic) {
			if (managers == null || logic == null)
				return;
			foreach (ScriptDataManager manager in managers) {
				manager.ReleaseUnusedData(logic);
			}
		}
		/// <summary>
		/// Returns null when the project, its source model or its manager is missing, or when the
		/// manager is mostly released, so callers read null as nothing to do.
		/// </summary>
		TypeMembersManager GetMembersManagerIfCanReleaseMembers(ProjectElement project) {
			if (project == null || project.SourceModel == null || project.SourceModel.MembersManager == null)
				return null;
			TypeMembersManager manager = project.SourceModel.MembersManager;
			if (MostMembersAreAlreadyReleased(manager))
				return null;
			return manager;
		}
		/// <summary>
		/// Keeps the active project warmer: Low and Average drop only unused data, High keeps the
		/// most popular members, and Huge releases everything.
		/// </summary>
		MembersReleaseCriteria GetReleaseCriteriaForActiveProject() {
			switch (_MemoryUsage) {
				case MemoryUsage.Low:
					return new MembersReleaseCriteria(MembersReleaseLogic.ReleaseUnusedLogic);
				case MemoryUsage.Average:
					return new MembersReleaseCriteria(MembersReleaseLogic.ReleaseUnusedLogic);
				case MemoryUsage.High:
					return new MembersReleaseCriteria(MembersReleaseLogic.ReleaseAllExceptMostPopularLogic);
				default:
					return new MembersReleaseCriteria(MembersReleaseLogic.ReleaseAllLogic);
			}
		}
		/// <summary>
		/// One step harsher than the active criteria: Average keeps only the most popular members,
		/// while High and Huge release everything.
		/// </summary>
		MembersReleaseCriteria GetReleaseCriteriaForInactiveProject() {
			switch (_MemoryUsage) {
				case MemoryUsage.Low:
					return new MembersReleaseCriteria(MembersReleaseLogic.ReleaseUnusedLogic);
				case MemoryUsage.Average:
					return new MembersReleaseCriteria(MembersReleaseLogic.ReleaseAllExceptMostPopularLogic);
				case MemoryUsage.High:
					return new MembersReleaseCriteria(MembersReleaseLogic.ReleaseAllLogic);
				default:
					return new MembersReleaseCriteria(MembersReleaseLogic.ReleaseAllLogic);
			}
		}
		/// <summary>
		/// Null managers are skipped; the criteria are passed on unchecked.
		/// </summary>
		void ReleaseMembers(TypeMembersManager manager, MembersReleaseCriteria logic) {
			if (manager == null)
				return;
			manager.ReleaseUnusedMembers(logic);
		}
		void ReleaseMembers(List<TypeMembersManager> managers, MembersReleaseCriteria logic) {
			if (managers == null)
				return;
			for (int i = 0; i < managers.Count; i++) {
				ReleaseMembers(managers[i], logic);
			}
		}
		/// <summary>
		/// Math.Round on decimal rounds halves to even: 14 of 200 types gives 7, so true, while 19
		/// of 200 gives 9.5, which rounds to 10, so false.
		/// </summary>
		bool MostMembersAreAlreadyReleased(TypeMembersManager manager) {
			if (manager.RegisteredTypeCount == 0 || manager.TypeWithMembersCount == 0)
				return true;
			if (Convert.ToInt32(Math.Round(manager.TypeWithMembersCount / (decimal)manager.RegisteredTypeCount * 100)) < ShouldReleaseMembersPercentage) {
				return true;
			}
			return false;
		}
		/// <summary>
		/// GC.GetTotalMemory(true) forces a collection before measuring, so this call can stall the
		/// UI thread. Huge is set first and stays if no threshold matches. If the measurement
		/// throws, the previous level is kept and the exception is logged.
		/// </summary>
		void UpdateMemoryUsageStatus() {
			try {
				long usedMemory = GC.GetTotalMemory(true);
				_MemoryUsage = MemoryUsage.Huge;
				if (usedMemory <= LowMemoryUsage) {
					_MemoryUsage = MemoryUsage.Low;
					return;
				}
				if (usedMemory <= AverageMemoryUsage) {
					_MemoryUsage = MemoryUsage.Average;
					return;
				}
				if (usedMemory <= HighMemoryUsage) {
					_MemoryUsage = MemoryUsage.High;
					return;
				}
			} catch (Exception ex) {
				Log.SendException(ex);
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
		void timer1_Tick(object sender, EventArgs e) {
			// Before the solution is parsed, the level is pinned to Average instead of being
			// measured.
			if (_SolutionParsed == true) {
				UpdateMemoryUsageStatus();
				return;
			}
			_MemoryUsage = MemoryUsage.Average;
		}
		/// <summary>
		/// Exceptions are logged and swallowed so that a failing cleanup cannot escape the timer
		/// tick.
		/// </summary>
		void tmrClearUnusedData_Tick(object sender, EventArgs e) {
			try {
				ReleaseUnusedData();
			} catch (Exception ex) {
				Log.SendException(ex);
			}
		}
	}
}
