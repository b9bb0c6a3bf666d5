/*
 * Subscribes to Visual Studio's solution build, solution and project-document event sources, and
 * turns file and directory add, remove and rename notifications into CodeRush event arguments
 * raised through EventNexus. InitializeMonitor registers this object with each of the three
 * services and keeps the returned cookies, which FinalizeMonitor hands back to unregister, so
 * initialization has to come first. Each opened project gets a HierarchyEvents object, stored in a
 * table keyed by its hierarchy, that is disposed when the project closes or the monitor finalizes.
 * For the after-change notifications, the flat moniker arrays from Visual Studio are split per
 * project with the first-index array before being wrapped. Query notifications approve the
 * operation, and most other callbacks just return S_OK.
 */
using System;
using System.Collections;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// The monitor itself is the sink passed to every Advise call, so each listed interface has to
	/// be implemented even where its callbacks do nothing.
	/// </summary>
	internal sealed class SolutionMonitor : Monitor, IVsUpdateSolutionEvents2, IVsUpdateSolutionEvents, IVsSolutionEvents3, IVsSolutionEvents2, IVsSolutionEvents, IVsTrackProjectDocumentsEvents2 {
		#region construction and finalization
		protected internal override void InitializeMonitor(InitializeCause cause) {
			// The table is rebuilt on each initialization; it maps an IVsHierarchy to its
			// HierarchyEvents and is filled only through AddHierarchy.
			_Hierarchies = DevExpress.ZenmeRix.Collections.DictionaryFactory.CreateAdaptiveHash();
			// Each Advise call writes a cookie that identifies this subscription; FinalizeMonitor
			// needs the same cookie to unsubscribe.
			DevExpress.ZenmeRix.Interop.VisualStudioServices.VsSolutionBuildManager.AdviseUpdateSolutionEvents(this, out _UpdateSolutionEventsCookie);
			DevExpress.ZenmeRix.Interop.VisualStudioServices.VsSolution.AdviseSolutionEvents(this, out _SolutionEventsCookie);
			DevExpress.ZenmeRix.Interop.VisualStudioServices.VsTrackProjectDocuments.AdviseTrackProjectDocumentsEvents(this, out _TrackProjectDocumentsEventsCookie);
		}
		protected internal override void FinalizeMonitor(FinalizeCause cause) {
			// Unsubscribing from the three services comes before the table is disposed and set to
			// null, so callbacks stop before AddHierarchy and RemoveHierarchy would find no table.
			DevExpress.ZenmeRix.Interop.VisualStudioServices.VsSolutionBuildManager.UnadviseUpdateSolutionEvents(_UpdateSolutionEventsCookie);
			DevExpress.ZenmeRix.Interop.VisualStudioServices.VsSolution.UnadviseSolutionEvents(_SolutionEventsCookie);
			DevExpress.ZenmeRix.Interop.VisualStudioServices.VsTrackProjectDocuments.UnadviseTrackProjectDocumentsEvents(_TrackProjectDocumentsEventsCookie);
			// Each HierarchyEvents object still held in the table is disposed before clearing.
			foreach (HierarchyEvents hierarchyEvents in _Hierarchies.Values)
				hierarchyEvents.Dispose();
			_Hierarchies.Clear();
			// After this the monitor holds no table until InitializeMonitor runs again.
			_Hierarchies = null;
		}
		#endregion construction and finalization
		#region implementation
		/// <summary>
		/// Cookie from AdviseUpdateSolutionEvents, passed back to UnadviseUpdateSolutionEvents; the
		/// next two fields pair the same way with the solution and document-tracking services.
		/// </summary>
		uint _UpdateSolutionEventsCookie;
		uint _SolutionEventsCookie;
		uint _TrackProjectDocumentsEventsCookie;
		/// <summary>
		/// Keyed by hierarchy reference; each value is the HierarchyEvents created for that
		/// project, and this monitor disposes it when the entry is removed or the table is torn
		/// down.
		/// </summary>
		Hashtable _Hierarchies;
		protected internal override string Name { get { return "SolutionMonitor"; } }
		/// <summary>
		/// Reads the VSHPROPID_Name property of the root item; a null hierarchy or a failed HRESULT
		/// yields a placeholder text instead of throwing.
		/// </summary>
		private string GetHierarchyName(IVsHierarchy pHierarchy) {
			if (pHierarchy == null)
				return "{No hierarchy}";
			object nameValue;
			int hr = pHierarchy.GetProperty(VSConstants.VSITEMID_ROOT, (int)__VSHPROPID.VSHPROPID_Name, out nameValue);
			if (DevExpress.ZenmeRix.Win32.HResult.Failed(hr))
				return "{Problem retrieving name}";
			return (string)nameValue;
		}
		/// <summary>
		/// A null hierarchy is ignored, while one already present throws ArgumentException, so a
		/// second open notification for the same hierarchy without a close in between fails inside
		/// OnAfterOpenProject.
		/// </summary>
		private void AddHierarchy(IVsHierarchy pHierarchy) {
			if (pHierarchy == null)
				return;
			if (_Hierarchies.ContainsKey(pHierarchy))
				throw new ArgumentException("hierarchy already exists");
			_Hierarchies.Add(pHierarchy, new HierarchyEvents(pHierarchy));
		}
		/// <summary>
		/// Unlike AddHierarchy, a null or unknown hierarchy is quietly ignored; a known one has its
		/// HierarchyEvents disposed before the entry is removed.
		/// </summary>
		private void RemoveHierarchy(IVsHierarchy pHierarchy) {
			if (pHierarchy == null)
				return;
			if (!_Hierarchies.ContainsKey(pHierarchy))
				// hierarchy does not exists
				return;
			HierarchyEvents hierarchyEvents = (HierarchyEvents)_Hierarchies[pHierarchy];
			hierarchyEvents.Dispose();
			_Hierarchies.Remove(pHierarchy);
		}
		/// <summary>
		/// Returns the moniker of the project's root item as reported by GetMkDocument, or an empty
		/// string for a null project.
		/// </summary>
		private string GetProjectMoniker(IVsProject project) {
			if (project == null)
				return string.Empty;
			project.GetMkDocument(VSConstants.VSITEMID_ROOT, out string mkDocumentToReturn);
			return mkDocumentToReturn;
		}
		/// <summary>
		/// Slices the files of one project out of the flat array: firstIndices[i] is where project
		/// i's files start, and the next project's start, or files.Length for the last project, is
		/// where they end. Example: firstIndices {0, 2} with five files gives project 0 files[0..1]
		/// (end 2, count 2) and project 1 files[2..4], because index 2 is past firstIndices and the
		/// end falls back to 5 (count 3). Null arrays or a zero count yield an empty array.
		/// </summary>
		private string[] GetProjectFiles(int[] firstIndices, int projectIndex, string[] files) {
			if (firstIndices == null || files == null)
				return new string[] { };
			int indexBeginningNextProject = projectIndex + 1;
			int indexBeginningThisProject = firstIndices[projectIndex];
			int endOfFiles = files.Length;
			if (indexBeginningNextProject < firstIndices.Length)
				endOfFiles = firstIndices[indexBeginningNextProject];
			int fileCountForThisProject = endOfFiles - indexBeginningThisProject;
			if (fileCountForThisProject == 0)
				return new string[] { };
			string[] projectFiles = new string[fileCountForThisProject];
			System.Array.Copy(files, indexBeginningThisProject, projectFiles, 0, fileCountForThisProject);
			return projectFiles;
		}
		/// <summary>
		/// Builds one ChangedSolutionItem per project, pairing it with its root moniker and its
		/// slice of monikers; a null project array returns null, which every caller takes as the
		/// signal to raise no event.
		/// </summary>
		private SolutionItemsChangedEventArgs GetSolutionItemsChangedEventArgs(IVsProject[] projects, int[] firstIndices, string[] monikers) {
			if (projects == null)
				return null;
			ArrayList list = new ArrayList();
			int numberOfChangedProjects = projects.Length;
			// Item at index 0 in firstIndices is the first index into monikers of moniker array from first changed project. Item at index 1 is the 'first index' within moniker for the second changed project, etc.
			// The monikers within the array are assumed to be in the same order as the projects.
			for (int projectIndex = 0; projectIndex < numberOfChangedProjects; projectIndex++) {
				IVsProject project = projects[projectIndex];
				string projectMoniker = GetProjectMoniker(project);
				string[] projectFiles = GetProjectFiles(firstIndices, projectIndex, monikers);
				ChangedSolutionItem item = new ChangedSolutionItem(project, projectMoniker, projectFiles);
				list.Add(item);
			}
			// ArrayList.ToArray with the element type gives a typed array, which is what makes the
			// cast to ChangedSolutionItem[] valid.
			ChangedSolutionItem[] removedFilesArray = (ChangedSolutionItem[])list.ToArray(typeof(ChangedSolutionItem));
			return new SolutionItemsChangedEventArgs(removedFilesArray);
		}
		/// <summary>
		/// Rename variant: old and new names are sliced with the same firstIndices, so the two
		/// arrays have to line up index by index for each RenamedSolutionItem to get matching old
		/// and new lists.
		/// </summary>
		private SolutionItemsRenamedEventArgs GetSolutionItemsChangedEventArgs(IVsProject[] projects, int[] firstIndices, string[] monikers, string[] newNames) {
			if (projects == null)
				return null;
			ArrayList list = new ArrayList();
			int numberOfChangedProjects = projects.Length;
			// Item at index 0 in firstIndices is the first index into monikers of moniker array from first changed project. Item at index 1 is the 'first index' within moniker for the second changed project, etc.
			// The monikers within the array are assumed to be in the same order as the projects.
			for (int projectIndex = 0; projectIndex < numberOfChangedProjects; projectIndex++) {
				IVsProject project = projects[projectIndex];
				string projectMoniker = GetProjectMoniker(project);
				string[] projectFiles = GetProjectFiles(firstIndices, projectIndex, monikers);
				string[] projectNewFiles = GetProjectFiles(firstIndices, projectIndex, newNames);
				RenamedSolutionItem item = new RenamedSolutionItem(project, projectMoniker, projectFiles, projectNewFiles);
				list.Add(item);
			}
			RenamedSolutionItem[] removedFilesArray = (RenamedSolutionItem[])list.ToArray(typeof(RenamedSolutionItem));
			return new SolutionItemsRenamedEventArgs(removedFilesArray);
		}
		#endregion implementation
		#region IVsUpdateSolutionEvents Members
		/// <summary>
		/// Build events are subscribed to but not acted on; each of these callbacks just returns
		/// S_OK.
		/// </summary>
		public int UpdateSolution_Cancel() { return VSConstants.S_OK; }
		public int UpdateProjectCfg_Begin(IVsHierarchy pHierProj, IVsCfg pCfgProj, IVsCfg pCfgSln, uint dwAction, ref int pfCancel) { return VSConstants.S_OK; }
		public int UpdateSolution_Done(int fSucceeded, int fModified, int fCancelCommand) { return VSConstants.S_OK; }
		public int UpdateSolution_Begin(ref int pfCancelUpdate) { return VSConstants.S_OK; }
		public int OnActiveProjectCfgChange(IVsHierarchy pIVsHierarchy) { return VSConstants.S_OK; }
		public int UpdateProjectCfg_Done(IVsHierarchy pHierProj, IVsCfg pCfgProj, IVsCfg pCfgSln, uint dwAction, int fSuccess, int fCancel) { return VSConstants.S_OK; }
		public int UpdateSolution_StartUpdate(ref int pfCancelUpdate) { return VSConstants.S_OK; }
		#endregion

		#region IVsSolutionEvents Members
		/// <summary>
		/// The hierarchy is registered here whatever fAdded says; a duplicate makes AddHierarchy
		/// throw.
		/// </summary>
		public int OnAfterOpenProject(IVsHierarchy pHierarchy, int fAdded) {
			AddHierarchy(pHierarchy);
			return VSConstants.S_OK;
		}

		public int OnQueryCloseProject(IVsHierarchy pHierarchy, int fRemoving, ref int pfCancel) {
			// This is the only solution-event query that writes its cancel flag; the unload and
			// solution-close queries leave pfCancel as passed in.
			pfCancel = (int)DevExpress.ZenmeRix.Interop.Unmanaged.FalseAsInt32;
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Pairs with OnAfterOpenProject by disposing and removing the entry that was made when the
		/// project opened.
		/// </summary>
		public int OnBeforeCloseProject(IVsHierarchy pHierarchy, int fRemoved) {
			RemoveHierarchy(pHierarchy);
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Replacing a stub hierarchy with the real one does not update the table.
		/// </summary>
		public int OnAfterLoadProject(IVsHierarchy pStubHierarchy, IVsHierarchy pRealHierarchy) {
			return VSConstants.S_OK;
		}

		public int OnQueryUnloadProject(IVsHierarchy pRealHierarchy, ref int pfCancel) {
			return VSConstants.S_OK;
		}

		public int OnBeforeUnloadProject(IVsHierarchy pRealHierarchy, IVsHierarchy pStubHierarchy) {
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Solution open, close and merge notifications are not handled; the table is emptied only
		/// in FinalizeMonitor or entry by entry as projects close.
		/// </summary>
		public int OnAfterOpenSolution(object pUnkReserved, int fNewSolution) {
			return VSConstants.S_OK;
		}

		public int OnQueryCloseSolution(object pUnkReserved, ref int pfCancel) {
			return VSConstants.S_OK;
		}

		public int OnBeforeCloseSolution(object pUnkReserved) {
			return VSConstants.S_OK;
		}

		public int OnAfterCloseSolution(object pUnkReserved) {
			return VSConstants.S_OK;
		}

		public int OnAfterMergeSolution(object pUnkReserved) {
			return VSConstants.S_OK;
		}

		public int OnBeforeOpeningChildren(IVsHierarchy pHierarchy) {
			return VSConstants.S_OK;
		}

		public int OnAfterOpeningChildren(IVsHierarchy pHierarchy) {
			return VSConstants.S_OK;
		}

		public int OnAfterClosingChildren(IVsHierarchy pHierarchy) {
			return VSConstants.S_OK;
		}

		public int OnBeforeClosingChildren(IVsHierarchy pHierarchy) {
			return VSConstants.S_OK;
		}
		#endregion
		#region IVsTrackProjectDocumentsEvents2 Members

		/// <summary>
		/// Uses the rename builder with old and new monikers, and raises nothing when rgpProjects
		/// is null; cProjects and cDirs are not read, because the array lengths drive the loop.
		/// </summary>
		public int OnAfterRenameDirectories(int cProjects, int cDirs, IVsProject[] rgpProjects, int[] rgFirstIndices, string[] rgszMkOldNames, string[] rgszMkNewNames, VSRENAMEDIRECTORYFLAGS[] rgFlags) {
			SolutionItemsRenamedEventArgs result = GetSolutionItemsChangedEventArgs(rgpProjects, rgFirstIndices, rgszMkOldNames, rgszMkNewNames);
			if (result != null)
				EventNexus.OnAfterRenameSolutionDirectories(result);
			return VSConstants.S_OK;
		}

		public int OnQueryRenameFiles(IVsProject pProject, int cFiles, string[] rgszMkOldNames, string[] rgszMkNewNames, VSQUERYRENAMEFILEFLAGS[] rgFlags, VSQUERYRENAMEFILERESULTS[] pSummaryResult, VSQUERYRENAMEFILERESULTS[] rgResults) {
			// Only the summary slot is written, approving the whole rename; the per-file rgResults
			// entries are left as passed in.
			pSummaryResult[0] = VSQUERYRENAMEFILERESULTS.VSQUERYRENAMEFILERESULTS_RenameOK;
			return VSConstants.S_OK;
		}

		public int OnQueryRemoveDirectories(IVsProject pProject, int cDirectories, string[] rgpszMkDocuments, VSQUERYREMOVEDIRECTORYFLAGS[] rgFlags, VSQUERYREMOVEDIRECTORYRESULTS[] pSummaryResult, VSQUERYREMOVEDIRECTORYRESULTS[] rgResults) {
			pSummaryResult[0] = VSQUERYREMOVEDIRECTORYRESULTS.VSQUERYREMOVEDIRECTORYRESULTS_RemoveOK;
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Source-control status changes are not forwarded.
		/// </summary>
		public int OnAfterSccStatusChanged(int cProjects, int cFiles, IVsProject[] rgpProjects, int[] rgFirstIndices, string[] rgpszMkDocuments, uint[] rgdwSccStatus) {
			return VSConstants.S_OK;
		}

		public int OnAfterAddDirectoriesEx(int cProjects, int cDirectories, IVsProject[] rgpProjects, int[] rgFirstIndices, string[] rgpszMkDocuments, VSADDDIRECTORYFLAGS[] rgFlags) {
			// Added directories, like added files, removed files and removed directories, go
			// through the three-argument builder and differ only in which EventNexus method they
			// raise.
			SolutionItemsChangedEventArgs result = GetSolutionItemsChangedEventArgs(rgpProjects, rgFirstIndices, rgpszMkDocuments);
			if (result != null)
				EventNexus.OnAfterAddSolutionDirectories(result);
			return VSConstants.S_OK;
		}

		public int OnQueryRenameDirectories(IVsProject pProject, int cDirs, string[] rgszMkOldNames, string[] rgszMkNewNames, VSQUERYRENAMEDIRECTORYFLAGS[] rgFlags, VSQUERYRENAMEDIRECTORYRESULTS[] pSummaryResult, VSQUERYRENAMEDIRECTORYRESULTS[] rgResults) {
			pSummaryResult[0] = VSQUERYRENAMEDIRECTORYRESULTS.VSQUERYRENAMEDIRECTORYRESULTS_RenameOK;
			return VSConstants.S_OK;
		}

		public int OnAfterRenameFiles(int cProjects, int cFiles, IVsProject[] rgpProjects, int[] rgFirstIndices, string[] rgszMkOldNames, string[] rgszMkNewNames, VSRENAMEFILEFLAGS[] rgFlags) {
			// File renames share the directory-rename path and raise OnAfterRenameSolutionFiles
			// instead.
			SolutionItemsRenamedEventArgs result = GetSolutionItemsChangedEventArgs(rgpProjects, rgFirstIndices, rgszMkOldNames, rgszMkNewNames);
			if (result != null)
				EventNexus.OnAfterRenameSolutionFiles(result);
			return VSConstants.S_OK;
		}

		public int OnAfterRemoveFiles(int cProjects, int cFiles, IVsProject[] rgpProjects, int[] rgFirstIndices, string[] rgpszMkDocuments, VSREMOVEFILEFLAGS[] rgFlags) {
			SolutionItemsChangedEventArgs result = GetSolutionItemsChangedEventArgs(rgpProjects, rgFirstIndices, rgpszMkDocuments);
			if (result != null)
				EventNexus.OnAfterRemoveSolutionFiles(result);
			return VSConstants.S_OK;
		}

		public int OnQueryRemoveFiles(IVsProject pProject, int cFiles, string[] rgpszMkDocuments, VSQUERYREMOVEFILEFLAGS[] rgFlags, VSQUERYREMOVEFILERESULTS[] pSummaryResult, VSQUERYREMOVEFILERESULTS[] rgResults) {
			pSummaryResult[0] = VSQUERYREMOVEFILERESULTS.VSQUERYREMOVEFILERESULTS_RemoveOK;
			return VSConstants.S_OK;
		}

		public int OnAfterAddFilesEx(int cProjects, int cFiles, IVsProject[] rgpProjects, int[] rgFirstIndices, string[] rgpszMkDocuments, VSADDFILEFLAGS[] rgFlags) {
			SolutionItemsChangedEventArgs result = GetSolutionItemsChangedEventArgs(rgpProjects, rgFirstIndices, rgpszMkDocuments);
			if (result != null)
				EventNexus.OnAfterAddSolutionFiles(result);
			return VSConstants.S_OK;
		}

		public int OnQueryAddFiles(IVsProject pProject, int cFiles, string[] rgpszMkDocuments, VSQUERYADDFILEFLAGS[] rgFlags, VSQUERYADDFILERESULTS[] pSummaryResult, VSQUERYADDFILERESULTS[] rgResults) {
			// Adding files, like adding directories, is approved through the summary result alone.
			pSummaryResult[0] = VSQUERYADDFILERESULTS.VSQUERYADDFILERESULTS_AddOK;
			return VSConstants.S_OK;
		}

		public int OnQueryAddDirectories(IVsProject pProject, int cDirectories, string[] rgpszMkDocuments, VSQUERYADDDIRECTORYFLAGS[] rgFlags, VSQUERYADDDIRECTORYRESULTS[] pSummaryResult, VSQUERYADDDIRECTORYRESULTS[] rgResults) {
			pSummaryResult[0] = VSQUERYADDDIRECTORYRESULTS.VSQUERYADDDIRECTORYRESULTS_AddOK;
			return VSConstants.S_OK;
		}

		public int OnAfterRemoveDirectories(int cProjects, int cDirectories, IVsProject[] rgpProjects, int[] rgFirstIndices, string[] rgpszMkDocuments, VSREMOVEDIRECTORYFLAGS[] rgFlags) {
			SolutionItemsChangedEventArgs result = GetSolutionItemsChangedEventArgs(rgpProjects, rgFirstIndices, rgpszMkDocuments);
			if (result != null)
				EventNexus.OnAfterRemoveSolutionDirectories(result);
			return VSConstants.S_OK;
		}

		#endregion
	}

}
