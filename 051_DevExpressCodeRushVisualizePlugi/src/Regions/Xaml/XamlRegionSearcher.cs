/*
 * Finds XAML comments whose text starts with "#region" or "#endregion", pairs them in document
 * order with a stack so nested regions close innermost first, and returns a RegionInfo for each
 * named pair whose start or end comment intersects a requested span. The whole document is scanned
 * regardless of spans, since pairing needs every marker in order. End markers with no open start
 * are ignored, and starts never closed produce nothing.
 */
using DevExpress.CodeAnalysis.Regions;
using DevExpress.CodeAnalysis.Xaml;
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace DevExpress.CodeRush.VisualizePlugins.Regions.Xaml {
  [Export(typeof(RegionSearcher))]
  sealed class XamlRegionSearcher : RegionSearcher {
    const string Endregion = "#endregion";
    const string Region = "#region";

    [Import]
    IXamlLanguageServices XamlService;

    bool IsEndRegion(string text) {
      return text.StartsWith(Endregion);
    }

    bool IsStartRegion(string text) {
      return text.StartsWith(Region);
    }

    bool IsRegion(SyntaxNode node) {
      if (node.Kind() != SyntaxKind.XmlComment)
        return false;

      string text = ((XmlCommentSyntax)node).TextTokens.ToFullString();
      return (!string.IsNullOrEmpty(text)) && (IsEndRegion(text) || IsStartRegion(text));
    }
    /// <summary>
    /// Strips the "#region" prefix and surrounding whitespace and offsets the span past both: for
    /// "#region  Header  " the remainder is "  Header  ", start = 10 - 8 + 7 = 9, giving "Header"
    /// at 9 characters after the tokens' start.
    /// </summary>
    string ExtractName(SyntaxTokenList tokens, out TextSpan nameSpan) {
      string name = tokens.ToFullString().Remove(0, Region.Length);
      string trimmedStart = name.TrimStart();
      int start = name.Length - trimmedStart.Length + Region.Length;
      name = trimmedStart.TrimEnd();
      nameSpan = new TextSpan(tokens.Span.Start + start, name.Length);
      return name;
    }

    public override IReadOnlyList<RegionInfo> GetInfos(ITextDocument textDocument, IReadOnlyList<TextSpan> spans) {
      SyntaxNode syntaxRoot = XamlService?.GetXamlDocument(textDocument.FilePath, textDocument.GetProject()?.Name)?.GetSyntaxRoot();
      if (syntaxRoot == null)
        return EmptyResult;
      Stack<XmlCommentSyntax> ss = new Stack<XmlCommentSyntax>();
      List<RegionInfo> infos = new List<RegionInfo>();
      var regionNodes = syntaxRoot.DescendantNodesAndSelf(null, true).Where(n => IsRegion(n));
      foreach (XmlCommentSyntax comment in regionNodes) {
        string text = comment.TextTokens.ToFullString();
        if (IsStartRegion(text))
          ss.Push(comment);
        else if (ss.Count > 0) {
          XmlCommentSyntax start = ss.Pop();
          TextSpan nameSpan;
          string name = ExtractName(start.TextTokens, out nameSpan);
          // The popped start is consumed even when unnamed, so a bare "#region" still closes
          // against its own end marker.
          if (string.IsNullOrWhiteSpace(name))
            continue;
          TextSpan startSpan = start.Span;
          TextSpan endSpan = comment.Span;
          // The break keeps one entry per region even when several spans intersect it.
          for (int i = 0; i < spans.Count; i++) {
            TextSpan span = spans[i];
            if (startSpan.IntersectsWith(span) || endSpan.IntersectsWith(span)) {
              SourceText sourceText = syntaxRoot.SyntaxTree.GetText();
              infos.Add(new RegionInfo(name, nameSpan, startSpan, sourceText.Lines.GetLinePosition(startSpan.Start).Line, endSpan, sourceText.Lines.GetLinePosition(endSpan.Start).Line));
              break;
            }
          }
        }
      }
      return infos.AsReadOnly();
    }

    public override string Language {
      get { return "XAML"; }
    }
  }
}
