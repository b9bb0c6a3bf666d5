/*
 * Describes a parse about to run: either a full parse of a file or an incremental reparse of one
 * range. The constructor used sets ParseType. The two-argument form marks Full with an empty
 * range. The seven-argument form marks Incremental and records the range, the parent element, the
 * neighbouring nodes and the deleted nodes. Handlers only read the values, which can be replaced
 * through SetValues.
 */
using System;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
	public class BeforeParseEventArgs : System.EventArgs {
		protected TextDocument _TextDocument;
		protected string _FileName;
		protected ParseType _ParseType;
		protected SourceRange _ParseRange;
		protected LanguageElement _Parent;
		protected LanguageElement _NodeBefore;
		protected LanguageElement _NodeAfter;
		protected LanguageElementCollection _DeletedNodes;

		/// <summary>
		/// Leaves ParseType at its default enum value and every element field null, with an empty
		/// file name and no document.
		/// </summary>
		public BeforeParseEventArgs() {
			SetValues("", null);
		}
		public BeforeParseEventArgs(string fileName, TextDocument textDocument) {
			SetValues(fileName, textDocument);
			_ParseType = ParseType.Full;
			_ParseRange = SourceRange.Empty;
		}
		public BeforeParseEventArgs(string fileName, TextDocument textDocument, SourceRange parseRange, LanguageElement parent, LanguageElement nodeBefore, LanguageElement nodeAfter, LanguageElementCollection deletedNodes) {
			SetValues(fileName, textDocument, parseRange, parent, nodeBefore, nodeAfter, deletedNodes);
			_ParseType = ParseType.Incremental;
		}
		/// <summary>
		/// Sets only the file name and document. Range, parse type and node fields keep whatever
		/// they held before.
		/// </summary>
		internal void SetValues(string fileName, TextDocument textDocument) {
			_TextDocument = textDocument;
			_FileName = fileName;
		}
		/// <summary>
		/// Always switches ParseType to Incremental, so calling it on an instance built for a full
		/// parse turns that instance into an incremental one.
		/// </summary>
		public void SetValues(string fileName, TextDocument textDocument, SourceRange parseRange, LanguageElement parent, LanguageElement nodeBefore, LanguageElement nodeAfter, LanguageElementCollection deletedNodes) {
			SetValues(fileName, textDocument);
			_ParseType = ParseType.Incremental;
			_ParseRange = parseRange;
			_Parent = parent;
			_NodeAfter = nodeAfter;
			_NodeBefore = nodeBefore;
			_DeletedNodes = deletedNodes;
		}
		public TextDocument TextDocument { get { return _TextDocument; } }
		public string FileName { get { return _FileName; } }
		public LanguageElement NodeBefore { get { return _NodeBefore; } }
		public LanguageElement NodeAfter { get { return _NodeAfter; } }
		public LanguageElementCollection DeletedNodes { get { return _DeletedNodes; } }
		public LanguageElement Parent {get { return _Parent; }}
		public SourceRange ParseRange{get { return _ParseRange; }}
		public ParseType ParseType { get { return _ParseType; }}
	}
}
