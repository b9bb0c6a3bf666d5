using System.Linq;
using DevExpress.CodeAnalysis.Xaml.Markup;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeAnalysis.Navigation {
	/// <summary>A place in a XAML file of a project: its span in the file's text.</summary>
	public class XamlLocationInfo : LocationInfoBase, ISourceLocationInfo {
		public TextSpan Span { get; private set; }
		/// <summary>The file's document in the project when the project holds it as one, else null.</summary>
		public DocumentId DocumentId { get; private set; }

		static XamlLocationInfo Create(SourceText text, Project project, TextSpan span, string fileName) {
			if (text == null || string.IsNullOrEmpty(fileName))
				return null;
			var info = new XamlLocationInfo { Span = span, FilePath = fileName, ProjectName = project?.Name };
			info.DocumentId = project?.Solution.GetDocumentIdsWithFilePath(fileName).FirstOrDefault(id => id.ProjectId == project.Id);
			info.SetLine(text, span);
			return info;
		}
		/// <summary>The place at the span of the tree that holds the file's text; null without a tree.</summary>
		public static XamlLocationInfo CreateFromLocation(SyntaxNode syntaxNode, Project project, TextSpan span, string fileName) {
			return Create(syntaxNode?.SyntaxTree?.GetText(), project, span, fileName);
		}
		/// <summary>The place at the span of the XAML document whose root element is given; null without one.</summary>
		public static XamlLocationInfo CreateFromLocation(MarkupElement root, Project project, TextSpan span, string fileName) {
			return Create(root == null ? null : SourceText.From(root.DocumentText), project, span, fileName);
		}
	}
}
