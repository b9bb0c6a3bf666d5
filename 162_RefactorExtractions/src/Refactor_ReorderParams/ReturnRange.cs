/*
 * Describes a return statement inside a CodeRange's saved text and rewrites it there: it can
 * insert an assignment of the returned expression ahead of the return, drop the expression or the
 * whole return, or replace the expression with a parameter name. The constructor reads the
 * statement's text, works out whether a block is needed, and registers TextReferences for the
 * statement and its expression. Those references move as the CodeRange is edited, so later edits
 * look up live positions through them. UpdateFromReferences copies those positions and texts back
 * into the snapshot fields.
 */
using System;
using System.Collections;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Text;
using StructuralParser = DevExpress.CodeRush.StructuralParser;

namespace Refactor_ReorderParams
{
	public class ReturnRange  
	{

		/// <summary>
		/// Owner of the buffer and every reference below; null when the constructor returned early
		/// on null input.
		/// </summary>
		CodeRange _CodeRange;

		/// <summary>
		/// Range of the whole return statement, rebased from document coordinates to the saved
		/// text.
		/// </summary>
		StructuralParser.SourceRange _Range;
		StructuralParser.SourceRange _ExpressionRange;

		TextReference _ReturnReference;
		TextReference _InnerReturnReference;
		TextReference _ExpressionReference;

		string _Text;

		/// <summary>
		/// Fixed at construction; ChangeExpressionFromDeclaratiom uses it even after _Expression
		/// changes.
		/// </summary>
		bool _ExpressionPresence;
		string _Expression;

		/// <summary>
		/// True when the return is the sole, unbraced body of a single-statement parent, so an
		/// inserted assignment needs braces around it.
		/// </summary>
		bool _NeedBlock;
		bool _IsLastStatement;

		/// <summary>
		/// Both arguments are required; if either is null the object keeps every field unset.
		/// </summary>
		public ReturnRange(Return element, CodeRange codeRange)
		{
			if (element == null)
				return;
			if (codeRange == null)
				return;

			_CodeRange = codeRange;

			_Range = element.Range.ExtractFromDocument(codeRange.SaveTextRange.Start);
			_Text = CodeRush.StrUtil.GetText(codeRange.SaveText, _Range);

			_NeedBlock = element.Parent is ParentToSingleStatement && !((ParentingStatement)(element.Parent as ParentToSingleStatement)).HasBlock;

			_IsLastStatement = false;
			if (element.Expression != null)
			{
				_ExpressionRange = element.Expression.Range.ExtractFromDocument(codeRange.SaveTextRange.Start);
				_Expression = CodeRush.StrUtil.GetText(codeRange.SaveText, _ExpressionRange);
			}
			else
			{
				// With no expression the expression range is an empty point at the statement end.
				// In C#, C/C++ and JavaScript it steps back one character, before the terminator,
				// so "return;" later receives text at the semicolon.
				int index = CodeRush.StrUtil.ToIndex(codeRange.Text, _Range.End);
				if (codeRange.CodeEditor.ActiveLanguage == "CSharp" || 
					codeRange.CodeEditor.ActiveLanguage == "C/C++" ||
					codeRange.CodeEditor.ActiveLanguage == "JavaScript")
				    index--;
				StructuralParser.SourcePoint point = CodeRush.StrUtil.ToSourcePoint(codeRange.Text, index);
				_ExpressionRange = new StructuralParser.SourceRange(point, point);
				_Expression = string.Empty;				
			}

			_ExpressionPresence = _Expression.Length != 0;
			DefineLastStatementFlag(element);
			DefineReferences();
		}
		
		/// <summary>
		/// True when non-blank text precedes the reference on its line, for example the "if (x)" in
		/// "if (x) return y;", so the opening brace must start on a new line.
		/// </summary>
		bool GetOpenTerminatorNecessity(TextReference reference)
		{
			StringServices stringServices = CodeRush.StrUtil;
			string code = _CodeRange.Text;
			return stringServices.GetLineText(code, reference.Range.Start.Line).Substring(0, reference.Range.Start.Offset - 1).Trim().Length > 0;
		}

		/// <summary>
		/// Only a return outside any case, switch, default, try, automatic block or block can count
		/// as last, and then only when no statement would execute after it.
		/// </summary>
		void DefineLastStatementFlag(Statement element)
		{
			_IsLastStatement = false;
			
			if (element == null)
				return;
			if (element.GetParent(LanguageElementType.CaseLabel) != null)
				return;
			if (element.GetParent(LanguageElementType.SwitchStatement) != null)
				return;
			if (element.GetParent(LanguageElementType.DefaultLabel) != null)
				return;
			if (element.GetParent(LanguageElementType.Try) != null)
				return;
			if (element.GetParent(LanguageElementType.AutomaticBlock) != null)
				return;
			if (element.GetParent(LanguageElementType.Block) != null)
				return;

			_IsLastStatement = CodeRush.Source.GetNextStatementToExecute(element) == null;
		}

		/// <summary>
		/// Wraps the reference in braces for C-like languages when _NeedBlock is set. The closing
		/// tag is pasted after the opening one, at the reference's end.
		/// </summary>
		void MakeBlock(TextReference reference)
		{
			if (CodeRush.Language.IsCSharp || CodeRush.Language.IsCPlusPlus || CodeRush.Language.IsJavaScript)
				if (_NeedBlock)
				{
					string blockOpenTag = RefactorUtils.GenerateBlockOpenTag(_CodeRange.CodeEditor.ActiveLanguage) + "\r\n";
					if (GetOpenTerminatorNecessity(reference))
						blockOpenTag = "\r\n" + blockOpenTag;
					string blockCloseTag = "\r\n" + RefactorUtils.GenerateBlockCloseTag(_CodeRange.CodeEditor.ActiveLanguage);
					_CodeRange.PasteText(blockOpenTag, reference.Range.Start, true);
					_CodeRange.PasteText(blockCloseTag, reference.Range.End, true);
				}
		}

		void DefineReferences()
		{
			// Assignments are pasted at this reference's start, and OffsetStartPos is switched off
			// for it alone. _InnerReturnReference starts on the same range but is the one
			// RemoveExpression deletes.
			_ReturnReference = _CodeRange.CreateReference(_Range);
			_ReturnReference.OffsetStartPos = false;
			
			_InnerReturnReference = _CodeRange.CreateReference(_Range);

			_ExpressionReference = _CodeRange.CreateReference(_ExpressionRange);
		}
		
		/// <summary>
		/// For Basic, drops one trailing line break and appends " : " as a statement separator.
		/// That is skipped only when notProcessIfLast is set and this return is the last statement.
		/// For C/C++, it makes sure the text ends in a line break.
		/// </summary>
		void ProcessReference(bool notProcessIfLast, ref string reference)
		{
			LineTerminator lt = CodeRush.StrUtil.GuessLineTerminator(reference);
			string lineTerminatorText = CodeRush.StrUtil.GetLineTerminatorText(lt);

			if (_CodeRange.CodeEditor.ActiveLanguage == "Basic")
			{
				if (lineTerminatorText != null && lineTerminatorText.Length > 0 && reference.EndsWith(lineTerminatorText))
				{
					int index = reference.LastIndexOf(lineTerminatorText);
					reference = reference.Remove(index, reference.Length - index);
				}
				
				if (!notProcessIfLast || !_IsLastStatement)
					reference = reference + string.Format(" {0} ", ":");
			}

			if (_CodeRange.CodeEditor.ActiveLanguage == "C/C++")
				if (!CodeRush.StrUtil.EndsWithLineTerminator(reference))
					reference = reference + lineTerminatorText;
		}

		string GenerateNewAssignment(string name, string expression, out TagText namePos, out TagText assignPos)
		{
			return GenerateNewAssignment(name, expression, false, out namePos, out assignPos);
		}
		
		string GenerateNewAssignment(string name, string expression, bool notProcessIfLast, out TagText namePos, out TagText assignPos)
		{
			string assignment = RefactorUtils.GenerateAssignmentCode(name, expression, _CodeRange.CodeEditor.UseLinkTags, out namePos, out assignPos);
			ProcessReference(notProcessIfLast, ref assignment);

			return assignment;
		}

		/// <summary>
		/// Smallest StartPos in the list, or -1 for a null or empty list.
		/// </summary>
		int GetFirstReferencePos(ArrayList references)
		{
			if (references == null || references.Count == 0)
				return -1;

			int firstPos = (references[0] as TextReference).StartPos;
			for (int i = 0; i < references.Count; i++)
			{
				if ((references[i] as TextReference).StartPos < firstPos)
					firstPos = (references[i] as TextReference).StartPos;
			}			
			
			return firstPos;
		}

		/// <summary>
		/// Moves each reference in place by offset, so its length is unchanged.
		/// </summary>
		public void ShiftReferences(ArrayList references, int offset)
		{
			if (references == null || references.Count == 0)
				return;

			for (int i = 0; i < references.Count; i++)
			{
				TextReference reference = (TextReference)references[i];
				int start = reference.StartPos + offset;
				int end = reference.EndPos + offset;
				reference.StartPos = start;
				reference.EndPos = end;
			}
		}

		/// <summary>
		/// Sorts the list, then moves it so the first reference starts at point and the others keep
		/// their spacing. For example, references at 40 and 47 moved to index 100 end up at 100 and
		/// 107.
		/// </summary>
		public void MoveReferencesToPoint(ArrayList references, StructuralParser.SourcePoint point)
		{
			if (references == null || references.Count == 0 || point.IsEmpty)
				return;

			references.Sort(new TextReferenceComparer());
			int index = _CodeRange.ToIndex(point);
			int firstReferencePos = (references[0] as TextReference).StartPos;
			for (int i = 0; i < references.Count; i++)
			{
				TextReference reference = (TextReference)references[i];
				int start = reference.StartPos - firstReferencePos + index;
				int end = reference.EndPos - firstReferencePos + index;
				reference.StartPos = start;
				reference.EndPos = end;
			}
		}

		/// <summary>
		/// Gives the shift from a link's place in the return's expression to its place in the new
		/// assignment. For "return x;" the expression sits 7 past the return start; if the
		/// assignment's expression starts at 4, the result is -3.
		/// </summary>
		int GetNewReferencesOffset(int newReferencesPos)
		{
			int result = 0;
			if (_ReturnReference == null || _ExpressionReference == null)
				return result;
			int offset = _ExpressionReference.StartPos - _ReturnReference.StartPos;
			return newReferencesPos - offset;
		}
		
		public void UpdateFromReferences()
		{
			_Text = _ReturnReference.Text;
			_Range = _ReturnReference.Range;
			_Expression = _ExpressionReference.Text;
			_ExpressionRange = _ExpressionReference.Range;
		}
		
		public void NewAssignmentFromDeclaration(ParamDeclaration declaration)
		{
			NewAssignmentFromDeclaration(declaration, false);
		}

		/// <summary>
		/// Pastes "name = expression" before the return, moves the expression's links onto the copy
		/// in the assignment and adds braces if needed. It returns the copy's range, or an empty
		/// range when there is no declaration or no expression.
		/// </summary>
		public StructuralParser.SourceRange NewAssignmentFromDeclaration(ParamDeclaration declaration, bool notProcessIfLast)
		{
			if (declaration == null || _ExpressionReference == null || _ExpressionReference.Range.IsEmpty)
				return StructuralParser.SourceRange.Empty;

			TagText namePos, assignPos;
			string assignment = GenerateNewAssignment(declaration.Name, _Expression, notProcessIfLast, out namePos, out assignPos);
			int offset = GetNewReferencesOffset(assignPos.StartIndex);
			
			// The links are cloned before the expression's link references are removed, so their
			// positions can be shifted and added back after the paste.
			ArrayList references = _CodeRange.CloneLinks(_ExpressionReference.Range);
			_CodeRange.RemoveLinksReferencesFromRange(_ExpressionReference.Range);

			int startPos = _ReturnReference.StartPos;
			_CodeRange.PasteText(assignment, _ReturnReference.Range.Start, true);

			string reference = assignment;
			CodeRush.StrUtil.RemoveMultiLinkTags(ref reference);
			// Finds the copy as the last match in the tag-stripped assignment, offset by the
			// return's start before the paste. The end index is inclusive.
			int expressionStartPos = reference.LastIndexOf(_Expression) + startPos;
			int expressionEndPos = expressionStartPos + _Expression.Length - 1;
		
			StructuralParser.SourceRange expressionRange = _CodeRange.ToSourceRange(expressionStartPos, expressionEndPos);
			TextReference expression = _CodeRange.CreateReference(expressionRange);

			ShiftReferences(references, offset);
			if (references != null && references.Count > 0)
				_CodeRange.AddLinks(references);
			MakeBlock(_ReturnReference);

			return expression.Range;
		}
		
		/// <summary>
		/// For a return that is not last, deletes only its expression. For a last return, deletes
		/// the whole statement and then its line if it is left empty.
		/// </summary>
		public void RemoveExpression()
		{
			TextReference reference = null;

			if (!_IsLastStatement && _Expression.Length > 0 && _ExpressionReference != null)
				reference = _ExpressionReference;
			else if (_IsLastStatement && _InnerReturnReference != null)
				reference = _InnerReturnReference;

			if (reference != null)
				if (!reference.Range.IsEmpty)
				{
					StructuralParser.SourceRange range = reference.Range;
					if (reference == _ExpressionReference) 
						range.Start = range.Start.OffsetPoint(0, -1);
					_CodeRange.RemoveLinksReferencesFromRange(range);
					_CodeRange.SetText(range, string.Empty);
					_CodeRange.RemoveEmptyLine(range.Start.Line);
				}
		}

		/// <summary>
		/// When there was no expression, a leading space is inserted, so "return;" becomes "return
		/// name;". When the declaration is linked, a link is created over just the name, past that
		/// space.
		/// </summary>
		public void ChangeExpressionFromDeclaratiom(ParamDeclaration declaration)
		{
			string space = string.Empty;
			if (_Expression.Length == 0)
				space = " ";
			string name = declaration.Name;
			string expression = space + name;
			
			if (_ExpressionPresence)
			{	
				_CodeRange.RemoveReferencesFromRange(_ExpressionReference.Range);
				_ExpressionReference.Text = expression;
			}
			else
				_CodeRange.PasteText(expression, _ExpressionReference.Range.Start, false);

			if (declaration.IsLink)
			{
				int start = CodeRush.StrUtil.ToIndex(_CodeRange.Text, _ExpressionReference.Range.Start) + space.Length;
				_CodeRange.CreateLink(start, start + name.Length - 1, declaration.LinkList);
			}
		}

		TextReference ReturnReference { get { return _ReturnReference; } }

		/// <summary>
		/// Range, StartPos and EndPos read the live return reference; they are empty or -1 when
		/// construction returned early.
		/// </summary>
		public StructuralParser.SourceRange Range
		{
			get { return (ReturnReference != null) ? ReturnReference.Range : StructuralParser.SourceRange.Empty; }
		}
		
		public int StartPos
		{
			get { return (ReturnReference != null) ? ReturnReference.StartPos : -1; }
		}
		
		public int EndPos
		{
			get { return (ReturnReference != null) ? ReturnReference.EndPos : -1; }
		}

		/// <summary>
		/// ExpressionRange, Text and Expression are snapshots that only change through their
		/// setters or UpdateFromReferences.
		/// </summary>
		public StructuralParser.SourceRange ExpressionRange
		{
			get{ return _ExpressionRange; }
			set 
			{
				if (_ExpressionRange == value)
					return;

				_ExpressionRange = value;
			}
		}
		
		public string Text
		{
			get { return _Text; }
			set
			{
				if (_Text == value)
					return;

				_Text = value;
			}
		}
		
		public bool NeedBlock { get { return _NeedBlock; } }
		public bool IsLastStatement { get { return _IsLastStatement; } }
		public string Expression
		{
			get{ return _Expression; }
			set 
			{
				if (_Expression == value)
					return;

				_Expression = value;
			}
		}
	}
}
