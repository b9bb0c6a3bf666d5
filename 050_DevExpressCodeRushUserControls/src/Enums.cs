using DevExpress.CodeRush.Common;
using System;

namespace DevExpress.CodeRush.UserControls {
    public enum TextChangeEffect
    {
        None,
        Dissolve,
        // The new text slides in from the top (the Code Issues window's code view, 019).
        SlideFromTop,
        // The code view's own effect, None (the References window, 019, sets it).
        Default = None
    }
    public enum TextLayer
    {
        None,
        Background,
        Foreground
    }
    public enum AnimationSpeed
    {
        Slow,
        Fast
    }
    /// <summary>
    /// Returned by EmphasisCallback to decide how a piece of code is emphasised.
    /// </summary>
    public enum CodeEmphasis 
    { 
        IncreaseEmphasis,
        DecreaseEmphasis,
        Normal,
        /// <summary>The text keeps its colours and is drawn in the bold font.</summary>
        Bold,
        /// <summary>No emphasis, as the References window (019) names it: Normal.</summary>
        None = Normal,
        /// <summary>A found reference, as the References window (019) names its emphasis: IncreaseEmphasis.</summary>
        SearchResult = IncreaseEmphasis
    }
    public delegate CodeEmphasis EmphasisCallback(EmphasisCallbackArgs args);
    /// <summary>
    /// Powers of two so options can be combined; All must be updated when an option is added.
    /// </summary>
    [Flags]
    public enum DisplayOptions
    {
        None = 0,
        ShowProjectNodes = 1,
        ShowNamespaceNodes = 2,
        ShowFileNodes = 4,
        ShowClassNodes = 8,
        ShowMemberNodes = 16,
        ShowIssueTypes = 32,
        // The Code Issues window's (019) groupings by issue category and by provider.
        DisplayCategories = 64,
        DisplayProviders = 128,
        All = ShowProjectNodes | ShowNamespaceNodes | ShowFileNodes | ShowClassNodes | ShowMemberNodes | ShowIssueTypes | DisplayCategories | DisplayProviders,
        // The names the Code Issues window gives the node levels.
        Projects = ShowProjectNodes,
        Namespaces = ShowNamespaceNodes,
        Files = ShowFileNodes,
        Classes = ShowClassNodes,
        Members = ShowMemberNodes,
        IssueType = ShowIssueTypes
    }
    public enum ScopeOptions
    {
        Solution,
        Project,
        File,
        /// <summary>No scope: nothing is filtered out.</summary>
        None,
        /// <summary>The same as Project: the active project's files.</summary>
        ProjectFiles = Project,
        /// <summary>The same as File: the active file.</summary>
        CurrentFile = File
    }
    public enum EmphasisStyle
    {
        None,
        UseContrast,
        Highlight
    }
    public enum LineEmphasis
    {
      Normal,
      Mixed,
      LowContrast,
      /// <summary>The same as Mixed: emphasised from the start position to the finish.</summary>
      StartToFinish = Mixed
    }
}
