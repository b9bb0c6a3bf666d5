using System;
using System.IO;
using System.Linq;
using DevExpress.CodeRush.Services;
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis;
using Document = Microsoft.CodeAnalysis.Document;

namespace DevExpress.CodeAnalysis.Workspaces {
	/// <summary>The Roslyn side of the engine's editor documents and buffers.</summary>
	public static class TextDocumentExt {
		/// <summary>The Roslyn document an editor document stands for (when it provides one), or null.</summary>
		public static Document GetCodeAnalysisDocument(this ITextDocument textDocument) {
			return (textDocument as ICodeAnalysisDocumentProvider)?.GetDocument();
		}

		/// <summary>
		/// The document's language: its Roslyn document's (C#, Visual Basic), else the one its file's extension names
		/// (XAML, HTML, ...), else null.
		/// </summary>
		public static string GetLanguage(this ITextDocument textDocument) {
			if(textDocument == null)
				return null;
			return textDocument.GetCodeAnalysisDocument()?.Project?.Language ?? DevExpress.CodeRush.Platform.KnownLanguageNames.GetLanguageFromFileNameOrExtension(textDocument.FilePath);
		}

		/// <summary>The path of the file whose editor document holds the buffer (through the editor's document services), or null.</summary>
		public static string GetFilePath(this ITextBuffer textBuffer) {
			if(textBuffer == null)
				return null;
			return ServiceLocator.GetService<ITextDocumentServices>()?.GetTextDocument(textBuffer)?.FilePath;
		}

		/// <summary>The document's active view: the one the IDE marks active, else the focused one, else its first open view.</summary>
		public static ITextView GetActiveTextView(this ITextDocument textDocument) {
			var views = textDocument?.GetAllViews()?.Where(v => v != null && !v.IsClosed).ToList();
			if(views == null || views.Count == 0)
				return null;
			return views.FirstOrDefault(v => v.IsActive) ?? views.FirstOrDefault(v => v.IsFocused) ?? views[0];
		}
	}
}
