using System;
using DevExpress.CodeRush.TextEditor.Events;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.TextEditor {
	/// <summary>The caret of a view: its buffer position, its line and character, and its bounds in the view.</summary>
	public interface ITextCaret {
		event EventHandler<CaretEventArgs> CaretPositionChanged;
		int CaretPosition { get; }
		LinePosition LinePosition { get; }
		double Left { get; }
		double Top { get; }
		double Right { get; }
		double Bottom { get; }
		void MoveTo(int position);
		void EnsureVisible();
		void Show();
		void Hide();
	}
}
