/*
 * Exposes a position, a document path, a project name and a Roslyn workspace. The semantic model
 * is available as a property or fetched with a cancellation token.
 */
using System.Threading;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeRush.Intellisense {
    public interface IWorkspaceState {
        int Position { get; }
        SemanticModel SemanticModel { get; }
        string DocumentFilePath { get; }
        string ProjectName { get; }
        Workspace Workspace { get; }
        SemanticModel GetSemanticModel(CancellationToken token);
    }
}
