/*
 * Answers questions about a batch of suppression changes by filtering its two lists into new
 * lists. Top-level scope changes are sorted by their ScopeEnabled or ScopeDisabled kind. Provider
 * changes are sorted by concrete type: an enable change counts by its Enabled flag, a
 * scope-changes change counts if any nested scope is enabled (or disabled), and a language-set
 * change counts if it names enabled (or disabled) languages. The public Has* methods test whether
 * a filter returns anything, and the Get* methods return the filtered list itself. Nothing is
 * cached, so each call rereads the current lists.
 */
namespace DevExpress.CodeRush.Core {
	using System.Collections.Generic;
	using System.Runtime.Serialization.Formatters.Binary;

	using DevExpress.CodeRush.Diagnostics.General;
	using DevExpress.CodeRush.StructuralParser;
	using DevExpress.CodeRush.Interop;

	public partial class CodeIssueSuppressionChanges {
		/// <summary>
		/// A null batch gives an empty list; otherwise the overload below is used on the batch's
		/// top-level ScopeChanges, not on the scopes nested inside provider changes.
		/// </summary>
		List<ProviderSuppressionScopeChange> GetEnabledScopesList(CodeIssueSuppressionChanges changes) {
			List<ProviderSuppressionScopeChange> result = new List<ProviderSuppressionScopeChange>();
			if (changes == null)
				return result;
			return GetEnabledScopesList(changes.ScopeChanges);
		}
		List<ProviderSuppressionScopeChange> GetEnabledScopesList(IEnumerable<ProviderSuppressionScopeChange> scopeChanges) {
			List<ProviderSuppressionScopeChange> result = new List<ProviderSuppressionScopeChange>();
			if (scopeChanges == null)
				return result;
			// A null scopeChanges gives an empty list, but a null element inside it throws when
			// its ChangeType is read.
			foreach (ProviderSuppressionScopeChange scopeChange in scopeChanges) {
				if (scopeChange.ChangeType == ProviderSuppressionScopeChangeType.ScopeEnabled)
					result.Add(scopeChange);
			}
			return result;
		}
		/// <summary>
		/// Each provider change is tested against its concrete type, and a change that matches no
		/// branch is dropped.
		/// </summary>
		List<ProviderSuppressionChange> GetEnabledProvidersList(CodeIssueSuppressionChanges changes) {
			List<ProviderSuppressionChange> result = new List<ProviderSuppressionChange>();
			if (changes == null)
				return result;
			if (changes.SuppressionChanges == null || changes.SuppressionChanges.Count == 0)
				return result;
			foreach (ProviderSuppressionChange suppressionChange in changes.SuppressionChanges) {
				// An enable change with Enabled false is not added here; it falls through to the
				// two casts below, which fail for it, so it is dropped.
				ProviderSuppressionEnableChange enableChange = suppressionChange as ProviderSuppressionEnableChange;
				if (enableChange != null) {
					if (enableChange.Enabled) {
						result.Add(enableChange);
						continue;
					}
				}
				// A scope-changes change qualifies when at least one nested scope is ScopeEnabled;
				// for example nested kinds {ScopeDisabled, ScopeEnabled} qualify here and also in
				// the disabled list.
				ProviderSuppressionScopeChangesChange scopeChangesChange = suppressionChange as ProviderSuppressionScopeChangesChange;
				if (scopeChangesChange != null) {
					var enableScopeChanges = GetEnabledScopesList(scopeChangesChange.ScopeChanges);
					if (enableScopeChanges != null && enableScopeChanges.Count > 0) {
						result.Add(suppressionChange);
						continue;
					}
				}
				// A language-set change qualifies when EnabledLanguages is non-null and non-empty,
				// whatever DisabledLanguages holds. Issue-type changes match none of the three
				// casts and never appear in this list, and null elements are skipped because every
				// cast of null yields null.
				ProviderSuppressionLanguageSetChange languageSetChange = suppressionChange as ProviderSuppressionLanguageSetChange;
				if (languageSetChange != null) {
					if (languageSetChange.HasEnabledLanguages) {
						result.Add(suppressionChange);
						continue;
					}
				}
			}
			return result;
		}
		List<ProviderSuppressionScopeChange> GetDisabledScopesList(CodeIssueSuppressionChanges changes) {
			List<ProviderSuppressionScopeChange> result = new List<ProviderSuppressionScopeChange>();
			if (changes == null)
				return result;
			return GetDisabledScopesList(changes.ScopeChanges);
		}
		List<ProviderSuppressionScopeChange> GetDisabledScopesList(IEnumerable<ProviderSuppressionScopeChange> scopeChanges) {
			List<ProviderSuppressionScopeChange> result = new List<ProviderSuppressionScopeChange>();
			if (scopeChanges == null)
				return result;
			foreach (ProviderSuppressionScopeChange scopeChange in scopeChanges) {
				if (scopeChange.ChangeType == ProviderSuppressionScopeChangeType.ScopeDisabled)
					result.Add(scopeChange);
			}
			return result;
		}
		/// <summary>
		/// Selects provider changes by ChangeType alone; among the classes shown only
		/// ProviderSuppressionIssueTypeChange reports that kind. A null element here throws when
		/// ChangeType is read.
		/// </summary>
		List<ProviderSuppressionChange> GetTypeChangedProvidersList(CodeIssueSuppressionChanges changes) {
			List<ProviderSuppressionChange> result = new List<ProviderSuppressionChange>();
			if (changes == null)
				return result;
			if (changes.SuppressionChanges == null || changes.SuppressionChanges.Count == 0)
				return result;
			foreach (ProviderSuppressionChange suppressionChange in changes.SuppressionChanges) {
				if (suppressionChange.ChangeType == ProviderSuppressionChangeType.CodeIssueTypeChanged)
					result.Add(suppressionChange);
			}
			return result;
		}
		/// <summary>
		/// Disabled counterpart of GetEnabledProvidersList: an enable change with Enabled false, a
		/// scope-changes change with any ScopeDisabled scope, or a language-set change with
		/// disabled languages.
		/// </summary>
		List<ProviderSuppressionChange> GetDisabledProvidersList(CodeIssueSuppressionChanges changes) {
			List<ProviderSuppressionChange> result = new List<ProviderSuppressionChange>();
			if (changes == null)
				return result;
			if (changes.SuppressionChanges == null || changes.SuppressionChanges.Count == 0)
				return result;
			foreach (ProviderSuppressionChange suppressionChange in changes.SuppressionChanges) {
				ProviderSuppressionEnableChange enableChange = suppressionChange as ProviderSuppressionEnableChange;
				if (enableChange != null) {
					if (!enableChange.Enabled)
						result.Add(suppressionChange);
					// Unlike the enabled filter, an enable change stops here whether or not it was
					// added, skipping the remaining casts.
					continue;
				}
				ProviderSuppressionScopeChangesChange scopeChangesChange = suppressionChange as ProviderSuppressionScopeChangesChange;
				if (scopeChangesChange != null) {
					var disabledScopes = GetDisabledScopesList(scopeChangesChange.ScopeChanges);
					if (disabledScopes != null && disabledScopes.Count > 0) {
						result.Add(suppressionChange);
						continue;
					}
				}
				ProviderSuppressionLanguageSetChange languageSetChange = suppressionChange as ProviderSuppressionLanguageSetChange;
				if (languageSetChange != null) {
					if (languageSetChange.HasDisabledLanguages) {
						result.Add(suppressionChange);
						continue;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// True if a top-level scope or any provider change is enabled; the scope test runs first
		/// and short-circuits the provider scan.
		/// </summary>
		public bool HasEnabledCodeIssues() {
			return HasEnabledScopes() || HasEnabledProviders();
		}
		public bool HasEnabledScopes() {
			List<ProviderSuppressionScopeChange> enabledScopes = GetEnabledScopesList(this);
			return enabledScopes != null && enabledScopes.Count > 0;
		}
		public bool HasEnabledProviders() {
			List<ProviderSuppressionChange> enabledProviders = GetEnabledProvidersList(this);
			return enabledProviders != null && enabledProviders.Count > 0;
		}
		/// <summary>
		/// A single language-set change naming both enabled and disabled languages makes both this
		/// and HasEnabledCodeIssues true.
		/// </summary>
		public bool HasDisabledCodeIssues() {
			return HasDisabledScopes() || HasDisabledProviders();
		}
		public bool HasDisabledScopes() {
			List<ProviderSuppressionScopeChange> disabledScopes = GetDisabledScopesList(this);
			return disabledScopes != null && disabledScopes.Count > 0;
		}
		public bool HasDisabledProviders() {
			List<ProviderSuppressionChange> disabledProviders = GetDisabledProvidersList(this);
			return disabledProviders != null && disabledProviders.Count > 0;
		}
		/// <summary>
		/// True when at least one provider change reports CodeIssueTypeChanged.
		/// </summary>
		public bool HasTypeChangedProviders() {
			List<ProviderSuppressionChange> changedProviders = GetTypeChangedProvidersList(this);
			return changedProviders != null && changedProviders.Count > 0;
		}
		/// <summary>
		/// Each Get* call builds and returns a new list, so the result does not track later edits
		/// to ScopeChanges or SuppressionChanges, and adding to or removing from it leaves this
		/// batch untouched.
		/// </summary>
		public IEnumerable<ProviderSuppressionScopeChange> GetEnabledScopes() {
			return GetEnabledScopesList(this);
		}
		public IEnumerable<ProviderSuppressionChange> GetEnabledProviders() {
			return GetEnabledProvidersList(this);
		}
		public IEnumerable<ProviderSuppressionScopeChange> GetDisabledScopes() {
			return GetDisabledScopesList(this);
		}
		public IEnumerable<ProviderSuppressionChange> GetDisabledProviders() {
			return GetDisabledProvidersList(this);
		}
		public IEnumerable<ProviderSuppressionChange> GetTypeChangedProviders() {
			return GetTypeChangedProvidersList(this);
		}
	}
}
