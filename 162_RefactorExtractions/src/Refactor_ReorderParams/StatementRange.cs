/*
 * Describes a variable declaration or assignment inside a CodeRange so it can be rewritten in
 * place. An initialized declaration can become a plain assignment, and an assignment can become an
 * initialized declaration. The constructors record the name, type and expression text. They
 * register TextReferences for this statement and for the whole declaration it belongs to, and they
 * collect the links found over the name and the expression. ChangeStatementText replaces the
 * statement text, then moves those collected links onto the name and expression in the new text
 * and adds them back.
 */
using System;
using System.Collections;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Text;

namespace Refactor_ReorderParams
{
	public class StatementRange
	{
		string _Name;
		string _Type;
		string _Expression;
		
		TextReference _ExpressionReference;

		StatementType _StatementType;
		/// <summary>
		/// True for a variable sharing one declaration with others, where only its own part can be
		/// replaced.
		/// </summary>
		bool _InDeclarationList;
		
		/// <summary>
		/// Set by RefactorUtils.GetVariableRange; when true, clearing the statement leaves a single
		/// space instead of nothing.
		/// </summary>
		bool _ContainsNecesserySpaces;

		TextReference _TotalReference;
		TextReference _StatementReference;

		ArrayList _NameLinks;
		ArrayList _ExpressionLinks;

		CodeRange _CodeRange;
		CodeEditor _CodeEditor;
		/// <summary>
		/// Distance from the expression start to its earliest link, or -1 when the expression has
		/// no links.
		/// </summary>
		int _FirstExpressionLinkOffset;
		
		/// <summary>
		/// Shared setup: the name defaults to the element's name, and both references are created
		/// before the type-specific constructors fill in the rest.
		/// </summary>
		private StatementRange(CodeRange codeRange, LanguageElement element)
		{
			_CodeRange = codeRange;
			_CodeEditor = codeRange.CodeEditor;
			_Name = element.Name;
			_Expression = string.Empty;
			_Type = string.Empty;

			_InDeclarationList = false;
			_ContainsNecesserySpaces = false;

			_StatementReference = CreateStatementReference(element);
			_TotalReference = CreateTotalReference(element);

			_NameLinks = null;
			_ExpressionLinks = null;
		}

		public StatementRange(CodeRange codeRange, Variable variable) : this(codeRange, variable as LanguageElement)
		{			
			_Type = variable.MemberType;
			_StatementType = StatementType.Variable;
			_InDeclarationList = variable.IsInDeclarationList;
			
			// Only an initialized variable has an expression and links to keep; otherwise the type
			// stays Variable.
			if (variable is InitializedVariable)
			{
				InitializedVariable initializedVariable = variable as InitializedVariable;
				SourcePoint clipboardPoint = _CodeRange.SaveTextRange.Start;

				SourceRange where = initializedVariable.NameRange;
				SourceRange expressionRange = initializedVariable.Expression.Range;
				SourceRange variableExpressionSourceRange = expressionRange.ExtractFromDocument(_CodeRange.SaveTextRange.Start);
				
				_Expression = RefactorUtils.GetText(_CodeEditor.TextDocument, _CodeEditor.FileNode, expressionRange);
				_ExpressionReference = codeRange.CreateReference(expressionRange);
				
				_StatementType = StatementType.InitializedVariable;

				_NameLinks = _CodeRange.GetLinksInRange(where.ExtractFromDocument(clipboardPoint));
				_ExpressionLinks = _CodeRange.GetLinksInRange(variableExpressionSourceRange);

				_FirstExpressionLinkOffset = GetFirstExpressionLinkOffset(variableExpressionSourceRange.Start, _ExpressionLinks);
			}
		}
		
		public StatementRange(CodeRange codeRange, Assignment assignment) : this(codeRange, assignment as LanguageElement)
		{
			SourceRange expressionRange = assignment.Expression.Range;
			_Expression = RefactorUtils.GetText(_CodeEditor.TextDocument, _CodeEditor.FileNode, expressionRange);
			_ExpressionReference = codeRange.CreateReference(expressionRange);
			
			SourceRange assignmentExpressionSourceRange = expressionRange.ExtractFromDocument(_CodeRange.SaveTextRange.Start);
			_ExpressionLinks = _CodeRange.GetLinksInRange(assignmentExpressionSourceRange);

			_StatementType = StatementType.Assignment;
			_FirstExpressionLinkOffset = GetFirstExpressionLinkOffset(assignmentExpressionSourceRange.Start, _ExpressionLinks);

			// The name and name links are taken from the left side only when it is a plain element
			// reference with no child nodes; otherwise the element's own name is kept.
			if (assignment.LeftSide is ElementReferenceExpression && assignment.LeftSide.NodeCount == 0)
			{
				ElementReferenceExpression leftSide = assignment.LeftSide as ElementReferenceExpression;
				_Name = RefactorUtils.GetText(_CodeEditor.TextDocument, _CodeEditor.FileNode, leftSide.Range);
				_NameLinks = _CodeRange.GetLinksInRange(leftSide.Range.ExtractFromDocument(_CodeRange.SaveTextRange.Start));
			}
		}

		public static StatementRange FromVariable(CodeRange codeRange, Variable variable)
		{
			if (variable == null)
				return null;

			return new StatementRange(codeRange, variable);
		}
		
		public static StatementRange FromAssignment(CodeRange codeRange, Assignment assignment)
		{
			if (assignment == null)
				return null;

			return new StatementRange(codeRange, assignment);
		}

		/// <summary>
		/// Returns null when the method is null or no direct child variable has that name.
		/// </summary>
		public static StatementRange FromMethod(CodeRange codeRange, Method method, string name)
		{
			if (method == null)
				return null;
			Variable variable = FindVariable(method, name);
			if (variable == null)
				return null;
			return FromVariable(codeRange, variable);
		}

		/// <summary>
		/// For a variable this spans the first to last variable of its declaration list, so it
		/// covers the whole declaration rather than one entry.
		/// </summary>
		private TextReference CreateTotalReference(LanguageElement element)
		{
			if (element == null)
				return null;

			SourcePoint clipboardPoint = _CodeRange.SaveTextRange.Start;
			SourceRange clipboardRange = element.Range;
			if (element is Variable)
			{
				Variable variable = element as Variable;
				Variable firstVariable = variable.FirstVariable;
				Variable lastVariable = variable.LastVariable;

				clipboardRange = new SourceRange(firstVariable.Range.Start, lastVariable.Range.End);
			}
			
			return _CodeRange.CreateReference(clipboardRange.ExtractFromDocument(clipboardPoint));
		}

		/// <summary>
		/// Outside a declaration list this makes a separate reference over the same range as the
		/// total reference.
		/// </summary>
		private TextReference CreateStatementReference(LanguageElement element)
		{
			if (element == null)
				return null;
			if (!(element is Variable) || !((Variable)element).IsInDeclarationList)
				return CreateTotalReference(element);
			
			SourcePoint clipboardPoint = _CodeRange.SaveTextRange.Start;
			SourceRange elementRange = RefactorUtils.GetVariableRange(element as Variable, out _ContainsNecesserySpaces);
			return _CodeRange.CreateReference(elementRange.ExtractFromDocument(clipboardPoint));
		}

		/// <summary>
		/// For example, an expression starting at index 50 with links at 58 and 53 gives 3.
		/// </summary>
		int GetFirstExpressionLinkOffset(SourcePoint expressionPoint, ArrayList expressionLinks)
		{
			if (expressionPoint.IsEmpty || expressionLinks == null || expressionLinks.Count == 0)
				return -1;
			
			int index = _CodeRange.ToIndex(expressionPoint);
			int firstReferencePos = (expressionLinks[0] as TextReference).StartPos;
			for (int i = 1; i < expressionLinks.Count; i++)
			{
				int pos = (expressionLinks[i] as TextReference).StartPos;	
				if (pos < firstReferencePos)
					firstReferencePos = pos;
			}			
			
			return firstReferencePos - index;
		}

		/// <summary>
		/// Checks only the method's direct child nodes and returns the first exact, case-sensitive
		/// name match.
		/// </summary>
		static Variable FindVariable(Method method, string name)
		{
			if (method == null || name == null || name.Length == 0)
				return null;

			for (int i = 0; i < method.NodeCount; i++)
			{
				Variable variable = method.Nodes[i] as Variable;
				if (variable == null)
					continue;
				if (variable.Name == name)
					return variable;
			}

			return null;
		}

		string GetAssignmentText()
		{
			TagText namePos, expressionPos;
			return GetAssignmentText(out namePos, out expressionPos);
		}
		
		string GetAssignmentText(out TagText namePos, out TagText expressionPos)
		{
			string newAssignment = RefactorUtils.GenerateAssignmentCode(_Name, _Expression, _CodeEditor.UseLinkTags, out namePos, out expressionPos).Trim();
			return newAssignment;
		}
		
		string GetInitializedVariableText(TypeReferenceExpression type, out int namePos, out int expressionPos)
		{
			string initializedVariable = RefactorUtils.GenerateVariableCode(_Name, type, _Expression, _CodeEditor.UseLinkTags, out namePos, out expressionPos).Trim();
			return initializedVariable;
		}

		/// <summary>
		/// In Basic, a trailing ":" on the old statement text is carried over to the replacement so
		/// the statement separator is kept.
		/// </summary>
		string ProcessExpansion(string expansion)
		{
			if (expansion == null || expansion == string.Empty)
				return string.Empty;

			if (_CodeRange.CodeEditor.ActiveLanguage != "Basic" || _StatementReference == null)
				return expansion;
			
			if (!_StatementReference.Text.EndsWith(":"))
				return expansion;
			
			return expansion + string.Empty + ":";
		}

		void RemoveAllReferencesFromRange(SourceRange range)
		{
			if (range.IsEmpty)
				return;

			_CodeRange.RemoveLinksReferencesFromRange(range);
		}

		void ClearStatementReference()
		{
			if (_StatementReference == null)
				return;
			
			RemoveAllReferencesFromRange(_StatementReference.Range);

			string newExpansion = string.Empty;
			if (_ContainsNecesserySpaces)
				newExpansion = " ";
			_StatementReference.Text = newExpansion;

			_CodeRange.RemoveEmptyLine(_StatementReference.Range.Start.Line);
		}

		void ChangeStatementReference(string newExpansion)
		{
			if (_StatementReference == null)
				return;
			
			RemoveAllReferencesFromRange(_StatementReference.Range);
			newExpansion = ProcessExpansion(newExpansion);
			_StatementReference.Text = newExpansion;
		}

		/// <summary>
		/// Clones the links first because ChangeStatementReference removes link references in the
		/// range. namePos and expressionPos are made absolute from the statement start read before
		/// the text changes. The expression position also moves to where the first link sat. For
		/// example, start 200, expression at 4 and first-link offset 3 place the links from 207. A
		/// position of -1 skips that group.
		/// </summary>
		void ChangeStatementText(string newExpansion, int namePos, int expressionPos)
		{
			if (newExpansion == null)
				return;
			
			ArrayList nameLinks = SmartTextBuffer.CloneLinks(_NameLinks);
			ArrayList expressionLinks = SmartTextBuffer.CloneLinks(_ExpressionLinks);
			
			if (namePos >= 0)
				namePos += _StatementReference.StartPos;
			if (expressionPos >= 0)
			{
				expressionPos += _StatementReference.StartPos;
				if (_FirstExpressionLinkOffset > 0)
					expressionPos += _FirstExpressionLinkOffset;
			}
			
			ChangeStatementReference(newExpansion);
			
			if (namePos > -1)
			{
				_CodeRange.MoveReferencesToIndex(nameLinks, namePos);
				_CodeRange.AddLinks(nameLinks);
			}
			
			if (expressionPos > -1)
			{
				_CodeRange.MoveReferencesToIndex(expressionLinks, expressionPos);
				_CodeRange.AddLinks(expressionLinks);
			}
		}

		/// <summary>
		/// Outside a declaration list, an initialized variable is replaced by its assignment and a
		/// plain variable is deleted. Inside a list, this variable is removed from the list, and if
		/// it was initialized its assignment is pasted on its own line at the start of the whole
		/// declaration.
		/// </summary>
		public void TransformToAssignment()
		{
			if (_StatementReference == null)
				return;

			if (!_InDeclarationList)
			{
				if (_StatementType == StatementType.InitializedVariable)
				{
					TagText namePos = TagText.Empty, expressionPos = TagText.Empty;
					string newAssignment = GetAssignmentText(out namePos, out expressionPos);
					ChangeStatementText(newAssignment, namePos.StartIndex, expressionPos.StartIndex);
				}
				else
					ClearStatementReference();
				return;
			}
			
			ClearStatementReference();
			if (_StatementType == StatementType.InitializedVariable)
			{
				SourcePoint totalStartPoint = _TotalReference.Range.Start;
				string newAssignment = GetAssignmentText();
				newAssignment += "\r\n";
				_CodeRange.PasteText(newAssignment, totalStartPoint, true);
			}
		}

		/// <summary>
		/// Does nothing unless this describes an assignment; the name, type and expression become
		/// one initialized declaration.
		/// </summary>
		public void TransformToInitializedVariable(TypeReferenceExpression type)
		{
			if (_StatementReference == null || _StatementType != StatementType.Assignment)
				return;
			int namePos, expressionPos;
			string newInitializedVariable = GetInitializedVariableText(type, out namePos, out expressionPos);
			ChangeStatementText(newInitializedVariable, namePos, expressionPos);
		}

		/// <summary>
		/// Refreshes only the expression text from its live reference, or sets it to empty when
		/// there is none.
		/// </summary>
		public void UpdateFromReferences()
		{
			_Expression = _ExpressionReference == null ? string.Empty : _ExpressionReference.Text;
		}

		public string Name { get { return _Name; } }
		public string Type { get { return _Type; } }
		public string Expression { get { return _Expression; } }
		public StatementType StatementType { get { return _StatementType; } }
		public TextReference StatementReference { get { return _StatementReference; } }
	}
}
