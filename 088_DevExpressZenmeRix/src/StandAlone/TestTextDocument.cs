/*
 * Holds a document's source text as an in-memory string and implements IDocument over it, sending
 * every line, offset and range calculation through the parser's shared string service. Each edit
 * replaces the whole string and records the deletion or insertion in a DocumentHistory that is
 * created on first use; SetText is a delete followed by an insert at the range start. The
 * whitespace and empty-line helpers widen a range by looking at the text to the left or right of a
 * point, or at neighbouring blank lines. DoParse needs SetParser to have been called first; it
 * parses the whole text, stores the resulting file node and gives the parsed source file a branch
 * of a fresh history. Most editing, view and region members either throw or return null or empty
 * values.
 */
using System;
using System.Collections;
using DevExpress.CodeRush.StructuralParser;
using EnvDTE;

namespace DevExpress.ZenmeRix.StandAlone {
	public class TestTextDocument : IDocument, IDisposableEditPointFactory {
		/// <summary>
		/// Namespaces added by AddNamespace and emptied by ClearNamespaces.
		/// </summary>
		ArrayList _Namespaces = new ArrayList();
		/// <summary>
		/// Null when either constructor without a project is used; DoParse then skips binding the
		/// source file to a project and does not take the C++ parsing path.
		/// </summary>
		ProjectElement _Project;
		/// <summary>
		/// The entire document text; insertions and deletions replace this string rather than
		/// editing it in place.
		/// </summary>
		string _Text;
		/// <summary>
		/// SourceRange.Empty means no selection: ReplaceSelection then does nothing and
		/// GetSelectionBounds returns false.
		/// </summary>
		SourceRange _Selection;
		/// <summary>
		/// Set by the constructor that takes a file node, and overwritten by DoParse with the parse
		/// result, or with null when that result is not a SourceFile.
		/// </summary>
		SourceFile _FileNode;
		/// <summary>
		/// Null until SetParser is called, and both DoParse and Parse dereference it.
		/// </summary>
		ParserBase _Parser;
		/// <summary>
		/// Created on first read of History; DoParse sets it back to null so that the next read
		/// starts a new history.
		/// </summary>
		DocumentHistory _History;

		public TestTextDocument(string text)
			: this(null, text) {
		}
		public TestTextDocument(ProjectElement project, string text) {
			_Project = project;
			_Selection = SourceRange.Empty;
			_Text = text;

		}

		/// <summary>
		/// Chains to the constructor with no project, so the selection starts empty, and then keeps
		/// the supplied file node as FileNode.
		/// </summary>
		public TestTextDocument(string text, SourceFile fileNode)
			: this(null, text) {
			_FileNode = fileNode;
			_Text = text;

		}

		enum EmptyLine { Start, End }
		int GetNextLineNumber(int line, EmptyLine option) {
			if(option == EmptyLine.Start)
				line--;
			else
				line++;
			return line;
		}

		int GetEmptyLinePoint(int line, EmptyLine option) {
			line = GetNextLineNumber(line, option);
			// A neighbour outside 1..LineCount leaves nothing to include.
			if(line <= 0 || line > this.LineCount) return -1;
			int EmptyLineNumber = -1;
			while(true) {
				string s = GetText(line).Trim();
				if(s == null || s.Length == 0) {
					EmptyLineNumber = line;
				} else {
					break;
				}
				line = GetNextLineNumber(line, option);
				// Stops at the document edge so GetText is never asked for a line outside the
				// text; the last blank line found is still returned.
				if(line <= 0 || line > this.LineCount) break;

			}
			return EmptyLineNumber;
		}

		/// <summary>
		/// Returns the point unchanged when it is empty, when non-blank text lies beside it on its
		/// own line in the search direction, or when no blank neighbouring line exists. Otherwise
		/// it returns column 1 of the farthest blank line, and that applies to the End direction
		/// too.
		/// </summary>
		SourcePoint GetEmptyLinePoint(SourcePoint point, EmptyLine option) {
			if(point.IsEmpty) return point;
			string leftText, rightText;
			GetSurroundingText(point, out leftText, out rightText);
			if(leftText != null) leftText = leftText.Trim();
			if(rightText != null) rightText = rightText.Trim();
			// Only the text in the search direction matters: code to the left blocks widening
			// upward, and code to the right blocks widening downward.
			if(option == EmptyLine.Start) {
				if(leftText != null && leftText.Length > 0) return point;
			} else {
				if(rightText != null && rightText.Length > 0) return point;
			}

			int pointLine = GetEmptyLinePoint(point.Line, option);
			// -1 from the line scan means there is no blank neighbour to move to.
			if(pointLine <= 0)
				return point;
			return new SourcePoint(pointLine, 1);
		}

		/// <summary>
		/// The string service splits the line at the offset into the text before it and the text
		/// after it.
		/// </summary>
		private void GetSurroundingText(int line, int offset, out string leftText, out string rightText) {
			string lineCode = GetText(line);
			Strings.SplitCodeLine(lineCode, offset, out leftText, out rightText);
		}
		public void GetSurroundingText(SourcePoint point, out string leftText, out string rightText) {
			GetSurroundingText(point.Line, point.Offset, out leftText, out rightText);
		}

		public void SetParser(ParserBase parser) {
			_Parser = parser;
		}

		public void AddNamespace(Namespace aNamespace) {
			_Namespaces.Add(aNamespace);
		}

		public void ClearNamespaces() {
			_Namespaces.Clear();
		}

		public string[] GetChildFilePaths() { return new string[0]; }

		public void Activate() {
		}

		public IProjectElement GetProjectElement() {
			return _Project;
		}
		/// <summary>
		/// The extracted text is paired with the range's start line and offset, which give the
		/// reader its starting position in the document.
		/// </summary>
		public ISourceReader GetSourceReader(SourceRange range) {
			return new SourceStringReader(Strings.GetText(_Text, range), range.Start.Line, range.Start.Offset);
		}
		public SourceRange ExpandText(int line, int offset, string text) {
			return ExpandText(new SourcePoint(line, offset), text);
		}
		/// <summary>
		/// Performs no expansion: the text is inserted as given, and the range it now occupies is
		/// returned.
		/// </summary>
		public SourceRange ExpandText(SourcePoint point, string text) {
			return InsertText(point, text);
		}

		/// <summary>
		/// Stores the range as given, with no check against the current text.
		/// </summary>
		public void SelectText(int startLine, int startOffset, int endLine, int endOffset) {
			_Selection = new SourceRange(startLine, startOffset, endLine, endOffset);
		}

		/// <summary>
		/// Goes through SetText, so the history gets a delete and an insert. With keepSelection the
		/// new selection covers the inserted text, not the old range.
		/// </summary>
		public void ReplaceSelection(string text, bool keepSelection) {
			if(_Selection.IsEmpty) return;
			SourceRange newSelection = SetText(_Selection, text);
			if(keepSelection)
				_Selection = newSelection;
			else
				_Selection = SourceRange.Empty;
		}

		/// <summary>
		/// All four outputs are zero when there is no selection.
		/// </summary>
		public bool GetSelectionBounds(out int startLine, out int startOffset, out int endLine, out int endOffset) {
			startLine = 0;
			startOffset = 0;
			endLine = 0;
			endOffset = 0;

			if(_Selection.IsEmpty) {
				return false;
			}

			startLine = _Selection.Start.Line;
			startOffset = _Selection.Start.Offset;
			endLine = _Selection.End.Line;
			endOffset = _Selection.End.Offset;
			return true;
		}

		/// <summary>
		/// Both steps are computed from the original range ends, because the leading step changes
		/// only the start and the trailing step changes only the end.
		/// </summary>
		public SourceRange IncludeWhitespace(SourceRange sourceRange) {
			sourceRange = IncludeLeadingWhiteSpace(sourceRange);
			sourceRange = IncludeTrailingWhiteSpace(sourceRange);
			return sourceRange;
		}
		/// <summary>
		/// If only whitespace precedes the start on its line, the start moves to column 1.
		/// Otherwise it moves left by the count GetClosingWhiteSpaceCharCount returns for the left
		/// text; a count of 2 at offset 6 gives offset 4.
		/// </summary>
		public SourceRange IncludeLeadingWhiteSpace(SourceRange sourceRange) {
			SourcePoint start = sourceRange.Start;
			SourcePoint end = sourceRange.End;
			string leftText, rightText;
			GetSurroundingText(start, out leftText, out rightText);
			if(leftText.Trim() == String.Empty)
				start = new SourcePoint(start.Line, 1);
			else {
				int whiteSpaceCharCount = Strings.GetClosingWhiteSpaceCharCount(leftText);
				start = new SourcePoint(start.Line, start.Offset - whiteSpaceCharCount);
			}
			return new SourceRange(start, end);
		}

		public SourceRange IncludeTrailingWhiteSpace(SourceRange sourceRange) {
			SourcePoint start = sourceRange.Start;
			SourcePoint end = sourceRange.End;
			string leftText, rightText;
			GetSurroundingText(end, out leftText, out rightText);
			if(rightText.Trim() == String.Empty) {
				int endLine = end.Line + 1;
				int endOffset = 1;
				if(endLine > this.LineCount) {
					endLine = this.LineCount;
					endOffset = this.LengthOfLine(endLine) + 1;
				}
				end = new SourcePoint(endLine, endOffset);
			}
			return new SourceRange(start, end);
		}

		/// <summary>
		/// Moves the start to the top of any blank lines directly above it; the end is kept.
		/// </summary>
		public SourceRange IncludePrecedingEmptyLines(SourceRange sourceRange) {
			SourcePoint point = GetStartEmptyLinePoint(sourceRange.Start);
			return new SourceRange(point, sourceRange.End);
		}

		/// <summary>
		/// Moves the end to column 1 of the last blank line in the run directly below it; the start
		/// is kept.
		/// </summary>
		public SourceRange IncludeTrailingEmptyLines(SourceRange sourceRange) {
			SourcePoint point = GetEndEmptyLinePoint(sourceRange.End);
			return new SourceRange(sourceRange.Start, point);
		}

		public SourcePoint GetStartEmptyLinePoint(SourcePoint sourcePoint) {
			return GetEmptyLinePoint(sourcePoint, EmptyLine.Start);
		}
		public SourcePoint GetEndEmptyLinePoint(SourcePoint sourcePoint) {
			return GetEmptyLinePoint(sourcePoint, EmptyLine.End);
		}

		/// <summary>
		/// Builds a one-line range from column 1 to the line's length, as given by the string
		/// service.
		/// </summary>
		public string GetText(int lineNumber) {
			int lineLength = LengthOfLine(lineNumber);
			SourceRange range = new SourceRange(lineNumber, 1, lineNumber, lineLength);
			return Strings.GetText(_Text, range);
		}
		public string GetText(int startLine, int startOffset, int endLine, int endOffset) {
			SourceRange range = new SourceRange(startLine, startOffset, endLine, endOffset);
			return Strings.GetText(_Text, range);
		}
		public string GetText(SourceRange range) {
			return GetText(range.Start.Line, range.Start.Offset, range.End.Line, range.End.Offset);
		}
		/// <summary>
		/// Deletes before inserting, so range.Start is still the right insertion point. The result
		/// is the inserted text's range, which ReplaceSelection can use as the new selection.
		/// </summary>
		public SourceRange SetText(SourceRange range, string text) {
			DeleteText(range);
			return InsertText(range.Start, text);
		}
		public void DeleteText(SourceRange range) {
			_Text = Strings.RemoveText(_Text, range.Start, range.End);
			History.Delete(range);
		}

		/// <summary>
		/// First measures the text's own extent as a range relative to itself, then
		/// RestoreToDocument moves it to begin at the point, giving where the pasted text now sits.
		/// The text must not be null, because its Length is read first.
		/// </summary>
		public SourceRange InsertText(SourcePoint point, string text) {
			SourceRange oldRange = Strings.ToSourceRange(text, 0, text.Length - 1);
			_Text = Strings.PasteText(_Text, point, text);
			SourceRange newRange = oldRange.RestoreToDocument(point);
			History.Insert(newRange);
			return newRange;

		}

		public int LengthOfLine(int lineNumber) {
			return Strings.GetLineLength(_Text, lineNumber);
		}
		/// <summary>
		/// Read on every access, so all text operations use whatever string service ParserServices
		/// currently exposes.
		/// </summary>
		IStringService Strings { get { return ParserServices.StringService; } }
		#region IDocument Members

		public string Text { get { return _Text; } }


		public bool IsDisposed {
			get { return false; }
		}
		public bool IsDisposing {
			get { return false; }
		}

		/// <summary>
		/// Recounted from the string on every call, including each step of the blank-line scan.
		/// </summary>
		public int LineCount {
			get { return Strings.CountLines(_Text); }
		}

		/// <summary>
		/// Covers the whole text, and any start or end whose line or offset is below 1 is clamped
		/// to (1,1).
		/// </summary>
		public SourceRange Range {
			get {
				SourceRange range = Strings.ToSourceRange(_Text, 0, _Text.Length - 1);
				if(range.Start.Line < 1 || range.Start.Offset < 1)
					range.Start = new SourcePoint(1, 1);
				if(range.End.Line < 1 || range.End.Offset < 1)
					range.End = new SourcePoint(1, 1);
				return range;
			}
		}
		public IProjectElement ProjectElement {
			get { return _Project; }
		}

		public void FullParse() {
			DoParse();
		}

		/// <summary>
		/// Asks the parser for the SourceFile registered under FullName, which is empty here, and
		/// builds a context from that file's region root, text strings and directive root together
		/// with this document.
		/// </summary>
		public void DoParse() {
			ParserBase parser = Parser;
			SourceFile source = parser.GetSourceFile(FullName);
			ProjectElement project = ProjectElement as ProjectElement;
			ParserContext context = new ParserContext();
			context.Context = source;
			context.RegionContext = source.RegionRootNode;
			context.TextStrings = source.TextStrings;
			context.CompilerDirectiveContext = source.CompilerDirectiveRootNode;
			context.Document = this;
			context.SourceFile = source;
			// The cast requires the source file to be a VisualStudioDocument whenever a project is
			// present.
			if(source != null && project != null)
				((VisualStudioDocument)source).AssignProject(project);
			LanguageElement result = null;
			ISourceReader reader = GetSourceReader(Range);
			// Projects whose Language is "Cpp" parse through the project itself, and everything
			// else uses the parser's ParseMiskFile.
			if(project != null && project.Language == "Cpp")
				result = project.Parse(context, reader);
			else
				result = parser.ParseMiskFile(context, reader);
			_FileNode = result as SourceFile;
			// Clearing the field makes History below create a new DocumentHistory, and the source
			// file receives a branch of that new history.
			_History = null;
			((DocumentElement)source).SetHistory(History.Branch());
			source.BindAdditionalElementsToCode(this);
			// When the parser returned an element other than the requested source file, each one's
			// end is set to its last child's end, if it has children, and both are flagged as
			// having errors.
			if(result != null && result != source) {
				if(result.LastChild != null)
					((DocumentElement)result).SetEnd(result.LastChild.Range.End);
				result.HasErrors = true;
				if(((LanguageElement)source).LastChild != null)
					((DocumentElement)source).SetEnd(((LanguageElement)source).LastChild.Range.End);
				((LanguageElement)source).HasErrors = true;
			}
		}
		/// <summary>
		/// Parses only the text in context.ParseRange, with no change to FileNode or the history.
		/// </summary>
		public LanguageElement Parse(ParserContext context) {
			ISourceReader reader = GetSourceReader(context.ParseRange);
			return Parser.Parse(context, reader);
		}
		/// <summary>
		/// Empty, like FullName, which DoParse passes to GetSourceFile.
		/// </summary>
		public string Name {
			get { return ""; }
		}

		public LanguageElement FileNode {
			get { return _FileNode; }
		}

		public ParserBase Parser {
			get { return _Parser; }
		}

		/// <summary>
		/// Collapsible regions, edit points, header and footer insertion, queued edits, moves,
		/// replaces and formatting are not supported: every member from here to the region keywords
		/// throws, some with NotImplementedException and some with a plain Exception.
		/// </summary>
		public ICollapsibleRegion GetCollapsibleRegion(SourceRange range) {
			throw new System.NotImplementedException("GetCollapsibleRegion(SourceRange range) is not implemented");
		}

		public ICollapsibleRegion GetCollapsibleRegion(RegionDirective region) {
			throw new System.NotImplementedException("GetCollapsibleRegion(RegionDirective region) is not implemented");
		}

		public ICollapsibleRegion GetCollapsibleRegion(SourceRange range, IDXCoreTextView textView) {
			throw new System.Exception("The method or operation is not implemented.");
		}

		public ICollapsibleRegion GetCollapsibleRegion(RegionDirective region, IDXCoreTextView textView) {
			throw new System.Exception("The method or operation is not implemented.");
		}

		public EditPoint CreateEditPoint(int lineNumber, int columnOffset) {
			throw new System.NotImplementedException("CreateEditPoint(int lineNumber, int columnOffset) is not implemented");
		}

		public void AddHeaderFooter(LanguageElement aLanguageElement, string[] aHeader, string[] aFooter, bool aSelect) {
			throw new System.NotImplementedException("AddHeaderFooter(LanguageElement aLanguageElement, string[] aHeader, string[] aFooter, bool aSelect) is not implemented");
		}

		public void ApplyQueuedEdits(string operation) {
			throw new System.NotImplementedException("ApplyQueuedEdits(string operation) is not implemented");
		}

		public void ApplyQueuedEdits() {
			throw new System.NotImplementedException("ApplyQueuedEdits() is not implemented");
		}

		public QueuedDelete QueueDelete(LanguageElement firstSibling, LanguageElement lastSibling) {
			throw new System.NotImplementedException("QueueDelete(LanguageElement firstSibling, LanguageElement lastSibling) is not implemented");
		}

		public QueuedDelete QueueDelete(LanguageElement element) {
			throw new System.NotImplementedException("QueueDelete(LanguageElement element) is not implemented");
		}

		public QueuedDelete QueueDelete(SourceRange range) {
			throw new System.NotImplementedException("QueueDelete(SourceRange range) is not implemented");
		}

		public QueuedInsert QueueInsert(SourcePoint insertionPoint, string newCode) {
			throw new System.NotImplementedException("QueueInsert(SourcePoint insertionPoint, string newCode) is not implemented");
		}

		public QueuedReplace QueueReplace(LanguageElement firstSibling, LanguageElement lastSibling, string newCode) {
			throw new System.NotImplementedException("QueueReplace(LanguageElement firstSibling, LanguageElement lastSibling, string newCode) is not implemented");
		}

		public QueuedReplace QueueReplace(LanguageElement element, string newCode) {
			throw new System.NotImplementedException("QueueReplace(LanguageElement element, string newCode) is not implemented");
		}

		public QueuedReplace QueueReplace(SourceRange range, string newCode) {
			throw new System.NotImplementedException("QueueReplace(SourceRange range, string newCode) is not implemented");
		}

		public void QueueMove(SourceRange range, SourcePoint insertionPoint) {
			throw new System.NotImplementedException("QueueMove(SourceRange range, SourcePoint insertionPoint) is not implemented");
		}

		public void Move(SourceRange range, SourcePoint insertionPoint, string operation) {
			throw new System.NotImplementedException("Move(SourceRange range, SourcePoint insertionPoint, string operation) is not implemented");
		}

		public void MoveWithBinding(SourceRange range, SourcePoint insertionPoint, string operation) {
			throw new System.NotImplementedException("MoveWithBinding(SourceRange range, SourcePoint insertionPoint, string operation) is not implemented");
		}

		public void Replace(SourceRange range, string newCode, string operation) {
			throw new System.NotImplementedException("Replace(SourceRange range, string newCode, string operation) is not implemented");
		}

		public SourceRange Format(SourceRange range) {
			throw new System.Exception("The method or operation is not implemented.");
		}
		public void Replace(SourceRange range, string newCode, string operation, bool format) {
			throw new System.Exception("The method or operation is not implemented.");
		}

		/// <summary>
		/// No region keywords, views, language or file name: each returns an empty string or null.
		/// </summary>
		public string RegionStartKeyword { get { return string.Empty; } }
		public string RegionEndKeyword { get { return string.Empty; } }
		public IDXCoreTextView ActiveView { get { return null; } }
		public IDXCoreTextView InactiveView { get { return null; } }
		public string Language { get { return string.Empty; } }
		public string FullName { get { return string.Empty; } }

		#endregion
		#region IDisposableEditPointFactory Members
		/// <summary>
		/// Both edit point factories return null, so callers get no edit point.
		/// </summary>
		public IDisposableEditPoint CreateDisposableEditPoint(int lineNumber, int columnOffset, string name) {
			return null;
		}
		IDisposableEditPoint IDisposableEditPointFactory.CreateDisposableEditPoint(int lineNumber, int columnOffset) {
			return null;
		}
		#endregion

		/// <summary>
		/// Created on first read, so there is always a history to record edits in, including right
		/// after DoParse resets the field.
		/// </summary>
		public DocumentHistory History {
			get {
				if(_History == null)
					_History = new DocumentHistory();
				return _History;
			}
		}

		/// <summary>
		/// Reports no unsaved changes and a buffer matching its file; the parse notifications and
		/// macro redefinition do nothing, and no element is ever in a collapsed range.
		/// </summary>
		public bool HasChangesInMemory() { return false; }
		public bool BufferAndFileSizesAreSame() { return true; }
		public void OnBeforeParse(SourceRange range, LanguageElement parent, LanguageElement nodeBefore, LanguageElement nodeAfter, LanguageElementCollection invalidatedNodes) { }
		public void OnAfterParse(SourceRange range, LanguageElement parent, LanguageElement nodeBefore, LanguageElement nodeAfter, LanguageElementCollection invalidatedNodes, LanguageElement result, bool allChangesParsed) {}
		public bool InCollapsedRange(LanguageElement languageElement, IDXCoreTextView textView) { return false; }
		public void MacrosRedefined() {}
	}
}
