namespace DevExpress.CodeRush.Core {

    /// <summary>
    /// There are only two states: the scope was switched on or switched off.
    /// </summary>
    public enum ProviderSuppressionScopeChangeType {
        ScopeEnabled = 0,
        ScopeDisabled = 1,
        // The names the suppression engine (019) sets.
        Enable = ScopeEnabled,
        Suppress = ScopeDisabled,
        // A suppression removed (the scope enabled again), as the code-issue changes processor (019) names it.
        Remove = ScopeEnabled
    }

}
