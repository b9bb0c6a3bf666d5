using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeAnalysis.TargetPicker {
	/// <summary>The applier a target picker hands the accepted location to: writes the picked change of <see cref="Info"/> there.</summary>
	public interface ITargetPickerSolutionChangeManager : ITargetPickerApplier {
		/// <summary>The info the picker was started with (its document, target node and change).</summary>
		TargetPickerInfo Info { get; set; }
	}

	/// <summary>Writes a language's code for the new nodes of a change (indented, one line each line of the code).</summary>
	public abstract class TargetPickerChangeCreator {
		protected abstract string Language { get; }
		/// <summary>The nodes' code, each line indented by <paramref name="indentation"/>; null when a node is of another language.</summary>
		public string CreateCode(IEnumerable<SyntaxNode> nodes, string indentation, string newLine) {
			var lines = new List<string>();
			foreach (SyntaxNode node in nodes) {
				if (node.Language != Language)
					return null;
				string code = node.NormalizeWhitespace(elasticTrivia: true).ToFullString().Trim();
				lines.AddRange(code.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None).Select(line => line.Length == 0 ? line : indentation + line));
			}
			return string.Join(newLine, lines);
		}
	}

	/// <summary>
	/// Inserts the change's new nodes at the picked position, on lines of their own indented like the line there (an empty
	/// line after where the position asks for one); a replacement also removes the target node's lines.
	/// </summary>
	public class TargetPickerSolutionChangeManager : ITargetPickerSolutionChangeManager {
		readonly TargetPickerChangeCreator creator;
		public TargetPickerSolutionChangeManager(TargetPickerChangeCreator creator) {
			this.creator = creator;
		}
		public TargetPickerInfo Info { get; set; }

		public Solution ApplyChanges(TargetPickerLocation location, Solution solution) {
			if (location?.InsertionInfo == null || solution == null || Info?.TargetDocument == null)
				return null;
			object change = (Info.Info as TargetPickerChangeInfo)?.Info;
			IEnumerable<SyntaxNode> newNodes = (change as InsertionBeforeInfo)?.NewNodes;
			var replacement = change as ReplacementInfo;
			if (replacement != null && replacement.NewNode != null)
				newNodes = new[] { replacement.NewNode };
			if (newNodes == null || !newNodes.Any())
				return null;
			Document document = solution.GetDocument(Info.TargetDocument.Id);
			if (document == null)
				return null;
			SourceText text = document.GetTextAsync().Result;
			int position = location.InsertionInfo.Position;
			if (position < 0 || position > text.Length)
				return null;
			TextLine line = text.Lines.GetLineFromPosition(position);
			string lineText = line.ToString();
			string indentation = lineText.Substring(0, lineText.Length - lineText.TrimStart().Length);
			string newLine = line.EndIncludingLineBreak > line.End ? text.ToString(TextSpan.FromBounds(line.End, line.EndIncludingLineBreak)) : Environment.NewLine;
			string code = creator.CreateCode(newNodes, indentation, newLine);
			if (code == null)
				return null;
			var changes = new List<TextChange>();
			// At a line's first text the code goes before it on lines of its own; elsewhere (a line end) on the next line.
			bool atLineText = position - line.Start <= indentation.Length;
			string inserted = atLineText
				? code.Substring(Math.Min(position - line.Start, indentation.Length)) + newLine + (location.InsertionInfo.LineBreakAfter ? newLine : string.Empty) + indentation.Substring(0, Math.Min(position - line.Start, indentation.Length))
				: newLine + code;
			if (location.InsertionInfo.LineBreakBefore)
				inserted = newLine + inserted;
			changes.Add(new TextChange(new TextSpan(position, 0), inserted));
			if (replacement != null && Info.TargetNode != null) {
				TextSpan removed = FullLines(text, Info.TargetNode.Span);
				if (removed.Contains(position) && removed.Start != position)
					return null;
				changes.Add(new TextChange(removed, string.Empty));
			}
			return solution.WithDocumentText(document.Id, text.WithChanges(changes.OrderBy(c => c.Span.Start)));
		}

		static TextSpan FullLines(SourceText text, TextSpan span) {
			return TextSpan.FromBounds(text.Lines.GetLineFromPosition(span.Start).Start, text.Lines.GetLineFromPosition(span.End).EndIncludingLineBreak);
		}
	}
}
