/*
 * Snapshot of a text span from a Roslyn document, taken once at construction together with the
 * document's semantic model, syntax tree and workspace. Text holds the span's characters and
 * SpanOffset holds its start, so index i in Text is document position SpanOffset + i. Text stays
 * null if no source text is obtained, and Workspace is null when the document has no project or
 * solution.
 */
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.UI.CodeView;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Text;
using System.ComponentModel.Composition;

namespace DevExpress.CodeRush.VisualizePlugins.ParameterSelector {

    class ParamSyntaxData : ISyntaxData {
        public ParamSyntaxData(SemanticModel model, Document document, TextSpan span) {
            SemanticModel = model;
            Document = document;
            SpanOffset = span.Start;
            var source = document.GetTextSync();
            if (source != null) {
                var s = source.GetSubText(span);
                Text = s.ToString();
            }
            Tree = Document.GetSyntaxTreeSync();
            Workspace = Document.Project?.Solution?.Workspace;
        }

        public Document Document { get; }
        public SemanticModel SemanticModel { get; }
        public SyntaxTree Tree { get; }
        public Workspace Workspace { get; }
        public int SpanOffset { get; }
        public string Text { get; }

        public override string ToString() {
            return Text;
        }
    }

}
