/*
 * Keeps one duplicate-code data cache per project, keyed by the project element and created on
 * first request. Creating an entry also subscribes to the project's file-removed and file-renamed
 * events, which are passed on to that project's cache, and each project cache's CacheItemUpdated
 * event is re-raised from here. Every read and write of the dictionary happens under a lock on the
 * dictionary itself. Close tears everything down and drops the dictionary; after that, lookups,
 * releases and further Close calls return early.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication {
	public class SolutionDuplicateCodeCache {
		class ProjectDuplicateCodeCacheDictionary : Dictionary<ProjectElement, ProjectDuplicateCodeDataCache> { } 

		public event EventHandler<FileCacheUpdatedEventArgs> CacheItemUpdated;
		private IDuplicateCodeCacheFileService _FileService;

		ProjectDuplicateCodeCacheDictionary _ProjectsData;

		public SolutionDuplicateCodeCache()
			: this(new DuplicateCodeCacheFileService()) {
		}
		public SolutionDuplicateCodeCache(IDuplicateCodeCacheFileService fileService) {
			_FileService = fileService;
			_ProjectsData = new ProjectDuplicateCodeCacheDictionary();
		}
		private string GetProjectStorageBasePath(ProjectElement project) {
			if (project == null)
				return null;
			return project.GetStorageBasePath();
		}
		void ehProjectCacheItemUpdated(object sender, FileCacheUpdatedEventArgs e) {
			OnCacheItemUpdated(sender, e);
		}
		/// <summary>
		/// Only projects that already have a cache entry are affected; the removed file's data is
		/// dropped from that cache.
		/// </summary>
		private void ehProjectSourceFileRemoved(object sender, SourceFileRemovedEventArgs e) {
			ProjectElement project = sender as ProjectElement;
			if (project == null)
				return;
			ProjectDuplicateCodeDataCache projectData = GetProjectData(project);
			if (projectData == null)
				return;
			projectData.RemoveDataForFile(e.SourceFile);
		}
		/// <summary>
		/// Forwards the file with its old and new paths to the project cache; senders that are not
		/// projects, and projects without a cache, are ignored.
		/// </summary>
		private void ehSourceFileRenamed(object sender, SourceFileRenamedEventArgs e) {
			ProjectElement project = sender as ProjectElement;
			if (project == null)
				return;
			ProjectDuplicateCodeDataCache projectData = GetProjectData(project);
			if (projectData == null)
				return;
			projectData.RenameDataForFile(e.SourceFile, e.OldPath, e.NewPath);
		}

		private void SubscribeProjectEvents(ProjectElement project) {
			if (project == null)
				return;
			project.SourceFileRemoved += ehProjectSourceFileRemoved;
			project.SourceFileRenamed += ehSourceFileRenamed;
		}
		private void UnSubscribeProjectEvents(ProjectElement project) {
			if (project == null)
				return;
			project.SourceFileRemoved -= ehProjectSourceFileRemoved;
			project.SourceFileRenamed -= ehSourceFileRenamed;
		}
		/// <summary>
		/// Returns the existing cache for a project or creates one, but returns null when the
		/// project is null or reports no storage base path, so such projects never get an entry.
		/// </summary>
		private ProjectDuplicateCodeDataCache RequestProjectDataStore(ProjectElement project) {
			if (project == null)
				return null;

			string path = GetProjectStorageBasePath(project);
			if (String.IsNullOrEmpty(path))
				return null;

			ProjectDuplicateCodeDataCache result = GetProjectData(project);
			// The first lookup runs outside this lock, so checking again inside it keeps two
			// threads from both creating a cache for the same project and subscribing its events
			// twice.
			if (result == null) {
				lock(_ProjectsData) {
					if (!_ProjectsData.TryGetValue(project, out result)) {
						result = new ProjectDuplicateCodeDataCache(_FileService, path);
						result.CacheItemUpdated += ehProjectCacheItemUpdated;
						_ProjectsData.Add(project, result);
						SubscribeProjectEvents(project);
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Passes the sender received from the project cache along unchanged.
		/// </summary>
		protected virtual void OnCacheItemUpdated(object sender, FileCacheUpdatedEventArgs e) {
			if (CacheItemUpdated != null)
				CacheItemUpdated(sender, e);
		}
		public void RemoveProject(ProjectElement project) {
			if (project == null)
				return;

			ProjectDuplicateCodeDataCache projectData = GetProjectData(project);
			if (projectData == null)
				return;
			// Disk data is removed and the cache closed before it leaves the map, and the update
			// handler is detached so nothing it raises afterwards reaches CacheItemUpdated
			// listeners.
			projectData.RemoveDataFromDiskCache();
			projectData.Close();
			projectData.CacheItemUpdated -= ehProjectCacheItemUpdated;
			lock(_ProjectsData) {
				_ProjectsData.Remove(project);
			}
			UnSubscribeProjectEvents(project);
		}
		public void RemoveFiles(IEnumerable<SourceFile> files) {
			if (files == null)
				return;
			foreach(SourceFile file in files) {
				RemoveFile(file);
			}
		}
		/// <summary>
		/// Never creates a cache; a file whose project has none is left alone.
		/// </summary>
		public void RemoveFile(SourceFile file) {
			if (file == null)
				return;
			ProjectDuplicateCodeDataCache projectData = GetProjectData(file.Project as ProjectElement);
			if (projectData == null)
				return;
			projectData.RemoveDataForFile(file);
		}
		public void UpdateCache(ProjectElement project) {
			if (project == null)
				return;

			ProjectDuplicateCodeDataCache projectData = RequestProjectDataStore(project);
			if (projectData == null)
				return;

			List<SourceFile> AllFiles = new List<SourceFile>();
			foreach(SourceFile file in project.AllFiles) {
				AllFiles.Add(file);
			}
			IDuplicateCodeSettingsProvider provider = DuplicateCodeEngine.GetSettingsProvider();
			// One builder state spans the whole project update, and the finally block ends it even
			// if updating a file throws.
			DuplicateCodeCacheDataBuilderState state = DuplicateCodeCacheDataBuilder.BeginCacheUpdateOperation(provider);
			try {
				projectData.UpdateCache(state, AllFiles);
			} finally {
				DuplicateCodeCacheDataBuilder.EndCacheUpdateOperation(state);
			}
		}
		/// <summary>
		/// The caller supplies the builder state and must begin and end it; the file's project
		/// cache is created on demand.
		/// </summary>
		public void UpdateCache(DuplicateCodeCacheDataBuilderState state, SourceFile fileNode) {
			if (fileNode == null)
				return;
			ProjectDuplicateCodeDataCache projectData = RequestProjectDataStore(fileNode.Project as ProjectElement);
			if (projectData == null)
				return;
			projectData.UpdateCache(state, fileNode);
		}
		/// <summary>
		/// A lookup only: null for a null project, after Close, or when the project has no entry
		/// yet.
		/// </summary>
		public ProjectDuplicateCodeDataCache GetProjectData(ProjectElement project) {
			if (project == null)
				return null;
			if (_ProjectsData == null)
				return null;
			lock(_ProjectsData) {
				ProjectDuplicateCodeDataCache result;
				if (_ProjectsData.TryGetValue(project, out result))
					return result;
			}
			return null;
		}
		public FileDuplicateCodeCache GetFileInfo(SourceFile file) {
			if (file == null)
				return null;
			ProjectElement project = file.Project as ProjectElement;
			return GetFileInfo(project, file);
		}
		public FileDuplicateCodeCache GetFileInfo(ProjectElement project, SourceFile file) {
			ProjectDuplicateCodeDataCache projectData = GetProjectData(project);
			if (projectData == null)
				return null;
			return projectData.GetInfo(file);
		}
		public void ReleaseUnusedData() {
			if (_ProjectsData == null)
				return;
			lock(_ProjectsData) {
				foreach(ProjectElement project in _ProjectsData.Keys) {
					ProjectDuplicateCodeDataCache projectData = _ProjectsData[project];
					projectData.ReleaseUnusedData();
				}
			}
		}
		public void ReleaseUnusedData(TimeSpan timeframe) {
			if (_ProjectsData == null)
				return;
			lock(_ProjectsData) {
				foreach(ProjectElement project in _ProjectsData.Keys) {
					ProjectDuplicateCodeDataCache projectData = _ProjectsData[project];
					projectData.ReleaseUnusedData();
				}
			}
		}
		public void Close() {
			if (_ProjectsData == null)
				return;
			lock(_ProjectsData) {
				// Each project is unsubscribed and its cache closed, but unlike RemoveProject its
				// disk data is left in place.
				foreach(ProjectElement project in _ProjectsData.Keys) {
					ProjectDuplicateCodeDataCache projectData = _ProjectsData[project];
					UnSubscribeProjectEvents(project);
					projectData.Close();
				}
				_ProjectsData.Clear();
			}
			_ProjectsData = null;
		}
	}
}
