using DevExpress.CodeRush.Core;

namespace CR_CodeIssuesWindow
{
    public enum SortOptions
    {
        ByLocation,
        BySeverity
    }
    
    public enum CodeOrientation
    {
        None,
        Landscape,
        Portrait,
        // The code preview hidden, as the window reads it.
        Hidden
    }

    /// <summary>
    /// Sent in IssueCalculationArgs. Only ItemChecked carries a file and an issues list.
    /// </summary>
    public enum IssueCalculationState
    {
        Unloaded,   // Solution was closed, no issues is available
        Loaded,     // Active solution has been loaded or new wide-analysis performed, issues is ready
        ItemChecked // Background live check has performed for one of files
    }
}
