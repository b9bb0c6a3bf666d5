/*
 * Produces structural-highlighting infos for XAML documents, each labelled "Xaml element". It gets
 * the syntax root from the XAML language services and walks the descendant nodes of each requested
 * span. Element nodes become infos. The ConnectTagsCenters option picks Middle or Bottom style and
 * decides which part of the element the span covers. A missing service or syntax root yields
 * EmptyResult.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using DevExpress.CodeRush.Platform.Options;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.VisualizePlugins.StructuralHighlighting.Options;
using DevExpress.CodeAnalysis.Xaml;
using Microsoft.CodeAnalysis.Text;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace DevExpress.CodeRush.VisualizePlugins.StructuralHighlighting.Xaml {
  [Export(typeof(IStructuralHighlightingSearcher))]
  sealed class XamlStructuralHighlightingSearcher : StructuralHighlightingSearcher {
    [Import]
    IXamlLanguageServices XamlService;
    [Import]
    IOptionsStorageService OptionsService;
    bool GetConnectTagCenters() {
      bool? result = OptionsService?.GetOptions<StructuralHighlightingOptions>("Neutral")?.ConnectTagsCenters;
      // A missing service, missing options or a null flag all count as false.
      return result == true;
    }
    StructuralHighlightingInfo GetInfo(XmlElementSyntax node, bool connectTagCenters) {
      var style = connectTagCenters ? ConnectionStyle.Middle : ConnectionStyle.Bottom;
      // An element without both tags keeps its whole node span and the default multi-line value.
      if(node.StartTag == null || node.EndTag == null) {
        return new StructuralHighlightingInfo(style, node.Span, "Xaml element");
      }
      TextSpan span;
      int sLine = node.SyntaxTree.GetLineSpan(node.StartTag.Span).StartLinePosition.Line;
      int eLine = node.EndTag.SyntaxTree.GetLineSpan(node.EndTag.Span).StartLinePosition.Line;
      bool isMultiLine = sLine != eLine;
      // For single-line elements with centers connected, the span runs from the end of the start
      // tag to the start of the end tag: for <A>x</A> at offset 0 that is 3..4. Otherwise it runs
      // from the start of the start tag to the start of the end tag, 0..4.
      if(connectTagCenters && !isMultiLine) {
        span = TextSpan.FromBounds(node.StartTag.Span.End, node.EndTag.Span.Start);
      }
      else {
        span = TextSpan.FromBounds(node.StartTag.Span.Start, node.EndTag.Span.Start);
      }

      return new StructuralHighlightingInfo(style, span, "Xaml element", isMultiLine);
    }
    public override IReadOnlyList<StructuralHighlightingInfo> GetInfos(ITextDocument textDocument, IReadOnlyList<TextSpan> spans) {
      if(XamlService == null) {
        return EmptyResult;
      }

      var syntaxRoot = XamlService.GetXamlDocument(textDocument.FilePath, textDocument.GetProject()?.Name)?.GetSyntaxRoot();
      if(syntaxRoot == null) {
        return EmptyResult;
      }
      var infos = new List<StructuralHighlightingInfo>();
      bool connectTagCenters = GetConnectTagCenters();
      int xmlElementRawKind = 381;
      // Each span is walked separately, so an element that intersects overlapping spans from
      // several views is reported once per span.
      for(int i = 0; i < spans.Count; i++) {
        foreach(var n in syntaxRoot.DescendantNodes(spans[i])) {
          if(n.RawKind == xmlElementRawKind) {
            var elementNode = (XmlElementSyntax)n;
            var info = GetInfo(elementNode, connectTagCenters);
            infos.Add(info);
          }
        }
      }
      return infos;
    }

    public override string Language => "XAML";
  }
}
