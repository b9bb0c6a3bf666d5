/*
 * Holds source text in a string and implements the document interface over it, so code can be
 * parsed and edited without an editor. Reads, inserts and deletes go through the parser string
 * service using line/offset SourcePoint coordinates, and each insert or delete is recorded in a
 * DocumentHistory. DoParse parses the whole text with the parser passed to SetParser, so SetParser
 * must be called first; DoParse then replaces FileNode and the history. The selection is a stored
 * range used only by the selection methods, while the queue, move, region and view members either
 * throw or return fixed values.
 */
namespace DevExpress.ZenmeRix.StandAlone {
	using System.Collections;
	using DevExpress.CodeRush.StructuralParser;
	using EnvDTE;

	public class TestTextDocument : IDocument, IDisposableEditPointFactory {
		ArrayList _Namespaces;
		ProjectElement _Project;
		string _Text;
		/// <summary>
		/// SourceRange.Empty means there is no selection, and ReplaceSelection and
		/// GetSelectionBounds treat it that way.
		/// </summary>
		SourceRange _Selection;
		SourceFile _FileNode;
		ParserBase _Parser;
		/// <summary>
		/// Created on first use of History; DoParse sets it to null so that each parse starts a
		/// fresh history.
		/// </summary>
		DocumentHistory _History;

		public TestTextDocument(string text)
			: this(null, text) {
		}

		public TestTextDocument(ProjectElement project, string text) {
			_Namespaces = new ArrayList();
			_Project = project;
			_Selection = SourceRange.Empty;
			_Text = text;
		}

		/// <summary>
		/// Like the other constructors, but FileNode starts out set, until a parse replaces it.
		/// </summary>
		public TestTextDocument(string text, SourceFile fileNode)
			: this(null, text) {
			_FileNode = fileNode;
			_Text = text;
		}

		private enum EmptyLine { Start, End };

		/// <summary>
		/// Start walks upward (line - 1); End walks downward (line + 1).
		/// </summary>
		private int GetNextLineNumber(int line, EmptyLine option) {
			if (option == EmptyLine.Start)
				line -= 1;
			else
				line += 1;
			return line;
		}

		private int GetEmptyLinePoint(int line, EmptyLine option) {
			line = GetNextLineNumber(line, option);
			if (line <= 0 | line > LineCount)
				return -1;
			int result = -1;
			string text = GetText(line).Trim();
			// result trails one step behind line, so it names the last blank line seen, whether
			// the loop stops at text or at the edge of the document.
			while (text == null || text.Length == 0) {
				result = line;
				line = GetNextLineNumber(line, option);
				if (line <= 0 | line > LineCount)
					break;
				text = GetText(line).Trim();
			}
			return result;
		}

		private SourcePoint GetEmptyLinePoint(SourcePoint point, EmptyLine option) {
			if (point.IsEmpty)
				return point;
			string leftText, rightText;
			GetSurroundingText(point, out leftText, out rightText);
			if (leftText != null)
				leftText = leftText.Trim();
			if (rightText != null)
				rightText = rightText.Trim();
			if (option == EmptyLine.Start) {
				if (leftText != null && leftText.Length > 0)
					return point;
			} else {
				if (rightText != null && rightText.Length > 0)
					return point;
			}
			int line = GetEmptyLinePoint(point.Line, option);
			if (line <= 0)
				return point;
			return new SourcePoint(line, 1);
		}

		private void GetSurroundingText(int line, int offset, out string leftText, out string rightText) {
			string lineText = GetText(line);
			Strings.SplitCodeLine(lineText, offset, out leftText, out rightText);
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

		public string[] GetChildFilePaths() {
			return new string[0];
		}

		public void Activate() {
		}

		public IProjectElement GetProjectElement() {
			return _Project;
		}

		/// <summary>
		/// The reader is given the range's start line and offset so the extracted text is placed at
		/// its position in the document.
		/// </summary>
		public ISourceReader GetSourceReader(SourceRange range) {
			return new SourceStringReader(Strings.GetText(_Text, range), range.Start.Line, range.Start.Offset);
		}

		public SourceRange ExpandText(int line, int offset, string text) {
			return ExpandText(new SourcePoint(line, offset), text);
		}

		/// <summary>
		/// Expansion is a plain insert here; the returned range covers the inserted text.
		/// </summary>
		public SourceRange ExpandText(SourcePoint point, string text) {
			return InsertText(point, text);
		}

		public void SelectText(int startLine, int startOffset, int endLine, int endOffset) {
			_Selection = new SourceRange(startLine, startOffset, endLine, endOffset);
		}

		/// <summary>
		/// Does nothing without a selection. With keepSelection the selection becomes the range of
		/// the replacement text; otherwise the selection is cleared.
		/// </summary>
		public void ReplaceSelection(string text, bool keepSelection) {
			if (_Selection.IsEmpty)
				return;
			SourceRange newSelection = SetText(_Selection, text);
			if (keepSelection)
				_Selection = newSelection;
			else
				_Selection = SourceRange.Empty;
		}

		public bool GetSelectionBounds(out int startLine, out int startOffset, out int endLine, out int endOffset) {
			// All four outputs are zero whenever the method returns false.
			startLine = endLine = startOffset = endOffset = 0;
			if (_Selection.IsEmpty)
				return false;
			startLine = _Selection.Start.Line;
			startOffset = _Selection.Start.Offset;
			endLine = _Selection.End.Line;
			endOffset = _Selection.End.Offset;
			return true;
		}

		/// <summary>
		/// The leading step changes only the start and the trailing step only the end, so the order
		/// of the two calls does not affect the result.
		/// </summary>
		public SourceRange IncludeWhitespace(SourceRange sourceRange) {
			sourceRange = IncludeLeadingWhiteSpace(sourceRange);
			sourceRange = IncludeTrailingWhiteSpace(sourceRange);
			return sourceRange;
		}

		public SourceRange IncludeLeadingWhiteSpace(SourceRange sourceRange) {
			SourcePoint start = sourceRange.Start;
			SourcePoint end = sourceRange.End;
			string leftText, rightText;
			GetSurroundingText(start, out leftText, out rightText);
			// When everything left of the start is blank, the start moves to column 1 and takes in
			// the line's indentation.
			if (leftText.Trim() == string.Empty)
				start = new SourcePoint(start.Line, 1);
			else {
				// Otherwise the start moves back by the whitespace count the string service
				// reports for the end of leftText; for example, a count of 2 moves (3,9) to (3,7).
				int count = ParserServices.StringService.GetClosingWhiteSpaceCharCount(leftText);
				start = new SourcePoint(start.Line, start.Offset - count);
			}
			return new SourceRange(start, end);
		}

		public SourceRange IncludeTrailingWhiteSpace(SourceRange sourceRange) {
			SourcePoint start = sourceRange.Start;
			SourcePoint end = sourceRange.End;
			string leftText, rightText;
			GetSurroundingText(end, out leftText, out rightText);
			if (rightText.Trim() == string.Empty) {
				int line = end.Line + 1;
				int offset = 1;
				if (line > LineCount) {
					line = LineCount;
					offset = LengthOfLine(line) + 1;
				}
				end = new SourcePoint(line, offset);
			}
			return new SourceRange(start, end);
		}

		public SourceRange IncludePrecedingEmptyLines(SourceRange sourceRange) {
			return new SourceRange(GetStartEmptyLinePoint(sourceRange.Start), sourceRange.End);
		}

		public SourceRange IncludeTrailingEmptyLines(SourceRange sourceRange) {
			SourcePoint result = GetEndEmptyLinePoint(sourceRange.End);
			return new SourceRange(sourceRange.Start, result);
		}

		public SourcePoint GetStartEmptyLinePoint(SourcePoint sourcePoint) {
			return GetEmptyLinePoint(sourcePoint, EmptyLine.Start);
		}

		public SourcePoint GetEndEmptyLinePoint(SourcePoint sourcePoint) {
			return GetEmptyLinePoint(sourcePoint, EmptyLine.End);
		}

		/// <summary>
		/// Reads from column 1 to the end of the line (ranges end before their end column).
		/// </summary>
		public string GetText(int lineNumber) {
			// Example: for a line of length 7 the range is (n,1)-(n,8), which covers all 7
			// characters.
			int offset = LengthOfLine(lineNumber) + 1;
			SourceRange sourceRange = new SourceRange(lineNumber, 1, lineNumber, offset);
			return Strings.GetText(_Text, sourceRange);
		}

		public string GetText(int startLine, int startOffset, int endLine, int endOffset) {
			SourceRange sourceRange = new SourceRange(startLine, startOffset, endLine, endOffset);
			return Strings.GetText(_Text, sourceRange);
		}

		public string GetText(SourceRange range) {
			return GetText(range.Start.Line, range.Start.Offset, range.End.Line, range.End.Offset);
		}

		/// <summary>
		/// The delete happens first, so the insert lands at range.Start in the shortened text. The
		/// history records the delete and then the insert, and the returned range covers only the
		/// new text.
		/// </summary>
		public SourceRange SetText(SourceRange range, string text) {
			DeleteText(range);
			return InsertText(range.Start, text);
		}

		public void DeleteText(SourceRange range) {
			// The history records the original range after the text has already been removed.
			_Text = Strings.RemoveText(_Text, range.Start, range.End);
			this.History.Delete(range);
		}

		public SourceRange InsertText(SourcePoint point, string text) {
			// The inserted text's range is measured from its own content and then shifted to the
			// insertion point.
			SourceRange sourceRange = Strings.ToSourceRange(text, 0, text.Length);
			_Text = Strings.PasteText(_Text, point, text);
			sourceRange = sourceRange.RestoreToDocument(point);
			this.History.Insert(sourceRange);
			return sourceRange;
		}

		public int LengthOfLine(int lineNumber) {
			return Strings.GetLineLength(_Text, lineNumber);
		}

		IStringService Strings { get { return ParserServices.StringService; } }

		public string Text { get { return _Text; } }

		#region IDataService Members

		public bool IsDisposed { get { return false; } }

		public bool IsDisposing { get { return false; } }

		#endregion

		#region ITextDocument Members

		/// <summary>
		/// Recounted from the text on every call, so the count reflects the latest edit.
		/// </summary>
		public int LineCount { get { return Strings.CountLines(_Text); } }

		/// <summary>
		/// The whole text; both ends are kept at (1,1) or after it.
		/// </summary>
		public SourceRange Range {
			get {
				SourceRange range = Strings.ToSourceRange(_Text, 0, _Text.Length);
				// Each end is clamped on its own, so an out-of-range start is reset without
				// touching a valid end.
				if (range.Start.Line < 1 | range.Start.Offset < 1)
					range.Start = new SourcePoint(1, 1);
				if (range.End.Line < 1 | range.End.Offset < 1)
					range.End = new SourcePoint(1, 1);
				return range;
			}
		}

		public IProjectElement ProjectElement { get { return _Project; } }

		public void FullParse() {
			DoParse();
		}

		public void DoParse() {
			// Parser is whatever SetParser stored, so SetParser must have been called before this.
			ParserBase parser = Parser;
			// file is dereferenced to fill the context before any null test, so GetSourceFile must
			// return a file for FullName. When a project is present, the file must also be a
			// VisualStudioDocument for the cast below.
			SourceFile file = parser.GetSourceFile(FullName);
			ProjectElement project = ProjectElement as ProjectElement;

			ParserContext context = new ParserContext();
			context.Context = file;
			context.RegionContext = file.RegionRootNode;
			context.TextStrings = file.TextStrings;
			context.CompilerDirectiveContext = file.CompilerDirectiveRootNode;
			context.Document = this;
			context.SourceFile = file;

			if (file != null && project != null)
				((VisualStudioDocument)file).AssignProject(project);

			LanguageElement parentElement = null;
			// Projects whose Language is exactly "Cpp" parse through the project. All other
			// documents, including those with no project, go through ParseMiskFile. Either way the
			// whole Range is read.
			if (project != null && project.Language == "Cpp")
				parentElement = project.Parse(context, GetSourceReader(Range));
			else
				parentElement = parser.ParseMiskFile(context, GetSourceReader(Range));

			// FileNode becomes null if the parse result is not a SourceFile.
			_FileNode = parentElement as SourceFile;
			// Dropping the history makes the History getter create a new one, so edits made before
			// this parse are not carried into the branch given to file.
			_History = null;

			file.SetHistory(this.History.Branch());
			file.BindAdditionalElementsToCode(this);

			// A non-null result that is not file itself is extended to end at its last child. Both
			// it and file are then flagged as having errors.
			if (parentElement != null && parentElement != file) {
				if (parentElement.LastChild != null)
					parentElement.SetEnd(parentElement.LastChild.Range.End);
				parentElement.HasErrors = true;
				if (file.LastChild != null)
					file.SetEnd(file.LastChild.Range.End);
				file.HasErrors = true;
			}
		}

		/// <summary>
		/// Parses only context.ParseRange with the stored parser and leaves FileNode and the
		/// history untouched.
		/// </summary>
		public LanguageElement Parse(ParserContext context) {
			ISourceReader sourceReader = GetSourceReader(context.ParseRange);
			return Parser.Parse(context, sourceReader);
		}

		public string Name { get { return ""; } }
		public LanguageElement FileNode { get { return _FileNode; } }
		public ParserBase Parser { get { return _Parser; } }
		/// <summary>
		/// Every member from here through Replace with a format flag throws. The ones that throw a
		/// plain Exception rather than NotImplementedException are not caught by a handler written
		/// for NotImplementedException.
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
		/// Fixed values: empty region keywords, language and name, and no views.
		/// </summary>
		public string RegionStartKeyword { get { return string.Empty; } }
		public string RegionEndKeyword { get { return string.Empty; } }
		public IDXCoreTextView ActiveView { get { return null; } }
		public IDXCoreTextView InactiveView { get { return null; } }
		public string Language { get { return string.Empty; } }
		public string FullName { get { return string.Empty; } }
		/// <summary>
		/// Both edit point factory methods return null.
		/// </summary>
		public IDisposableEditPoint CreateDisposableEditPoint(int lineNumber, int columnOffset, string name) {
			return null;
		}
		IDisposableEditPoint IDisposableEditPointFactory.CreateDisposableEditPoint(int lineNumber, int columnOffset) {
			return null;
		}

		/// <summary>
		/// Created lazily, so an edit made before any parse still has a history to record into.
		/// </summary>
		public DocumentHistory History { get { if (_History == null) _History = new DocumentHistory(); return _History; } }
		/// <summary>
		/// Fixed answers: no unsaved changes, and buffer and file sizes always match.
		/// </summary>
		public bool HasChangesInMemory() {
			return false;
		}
		public bool BufferAndFileSizesAreSame() {
			return true;
		}

		/// <summary>
		/// Parse notifications are ignored.
		/// </summary>
		public void OnBeforeParse(SourceRange range, LanguageElement parent, LanguageElement nodeBefore, LanguageElement nodeAfter, LanguageElementCollection invalidatedNodes) {
		}

		public void OnAfterParse(SourceRange range, LanguageElement parent, LanguageElement nodeBefore, LanguageElement nodeAfter, LanguageElementCollection invalidatedNodes, LanguageElement result, bool allChangesParsed) {
		}

		public bool InCollapsedRange(LanguageElement languageElement, IDXCoreTextView textView) {
			return false;
		}
		#endregion

		public void MacrosRedefined() {
		}
	}
}
