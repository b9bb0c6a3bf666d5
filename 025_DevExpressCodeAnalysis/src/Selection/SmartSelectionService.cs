using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Foundation.Embeddings;
using DevExpress.CodeRush.Foundation.Selection;
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Formatting;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeAnalysis.Selection {
	/// <summary>
	/// The engine's smart-selection service: embeds the lines of the active editor's selection in the named block of
	/// the document's language and lets Roslyn's formatter indent the block and what it holds.
	/// </summary>
	[Export(typeof(ISmartSelectionService))]
	public partial class SmartSelectionService : ISmartSelectionService {
		static readonly Embedding[] CSharpEmbeddings = {
			new Embedding("try/catch", new[] { "try", "{" }, new[] { "}", "catch (System.Exception ex)", "{", "}" }),
			new Embedding("try/finally", new[] { "try", "{" }, new[] { "}", "finally", "{", "}" }),
			new Embedding("try/catch/finally", new[] { "try", "{" }, new[] { "}", "catch (System.Exception ex)", "{", "}", "finally", "{", "}" }),
			new Embedding("region", new[] { "#region Region" }, new[] { "#endregion" }) { BeginGroup = true },
		};
		static readonly Embedding[] BasicEmbeddings = {
			new Embedding("try/catch", new[] { "Try" }, new[] { "Catch ex As System.Exception", "End Try" }),
			new Embedding("try/finally", new[] { "Try" }, new[] { "Finally", "End Try" }),
			new Embedding("try/catch/finally", new[] { "Try" }, new[] { "Catch ex As System.Exception", "Finally", "End Try" }),
			new Embedding("region", new[] { "#Region \"Region\"" }, new[] { "#End Region" }) { BeginGroup = true },
		};

		[Import]
		internal IActiveContextServices ActiveContext { get; set; }

		public bool CanEmbedSelection() {
			return ActiveContext.GetActiveDocument() != null && !ActiveContext.GetSelectionSpan().IsEmpty;
		}

		public IEnumerable<Embedding> GetAvailableEmbeddings() {
			return GetEmbeddings(ActiveContext.GetActiveRoslynLanguage());
		}

		static IEnumerable<Embedding> GetEmbeddings(string language) {
			if (language == LanguageNames.CSharp)
				return CSharpEmbeddings;
			if (language == LanguageNames.VisualBasic)
				return BasicEmbeddings;
			return Enumerable.Empty<Embedding>();
		}

		public Embedding FindAvailableEmbedding(string name) {
			return GetAvailableEmbeddings().FirstOrDefault(embedding => embedding.Name == name);
		}

		/// <summary>The changes go to the active buffer in one edit, at their places in its text before the edit.</summary>
		public bool EmbedSelection(string name) {
			Embedding embedding = FindAvailableEmbedding(name);
			if (embedding == null || !CanEmbedSelection())
				return false;
			Document document = ActiveContext.GetActiveDocument();
			SourceText oldText = document.GetTextAsync().Result;
			SourceText newText = Embed(document, ActiveContext.GetSelectionSpan(), embedding).Result.GetTextAsync().Result;
			ITextBuffer buffer = ActiveContext.GetActiveTextBuffer();
			using (ITextEdit edit = buffer.CreateEdit(embedding)) {
				foreach (TextChange change in newText.GetTextChanges(oldText))
					edit.Replace(change.Span.Start, change.Span.Length, change.NewText);
				edit.Apply();
			}
			return true;
		}

		/// <summary>
		/// The whole lines the selection touches (a selection that ends at a line's start leaves that line out) are
		/// put between the embedding's top and bottom lines, and the block is formatted.
		/// </summary>
		public static async Task<Document> Embed(Document document, TextSpan selection, Embedding embedding) {
			SourceText text = await document.GetTextAsync().ConfigureAwait(false);
			TextLine first = text.Lines.GetLineFromPosition(selection.Start);
			int lastLineNumber = text.Lines.GetLineFromPosition(selection.End).LineNumber;
			if (lastLineNumber > first.LineNumber && text.Lines[lastLineNumber].Start == selection.End)
				lastLineNumber--;
			TextLine last = text.Lines[lastLineNumber];
			string lineText = first.ToString();
			string indent = lineText.Substring(0, lineText.Length - lineText.TrimStart().Length);
			string newLine = last.EndIncludingLineBreak > last.End ? text.ToString(TextSpan.FromBounds(last.End, last.EndIncludingLineBreak)) : "\r\n";

			var block = new StringBuilder();
			foreach (string line in embedding.Top)
				block.Append(indent).Append(line).Append(newLine);
			block.Append(text.ToString(TextSpan.FromBounds(first.Start, last.End))).Append(newLine);
			foreach (string line in embedding.Bottom)
				block.Append(indent).Append(line).Append(newLine);
			string blockText = last.EndIncludingLineBreak > last.End ? block.ToString() : block.ToString(0, block.Length - newLine.Length);

			var blockSpan = new TextSpan(first.Start, blockText.Length);
			Document embedded = document.WithText(text.Replace(TextSpan.FromBounds(first.Start, last.EndIncludingLineBreak), blockText));
			// The lines the formatter breaks end as the document's own lines do.
			var options = document.Project.Solution.Options.WithChangedOption(FormattingOptions.NewLine, document.Project.Language, newLine);
			return await Formatter.FormatAsync(embedded, blockSpan, options).ConfigureAwait(false);
		}
	}
}
