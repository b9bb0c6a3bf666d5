using System;
using DevExpress.CodeRush.Foundation.Undo;
using DevExpress.CodeRush.Platform.Collections;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.TextEditor {
	/// <summary>
	/// The text of an editor buffer as the engine reads and edits it: positions are offsets from the
	/// buffer start, lines and characters are zero-based, and each edit raises Changing, then Changed.
	/// </summary>
	public interface ITextBuffer {
		event EventHandler<TextBufferChangingEventArgs> Changing;
		event EventHandler<TextBufferChangedEventArgs> Changed;
		int LineCount { get; }
		int Length { get; }
		IPropertyCollection Properties { get; }
		string GetText();
		string GetText(TextSpan textSpan);
		string GetText(int line);
		int GetLineLength(int line);
		int GetLineLengthIncludingLineBreak(int line);
		int GetLineStartPosition(int line);
		int GetLineEndPosition(int line);
		int GetLineTextOffset(int line);
		int GetLineNumberContainingPosition(int position);
		void GetLineAndCharacterFromPosition(int position, out int line, out int character);
		LinePosition GetLinePositionFromPosition(int position);
		int GetPositionFromLineAndCharacter(int line, int virtualCharacter);
		int GetPositionFromLineAndCharacter(int line, int virtualCharacter, out int virtualCharacters);
		void Insert(int position, string text);
		void Delete(int position, int length);
		void DeleteLeft(int position, int length);
		void DeleteRight(int position, int length);
		ITextEdit CreateEdit(object editTag);
		IEditPoint CreateEditPoint(int position, bool useNegativeTracking = false);
		IEditPoint CreateEditPoint(int line, int character, bool useNegativeTracking = false);
		IEditPoint CreateEditPoint(LinePosition linePosition, bool useNegativeTracking = false);
		ITrackingSpan CreateTrackingSpan(TextSpan span, bool useNegativeStartTracking = true);
		bool TryOpenParentUndo(string description, out IParentUndoUnit parentUnit);
		IParentUndoUnit OpenParentUndo(string description);
		bool CloseParentUndo(IParentUndoUnit parentUnit);
		bool AddUndo(IUndoUnit unit);
		void Undo();
		void Redo();
	}
}
