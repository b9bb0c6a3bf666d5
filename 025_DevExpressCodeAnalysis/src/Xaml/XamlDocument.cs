using System.Xml;
using System.Xml.Linq;
using DevExpress.CodeAnalysis.Xaml.Markup;
using Microsoft.CodeAnalysis;
using VB = Microsoft.CodeAnalysis.VisualBasic;
using VBSyntax = Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace DevExpress.CodeAnalysis.Xaml {
	/// <summary>
	/// A XAML file of a project, read from its text as XML (with line information); a text that is no well-formed XML
	/// leaves Document null and keeps the reader's error.
	/// </summary>
	public class XamlDocument {
		public XamlDocument(string filePath, string projectName, string text, Project project) : this(filePath, projectName, text) {
			Project = project;
		}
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
		/// <summary>The project whose types the document's elements name; null when it isn't known.</summary>
		public Project Project { get; }

		/// <summary>The declarations that the document's elements and attributes name, in its project's compilation; null without a project.</summary>
		public async System.Threading.Tasks.Task<DocumentSemanticModel> GetSemanticModelAsync() {
			if (Project == null)
				return null;
			Compilation compilation = await Project.GetCompilationAsync().ConfigureAwait(false);
			return compilation == null ? null : new DocumentSemanticModel(compilation);
		}

		MarkupElement objectModel;
		/// <summary>The document's elements as a tree with their spans in the text: its root element, null when it isn't XML.</summary>
		public MarkupElement ObjectModel => objectModel ?? (objectModel = MarkupElement.Create(Text, Document));
		SyntaxNode syntaxRoot;
		/// <summary>
		/// The document's text read as a Visual Basic XML document (elements, attributes, comments, text: the nodes the
		/// XAML searchers walk by Visual Basic's syntax kinds), with spans in the text; a text without an XML declaration
		/// gets an empty one, so its root element is the document's child as well.
		/// </summary>
		public SyntaxNode GetSyntaxRoot() => syntaxRoot ?? (syntaxRoot = ParseXml(Text ?? string.Empty));

		static SyntaxToken Empty(VB.SyntaxKind kind) => VB.SyntaxFactory.Token(kind, string.Empty);

		static SyntaxNode ParseXml(string text) {
			var expression = VB.SyntaxFactory.ParseExpression(text);
			var root = expression as VBSyntax.XmlNodeSyntax;
			if (root == null || root is VBSyntax.XmlDocumentSyntax)
				return expression;
			var declaration = VB.SyntaxFactory.XmlDeclaration(Empty(VB.SyntaxKind.LessThanQuestionToken),
				Empty(VB.SyntaxKind.XmlKeyword),
				VB.SyntaxFactory.XmlDeclarationOption(VB.SyntaxFactory.XmlNameToken(default(SyntaxTriviaList), string.Empty, VB.SyntaxKind.XmlNameToken, default(SyntaxTriviaList)),
					Empty(VB.SyntaxKind.EqualsToken),
					VB.SyntaxFactory.XmlString(Empty(VB.SyntaxKind.DoubleQuoteToken), default(SyntaxTokenList), Empty(VB.SyntaxKind.DoubleQuoteToken))),
				null, null, Empty(VB.SyntaxKind.QuestionGreaterThanToken));
			return VB.SyntaxFactory.XmlDocument(declaration, default(SyntaxList<VBSyntax.XmlNodeSyntax>), root, default(SyntaxList<VBSyntax.XmlNodeSyntax>));
		}
	}
}
