/*
 * Declares image index values for scope kinds and the contract of an engine that loads, saves and
 * clears a solution's suppressions. The engine turns providers on or off for a ScopeLocation.
 * Enable, Suppress and ToggleSuppression each come with and without a provider. IsSuppressed can
 * be asked by scope location, by element or by suppression scope, and GetSuppressionScope maps an
 * element to the last of these.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StaticAnalysisTools;

namespace CR_CodeIssueUI
{
    /// <summary>
    /// Several members share a value: Folder and FolderClosed are both 47, so they compare equal
    /// and converting 47 back to a name cannot tell them apart.
    /// </summary>
    public enum ScopeImageIndex
    {
        Solution = 85,
        Project = 320,
        CSharpProject = 54,
        BasicProject = 55,
        Folder = 47,
        FolderClosed = 47,
        FolderOpened = 48,
        File = 260,
        CSharpFile = 279,
        BasicFile = 280,
        Node = 228,
        NodeIgnored = 166,
        NodeSuppressed = 167
    }

    public interface IProviderSuppressionEngine
    {
        void LoadSuppressions(SolutionElement solution);
        void SaveSuppressions(SolutionElement solution);
        void ClearSuppressions();

        void Enable(ProviderBase provider, ScopeLocation scope);
        void Suppress(ProviderBase provider, ScopeLocation scope);
        void ToggleSuppression(ProviderBase provider, ScopeLocation scope);
        void Enable(ScopeLocation scope);
        void Suppress(ScopeLocation scope);
        void ToggleSuppression(ScopeLocation scope);

        bool IsSuppressed(ProviderBase provider, ScopeLocation scope);
        bool IsSuppressed(CodeIssueProvider provider, IElement element);
        bool IsSuppressed(CodeIssueProvider provider, ISuppressionScope scope);
        ISuppressionScope GetSuppressionScope(IElement element);

        ProviderSuppression ScopeSuppressions { get; }
        ProviderSuppressionList Suppressions { get; }
    }

}
