/*
 * Groups duplicate-code issues by file path and guards every access with a lock on the instance.
 * Create turns a duplicate search result into one issue per duplicate whose file the solution can
 * find, adding each through AddCodeIssue. SetCodeIssues replaces a file's list outright, either
 * for one file or for every file of another collection, while AddCodeIssue appends to it. Readers
 * get a copied list per file, or enumerate the file names.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication;

namespace DevExpress.CodeRush.StaticAnalysisTools.DuplicateCode{
	public class DuplicateCodeCodeIssueCollection{
		private Dictionary<string, List<CodeIssue>> _Issues;

		public DuplicateCodeCodeIssueCollection()
			: base(){
			// The ordinal ignore-case comparer makes paths that differ only in letter case, such
			// as "A.cs" and "a.cs", share one list.
			_Issues = new Dictionary<string, List<CodeIssue>>(StringComparer.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Adds an empty list on the first lookup of a file, so the result is never null and is the
		/// stored list itself; callers hold the lock before calling it.
		/// </summary>
		private List<CodeIssue> GetFileIssuesList(string file) {
			List<CodeIssue> fileIssues;
			if (!_Issues.TryGetValue(file, out fileIssues)) {
				fileIssues = new List<CodeIssue>();
				_Issues.Add(file, fileIssues);
			}
			return fileIssues;
		}

		public void SetCodeIssues(DuplicateCodeCodeIssueCollection collection) {
			if (collection == null) {
				return;
			}
			lock (this) {
				// Only files present in the source collection are replaced; files known only to
				// this collection keep their issues.
				foreach (string file in collection._Issues.Keys) {
					List<CodeIssue> fileIssues = collection._Issues[file];
					SetCodeIssues(file, fileIssues);
				}
			}
		}

		public void SetCodeIssues(string file, IEnumerable<CodeIssue> fileIssues) {
			if (String.IsNullOrEmpty(file) || fileIssues == null) {
				return;
			}
			lock (this) {
				List<CodeIssue> oldFileIssues = GetFileIssuesList(file);
				// Clearing and refilling the stored list keeps the same list instance for the
				// file.
				oldFileIssues.Clear();
				oldFileIssues.AddRange(fileIssues);
			}
		}

		public void AddCodeIssue(string file, CodeIssue issue) {
			if (String.IsNullOrEmpty(file) || issue == null) {
				return;
			}
			lock (this) {
				List<CodeIssue> oldFileIssues = GetFileIssuesList(file);
				oldFileIssues.Add(issue);
			}
		}

		public IEnumerable<CodeIssue> GetFileIssues(string file) {
			lock (this) {
				// Null is returned only while no file is recorded; otherwise an unknown file
				// yields an empty copy and also gains a stored empty entry, after which it is
				// listed by GetFilesWithIssues.
				if (_Issues == null || _Issues.Count == 0) {
					return null;
				}
				// Hands out a copy of the list, so later changes do not show through it outside the lock.
				return new List<CodeIssue>(GetFileIssuesList(file));
			}
		}

		public IEnumerable<string> GetFilesWithIssues() {
			lock (this) {
				// Because the lock sits inside an iterator, it is taken when enumeration starts
				// and held until the caller finishes or disposes the enumerator.
				foreach (string filename in _Issues.Keys) {
					yield return filename;
				}
			}
		}

		/// <summary>
		/// Returns null for a null result; a cluster of three duplicates found in the solution
		/// yields three issues, each sharing that cluster.
		/// </summary>
		public static DuplicateCodeCodeIssueCollection Create(SolutionElement solution, DuplicateCodeSearchTaskResult result, CodeIssueProvider provider, DuplicateCodeAnalysisBlockLevel level) {
			if (result == null) {
				return null;
			}
			DuplicateCodeCodeIssueCollection collection = new DuplicateCodeCodeIssueCollection();
			foreach (DuplicateCodeCluster cluster in result.Clusters) {
				foreach (DuplicateCodeItem item in cluster.Duplicates) {
					string duplicateFile = item.FilePath;
					if (solution.FindSourceFile(item.FilePath) == null) {
						continue;
					}
					CodeIssue issue = new DuplicateCodeIssue(provider, item.Range, item, cluster, level);
					issue.Provider = provider;
					// Tagging the item with its issue lets code holding the duplicate item reach
					// the issue made for it.
					item.Tag = issue;
					collection.AddCodeIssue(duplicateFile, issue);
				}
			}
			return collection;
		}
	}
}
