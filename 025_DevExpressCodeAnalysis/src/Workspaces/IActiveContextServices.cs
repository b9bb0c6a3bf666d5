using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using TextEditor = DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeAnalysis.Workspaces {
	/// <summary>
	/// Where the user works in the IDE (implemented by the IDE integration, 052): the active document, view, buffer,
	/// project and language, the selection, and the syntax at the caret.
	/// </summary>
	public interface IActiveContextServices {
		Project GetActiveProject();
		TextEditor.ITextDocument GetActiveTextDocument();
		TextEditor.ITextDocument GetTextDocument(string filePath);
		IEnumerable<TextEditor.ITextDocument> GetAllOpenedDocuments();
		TextEditor.ITextView GetActiveTextView();
		TextEditor.ITextBuffer GetActiveTextBuffer();
		Document GetActiveDocument();
		/// <summary>The Roslyn language of the active document (C# or Visual Basic), or null.</summary>
		string GetActiveRoslynLanguage();
		/// <summary>The language of the active document, Roslyn's or another (XAML, HTML, ...).</summary>
		string GetActiveDocumentLanguage();
		string GetActiveDocumentLanguage(TextEditor.ITextBuffer textBuffer);
		TextSpan GetSelectionSpan();
		Task<SourceText> GetActiveSourceText(CancellationToken cancellationToken);
		Task<SyntaxNode> GetActiveNode(CancellationToken cancellationToken = default(CancellationToken));
		Task<SyntaxNode> GetActiveNode(CancellationToken cancellationToken, bool getInnermostNode);
		Task<SyntaxNode> GetActiveNode(TextEditor.ITextDocument textDocument, CancellationToken cancellationToken);
		Task<SyntaxNode> GetActiveNode(TextEditor.ITextDocument textDocument, CancellationToken cancellationToken, bool getInnermostNode);
		Task<SyntaxNode> GetActiveNode(TextEditor.ITextDocument textDocument, TextEditor.ITextView textView, CancellationToken cancellationToken);
		Task<SyntaxNode> GetActiveNode(TextEditor.ITextDocument textDocument, TextEditor.ITextView textView, CancellationToken cancellationToken, bool getInnermostNode);
		Task<SyntaxToken?> GetActiveToken(CancellationToken cancellationToken);
		bool ActiveIsBuiltInType();
		bool ActiveIsDeclaredIdentifier(bool canBeInAssembly);
		bool ActiveIsPrimitive();
		void GetCaretSurroundingText(out string leftText, out string rightText);
	}
}
