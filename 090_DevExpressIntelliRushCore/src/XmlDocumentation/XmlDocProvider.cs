using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using XmlElement = System.Xml.XmlElement;
using XmlNode = System.Xml.XmlNode;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.IntelliRush.Core.XmlDocumentation {
  /// <summary>
  /// Reads the summary and the documented exceptions of a method from its XML documentation.
  /// </summary>
  public abstract class XmlDocProviderBase {
    protected abstract XmlElement GetDocumentation(IMethodElement methodElement);
    /// <summary>
    /// The summary's text with its white space collapsed; a cref or name reference inside it is
    /// shown by its name.
    /// </summary>
    public IEnumerable<DisplayPart> GetSummary(IMethodElement methodElement) {
      XmlElement doc = GetDocumentation(methodElement);
      XmlNode summary = doc == null ? null : doc.SelectSingleNode("summary");
      if(summary == null)
        return new DisplayPart[0];
      List<DisplayPart> result = new List<DisplayPart>();
      foreach(XmlNode node in summary.ChildNodes) {
        XmlElement element = node as XmlElement;
        string reference = element == null ? null : (element.GetAttribute("cref") ?? string.Empty);
        if(element != null && reference.Length == 0)
          reference = element.GetAttribute("name");
        if(!string.IsNullOrEmpty(reference))
          result.Add(new DisplayPart(StripIdPrefix(reference), PartKind.ClassName));
        else
          result.Add(new DisplayPart(node.InnerText, PartKind.Text));
      }
      string text = Regex.Replace(string.Concat(result.Select(x => x.Text).ToArray()), @"\s+", " ").Trim();
      if(text.Length == 0)
        return new DisplayPart[0];
      return result.Select(x => new DisplayPart(Regex.Replace(x.Text, @"\s+", " "), x.PartKind)).ToList();
    }
    /// <summary>
    /// One list of parts per exception element: the exception's type, then its description.
    /// </summary>
    public IEnumerable<IEnumerable<DisplayPart>> GetExceptions(IMethodElement methodElement) {
      XmlElement doc = GetDocumentation(methodElement);
      List<IEnumerable<DisplayPart>> result = new List<IEnumerable<DisplayPart>>();
      if(doc == null)
        return result;
      foreach(XmlElement exception in doc.SelectNodes("exception")) {
        string cref = exception.GetAttribute("cref");
        if(string.IsNullOrEmpty(cref))
          continue;
        List<DisplayPart> parts = new List<DisplayPart> { new DisplayPart(StripIdPrefix(cref), PartKind.ClassName) };
        string text = Regex.Replace(exception.InnerText, @"\s+", " ").Trim();
        if(text.Length > 0) {
          parts.Add(new DisplayPart(":", PartKind.Punctuation));
          parts.Add(DisplayPart.Space);
          parts.Add(new DisplayPart(text, PartKind.Text));
        }
        result.Add(parts);
      }
      return result;
    }
    /// <summary>
    /// "T:System.IO.IOException" gives "System.IO.IOException".
    /// </summary>
    static string StripIdPrefix(string id) {
      if(id.Length > 2 && id[1] == ':')
        return id.Substring(2);
      return id;
    }
  }
  /// <summary>
  /// The documentation comment written above a method in source code.
  /// </summary>
  public class SourceXmlDocProvider : XmlDocProviderBase {
    protected override XmlElement GetDocumentation(IMethodElement methodElement) {
      CodeElement element = methodElement as CodeElement;
      XmlDocComment comment = element == null ? null : element.DocComment;
      if(comment == null || string.IsNullOrEmpty(comment.Name))
        return null;
      XmlDocument document = new XmlDocument();
      try {
        document.LoadXml("<doc>" + comment.Name + "</doc>");
      } catch(XmlException) {
        return null;
      }
      return document.DocumentElement;
    }
  }
  /// <summary>
  /// Hands out the documentation reader of a method: the source comment's reader for methods of
  /// source files. Methods read from referenced assemblies have none.
  /// </summary>
  public class XmlDocProviderCache {
    readonly SourceXmlDocProvider sourceProvider = new SourceXmlDocProvider();
    public XmlDocProviderBase GetXmlDocProvider(IMethodElement methodElement) {
      if(methodElement == null || methodElement.InReferencedAssembly)
        return null;
      return sourceProvider;
    }
  }
}
