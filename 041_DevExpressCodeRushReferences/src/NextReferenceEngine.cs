using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using DevExpress.CodeAnalysis.LinkedIdentifiers;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Foundation.References;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.References {
	/// <summary>
	/// Steps through the references of the symbol at the caret within the active document: the next (or previous)
	/// one after the reference the caret is in, wrapping around at the document's end, is selected and the caret
	/// put at its start. Available when the focused view's symbol has another reference in the document.
	/// The first step makes the references navigation fields (linked identifiers) and keeps where it started, for the
	/// plug-in's commit and cancel of the navigation.
	/// </summary>
	[Export(typeof(INextReferenceEngine))]
	public class NextReferenceEngine : INextReferenceEngine {
		[Import]
		public IActiveContextServices ActiveContext { get; set; }
		[Import]
		public IReferencesServices References { get; set; }
		[Import(AllowDefault = true)]
		public ILinkedIdentifierServices LinkServices { get; set; }
		[Import(AllowDefault = true)]
		internal ILinksSharedContext SharedContext { get; set; }

		/// <summary>Unless the caret is in a navigation field already, links the references as navigation fields and
		/// keeps the caret's place as the navigation's start.</summary>
		void StartNavFields(ITextView view, List<TextSpan> spans) {
			string filePath = ActiveContext.GetActiveTextDocument()?.FilePath;
			if (LinkServices == null || filePath == null)
				return;
			ILinkedIdentifier active = LinkServices.ActiveLink;
			if (active != null && active.IsNavField)
				return;
			if (SharedContext != null && SharedContext.IsEmpty)
				SharedContext.Store(filePath, view.Caret.CaretPosition);
			LinkServices.Link(filePath, spans.Select(s => new KeyValuePair<int, int>(s.Start, s.Length)), true);
		}

		/// <summary>The spans of the references in the active document, in order, with the view; none without a view.</summary>
		List<TextSpan> GetReferenceSpans(out ITextView view) {
			view = ActiveContext?.GetActiveTextView();
			ITextDocument document = ActiveContext?.GetActiveTextDocument();
			if (view == null || document == null || References == null)
				return new List<TextSpan>();
			IEnumerable<Location> locations = References.GetReferencesAtCaret(document, view, true, CancellationToken.None).WaitForResult(CancellationToken.None);
			string filePath = ActiveContext.GetActiveDocument()?.FilePath ?? document.FilePath;
			return (locations ?? Enumerable.Empty<Location>())
				.Where(l => l.IsInSource && string.Equals(l.SourceTree.FilePath, filePath, System.StringComparison.OrdinalIgnoreCase))
				.Select(l => l.SourceSpan).Distinct().OrderBy(s => s.Start).ToList();
		}
		static void Select(ITextView view, TextSpan span) {
			view.Caret.MoveTo(span.Start);
			view.Selection.Select(span.Start, span.End);
			view.Caret.EnsureVisible();
		}
		bool Step(int direction) {
			List<TextSpan> spans = GetReferenceSpans(out ITextView view);
			if (spans.Count < 2)
				return false;
			int caret = view.Caret.CaretPosition;
			int current = spans.FindIndex(s => s.Start <= caret && caret <= s.End);
			int next;
			if (current >= 0)
				next = (current + direction + spans.Count) % spans.Count;
			else if (direction > 0)
				next = System.Math.Max(0, spans.FindIndex(s => s.Start > caret));
			else {
				next = spans.FindLastIndex(s => s.End < caret);
				if (next < 0)
					next = spans.Count - 1;
			}
			StartNavFields(view, spans);
			Select(view, spans[next]);
			return true;
		}
		public bool CanNavigate() {
			ITextView view = ActiveContext?.GetActiveTextView();
			if (view == null || !view.IsFocused)
				return false;
			return GetReferenceSpans(out view).Count > 1;
		}
		/// <summary>Selects the reference the caret is in.</summary>
		public bool HighlightReferences() {
			List<TextSpan> spans = GetReferenceSpans(out ITextView view);
			if (view == null)
				return false;
			int caret = view.Caret.CaretPosition;
			int current = spans.FindIndex(s => s.Start <= caret && caret <= s.End);
			if (current < 0)
				return false;
			Select(view, spans[current]);
			return true;
		}
		public bool TabToNextReference() {
			return Step(1);
		}
		public bool TabToPreviousReference() {
			return Step(-1);
		}
	}
}
