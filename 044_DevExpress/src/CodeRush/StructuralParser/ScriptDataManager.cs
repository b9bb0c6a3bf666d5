/*
 * Tracks an access priority per script file path for one project and drops loaded script data for
 * files that pass a caller-supplied criterion. UpdatePriority raises an access flag before it
 * waits for the lock. A release pass that sees the flag clears it and returns, which frees the
 * lock for the waiting call. Data is removed through ScriptScopeModel.Instance, while the priority
 * entries stay in the map.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;

namespace DevExpress.CodeRush.StructuralParser
{
	public class ScriptDataManager
	{
		private bool _DataIsAccessed;

		private Dictionary<string, IPriority> _Priorities = new Dictionary<string, IPriority>();
		private ProjectElement _Project;

		public ScriptDataManager(ProjectElement projectElement)
		{
			_Project = projectElement;
		}

		/// <summary>
		/// The first call for a path registers a starting priority, and later calls bump it; a null
		/// or empty path is ignored and does not set the flag.
		/// </summary>
		public void UpdatePriority(string filePath)
		{
			if (string.IsNullOrEmpty(filePath))
				return;

			_DataIsAccessed = true;

			lock (_Priorities)
			{
				IPriority priority;
				if (_Priorities.TryGetValue(filePath, out priority))
					priority.UpdatePriority();
				else
					_Priorities.Add(filePath, MembersAccessPriority.StartPriority());
			}
		}

		/// <summary>
		/// The flag is checked again after resetting a priority and before removing data. It stays
		/// set until a pass sees it, so after any access the next pass over a non-empty map ends at
		/// its first entry.
		/// </summary>
		public void ReleaseUnusedData(MembersReleaseCriteria shouldReleaseData)
		{
			lock(_Priorities)
			{
				long currentTime = DateTime.UtcNow.Ticks;
                foreach (KeyValuePair<string, IPriority> pair in _Priorities)
				{

					if (_DataIsAccessed)
					{
						_DataIsAccessed = false;
						return;
					}

                    string filePath = pair.Key;
                    IPriority priority = pair.Value;
					if (CanReleaseFileData(filePath) && shouldReleaseData(priority, currentTime))
					{
						if (priority != null)
							priority.ResetToDefault();

						if (_DataIsAccessed)
						{
							_DataIsAccessed = false;
							return;
						}

						ILoadableScriptDataManager loadableData = ScriptScopeModel.Instance;
						loadableData.RemoveLoadableScriptData(_Project, filePath);
					}
				}
			}
		}

		private bool CacheContainsFileData(SourceCacheManager cacheManager, SourceFile fileNode)
		{
			if (cacheManager == null)
				return false;

			return cacheManager.HasJSElementsHashData(fileNode);
		}

		/// <summary>
		/// Data can be released only for a file found on disk in the project that has no in-memory
		/// changes, a FileReferencesCache table not yet released, and JS element hash data in the
		/// cache.
		/// </summary>
		private bool CanReleaseFileData(string filePath)
		{
			if (_Project == null)
				return false;

			SourceFile file = _Project.FindDiskFile(filePath);
			if (file == null)
				return false;

			if (SourceCacheManager.HasChangesInMemory(file))
				return false;

			FileReferencesCache fileTable = _Project.FileTables[file] as FileReferencesCache;
			if (fileTable == null || fileTable.DataIsReleased)
				return false;

			if (!CacheContainsFileData(_Project.SourceModel.CacheManager, file))
				return false;

			return true;
		}

	}
}
