/*
 * Describes one open text buffer: reading lines and ranges, replacing text, formatting, and
 * creating locks, compound actions and edit points tied to it. It also exposes state such as size,
 * line count, modified and read-only flags, and its undo manager. Positions are given as line and
 * offset pairs, as a SourcePoint or as a SourceRange, and each SetText overload returns a
 * SourceRange. Disposing uses the single-argument TextBufferDisposingEventHandler delegate.
 */
using System;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Undo;

namespace DevExpress.ZenmeRix.TextBuffers {
	public interface ITextBuffer {
		ITextBufferLock AddLock();
		int GetLineLength(int line);
		string GetLine(int line);
		string GetText(int startLine, int startOffset, int endLine, int endOffset);
		string GetText(SourcePoint start, SourcePoint end);
		string GetText(SourceRange range);
		SourceRange SetText(int startLine, int startOffset, int endLine, int endOffset, string text);
		SourceRange SetText(SourcePoint start, SourcePoint end, string text);
		SourceRange SetText(SourceRange range, string text);
		SourceRange SetText(string text);
		FormatResult Format(SourceRange range);
		ICompoundAction NewCompoundAction(string description);
		ICompoundAction NewCompoundAction(string description, bool saveSelection);
		ITextEditPoint NewEditPoint(int line, int offset);
		IDocumentInfo GetDocumentInfo();
		int Index { get; }
		string FullName { get; }
		bool HasLanguageService { get; }
		Guid LanguageServiceId { get; }
		bool IsChanging { get; }
		bool IsModified { get; }
		bool IsReadOnly { get; }
		bool IsUserReadOnly { get; }
		int LineCount { get; }
		SourceRange Range { get; }
		int Size { get; }
		string Text { get; }
		bool AllowEditsWhileDebugging { get; }
		int WindowCount { get; }
		ITextBufferUndoManager UndoManager { get; }
		event TextBufferDisposingEventHandler Disposing;
	}
}
