using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
	#region AfterParseEventHandler Event Arguments
	/// <summary>
	/// Has no sender; handlers receive only the parse arguments.
	/// </summary>
	public delegate void AfterParseEventHandler(AfterParseEventArgs ea);
	#endregion

	/// <summary>
	/// What BeforeParse told, plus the parse's result: the parsed node (a SourceFile after a full
	/// parse), the parser's errors, and whether the incremental parse covered every pending change.
	/// </summary>
	public class AfterParseEventArgs : BeforeParseEventArgs {
		private LanguageElement _ParseResult;
		private ErrorList _Errors;
		private bool _AllChangesParsed = true;

		public AfterParseEventArgs(string fileName, TextDocument textDocument, LanguageElement parseResult, ErrorList errors)
			: base(fileName, textDocument) {
			_ParseResult = parseResult;
			_Errors = errors;
		}
		public AfterParseEventArgs(string fileName, TextDocument textDocument, SourceRange parseRange, LanguageElement parent, LanguageElement nodeBefore, LanguageElement nodeAfter, LanguageElementCollection deletedNodes, LanguageElement parseResult, ErrorList errors, bool allChangesParsed)
			: base(fileName, textDocument, parseRange, parent, nodeBefore, nodeAfter, deletedNodes) {
			_ParseResult = parseResult;
			_Errors = errors;
			_AllChangesParsed = allChangesParsed;
		}

		public LanguageElement ParseResult { get { return _ParseResult; } }
		public ErrorList Errors { get { return _Errors; } }
		public bool AllChangesParsed { get { return _AllChangesParsed; } }
	}
}
