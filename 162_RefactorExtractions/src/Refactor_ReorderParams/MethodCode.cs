/*
 * Captures a method body as an editable code range and records, once at construction, the places a
 * return-value rewrite touches: return statements, a single variable returned by every return, the
 * first top-level assignments to parameters, references to an implicit result variable, and the
 * block start and end positions. SetReturnParameter compares the requested return parameter with
 * the original and runs one of three rewrites: turning a procedure into a function, a function
 * into a procedure, or switching which parameter is returned. All edits go through the code range,
 * so RestoreState can roll back one attempt before the next. Instances come only from FromMethod,
 * which rejects methods without a body.
 */
using System;
using System.Collections;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor;
using DevExpress.CodeRush.Diagnostics;

namespace Refactor_ReorderParams {
	public class MethodCode {
		/// <summary>
		/// Editable text from the block start to the end of the method; every paste, link and
		/// reference goes through it, and when it is null almost every method returns without doing
		/// anything.
		/// </summary>
		private CodeRange _CodeRange;
		private CodeEditor _CodeEditor;
		private MethodDeclaration _MethodDeclaration;
		/// <summary>
		/// Return parameter reported by the declaration at construction; SetReturnParameter
		/// compares the requested one against it to choose put, take or change.
		/// </summary>
		private ParamDeclaration _OldReturnParameter;
		private ParamDeclaration _NewReturnParameter;
		private ArrayList _ReturnRanges;
		/// <summary>
		/// True when the block start range is a single point, which is what GetBlockStartRange
		/// builds for Basic; AddDeclaration then inserts at its start rather than after it.
		/// </summary>
		private bool _DoNotHaveBlockStart;
		/// <summary>
		/// These references live inside the code range, so the positions they mark are read after
		/// earlier pastes instead of being fixed at construction.
		/// </summary>
		private TextReference _BlockStartReference;
		private TextReference _BlockEndReference;
		private TextReference _FirstNodeReference;
		/// <summary>
		/// True only when every return statement returns the same unqualified variable.
		/// </summary>
		private bool _ReturnVariableIsDefined;
		private StatementRange _ReturnVariableRange;
		/// <summary>
		/// StatementRange entries for top-level first assignments to parameters, later turned into
		/// initialized declarations by AddDeclaration.
		/// </summary>
		private ArrayList _ParamAssignmentRanges;
		private ArrayList _ResultReferenceRanges;
		/// <summary>
		/// Set by SetReturnParameter when the trimmed code range text differs after the rewrite.
		/// </summary>
		private bool _ExpansionWasChanged;
		/// <summary>
		/// False when the last non-comment node is a return or throw, so no trailing return is
		/// appended.
		/// </summary>
		private bool _NeedToPasteReturn;

		/// <summary>
		/// _ReturnRanges is created before Initialize because ClearFlags calls Clear on it.
		/// </summary>
		private MethodCode(MethodDeclaration methodDeclaration, Method method) {
			_MethodDeclaration = methodDeclaration;
			_CodeEditor = methodDeclaration.CodeEditor;
			_ReturnRanges = new ArrayList();
			Initialize(method);
		}

		/// <summary>
		/// Returns null for a null declaration, a null method or a method without a body, so
		/// callers must check the result.
		/// </summary>
		public static MethodCode FromMethod(MethodDeclaration methodDeclaration, Method method) {
			if (methodDeclaration == null)
				return null;
			if (method == null || !HasBody(method))
				return null;
			return new MethodCode(methodDeclaration, method);
		}
		
		/// <summary>
		/// Abstract methods and prototypes have no body; a partial method counts only when its
		/// block code range is not empty.
		/// </summary>
		private static bool HasBody(Method method) {
			if (method == null || method.IsAbstract || method as MethodPrototype != null)
				return false;
			if (method.IsPartial) {
				if (method.BlockCodeRange.IsEmpty)
					return false;
			}
			return true;
		}
				
		/// <summary>
		/// Without a source service or an active text view all fields keep their defaults,
		/// _CodeRange stays null and the public operations do nothing. DefineCodeRange must run
		/// first because each later step returns early when _CodeRange is null and creates its
		/// ranges inside it.
		/// </summary>
		private void Initialize(Method method) {
			if (CodeRush.Source == null || CodeRush.TextViews.Active == null || method == null)
				return;
			ClearFlags();
			DefineCodeRange(method);
			DefineReturnRanges(method);
			DefineReturnNecessity(method);
			DefineReferences(method);
			DefineReturnVariable(method);
			DefineResultReferences(method);
			DefineParamAssignmentRanges(method, _MethodDeclaration.ParamDeclarations);
		}

		private void ClearFlags() {
			_OldReturnParameter = _MethodDeclaration.ReturnParameter;
			_NewReturnParameter = _OldReturnParameter;
			_ReturnRanges.Clear();
			_ExpansionWasChanged = false;
		}

		/// <summary>
		/// Skips comments; returns null when the body is empty or holds only comments.
		/// GetMethodLastChild below is the same scan run from the end.
		/// </summary>
		private LanguageElement GetMethodFirstChild(Method method) {
			if (method == null || method.NodeCount == 0)
				return null;
			for (int i = 0; i < method.NodeCount; i++)
				if (!(method.Nodes[i] is Comment))
					return method.Nodes[i] as LanguageElement;
			return null;
		}

		private LanguageElement GetMethodLastChild(Method method) {
			if (method == null || method.NodeCount == 0)
				return null;
			for (int i = method.NodeCount - 1; i >= 0; i--)
				if (!(method.Nodes[i] is Comment))
					return method.Nodes[i] as LanguageElement;
			return null;
		}
		
		/// <summary>
		/// Brace languages use the parsed block start token; Basic has no opening token, so a
		/// zero-width range at the start of the block code is used. Any other language gives an
		/// empty range, which leaves _CodeRange null.
		/// </summary>
		private SourceRange GetBlockStartRange(Method method) {
			SourceRange result = SourceRange.Empty;
			if (method == null)
				return result;
			string lLanguage = _CodeEditor.ActiveLanguage;
			switch (lLanguage) {
				case "CSharp":
				case "C/C++":
				case "JavaScript":
					result = method.BlockStart;
					break;
				case "Basic":
					SourcePoint lStart = method.BlockCodeRange.Start;
					result = new SourceRange(lStart, lStart);
					break;
			}
			return result;
		}

		/// <summary>
		/// Spans from the start of the closing block through the end of the method; in Basic this
		/// is the end line that ChangeMethodTags replaces.
		/// </summary>
		private SourceRange GetBlockEndRange(Method method) {
			return new SourceRange(
				method.BlockEnd.Start,
				method.Range.End);
		}

		/// <summary>
		/// Empty when either part is empty, so no code range is created for that method.
		/// </summary>
		private SourceRange GetAppropriateCodeRange(Method method) {
			SourceRange lStart = GetBlockStartRange(method);
			SourceRange lEnd = GetBlockEndRange(method);
			if (lStart.IsEmpty || lEnd.IsEmpty)
				return SourceRange.Empty;
			return new SourceRange(lStart.Start, lEnd.End);
		}

		private void DefineCodeRange(Method method) {
			if (method == null)
				return;
			SourceRange lRange = GetAppropriateCodeRange(method);
			if (lRange.IsEmpty)
				return;
			_CodeRange = _CodeEditor.CreateCodeRange(lRange);
			if (_CodeRange != null)
				_CodeRange.NeedToFormat = true;
		}

		/// <summary>
		/// Depth-first over the tree; it does not look inside a Return it has found, so each return
		/// appears once, in source order.
		/// </summary>
		public void CollectReturnStatements(ArrayList list, LanguageElement element) {
			if (list == null || element == null)
				return;
			for (int i = 0; i < element.Nodes.Count; i++) {
				Return lReturn = element.Nodes[i] as Return;
				if (lReturn != null)
					list.Add(lReturn);
				else
					CollectReturnStatements(list, element.Nodes[i] as LanguageElement);
			}
		}
		
		private ArrayList GetReturnStatements(Method method) {
			ArrayList result = new ArrayList();
			if (method == null)
				return result;
			CollectReturnStatements(result, method);
			return result;
		}

		/// <summary>
		/// Each return gets a ReturnRange bound to _CodeRange; without a code range the list stays
		/// as ClearFlags left it.
		/// </summary>
		private void DefineReturnRanges(Method method) {
			if (_CodeRange == null)
				return;
			_ReturnRanges = new ArrayList();
			ArrayList lReturnStatements = GetReturnStatements(method);
			if (lReturnStatements == null || lReturnStatements.Count == 0)
				return;
			for (int i = 0; i < lReturnStatements.Count; i++) {
				Return lReturn = lReturnStatements[i] as Return;
				if (lReturn != null) {
					ReturnRange lNewRange = new ReturnRange(lReturn, _CodeRange);
					_ReturnRanges.Add(lNewRange);
				}
			}
		}

		private void DefineReturnNecessity(Method method) {
			_NeedToPasteReturn = true;
			LanguageElement lElement = GetMethodLastChild(method);
			if (lElement is Return || lElement is Throw)
				_NeedToPasteReturn = false;
		}

		/// <summary>
		/// Both ranges are re-expressed relative to the start of the code range's saved text,
		/// because DefineReferences creates references into the code range from them.
		/// </summary>
		private void GetBlockRanges(Method method, out SourceRange blockStart, out SourceRange blockEnd) {
			blockStart = SourceRange.Empty;
			blockEnd = SourceRange.Empty;
			if (_CodeRange == null)
				return;
			SourcePoint lParentStart = _CodeRange.SaveTextRange.Start;
			blockStart = GetBlockStartRange(method);
			if (!blockStart.IsEmpty)
				blockStart = blockStart.ExtractFromDocument(lParentStart);
			blockEnd = GetBlockEndRange(method);
			if (!blockEnd.IsEmpty)
				blockEnd = blockEnd.ExtractFromDocument(lParentStart);
		}

		private void DefineReferences(Method method) {
			if (method == null || _CodeRange == null)
				return;
			SourceRange lBlockStart;
			SourceRange lBlockEnd;
			GetBlockRanges(method, out lBlockStart, out lBlockEnd);
			// Must be read before the references are created; AddDeclaration uses it to choose the
			// insertion edge.
			_DoNotHaveBlockStart = lBlockStart.IsPoint;
			if (!lBlockStart.IsEmpty)
				_BlockStartReference = _CodeRange.CreateReference(lBlockStart);
			if (!lBlockEnd.IsEmpty)
				_BlockEndReference = _CodeRange.CreateReference(lBlockEnd);
			// A zero-width reference at the first non-comment statement of the body.
			LanguageElement lFirstChild = GetMethodFirstChild(method);
			if (lFirstChild != null) {
				SourcePoint lCheckPoint = _CodeRange.SaveTextRange.Start;
				SourcePoint lFirstChildStart = lFirstChild.Range.Start.ExtractFromDocument(lCheckPoint);
				_FirstNodeReference = _CodeRange.CreateReference(new SourceRange(lFirstChildStart, lFirstChildStart));
			}
		}

		/// <summary>
		/// True only for a bare name such as return total; while return this.total or return a + b
		/// gives false with an empty name.
		/// </summary>
		private bool HasOnlyVariableInExpression(Return returnStatement, out string lReturnVariable) {
			lReturnVariable = string.Empty;
			if (returnStatement == null || returnStatement.Expression == null)
				return false;
			if (returnStatement.Expression is ElementReferenceExpression) {
				if ((returnStatement.Expression as ElementReferenceExpression).Qualifier != null)
					return false;
				lReturnVariable = returnStatement.Expression.Name;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Example: returns "return x;" and "return x;" give true with "x"; "return x;" then
		/// "return y;" gives false; any return whose expression is not a bare name, or a method
		/// with no returns, gives false.
		/// </summary>
		private bool GetReturnVariablePresence(Method method, out string lVariableName) {
			lVariableName = string.Empty;
			ArrayList lReturnStatements = GetReturnStatements(method);
			if (lReturnStatements == null || lReturnStatements.Count == 0)
				return false;
			string lCurrentVariableName = string.Empty;
			for (int i = 0; i < lReturnStatements.Count; i++) {
				Return lReturn = lReturnStatements[i] as Return;
				if (lReturn != null) {
					string lReturnVariableName = string.Empty;
					if (HasOnlyVariableInExpression(lReturn, out lReturnVariableName) && lReturnVariableName.Length > 0) {
						if (i == 0)
							lCurrentVariableName = lReturnVariableName;
						else
							if (lCurrentVariableName != lReturnVariableName)
								return false;
					}
					else
						return false;
				}
			}
			if (lCurrentVariableName == null || lCurrentVariableName == string.Empty)
				return false;
			lVariableName = lCurrentVariableName;
			return true;
		}

		/// <summary>
		/// Cleared before detection, so a method without a common return variable leaves
		/// ReturnVariableRange null.
		/// </summary>
		private void DefineReturnVariable(Method method) {
			if (_CodeRange == null)
				return;
			string lVariableName;
			_ReturnVariableIsDefined = GetReturnVariablePresence(method, out lVariableName);
			_ReturnVariableRange = null;
			if (_ReturnVariableIsDefined)
				_ReturnVariableRange = StatementRange.FromMethod(_CodeRange, method, lVariableName);
		}

		/// <summary>
		/// Depth-first search that compares the source text of each assignment's left side with
		/// name exactly and returns the first match in tree order; it does not search below an
		/// assignment node.
		/// </summary>
		private Assignment GetFirstAssignment(LanguageElement element, string name) {
			if (element == null)
				return null;
			if (element is Assignment) {
				Assignment lAssignment = element as Assignment;
				if (lAssignment.LeftSide == null)
					return null;
				if (RefactorUtils.GetText(_CodeEditor.TextDocument, _CodeEditor.FileNode, lAssignment.LeftSide.Range) == name)
					return lAssignment;
				return null;
			}
			for (int i = 0; i < element.NodeCount; i++) {
				Assignment lAssignment = GetFirstAssignment(element.Nodes[i] as LanguageElement, name); 
				if (lAssignment != null)
					return lAssignment;
			}
			return null;
		}

		/// <summary>
		/// True when no assignment to the same left-side text appears earlier in tree order.
		/// </summary>
		private bool IsFirstAssignment(Method method, Assignment assignment) {
			if (method == null || assignment == null || assignment.LeftSide == null)
				return false;
			string lLeftSideName = RefactorUtils.GetText(_CodeEditor.TextDocument, _CodeEditor.FileNode, assignment.LeftSide.Range);
			Assignment lFirstAssignment = GetFirstAssignment(method, lLeftSideName);
			if (lFirstAssignment == null || assignment != lFirstAssignment)
				return false;
			return true;
		}

		/// <summary>
		/// Only direct children of the method are scanned, so assignments nested in blocks are
		/// ignored. Example: a top-level "count = 0;" that is the first assignment to the parameter
		/// count, with a left side that has no child nodes, is recorded.
		/// </summary>
		private void DefineParamAssignmentRanges(Method method, ParamCollection paramDeclarations) {
			if (_CodeRange == null)
				return;
			if (_ParamAssignmentRanges != null)
				_ParamAssignmentRanges.Clear();
			_ParamAssignmentRanges = new ArrayList();
			if (method == null || paramDeclarations == null || paramDeclarations.Count == 0)
				return;
			for (int i = 0; i < method.NodeCount; i++) {
				Assignment lAssignment = method.Nodes[i] as Assignment;
				if (lAssignment != null && 
					IsFirstAssignment(method, lAssignment) && 
					lAssignment.LeftSide is ElementReferenceExpression && 
					lAssignment.LeftSide.NodeCount <= 0) {
					ElementReferenceExpression lLeftSide = lAssignment.LeftSide as ElementReferenceExpression;
					string lLeftName = RefactorUtils.GetText(_CodeEditor.TextDocument, _CodeEditor.FileNode, lLeftSide.Range);
					if (paramDeclarations.Find(lLeftName) > -1) {
						StatementRange lVariableRange = StatementRange.FromAssignment(_CodeRange, lAssignment);
						_ParamAssignmentRanges.Add(lVariableRange);
					}
				}
			}
		}

		/// <summary>
		/// Only functions that have an implicit result variable contribute; each element reference
		/// to that variable becomes a ResultReferenceRange.
		/// </summary>
		private void DefineResultReferences(Method method) {
			if (_CodeRange == null)
				return;
			_ResultReferenceRanges = new ArrayList();
			if (method == null || method.MethodType != MethodTypeEnum.Function || method.HasImplicitVariable == false)
				return;
			ArrayList lResultReferences = method.ImplicitVariable.References;
			if (lResultReferences == null || lResultReferences.Count == 0)
				return;
			for (int i = 0; i < lResultReferences.Count; i++) {
				ElementReferenceExpression lResult = lResultReferences[i] as ElementReferenceExpression;
				if (lResult != null) {
					ResultReferenceRange lResultReferenceRange = new ResultReferenceRange(_CodeRange, lResult);
					_ResultReferenceRanges.Add(lResultReferenceRange);
				}
			}
		}

		/// <summary>
		/// Matches by name, returning the first recorded assignment with that name, or null.
		/// </summary>
		private StatementRange FindParamAssignment(ParamDeclaration declaration) {
			if (declaration == null || _ParamAssignmentRanges == null || _ParamAssignmentRanges.Count == 0)
				return null;
			for(int i = 0; i < _ParamAssignmentRanges.Count; i++) {
				StatementRange lAssignmentRange = _ParamAssignmentRanges[i] as StatementRange;
				if (lAssignmentRange != null && declaration.Name == lAssignmentRange.Name)
					return lAssignmentRange;
			}
			return null;
		}

		/// <summary>
		/// Only linked declarations get a link; it covers Name.Length characters from the target
		/// index, with an inclusive end. Example: "count" at index 40 links 40 to 44.
		/// </summary>
		private void MoveDeclarationLinksToPoint(ParamDeclaration declaration, SourcePoint target) {
			if (_CodeRange == null)
				return;
			if (declaration.IsLink) {
				int lStart = CodeRush.StrUtil.ToIndex(_CodeRange.Text, target);
				_CodeRange.CreateLink(lStart,	lStart + declaration.Name.Length - 1, declaration.LinkList);
			}
		}

		/// <summary>
		/// Reuses the parameter's first top-level assignment as the declaration when one exists;
		/// otherwise a new declaration is pasted at the block start.
		/// </summary>
		private void AddDeclaration(ParamDeclaration declaration) {
			if (_CodeRange == null)
				return;
			TypeReferenceExpression lTypeReferenceExpression = declaration.BaseParamTypeReference;
			StatementRange lStatementForTransformation = FindParamAssignment(declaration);
			if (lStatementForTransformation != null) {
				lStatementForTransformation.TransformToInitializedVariable(lTypeReferenceExpression);
			}
			else {
				SourcePoint lInsertPoint;
				lInsertPoint = _BlockStartReference.Range.End;	
				if (_DoNotHaveBlockStart)
					lInsertPoint = _BlockStartReference.Range.Start;					
				string lIndent = string.Empty;
				// Offset minus one spaces of indent; for example offset 5 gives four spaces, and
				// offsets of 1 or less give none.
				if (lInsertPoint.Offset - 1 > 0)
					lIndent = " ".PadRight(lInsertPoint.Offset - 1);
				bool lNeedToInsertStartTerminator = CodeRush.StrUtil.IsStartLineTerminatorNeeded(_CodeRange.Text, lInsertPoint);
				bool lNeedToInsertEndTerminator = CodeRush.StrUtil.IsEndLineTerminatorNeeded(_CodeRange.Text, lInsertPoint);
				int lVariableTagPosition;
				string lVariableCode = RefactorUtils.GenerateVariableCode(declaration.Name, lTypeReferenceExpression, _CodeEditor.UseLinkTags, out lVariableTagPosition);
				// The trailing line break plus indent keeps the code that followed the insertion
				// point on its own indented line.
				if (lNeedToInsertEndTerminator)
					lVariableCode += "\r\n" + lIndent;
				_CodeRange.PasteText(lVariableCode, lInsertPoint);
				// The tag point is computed while the declaration still starts at lInsertPoint,
				// before any leading line break is pasted.
				if(lVariableTagPosition > -1) {
					SourcePoint lVariableTagPoint = new SourcePoint(lInsertPoint.Line, lInsertPoint.Offset + lVariableTagPosition);
					MoveDeclarationLinksToPoint(declaration, lVariableTagPoint);
				}
				// Pasted at the same point after the declaration, so it ends up ahead of it and
				// moves the declaration onto a new line.
				if (lNeedToInsertStartTerminator)
					_CodeRange.PasteText("\r\n" + lIndent, lInsertPoint);
			}
		}

		/// <summary>
		/// Inserts the return statement just before the closing block, using the same indent and
		/// terminator steps as AddDeclaration.
		/// </summary>
		private void AddReturnStatement(ParamDeclaration declaration) {
			if (_CodeRange == null)
				return;
			SourcePoint lInsertPoint = _BlockEndReference.Range.Start;
			string lIndent = string.Empty;
			if (lInsertPoint.Offset - 1 > 0)
				lIndent = " ".PadRight(lInsertPoint.Offset - 1);
			bool lNeedToInsertStartTerminator = CodeRush.StrUtil.IsStartLineTerminatorNeeded(_CodeRange.Text, lInsertPoint);
			bool lNeedToInsertEndTerminator = CodeRush.StrUtil.IsEndLineTerminatorNeeded(_CodeRange.Text, lInsertPoint);
			int lReturnTagPosition;
			string lCode = RefactorUtils.GenerateReturnStatement(declaration.Name, out lReturnTagPosition);
			if (lNeedToInsertEndTerminator)
				lCode += "\r\n" + lIndent;
			_CodeRange.PasteText(lCode, lInsertPoint);
			if(lReturnTagPosition >= 0) {
				SourcePoint lReturnTagPoint = new SourcePoint(lInsertPoint.Line, lInsertPoint.Offset + lReturnTagPosition);
				MoveDeclarationLinksToPoint(declaration, lReturnTagPoint);
			}
			if (lNeedToInsertStartTerminator)
				_CodeRange.PasteText("\r\n" + lIndent, lInsertPoint);
		}

		private void ChangeReturnVariableRange() {
			if (!_ReturnVariableIsDefined || _ReturnVariableRange == null)
				return;
			_ReturnVariableRange.TransformToAssignment();
		}

		private void ChangeResultAssignments(ParamDeclaration declaration) {
			if (declaration == null || _ResultReferenceRanges == null || _ResultReferenceRanges.Count == 0)
				return;
			for (int i = 0; i < _ResultReferenceRanges.Count; i++) {
				ResultReferenceRange lReferenceRange = _ResultReferenceRanges[i] as ResultReferenceRange;
				if (lReferenceRange != null)
					lReferenceRange.ChangeReference(declaration.Name);
			}
		}

		/// <summary>
		/// Only Basic has distinct end tags for functions and procedures; the old line's leading
		/// whitespace is kept on the new tag.
		/// </summary>
		private void ChangeMethodTags(MethodTypeEnum methodType) {
			if (_CodeEditor.ActiveLanguage != "Basic" || _BlockEndReference == null)
				return;
			string lText = _BlockEndReference.Text;
			string lIndent = CodeRush.StrUtil.GetLeadingWhiteSpace(lText);
			string lNewTag = string.Empty;
			if (methodType == MethodTypeEnum.Function)
				lNewTag = RefactorUtils.GenerateFunctionEndTag(_CodeEditor.ActiveLanguage);
			else
				lNewTag = RefactorUtils.GenerateProcedureEndTag(_CodeEditor.ActiveLanguage);
			if (lIndent != null && lIndent.Length > 0)
				lNewTag = lIndent + lNewTag;
			_BlockEndReference.Text = lNewTag;
		}

		/// <summary>
		/// Walks the returns from last to first so that pasting above a later return does not shift
		/// the positions of earlier ones. A return that still carries an expression after
		/// ChangeExpressionFromDeclaratiom gets a comment line naming it pasted in front.
		/// </summary>
		private void AddExpressionToReturnRanges(ParamDeclaration declaration) {
			if (_CodeRange == null)
				return;
			for (int i = _ReturnRanges.Count - 1; i >= 0; i--) {
				ReturnRange lReturnRange = (ReturnRange)_ReturnRanges[i];
				lReturnRange.ChangeExpressionFromDeclaratiom(declaration);
				if (lReturnRange.Expression.Length > 0) {
					string indent = CodeRush.StrUtil.GetLeadingWhiteSpace(_CodeRange.Text, lReturnRange.Range.Start.Line);
					string comment = string.Format("Incorrect old return statement: {0}", lReturnRange.Expression);
					string lValueToInsert = CodeRush.Language.GetComment(comment) + indent;
					_CodeRange.PasteText(lValueToInsert, lReturnRange.StartPos);
				}
			}
		}

		/// <summary>
		/// Used when removing the return value: without a common return variable each returned
		/// value first becomes an assignment to the old parameter, then the return loses its
		/// expression.
		/// </summary>
		private void DesignateReturnExpressions(ParamDeclaration declaration) {
			for (int i = _ReturnRanges.Count - 1; i >= 0; i--) {
				ReturnRange lReturnRange = (ReturnRange)_ReturnRanges[i];
				if (!_ReturnVariableIsDefined || _ReturnVariableRange == null)
					lReturnRange.NewAssignmentFromDeclaration(declaration, true);
				lReturnRange.RemoveExpression();
			}
		}

		/// <summary>
		/// Used when switching parameters: assignments go to the old parameter when no common
		/// return variable exists, and each return then takes its expression from the new one.
		/// </summary>
		private void DesignateReturnExpressions(ParamDeclaration oldDeclaration, ParamDeclaration newDeclaration) {
			for (int i = _ReturnRanges.Count - 1; i >= 0; i--) {
				ReturnRange lReturnRange = (ReturnRange)_ReturnRanges[i];
				if (!_ReturnVariableIsDefined || _ReturnVariableRange == null)
					lReturnRange.NewAssignmentFromDeclaration(oldDeclaration);
				lReturnRange.ChangeExpressionFromDeclaratiom(newDeclaration);
			}
		}
		
		/// <summary>
		/// Order: end tag, the existing returns, an optional trailing return at the block end, and
		/// last the declaration near the block start.
		/// </summary>
		private void PutReturnParameter(ParamDeclaration declaration) {
			ChangeMethodTags(MethodTypeEnum.Function);
			AddExpressionToReturnRanges(declaration);
			if (_NeedToPasteReturn)
				AddReturnStatement(declaration);
			AddDeclaration(declaration);
		}

		/// <summary>
		/// The return variable range is converted last, after returns and result references have
		/// been rewritten.
		/// </summary>
		private void TakeReturnParameter() {
			ChangeMethodTags(MethodTypeEnum.Void);
			DesignateReturnExpressions(_OldReturnParameter);
			ChangeResultAssignments(_OldReturnParameter);
			ChangeReturnVariableRange();
		}

		private void ChangeReturnParameter(ParamDeclaration declaration) {
			DesignateReturnExpressions(_OldReturnParameter, declaration);
			ChangeResultAssignments(_OldReturnParameter);
			if (_NeedToPasteReturn)
				AddReturnStatement(declaration);
			AddDeclaration(declaration);
			ChangeReturnVariableRange();
		}

		public void RestoreState() {
			if (_CodeRange != null)
				_CodeRange.RestoreState();
		}

		/// <summary>
		/// With restoreState true, the previous attempt is rolled back first. No rewrite runs when
		/// both parameters are null or their names match. The finally block sets
		/// ExpansionWasChanged even when a rewrite throws; then lBeginning still holds the starting
		/// text and the flag is false.
		/// </summary>
		public void SetReturnParameter(ParamDeclaration declaration, bool restoreState) {
			if (_CodeRange == null)
				return;
			if (restoreState)
				RestoreState();
			string lBeginning = _CodeRange.Text.Trim();
			string lEnding = lBeginning;			
			try {
				if (_OldReturnParameter == null && declaration != null)
					PutReturnParameter(declaration);
				else if (_OldReturnParameter != null && declaration == null)
					TakeReturnParameter();
				else if (_OldReturnParameter != null && declaration != null && declaration.Name != _OldReturnParameter.Name)
					ChangeReturnParameter(declaration);			
				lBeginning = _CodeRange.Text.Trim();
			}
			finally {
				_ExpansionWasChanged = lBeginning != lEnding;
			}
		}

		public void ClearFields() {
		}

		/// <summary>
		/// Refreshes every recorded return range and the return variable range from their tracked
		/// references.
		/// </summary>
		public void UpdateFromReferences() {
			if (_ReturnRanges != null)
				foreach(ReturnRange range in _ReturnRanges)
					range.UpdateFromReferences();
			if (_ReturnVariableRange != null)
				_ReturnVariableRange.UpdateFromReferences();
		}

		public ParamDeclaration ReturnParameter {
			get { return _NewReturnParameter; }
		}
		
		public bool ReturnVariableIsDefined {
			get { return _ReturnVariableIsDefined; }
		}

		public StatementRange ReturnVariableRange {
			get { return _ReturnVariableRange; }
		}

		/// <summary>
		/// Prefers the detected return variable's name, then the return parameter's name, else an
		/// empty string.
		/// </summary>
		public string ReturnVariableName {
			get { 
				if (_ReturnVariableRange != null)
					return _ReturnVariableRange.Name;
				if (ReturnParameter != null)
					return ReturnParameter.Name;
				return string.Empty;
			}
		}

		public CodeRange CodeRange {
			get { return _CodeRange; }
		}

		public bool ExpansionWasChanged {
			get { return _ExpansionWasChanged; }
		}		
	}
}
