/*
 * Applies suppression changes to the cached code issues of the active solution without rechecking
 * any file. Process creates one dictionary from source file to a working copy of that file's
 * cached issues. The removal steps run in a fixed order (scopes, providers, languages, then type
 * changes), and each step fills the dictionary lazily from CodeRush.Issues. A file's list is
 * loaded at most once, so later steps see the removals made by earlier ones. SetIssuesBackToFiles
 * then writes each list back to the issue cache, raises a file-checked event with the old and new
 * issues, and queues a single UI invalidation if any touched file is open.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Threading;

namespace CR_CodeIssueUI
{
	/// <summary>
	/// Keeps no fields; all per-call state lives in the dictionary that Process creates and passes
	/// to each step.
	/// </summary>
	public class CodeIssueChangesProcessor
	{
		/// <summary>
		/// Gets providers that were disabled for all languages
		/// </summary>
		private List<string> GetDisabledProvidersList(CodeIssueSuppressionChanges changes)
		{
			// Only ProviderSuppressionEnableChange entries with Enabled false are collected. Other
			// change kinds are skipped, and a null changes object or list yields an empty list.
			List<string> disabledProviders = new List<string>();
			if (changes == null)
				return disabledProviders;

			List<ProviderSuppressionChange> changesList = changes.SuppressionChanges;
			if (changesList == null)
				return disabledProviders;

			foreach (ProviderSuppressionChange providerChange in changesList)
			{
				ProviderSuppressionEnableChange enabledChange = providerChange as ProviderSuppressionEnableChange;
				if (enabledChange == null)
					continue;

				if (!enabledChange.Enabled)
					disabledProviders.Add(enabledChange.ProviderName);
			}
			return disabledProviders;
		}

		/// <summary>
		/// Returns null for null changes but an empty list when SuppressionChanges is null; Process
		/// returns before any step when changes is null.
		/// </summary>
		private List<ProviderSuppressionLanguageSetChange> GetDisabledLanguagesChanges(CodeIssueSuppressionChanges changes)
		{
			if (changes == null)
				return null;

			List<ProviderSuppressionLanguageSetChange> changesList = new List<ProviderSuppressionLanguageSetChange>();
			if (changes.SuppressionChanges == null)
				return changesList;

			foreach (ProviderSuppressionChange change in changes.SuppressionChanges)
			{
				ProviderSuppressionLanguageSetChange langSetChange = change as ProviderSuppressionLanguageSetChange;
				if (langSetChange == null)
					continue;

				if (langSetChange.HasDisabledLanguages)
					changesList.Add(langSetChange);
			}
			return changesList;
		}

		/// <summary>
		/// For each issue-type change, this only adds every solution file to the working dictionary
		/// with its unchanged cached issues. SetIssuesBackToFiles then re-caches each of those
		/// files and raises its checked event.
		/// </summary>
		private void ChangeCodeIssuesType(CodeIssueSuppressionChanges changes, SolutionElement solution, Dictionary<SourceFile, List<CodeIssue>> codeIssuesCache)
		{
			foreach (ProviderSuppressionChange provChange in changes.GetTypeChangedProviders())
			{
				if (!(provChange is ProviderSuppressionIssueTypeChange))
					continue;

				foreach (SourceFile fileNode in GetAllFiles(solution))
				{
					List<CodeIssue> fileIssues;
					if (!codeIssuesCache.TryGetValue(fileNode, out fileIssues))
					{
						fileIssues = new List<CodeIssue>(CodeRush.Issues.GetCachedCodeIssues(fileNode));
						codeIssuesCache.Add(fileNode, fileIssues);
					}
				}
			}
		}

		/// <summary>
		/// For every language-set change that has disabled languages, walks all solution files and
		/// removes the issues of that provider whose LanguageID the change reports as disabled.
		/// </summary>
		private void RemoveDisabledLanguagesCodeIssues(CodeIssueSuppressionChanges changes, SolutionElement solution, Dictionary<SourceFile, List<CodeIssue>> codeIssuesCache)
		{
			List<ProviderSuppressionLanguageSetChange> disabledLanguagesChanges = GetDisabledLanguagesChanges(changes);
			foreach (ProviderSuppressionLanguageSetChange langChange in disabledLanguagesChanges)
			{
				foreach (SourceFile fileNode in GetAllFiles(solution))
				{
					List<CodeIssue> fileIssues;
					if (!codeIssuesCache.TryGetValue(fileNode, out fileIssues))
					{
						fileIssues = new List<CodeIssue>(CodeRush.Issues.GetCachedCodeIssues(fileNode));
						codeIssuesCache.Add(fileNode, fileIssues);
					}
					// Iterating backwards keeps RemoveAt from shifting items not yet visited;
					// removing index 3 of 5 leaves indices 0–2 in place.
					for (int i = fileIssues.Count - 1; i >= 0; i--)
					{
						CodeIssue issue = fileIssues[i];
						// Provider names match case-insensitively, so "MyProvider" matches
						// "myprovider".
						if (string.Compare(issue.Provider.ProviderName, langChange.ProviderName, true) != 0)
							continue;

						if (langChange.IsDisabled(issue.LanguageID))
							fileIssues.RemoveAt(i);
					}
				}
			}
		}

		/// <summary>
		/// Providers disabled everywhere lose their issues in all files. Providers with added scope
		/// entries lose only the issues in files covered by that scope, and only where the provider
		/// is reported suppressed there.
		/// </summary>
		private void RemoveDisabledProvidersCodeIssues(CodeIssueSuppressionChanges changes, SolutionElement solution, Dictionary<SourceFile, List<CodeIssue>> codeIssuesCache)
		{
			foreach (string providerName in GetDisabledProvidersList(changes))
			{
				RemoveCodeIssuesFromAllScopes(solution, codeIssuesCache, providerName);
			}
			foreach (var pair in GetDisabledProvidersMap(changes))
			{
				SuppressionScope scope = SuppressionScope.Create(ScopeLocation.FromString(pair.Key));
				foreach (string providerName in pair.Value)
				{
					RemoveCodeIssuesFromScope(solution, codeIssuesCache, providerName, scope);
				}
			}
		}

		/// <summary>
		/// Groups provider names by scope location string, taken from SuppressionScope changes and
		/// skipping Remove entries and empty locations. For example, provider A adding scopes "x"
		/// and "y" and provider B adding "x" gives {"x": [A, B], "y": [A]}.
		/// </summary>
		private Dictionary<string, List<string>> GetDisabledProvidersMap(CodeIssueSuppressionChanges changes)
		{
			Dictionary<string, List<string>> result = new Dictionary<string, List<string>>();
			List<ProviderSuppressionChange> changesList = changes.SuppressionChanges;
			if (changesList == null)
				return result;

			foreach (ProviderSuppressionChange provChange in changesList)
			{
				if (provChange.ChangeType != ProviderSuppressionChangeType.SuppressionScope)
					continue;

				// Relies on a SuppressionScope change type always being a
				// ProviderSuppressionScopeChangesChange.
				ProviderSuppressionScopeChangesChange scopeChange = (ProviderSuppressionScopeChangesChange) provChange;
				string providerName = scopeChange.ProviderName;
				foreach (ProviderSuppressionScopeChange change in scopeChange.ScopeChanges)
				{
					if (change.ChangeType == ProviderSuppressionScopeChangeType.Remove)
						continue;

					string scopeLocationString = change.ScopeLocation;
					if (string.IsNullOrEmpty(scopeLocationString))
						continue;

					List<string> providersList;
					if (!result.TryGetValue(scopeLocationString, out providersList))
					{
						providersList = new List<string>();
						result[scopeLocationString] = providersList;
					}
					providersList.Add(providerName);
				}
			}
			return result;
		}

		/// <summary>
		/// Solution-level scope changes clear every issue in the files a scope affects, whatever
		/// the provider. The dictionary serves as a set, so each location string is processed once.
		/// </summary>
		private void RemoveDisabledScopesCodeIssues(CodeIssueSuppressionChanges changes, SolutionElement solution, Dictionary<SourceFile, List<CodeIssue>> codeIssuesCache)
		{
			Dictionary<string, string> affectedScopes = new Dictionary<string, string>();

			List<ProviderSuppressionScopeChange> scopeChanges = changes.ScopeChanges;
			if (scopeChanges == null)
				return;

			foreach (ProviderSuppressionScopeChange change in scopeChanges)
			{
				if (change.ChangeType == ProviderSuppressionScopeChangeType.Remove)
					continue;

				string scopeLocationString = change.ScopeLocation;
				if (string.IsNullOrEmpty(scopeLocationString))
					continue;

				if (!affectedScopes.ContainsKey(scopeLocationString))
					affectedScopes.Add(scopeLocationString, scopeLocationString);
			}
			foreach (string scopeLocationString in affectedScopes.Keys)
			{
				SuppressionScope suppresionScope = SuppressionScope.Create(ScopeLocation.FromString(scopeLocationString));
				RemoveCodeIssuesFromScope(solution, codeIssuesCache, suppresionScope);
			}
		}

		/// <summary>
		/// Copies AllFiles into a new list on each call; the language and type-change loops call it
		/// again for every change.
		/// </summary>
		private List<SourceFile> GetAllFiles(SolutionElement solution)
		{
			List<SourceFile> files = new List<SourceFile>();
			foreach (SourceFile fileNode in solution.AllFiles)
			{
				files.Add(fileNode);
			}
			return files;
		}

		/// <summary>
		/// Clears all issues of each affected file, with no provider or suppression check; it
		/// returns before touching the dictionary when issue services are unavailable.
		/// </summary>
		private void RemoveCodeIssuesFromScope(SolutionElement solution, Dictionary<SourceFile, List<CodeIssue>> codeIssuesCache, SuppressionScope suppresionScope)
		{
			if (CodeRush.Issues == null)
				return;

			IEnumerable<SourceFile> affectedFiles = suppresionScope.GetAffectedFiles(solution);
			foreach (SourceFile fileNode in affectedFiles)
			{
				List<CodeIssue> fileIssues;
				if (!codeIssuesCache.TryGetValue(fileNode, out fileIssues))
				{
					fileIssues = new List<CodeIssue>(CodeRush.Issues.GetCachedCodeIssues(fileNode));
					codeIssuesCache.Add(fileNode, fileIssues);
				}
				
				// Clearing changes only the working copy; the real cache is replaced later in
				// SyncFileIssues.
				fileIssues.Clear();
			}
		}

		private void RemoveCodeIssuesFromAllScopes(SolutionElement solution, Dictionary<SourceFile, List<CodeIssue>> codeIssuesCache, string providerName)
		{
			RemoveCodeIssuesFromScope(solution, codeIssuesCache, providerName, null);
		}

		/// <summary>
		/// A null scope means all solution files and no suppression check. A non-null scope limits
		/// the files and removes a matching issue only if its provider IsSuppressed in that scope.
		/// </summary>
		private void RemoveCodeIssuesFromScope(SolutionElement solution, Dictionary<SourceFile, List<CodeIssue>> codeIssuesCache, string providerName, SuppressionScope suppresionScope)
		{
			IssueServices services = CodeRush.Issues;
			if (services == null)
				return;

			IEnumerable<SourceFile> affectedFiles = null;
			if (suppresionScope != null)
			{
				affectedFiles = suppresionScope.GetAffectedFiles(solution);
			}
			else
			{
				affectedFiles = GetAllFiles(solution);
			}

			foreach (SourceFile fileNode in affectedFiles)
			{
				List<CodeIssue> fileIssues;
				if (!codeIssuesCache.TryGetValue(fileNode, out fileIssues))
				{
					fileIssues = new List<CodeIssue>(CodeRush.Issues.GetCachedCodeIssues(fileNode));
					codeIssuesCache.Add(fileNode, fileIssues);
				}
				for (int i = fileIssues.Count - 1; i >= 0; i--)
				{
					CodeIssue issue = fileIssues[i];
					if (string.Compare(issue.Provider.ProviderName, providerName, true) != 0)
						continue;

					if (suppresionScope != null && !services.IsSuppressed(issue.Provider, suppresionScope))
						continue;
					
					fileIssues.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Every entry is synced; the flag only decides whether one UI invalidation is queued for
		/// the whole batch rather than one per file.
		/// </summary>
		private void SetIssuesBackToFiles(Dictionary<SourceFile, List<CodeIssue>> codeIssuesCache)
		{
			bool anyFileOpened = false;
			foreach (KeyValuePair<SourceFile, List<CodeIssue>> pair in codeIssuesCache)
			{
				SourceFile fileNode = pair.Key;
				List<CodeIssue> fileIssues = pair.Value;
				if (!SyncFileIssues(fileNode, fileIssues))
					continue;

				anyFileOpened = true;
			}
			if (anyFileOpened)
			{
				InvalidateCodeIssuesUI();
			}
		}

		private void InvalidateCodeIssuesUI()
		{
			IssueServices issueServices = CodeRush.Issues;
			if (issueServices == null)
				return;
			// The UI refresh is queued through SynchronizationManager rather than run inline, and
			// it uses the services reference captured above.
			SynchronizationManager.BeginInvoke(
				new EventHandler(delegate(object sender, EventArgs args) { issueServices.InvalidateUI(); }), null, EventArgs.Empty);
		}

		/// <summary>
		/// Snapshots the current cached issues (treating null as empty) before CacheCodeIssues
		/// replaces them, so the event carries the before and after lists. The event is raised for
		/// every file, but true is returned only when the file has a Document and is opened.
		/// </summary>
		private bool SyncFileIssues(SourceFile fileNode, IEnumerable<CodeIssue> fileIssues)
		{
			IssueServices services = CodeRush.Issues;
			if (services == null)
				return false;

			bool wasOpened = false;
			IEnumerable<CodeIssue> currentIssues = services.IssuesCache.GetCachedCodeIssues(fileNode);
			if (currentIssues == null)
				currentIssues = new CodeIssue[] {};
			List<CodeIssue> previousIssues = new List<CodeIssue>(currentIssues);

			List<CodeIssue> issuesList = new List<CodeIssue>(fileIssues);

			services.IssuesCache.CacheCodeIssues(fileNode, issuesList);
			if (fileNode.Document != null && fileNode.IsOpened)
				wasOpened = true;
			
			CodeIssuesCheckedEventArgs args = new CodeIssuesCheckedEventArgs(new ChangeDescriptorItem(null, fileNode), previousIssues, issuesList);
			EventNexus.OnFileChecked(this, args);
			return wasOpened;
		}


		public void Process(CodeIssueSuppressionChanges changes)
		{
			if (changes == null)
				return;

			SolutionElement solution = CodeRush.Source.ActiveSolution;
			Dictionary<SourceFile, List<CodeIssue>> codeIssuesCache = new Dictionary<SourceFile, List<CodeIssue>>();

			RemoveDisabledScopesCodeIssues(changes, solution, codeIssuesCache);
			RemoveDisabledProvidersCodeIssues(changes, solution, codeIssuesCache);
			RemoveDisabledLanguagesCodeIssues(changes, solution, codeIssuesCache);
			
			ChangeCodeIssuesType(changes, solution, codeIssuesCache);

			SetIssuesBackToFiles(codeIssuesCache);
		}
	}
}
