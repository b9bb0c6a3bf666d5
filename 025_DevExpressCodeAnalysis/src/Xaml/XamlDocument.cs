using System.Xml;
using System.Xml.Linq;
using DevExpress.CodeAnalysis.Xaml.Markup;

namespace DevExpress.CodeAnalysis.Xaml {
	/// <summary>
	/// A XAML file of a project, read from its text as XML (with line information); a text that is no well-formed XML
	/// leaves Document null and keeps the reader's error.
	/// </summary>
	public class XamlDocument {
		public XamlDocument(string filePath, string projectName, string text) {
			FilePath = filePath;
			ProjectName = projectName;
			Text = text;
			try {
				Document = XDocument.Parse(text, LoadOptions.SetLineInfo | LoadOptions.PreserveWhitespace);
			}
			catch (XmlException e) {
				ParseError = e;
			}
		}

		public string FilePath { get; }
		public string ProjectName { get; }
		public string Text { get; }
		public XDocument Document { get; }
		public XmlException ParseError { get; }

		MarkupElement objectModel;
		/// <summary>The document's elements as a tree with their spans in the text: its root element, null when it isn't XML.</summary>
		public MarkupElement ObjectModel => objectModel ?? (objectModel = MarkupElement.Create(Text, Document));
		/// <summary>The root of the document's tree (its root element).</summary>
		public MarkupElement GetSyntaxRoot() => ObjectModel;
	}
}
