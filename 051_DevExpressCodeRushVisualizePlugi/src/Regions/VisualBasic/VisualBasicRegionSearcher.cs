/*
 * Locates Visual Basic #Region/#End Region directive pairs that touch the requested text spans and
 * describes each as a RegionInfo with its name, name span, directive spans and zero-based start
 * and end lines. The syntax root is fetched by blocking on the async call, and a missing document
 * yields EmptyResult. Each span is scanned separately, and a set of seen directives keeps one
 * entry per region.
 */
using DevExpress.CodeAnalysis.Regions;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace DevExpress.CodeRush.VisualizePlugins.Regions.VisualBasic {
  [Export(typeof(RegionSearcher))]
  sealed class VisualBasicRegionSearcher : RegionSearcher {
    public override string Language {
      get { return LanguageNames.VisualBasic; }
    }

    public override IReadOnlyList<RegionInfo> GetInfos(ITextDocument textDocument, IReadOnlyList<TextSpan> spans) {
      SyntaxNode syntaxRoot = textDocument?.GetCodeAnalysisDocument()?.GetSyntaxRootAsync().ConfigureAwait(false).GetAwaiter().GetResult();
      if (syntaxRoot == null)
        return EmptyResult;

      int count = spans.Count;
      var hashSet = new HashSet<SyntaxNode>();
      List<RegionInfo> infos = new List<RegionInfo>();
      for (int j = 0; j < count; j++)
        foreach (var syntaxNode in syntaxRoot.DescendantNodesAndSelf(spans[j], null, true).Where(n => IsRegion(n))) {
          var directives = ((DirectiveTriviaSyntax)syntaxNode).GetRelatedDirectives();
          if ((directives == null) || (directives.Count != 2))
            continue;
          RegionDirectiveTriviaSyntax start = directives[0] as RegionDirectiveTriviaSyntax;
          DirectiveTriviaSyntax end = directives[1];
          if ((start == null) || (end == null))
            continue;
          // A region reached through both its #Region and #End Region node, or through two spans,
          // adds a duplicate directive here and is skipped.
          if (!hashSet.Add(start))
            continue;
          if (!hashSet.Add(end))
            continue;

          SyntaxToken name = start.Name;
          if (name.IsMissing)
            continue;

          string text = name.ValueText;
          if (string.IsNullOrEmpty(text))
            continue;

          SourceText sourceText = syntaxRoot.SyntaxTree.GetText();
          int startLine = sourceText.Lines.GetLinePosition(start.Span.Start).Line;
          int endLine = sourceText.Lines.GetLinePosition(end.Span.Start).Line;

          // ValueText drops the quotes of the string-literal name, so +1 skips the opening quote:
          // for #Region "Fields" the span covers just the six letters.
          infos.Add(new RegionInfo(text, new TextSpan(name.Span.Start + 1, text.Length), start.Span, startLine, end.Span, endLine));
        }
      return infos.AsReadOnly();
    }

    bool IsRegion(SyntaxNode node) {
      SyntaxKind kind = node.Kind();
      return (kind == SyntaxKind.RegionDirectiveTrivia) || (kind == SyntaxKind.EndRegionDirectiveTrivia);
    }
  }
}
