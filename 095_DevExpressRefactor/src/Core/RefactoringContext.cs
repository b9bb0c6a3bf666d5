/*
 * Captures a snapshot of the editor state a refactoring works against: the view, document, caret,
 * selection, active language, the element and a code element. It can be built from explicit
 * arguments, reading caret and selection from the view, or copied from RefactoringEventArgs. It
 * then answers whether the caret or selection lies within an element's name.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor;

namespace DevExpress.Refactor.Core {
	public class RefactoringContext {
		public readonly TextView View;
		public readonly TextDocument Document;
		public readonly TextViewCaret Caret;
		public readonly TextViewSelection Selection;
		public readonly LanguageElement Element;
		public readonly LanguageElement CodeActive;
		public readonly SourcePoint CaretPoint;
		public readonly SourceRange SelectionRange;
		public readonly bool SelectionExists;
		public readonly string ActiveLanguage;
		/// <summary>
		/// View, document and element must be non-null; codeElement is not checked, so CodeActive
		/// may be null.
		/// </summary>
		public RefactoringContext(string language, TextView view, TextDocument document, LanguageElement element, LanguageElement codeElement) {
			if(view == null) {
				throw new System.ArgumentNullException("view");
			}
			if(document == null) {
				throw new System.ArgumentNullException("document");
			}
			if(element == null) {
				throw new System.ArgumentNullException("element");
			}
			this.View = view;
			this.Document = document;
			this.Element = element;
			this.CodeActive = codeElement;
			// Selection range, existence and caret point are read once here, so later caret or
			// selection moves in the view are not reflected.
			this.Selection = view.Selection;
			this.SelectionRange = view.Selection.Range;
			this.SelectionExists = view.Selection.Exists;
			this.Caret = view.Caret;
			this.CaretPoint = view.Caret.SourcePoint;
			this.ActiveLanguage = language;
		}
		/// <summary>
		/// All fields are copied as given by the event args, with no null checks on the individual
		/// members.
		/// </summary>
		public RefactoringContext(RefactoringEventArgs ea) {
			if(ea == null) {
				throw new System.ArgumentNullException("ea");
			}
			this.ActiveLanguage = ea.ActiveLanguage;
			this.View = ea.TextView;
			this.Document = ea.TextDocument;
			this.Element = ea.Element;
			this.CodeActive = ea.CodeActive;
			this.Selection = ea.Selection;
			this.SelectionRange = ea.SelectionRange;
			this.SelectionExists = ea.SelectionExists;
			this.Caret = ea.TextViewCaret;
			this.CaretPoint = ea.Caret;
		}
		/// <summary>
		/// With no selection the caret must lie inside the name range; otherwise the whole
		/// selection must.
		/// </summary>
		public bool ElementNameRangeContainsSelection(LanguageElement element){
			if(element == null){
				return false;
			}
			SourceRange range = element.NameRange;
			if(!SelectionExists) {
				return range.Contains(CaretPoint);
			}
			return range.Contains(SelectionRange);
		}
		/// <summary>
		/// When CodeActive is null this is false, since the helper returns false for a null
		/// element.
		/// </summary>
		public bool CodeElementNameContainsSelection {
			get{ return ElementNameRangeContainsSelection(CodeActive);}
		}
		public bool ElementNameContainsSelection {
			get{ return ElementNameRangeContainsSelection(Element);}
		}

	}
}
