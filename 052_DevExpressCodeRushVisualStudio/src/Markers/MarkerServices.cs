using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Foundation.Markers;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.VisualStudio.Markers {
	/// <summary>
	/// The markers of the open files, in the order they were dropped. Collecting takes the last one and moves the
	/// caret back to it. As a file's text changes, its markers below the change move with their lines (and along
	/// their line, for a change before them on it), unless an edit suppressed that for its own changes.
	/// </summary>
	[Export(typeof(IMarkerServices)), Export(typeof(IMarkerEngine)), Export(typeof(IStartable))]
	public class MarkerServices : IMarkerServices, IMarkerEngine, IStartable {
		readonly List<IMarker> markers = new List<IMarker>();
		int suppressCount;

		[Import]
		internal ITextDocumentServices TextDocuments { get; set; }

		public int Order => 332;

		public void Start() {
			TextDocuments.TextBufferChanged += TextBufferChanged;
		}
		public void Stop() {
			TextDocuments.TextBufferChanged -= TextBufferChanged;
		}

		public void Drop(IMarker marker) {
			if (marker != null)
				markers.Add(marker);
		}

		public void Collect() {
			if (markers.Count == 0)
				return;
			IMarker marker = markers[markers.Count - 1];
			markers.RemoveAt(markers.Count - 1);
			ITextDocument document = TextDocuments.Open(marker.FilePath);
			ITextView view = document?.GetAllViews().FirstOrDefault();
			if (view == null)
				return;
			ITextBuffer buffer = view.TextBuffer;
			int line = Math.Min(marker.LinePosition.Line, buffer.LineCount - 1);
			int position = Math.Min(buffer.GetLineStartPosition(line) + marker.LinePosition.Character, buffer.GetLineEndPosition(line));
			view.MakeVisiblePosition(position);
			view.Caret.MoveTo(position);
			view.Selection.Clear();
		}

		public void SuppressProcessTextChanging() {
			suppressCount++;
		}
		public void RestoreProcessTextChanging() {
			if (suppressCount > 0)
				suppressCount--;
		}

		void TextBufferChanged(object sender, TextBufferChangedEventArgs e) {
			if (suppressCount > 0 || markers.Count == 0)
				return;
			var buffer = sender as ITextBuffer;
			string filePath = buffer == null ? null : TextDocuments.GetTextDocument(buffer)?.FilePath;
			if (filePath == null)
				return;
			// The changes are in ascending order with the new positions; each shifts the markers after its start.
			foreach (ITextChange change in e.Changes.Reverse()) {
				LinePosition start = buffer.GetLinePositionFromPosition(change.NewSpan.Start);
				int removedLines = CountLines(change.OldText);
				int addedLines = CountLines(change.NewText);
				foreach (IMarker marker in markers.Where(m => string.Equals(m.FilePath, filePath, StringComparison.OrdinalIgnoreCase))) {
					LinePosition place = marker.LinePosition;
					if (place.Line < start.Line || (place.Line == start.Line && place.Character <= start.Character))
						continue;
					int oldEndLine = start.Line + removedLines;
					if (place.Line > oldEndLine)
						marker.LinePosition = new LinePosition(place.Line + addedLines - removedLines, place.Character);
					else if (removedLines == 0 && addedLines == 0)
						marker.LinePosition = new LinePosition(place.Line, Math.Max(start.Character, place.Character + change.NewText.Length - change.OldText.Length));
					else
						// Inside the replaced text: to the change's start.
						marker.LinePosition = start;
				}
			}
		}

		static int CountLines(string text) {
			if (string.IsNullOrEmpty(text))
				return 0;
			int count = 0;
			for (int i = 0; i < text.Length; i++)
				if (text[i] == '\n' || (text[i] == '\r' && (i + 1 == text.Length || text[i + 1] != '\n')))
					count++;
			return count;
		}
	}
}
