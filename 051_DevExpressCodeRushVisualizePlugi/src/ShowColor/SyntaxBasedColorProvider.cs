/*
 * Supplies color information for a span of a document by walking its Roslyn syntax nodes and
 * asking a derived class for a color per node. It also writes a chosen color back by replacing the
 * document's syntax root. GetColors loads the root and semantic model, yielding nothing if either
 * is missing. ChangeColor delegates the rewrite to the abstract overload and applies the result to
 * the workspace.
 */
using System.Collections.Generic;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeAnalysis.Workspaces;
namespace DevExpress.CodeRush.VisualizePlugins.ShowColor {
    abstract class SyntaxBasedColorProvider : ColorProvider {
        public SyntaxBasedColorProvider(string containingTypeName, string colorTypeName) : base(containingTypeName, colorTypeName) {
        }
        /// <summary>
        /// As an iterator, none of this runs until the result is first enumerated, and the async
        /// loads then block the enumerating thread.
        /// </summary>
        public override IEnumerable<ColorInfo> GetColors(TextSpan span, ITextDocument textDocument, string projectName) {
            var doc = textDocument?.GetCodeAnalysisDocument();
            if(doc == null)
                yield break;
            var root = doc.GetSyntaxRootAsync().ConfigureAwait(false).GetAwaiter().GetResult();
            if(root == null)
                yield break;
            var semanticModel = doc.GetSemanticModelAsync().ConfigureAwait(false).GetAwaiter().GetResult();
            if(semanticModel == null)
                yield break;
            // Each node overlapping the span yields whatever GetColor returns, so implementations
            // see every node, not only color literals.
            foreach(var node in root.DescendantNodes(span))
                yield return GetColor(semanticModel, node);
        }
        public override void ChangeColor(ITextDocument textDocument, ColorInfo colorInfo, ColorDialogResult newColor) {
            var doc = textDocument?.GetCodeAnalysisDocument();
            if(doc == null)
                return;
            var workspace = doc.Project.Solution.Workspace;
            var newRoot = ChangeColor(doc, colorInfo, newColor);
            // A null root from the overload means there is nothing to change, so the workspace is
            // left untouched.
            if(newRoot == null)
                return;
            // Forks from doc's snapshot, so the apply is refused if the workspace has moved on
            // since the new root was computed.
            var solution = doc.Project.Solution.WithDocumentSyntaxRoot(doc.Id, newRoot);
            workspace.TryApplyChanges(solution);
        }
        /// <summary>
        /// Returns the whole replacement root for doc, or null to skip the change.
        /// </summary>
        public abstract SyntaxNode ChangeColor(Document doc, ColorInfo colorInfo, ColorDialogResult newColor);
        public abstract ColorInfo GetColor(SemanticModel semantic, SyntaxNode node);
    }
}
