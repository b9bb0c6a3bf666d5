/*
 * Implements splitting a local variable or parameter at the assignment under the caret into a new,
 * differently named local. The caret's split-point assignment fixes a paste range that runs to the
 * end of the member. The new declaration either replaces the first renaming assignment when it
 * starts at the insertion point, or is inserted there with an initializer from the old variable
 * when that is needed. When the insertion lands in a statement that needs braces added, the
 * required block tags are recorded before the edit and applied after it, even if the edit throws.
 * The DeclarationPoint and DeclarationCode properties compute the same position and text without
 * editing the document.
 */
using System;
using System.Collections;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core.Replacement;
using System.Windows.Forms;

namespace Refactor_Temps.SplitTemporaryVariable {
	#region Split refactoring Executor
	public class SplitRefactoring : RefactorExecutor {
		/// <summary>
		/// These three fields hold pending block-tag insertions and are non-null only between
		/// SaveBlockArgs and the InsertBlockTags call that clears them.
		/// </summary>
		DocChangeElement _DocChange;
		IndentionInsertTextChange _StartBlock;
		IndentionInsertTextChange _EndBlock;
		public SplitRefactoring() : base() {}
		/// <summary>
		/// Even when the element is itself a Variable, it is resolved through FindLocalDeclaration,
		/// and the result must be a BaseVariable, which admits both locals and parameters.
		/// </summary>
		protected override bool DefineDeclaration(LanguageElement element) {
			if (element == null)
				return false;
			if (!(element is Variable) && !(element is ElementReferenceExpression))
				return false;
			LanguageElement declaration = CodeRush.Refactoring.FindLocalDeclaration(element);
			if (declaration == null || !(declaration is BaseVariable))
				return false;
			_Declaration = declaration as BaseVariable;
			return true;
		}
		/// <summary>
		/// Scans descriptions in list order and returns the first split point under the caret, or
		/// null when there is none. Plain and expression assignments match only when the caret is
		/// inside their left side. A direction argument, such as an out argument, matches anywhere
		/// in its whole range.
		/// </summary>
		protected override AssignmentDescription GetActiveAssignment() {
			SourcePoint currentPoint = CodeRush.Caret.SourcePoint;
			if (_AssignmentDescriptions == null || _AssignmentDescriptions.Count == 0)
				return null;
			for (int i = 0; i < _AssignmentDescriptions.Count; i++) {
				AssignmentDescription curAssignDescr = (AssignmentDescription) _AssignmentDescriptions[i];
				if (!curAssignDescr.UseAsSplitPoint)
					continue;
				if (curAssignDescr.Assignment is Assignment)
					if (((Assignment) curAssignDescr.Assignment).LeftSide.Range.Contains(currentPoint))
						return curAssignDescr;
				if (curAssignDescr.Assignment is AssignmentExpression)
					if (((AssignmentExpression)curAssignDescr.Assignment).LeftSide.Range.Contains(currentPoint))
						return curAssignDescr;
				if (curAssignDescr.Assignment is ArgumentDirectionExpression)
					if (curAssignDescr.Assignment.Range.Contains(currentPoint))
						return curAssignDescr;
			}
			return null;
		}
		/// <summary>
		/// Stays Empty when there is no active assignment or it has no parent. Otherwise the range
		/// runs from the start of the element returned by GetLastBlockParent for the active
		/// assignment to the end of the member.
		/// </summary>
		protected override void DefinePasteRange() {
			_PasteRange = SourceRange.Empty;
			if (_ActiveAssignment == null || _ActiveAssignment.Assignment == null || _ActiveAssignment.Assignment.Parent == null)
				return;
			SourcePoint start = InformationUtils.GetLastBlockParent(_ActiveAssignment.Assignment).Range.Start;
			SourcePoint end = InformationUtils.GetMemberRangeEnd(_ActiveMember);
			_PasteRange = new SourceRange(start, end);
		}
		/// <summary>
		/// A null or empty name yields an empty string. Otherwise the name is converted with
		/// PropertyNameFromLocal, wrapped in the configured prefix and suffix, and then formatted
		/// as a local name. For example, prefix "new" and suffix "2" give "new" + converted name +
		/// "2".
		/// </summary>
		protected override string ProcessDeclarationName(string oldName) {
			if (oldName == null || oldName.Length == 0)
				return string.Empty;
			SplitVariableOptions options = OptSplitVariable.GetOptions();
			options.ActiveLanguage = string.Empty;
			string prefix = options.ActiveRecord.Prefix;
			string suffix = options.ActiveRecord.Suffix;
			string propertyName = CodeRush.Strings.Get("PropertyNameFromLocal", oldName);
			propertyName = string.Format("{0}{1}{2}", prefix, propertyName, suffix);
			return CodeRush.Strings.Get("FormatLocalName", propertyName);
		}
		/// <summary>
		/// Returns the first split-point assignment in list order that lies inside the paste range,
		/// skipping the original declaration itself.
		/// </summary>
		LanguageElement GetFirstSplitableAssignment() {
			for (int i = 0; i < _AssignmentDescriptions.Count; i++) {
				AssignmentDescription desc = (_AssignmentDescriptions[i] as AssignmentDescription);
				if (!desc.UseAsSplitPoint)
					continue;
				if (desc.Assignment == _Declaration)
					continue;
				LanguageElement element = desc.Assignment;
				if (_PasteRange.Contains(element.Range))
					return element;
			}
			return null;
		}
		/// <summary>
		/// In and ref parameters already hold a value on entry, so they count as initialized; any
		/// other direction, or a local, does not.
		/// </summary>
		bool IsInitializedParam(BaseVariable element) {
			if (element == null)
				return false;
			Param param = element as Param;
			if (param == null)
				return false;
			return param.Direction == ArgumentDirection.In || param.Direction == ArgumentDirection.Ref;
		}
		/// <summary>
		/// Decides whether the new declaration copies the old variable's value; an empty insertion
		/// point always copies. For an explicit declaration, the code between its end and insPos is
		/// checked. If the old variable was not initialized there, not modified there, and is not
		/// an in or ref parameter, there is nothing to copy and the answer is false.
		/// </summary>
		bool GetInitializationNecessity(SourcePoint insPos) {
			if (insPos.IsEmpty)
				return true;
			if (_Declaration != null && !_Declaration.IsImplicit) {
				SourceRange interestRange = new SourceRange(_Declaration.Range.End, insPos);
				NodesSelection selection = NodesSelection.Get(_ActiveMember, interestRange);
				VariableUsageInfo usageInfo = VariableUsageInfo.Calculate(_Declaration, selection);
				if (!(usageInfo.IsInitialized || usageInfo.IsModifiedInsideRange || IsInitializedParam(_Declaration)))
					return false;
			}
			LanguageElement splitableAssignment = GetFirstSplitableAssignment();
			if (splitableAssignment == null)
				return true;
			// An expression-level assignment is lifted to its enclosing statement or variable. If
			// that element completes the previous one, the previous sibling is used instead, so
			// that its start can be compared with insPos.
			if (splitableAssignment is ArgumentDirectionExpression || splitableAssignment is AssignmentExpression) {
				LanguageElement parentStatementOrVariable = splitableAssignment.GetParentStatementOrVariable();
				if (parentStatementOrVariable != null)
					splitableAssignment = parentStatementOrVariable;
				if (splitableAssignment.CompletesPrevious)
					splitableAssignment = splitableAssignment.PreviousSibling;
			}
			// No initializer is needed when the first splittable assignment starts exactly at
			// insPos, because that assignment immediately overwrites the new local.
			return splitableAssignment.Range.Start != insPos;
		}
		/// <summary>
		/// Records nothing when insPos is empty, no element or parenting statement encloses it, or
		/// the language reports no block start or end point. Otherwise it queues a start and/or end
		/// tag insertion in a fresh DocChangeElement.
		/// </summary>
		void SaveBlockArgs(SourcePoint insPos) {
			if(insPos.IsEmpty)
				return;
			LanguageElement currentElement = _ActiveDocument.FileNode.GetChildAt(insPos);
			if(currentElement == null)
				return;
			ParentingStatement parent = currentElement.GetParentParentingStatement() as ParentingStatement;
			if(parent == null)
				return;
			BlockInformationArgs args = CodeRush.Language.GetBlockNecessityInformation(parent);
			if(args.BlockStartPoint.IsEmpty && args.BlockEndPoint.IsEmpty)
				return;
			_DocChange = new DocChangeElement(_ActiveDocument);
			if(!args.BlockStartPoint.IsEmpty) {
				_StartBlock = new IndentionInsertTextChange(_DocChange, args.BlockStartPoint, args.BlockStartTag );
				_StartBlock.PushStartBorder = false;
				_StartBlock.PushEndBorder = false;
				_DocChange.AddChange(_StartBlock);
			}
			if(!args.BlockEndPoint.IsEmpty) {
				_EndBlock = new IndentionInsertTextChange(_DocChange, args.BlockEndPoint, args.BlockEndTag);
				_DocChange.AddChange(_EndBlock);
			}
		}
		/// <summary>
		/// The fields are cleared in finally so that a failed apply does not leave stale changes
		/// for the next call.
		/// </summary>
		void InsertBlockTags() {
			if(_DocChange == null)
				return;
			try {
				_DocChange.ApplyChanges();
			}
			finally {
				_DocChange = null;
				_StartBlock = null;
				_EndBlock = null;
			}
		}
		/// <summary>
		/// The name range is computed from insPos before any text is inserted. A line break and
		/// indentation are appended when code follows on the same line, and a leading line break is
		/// inserted after binding, which moves the declaration down a line.
		/// </summary>
		void AddDeclaration(string declaration, SourcePoint insPos, int namePos, out SourceRange nameRange) {
			nameRange = new SourceRange(insPos.Line, insPos.Offset + namePos, insPos.Line,
				insPos.Offset + namePos + _NewVariableName.Length);
			bool isStartNeed = CodeRush.StrUtil.IsStartLineTerminatorNeeded(_ActiveDocument, insPos);
			if (CodeRush.StrUtil.IsEndLineTerminatorNeeded(_ActiveDocument, insPos)) {
				declaration = string.Format("{0}{1}", declaration, "\r\n");
				string line = _ActiveDocument.GetLine(insPos.Line);
				if (line != null && line != string.Empty) {
					string leadingWhite = CodeRush.StrUtil.GetLeadingWhiteSpace(line);
					declaration = string.Format("{0}{1}", declaration, leadingWhite);
				}
			}
			_ActiveDocument.InsertText(insPos, declaration);
			nameRange.BindToCode(_ActiveDocument);
			if (isStartNeed)
				_ActiveDocument.InsertText(insPos, "\r\n");
		}
		/// <summary>
		/// The name range is measured from the assignment's start, so the name must sit on the
		/// declaration's first line at offset namePos.
		/// </summary>
		void AssignmentToDeclaration(Assignment assg, string declaration, int namePos, out SourceRange nameRange) {
			nameRange = new SourceRange(assg.Range.Start.Line,
				assg.Range.Start.Offset + namePos, assg.Range.Start.Line,
				assg.Range.Start.Offset + namePos + _NewVariableName.Length);
			_ActiveDocument.SetText(assg.Range, declaration);
			nameRange.BindToCode(_ActiveDocument);
		}
		protected override void AddDeclaration(ArrayList ranges, out SourceRange nameRange,
			out bool firstAssignmentWasTransformed) {
			firstAssignmentWasTransformed = false;
			// Falls back to the start of the active assignment when the helper yields no position.
			SourcePoint insPos = DeclarationHelper.GetNewDeclarationPos(_ReferenceDescriptions);
			if (insPos.IsEmpty)
				insPos = _ActiveAssignment.Assignment.Range.Start;
			TypeReferenceExpression declarationType = null;
			if (_Declaration.MemberTypeReference != null)
				declarationType = _Declaration.MemberTypeReference.Clone() as TypeReferenceExpression;
			Assignment FirstRenamingAssignment = InformationUtils.GetFirstRenamingAssignment(_AssignmentDescriptions, _ReferenceDescriptions);
			// When the first renaming assignment begins at the insertion point, it is rewritten
			// into the declaration with its own right side as the initializer, and the out flag
			// reports that.
			if (FirstRenamingAssignment != null && FirstRenamingAssignment.Range.Start == insPos) {
				firstAssignmentWasTransformed = true;
				int namePos;
				string decl = InformationUtils.GenerateDeclaration(_NewVariableName, declarationType,
					FirstRenamingAssignment.Expression,
					true, out namePos);
				SaveBlockArgs(insPos);
				try {
					AssignmentToDeclaration(FirstRenamingAssignment, decl, namePos, out nameRange);
				}
				finally {
					InsertBlockTags();
				}
			} else {
				int namePos;
				bool initialize = GetInitializationNecessity(insPos);
				string decl = InformationUtils.GenerateDeclaration(_NewVariableName, declarationType,
					_Declaration.Name, initialize, out namePos);
				SaveBlockArgs(insPos);
				try {
					AddDeclaration(decl, insPos, namePos, out nameRange);
				}
				finally {
					InsertBlockTags();
				}
			}
		}
		#region Service information
		string Cursor {
			get {
				return CodeRush.TextCommands.Format("Cursor");
			}
		}
		string BlockAnchor {
			get {
				return CodeRush.TextCommands.Format("BlockAnchor");
			}
		}
		/// <summary>
		/// True only when the paste range is non-empty and encloses the old declaration.
		/// </summary>
		bool DeclarationInRange {
			get {
				return !_PasteRange.IsEmpty && _PasteRange.Contains(_Declaration.Range);
			}
		}
		/// <summary>
		/// Recomputes the paste range and filters the reference descriptions, then applies the same
		/// fallback position as AddDeclaration.
		/// </summary>
		public SourcePoint DeclarationPoint {
			get {
				DefinePasteRange();
				FilterReferenceDescriptions();
				SourcePoint insPos = DeclarationHelper.GetNewDeclarationPos(_ReferenceDescriptions);
				if(insPos.IsEmpty)
					insPos = _ActiveAssignment.Assignment.Range.Start;
				return insPos;
			}
		}
		/// <summary>
		/// Mirrors the branch choice in AddDeclaration without editing the document. In the
		/// transformed case, the text is generated without an initializer and one trailing
		/// semicolon is removed.
		/// </summary>
		public string DeclarationCode {
			get {
				SourcePoint insPos = DeclarationPoint;
				Assignment FirstRenamingAssignment =
					InformationUtils.GetFirstRenamingAssignment(_AssignmentDescriptions, _ReferenceDescriptions);
				TypeReferenceExpression declarationType = null;
				if(_Declaration.MemberTypeReference != null)
					declarationType = _Declaration.MemberTypeReference.Clone() as TypeReferenceExpression;
				if(FirstRenamingAssignment != null && FirstRenamingAssignment.Range.Start == insPos) {
					int namePos;
					string decl = InformationUtils.GenerateDeclaration(_NewVariableName, declarationType,
						null, false, out namePos);
					if(decl.EndsWith(";"))
						decl = decl.Remove(decl.Length - 1, 1);
					return decl;
				} else {
					int namePos;
					bool initialize = GetInitializationNecessity(insPos);
					string decl = InformationUtils.GenerateDeclaration(_NewVariableName, declarationType,
						_Declaration.Name, initialize, out namePos);
					return decl;
				}
			}
		}
		#endregion
	}
	#endregion
}
