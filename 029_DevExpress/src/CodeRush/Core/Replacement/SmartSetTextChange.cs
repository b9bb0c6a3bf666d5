/*
 * Replaces a range's text like its base change and, when the new text needs it, also inserts block
 * start and end tags around the enclosing statement. DefineBlockChanges rebuilds the two tag
 * insertions on every Execute or AddFileChanges call. It finds the nearest parenting statement at
 * Range.Start and asks the language service for that statement's block information. Execute
 * applies the base change, then restores link ranges and inserts the tags. AddFileChanges emits
 * the start tag before the base changes and the end tag after them. A shared DocChangeContext
 * records each statement, so one context yields block tags for a statement only once.
 */
namespace DevExpress.CodeRush.Core.Replacement {
	using System;
	using DevExpress.CodeRush.Diagnostics;
	using DevExpress.CodeRush.PlugInCore;

	using DevExpress.CodeRush.Common;
	using DevExpress.CodeRush.StructuralParser;
	using System.ComponentModel;

	///------------------------------------------------------------------------
	public class SmartSetTextChange : IndentionSetTextChange {
		/// <summary>
		/// Link ranges reapplied at Range.Start after the new text is written; entries with no list
		/// get the parent's default list first.
		/// </summary>
		private LinkRangeCollection _LinkRanges;
		private bool _AddBlockIfSingleLine;
		/// <summary>
		/// Both block changes stay null when no block is needed or when the block information gives
		/// no point or tag.
		/// </summary>
		private IndentionInsertTextChange _BlockStartChange;
		private IndentionInsertTextChange _BlockEndChange;
		private bool _NeedProcessText;

		///--------------------------------------------------------------------
		public SmartSetTextChange(DocChangeElement parent)
			: base(parent) {
			SetEmptyFields();
		}
		///--------------------------------------------------------------------
		public SmartSetTextChange(DocChangeElement parent, SourceRange range, string newText)
			: base(parent, range, newText) {
			SetEmptyFields();
		}
		///--------------------------------------------------------------------
		private void SetEmptyFields() {
			// Set true here, and nothing in this class changes it.
			_NeedProcessText = true;
			_LinkRanges = new LinkRangeCollection();
			_AddBlockIfSingleLine = false;
		}
		///--------------------------------------------------------------------
		private ParentingStatement GetParentStatement() {
			LanguageElement currentElement = Parent.FileNode;
			if (currentElement == null) {
				return null;
			}
			// For ASP files the embedded code node is searched when it exists; otherwise the file
			// node itself is used.
			if (currentElement is IAspSourceFile) {
				IAspSourceFile aspSourceFile = (IAspSourceFile)currentElement;
				if (aspSourceFile.Code != null) {
					currentElement = aspSourceFile.Code;
				}
			}
			SourcePoint currentPoint = Range.Start;
			ParentingStatement parentStatement = currentElement.GetNearestParentingStatement(currentPoint);
			if (parentStatement == null) {
				return null;
			}
			// If the start point is outside this statement's nodes, the enclosing parenting
			// statement is used instead.
			if (!parentStatement.PointInNodes(currentPoint)) {
				parentStatement = parentStatement.GetParentParentingStatement();
			}
			return parentStatement;
		}
		///--------------------------------------------------------------------
		private BlockInformationArgs GetBlockInformationArgs(DocChangeContext context) {
			if (NewText == null || NewText == string.Empty || !NeedAddBlockChanges()) {
				return null;
			}
			// With no context and no single-pass parsing, the source is reparsed if its text
			// changed, so the statement lookup sees current code.
			if (context == null && !Parent.SingleParsing) {
				CodeRush.Source.ParseIfTextChanged();
			}
			ParentingStatement parentStatement = GetParentStatement();
			if (parentStatement == null) {
				return null;
			}
			BlockInformationArgs argsForBlockNecessity = CodeRush.Language.GetBlockNecessityInformation(parentStatement);
			if (context == null) {
				return argsForBlockNecessity;
			}
			// A statement already in the context yields null, so a second change in the same
			// statement adds no duplicate tags.
			if (context.HasStatement(parentStatement)) {
				return null;
			}
			context.AddStatement(parentStatement);
			return argsForBlockNecessity;
		}
		///--------------------------------------------------------------------
		private void DefineBlockChanges(DocChangeContext context) {
			_BlockStartChange = null;
			_BlockEndChange = null;
			BlockInformationArgs args = GetBlockInformationArgs(context);
			if (args == null) {
				return;
			}
			// A tag insertion is created only when both its point and its tag text are non-empty;
			// the same rule holds for the end tag.
			if (args.BlockStartPoint != SourcePoint.Empty && args.BlockStartTag != string.Empty) {
				_BlockStartChange = new IndentionInsertTextChange(this.Parent, args.BlockStartPoint, args.BlockStartTag);
				_BlockStartChange.PushStartBorder = false;
				_BlockStartChange.PushEndBorder = false;
			}
			if (args.BlockEndPoint != SourcePoint.Empty && args.BlockEndTag != string.Empty) {
				_BlockEndChange = new IndentionInsertTextChange(Parent, args.BlockEndPoint, args.BlockEndTag);
				_BlockEndChange.PushStartBorder = true;
				_BlockEndChange.PushEndBorder = true;
			}
		}
		///--------------------------------------------------------------------
		private void SetListForCorruptedLinks() {
			if (_LinkRanges == null || Parent == null) {
				return;
			}
			for (int i = 0; i < _LinkRanges.Count; i++) {
				if (_LinkRanges[i].List == null) {
					// The default list is found by the link's text; if none exists, the entry
					// keeps a null list.
					ILinkedIdentifierList defaultLinks = Parent.GetDefaultLinksList(_LinkRanges[i].LinkText);
					if (defaultLinks != null) {
						_LinkRanges[i].List = defaultLinks;
					}
				}
			}
		}
		///--------------------------------------------------------------------
		private void RestoreLinks() {
			if (NewText == null || NewText == string.Empty || _LinkRanges == null) {
				return;
			}
			SetListForCorruptedLinks();
			// Link positions are taken relative to Range.Start, so this must run after the base
			// change has written the new text.
			_LinkRanges.RestoreToDocument(Range.Start);
		}
		///--------------------------------------------------------------------
		private void AddBlocks() {
			if (_BlockStartChange != null) {
				_BlockStartChange.Execute();
			}
			if (_BlockEndChange != null) {
				_BlockEndChange.Execute();
			}
		}
		///--------------------------------------------------------------------
		private void AddStartBlockFileChanges(FileChangeCollection fileChanges, DocChangeContext context) {
			if (_BlockStartChange == null) {
				return;
			}
			// Weight 0 here and 2 for the end tag keep the two insertions ordered when the file
			// changes are applied.
			_BlockStartChange.Weight = 0;
			_BlockStartChange.AddFileChanges(fileChanges, context);
		}
		///--------------------------------------------------------------------
		private void AddEndBlockFileChanges(FileChangeCollection fileChanges, DocChangeContext context) {
			if (_BlockEndChange == null) {
				return;
			}
			_BlockEndChange.Weight = 2;
			_BlockEndChange.AddFileChanges(fileChanges, context);
		}
		///--------------------------------------------------------------------
		private void AddBlockFileChanges(FileChangeCollection fileChanges, DocChangeContext context) {
			AddStartBlockFileChanges(fileChanges, context);
			AddEndBlockFileChanges(fileChanges, context);
		}
		///--------------------------------------------------------------------
		protected virtual bool NeedAddBlockChanges() {
			if (NewText == null || NewText == string.Empty) {
				return false;
			}
			int lineCount = CodeRush.StrUtil.CountLines(NewText);
			// A multi-line text, or any non-empty text when AddBlockIfSingleLine is set, asks for
			// block tags.
			return lineCount > 1 || _AddBlockIfSingleLine;
		}
		///--------------------------------------------------------------------
		public override void Execute() {
			Execute(null);
		}
		///--------------------------------------------------------------------
		public override void Execute(DocChangeContext context) {
			if (!CanBeExecuted()) {
				return;
			}
			// Block information is gathered before the base change runs, so it reflects the
			// document before the new text is applied.
			DefineBlockChanges(context);
			try {
				base.Execute(context);
			}
			finally {
				// In a finally block, the links are restored and the tags added even if the base
				// execution throws.
				RestoreLinks();
				AddBlocks();
			}
		}
		///--------------------------------------------------------------------
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void AddFileChanges(FileChangeCollection fileChanges, DocChangeContext context) {
			if (!CanFormFileChange()) {
				return;
			}
			DefineBlockChanges(context);
			AddStartBlockFileChanges(fileChanges, context);
			try {
				base.AddFileChanges(fileChanges, context);
			}
			finally {
				// In a finally block, the end tag is still emitted if the base throws, so a start
				// tag is always paired with its end tag.
				AddEndBlockFileChanges(fileChanges, context);
			}
		}
		///--------------------------------------------------------------------
		public bool NeedProcessText {
			get { return _NeedProcessText; }
		}
		///--------------------------------------------------------------------
		public LinkRangeCollection LinkRanges {
			get { return _LinkRanges; }
		}
		///--------------------------------------------------------------------
		public bool AddBlockIfSingleLine {
			get { return _AddBlockIfSingleLine; }
			set { _AddBlockIfSingleLine = value; }
		}
	}
}
