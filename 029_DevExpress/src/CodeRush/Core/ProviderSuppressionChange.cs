/*
 * Describes one provider's suppression change as a subclass of ProviderSuppressionChange, each
 * reporting a fixed ChangeType. The subclasses carry an enable flag, a list of scope changes, a
 * new issue and metric type, or enabled and disabled language sets. ProviderSuppressionScopeChange
 * pairs one scope location with a ProviderSuppressionScopeChangeType.
 */
namespace DevExpress.CodeRush.Core {
	using System;
	using System.Collections.Generic;
	public abstract class ProviderSuppressionChange {
		string _ProviderName;
	public ProviderSuppressionChange(string providerName) {
			_ProviderName = providerName;
		}
		public abstract ProviderSuppressionChangeType ChangeType { get; }
		public string ProviderName { get { return _ProviderName; } }
	}
	public class ProviderSuppressionEnableChange : ProviderSuppressionChange {
	public ProviderSuppressionEnableChange(string providerName) : base(providerName) { }
		public override ProviderSuppressionChangeType ChangeType { get { return ProviderSuppressionChangeType.EnableChanged; } }
		public bool Enabled { get; set; }
	}
	public class ProviderSuppressionScopeChangesChange : ProviderSuppressionChange {
		List<ProviderSuppressionScopeChange> _ScopeChanges;
	/// <summary>
	/// The constructor copies scopeChanges into its own list, so later edits to the source don't
	/// reach it; null leaves the field unset, and ScopeChanges then yields nothing.
	/// </summary>
	public ProviderSuppressionScopeChangesChange(string providerName, IEnumerable<ProviderSuppressionScopeChange> scopeChanges) : base(providerName) {
			if (scopeChanges != null)
				_ScopeChanges = new List<ProviderSuppressionScopeChange>(scopeChanges);
		}
		public override ProviderSuppressionChangeType ChangeType { get { return ProviderSuppressionChangeType.ScopeChanges; } }
		/// <summary>
		/// Yielding item by item hands out no reference to the private list, so callers cannot edit
		/// it through this property.
		/// </summary>
		public IEnumerable<ProviderSuppressionScopeChange> ScopeChanges { 
			get { 
				if(_ScopeChanges != null) {
					foreach (ProviderSuppressionScopeChange scopeChange in _ScopeChanges) {
						yield return scopeChange;
					}
				}
			} 
		}
	}
	public class ProviderSuppressionIssueTypeChange : ProviderSuppressionChange {
	public ProviderSuppressionIssueTypeChange(string providerName) : base(providerName) { }
		public override ProviderSuppressionChangeType ChangeType { get { return ProviderSuppressionChangeType.CodeIssueTypeChanged; } }
		public CodeIssueType IssueType { get; set; }
		public MetricType MetricType { get; set; }
	}
	public class ProviderSuppressionLanguageSetChange : ProviderSuppressionChange {
	public ProviderSuppressionLanguageSetChange(string providerName) : base(providerName) { }
		public override ProviderSuppressionChangeType ChangeType { get { return ProviderSuppressionChangeType.LanguageSetChanged; } }
		public string[] EnabledLanguages { get; set; }
		public string[] DisabledLanguages { get; set; }
		public bool HasDisabledLanguages { get { return DisabledLanguages != null && DisabledLanguages.Length != 0; } }
		public bool HasEnabledLanguages { get { return EnabledLanguages != null && EnabledLanguages.Length != 0; } }
		/// <summary>
		/// Matches languageID against DisabledLanguages ignoring case. A null or empty ID, or no
		/// disabled languages, gives false, and EnabledLanguages is never consulted, so an ID
		/// listed in both still counts as disabled.
		/// </summary>
		public bool IsDisabled(string languageID) {
			if (String.IsNullOrEmpty(languageID) || !HasDisabledLanguages)
				return false;
			for(int i = 0; i < DisabledLanguages.Length; i++) {
				if (String.Compare(DisabledLanguages[i], languageID, true) == 0)
					return true;
			}
			return false;
		}
	}
	public class ProviderSuppressionScopeChange {
		public string ScopeLocation { get; set; }
		public ProviderSuppressionScopeChangeType ChangeType { get; set; }
	}
}
