namespace DevExpress.CodeRush.Core {
    /// <summary>
    /// Values are numbered explicitly from 0 to 3, so add new members at the next free number.
    /// </summary>
    public enum ProviderSuppressionChangeType {
        EnableChanged = 0,
        ScopeChanges = 1,
        CodeIssueTypeChanged = 2,
        LanguageSetChanged = 3,
        // The name the code-issue changes processor (019) gives scope changes.
        SuppressionScope = ScopeChanges
    }
}
