/*
 * Implements compressing an if/else into a ternary form when both branches start with matching
 * assignments, return statements or method calls, then swaps the generated statement into the
 * document. The availability check requires an If element, no selection, the caret before the
 * condition, the host's content check for this provider to pass, and no compiler directive inside
 * the if/else. Apply and preview both call CreateTernaryIf, which tries the branch shapes in a
 * fixed order and dispatches to the assignment, return or call generator. Apply then deletes the
 * whole if/else range, inserts and formats the result. The cached active document is cleared at
 * the start of every availability check.
 */
using System;
using System.Collections.Generic;

using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using DevExpress.Refactor.Core;

namespace Refactor_Statements
{
	partial class CreateTernaryIfPlugIn
	{
		#region Private Methods
		
		/// <summary>
		/// Reports whether any compiler directive lies wholly inside the span from the start of the
		/// if to the end of its else; that span is later deleted and regenerated, which would drop
		/// the directive. Returns false when there is no else or no file.
		/// </summary>
		private bool BreaksCompilerDirectives(If activeIf)
		{
			if (activeIf == null)
				return false;
			Statement elseStatement = activeIf.ElseStatement;
			if (elseStatement == null)
				return false;
			SourceFile activeFile = activeIf.FileNode;
			if (activeFile == null)
				return false;
			// The span ends where the else ends, which matches the range ReplaceCurrentIf deletes.
			SourceRange refactorRange = new SourceRange(activeIf.Range.Start, elseStatement.Range.End);
			NodeList directives = activeFile.CompilerDirectives;
			foreach (CompilerDirective directive in directives)
			{
				if (refactorRange.Contains(directive.Range))
					return true;
			}
			return false;
		}
		
		/// <summary>
		/// True only when no text is selected and the caret lies between the start of the if and
		/// the first character of its condition, for example on the keyword itself.
		/// </summary>
		private bool IsValidSelection(If activeIf, TextViewSelection selection, SourcePoint caretPos)
		{
			if (activeIf == null || activeIf.Expression == null || selection == null)
				return false;
			
			if (selection.Exists)
				return false;
			
			SourceRange ifRange = new SourceRange(activeIf.Range.Start, activeIf.Expression.Range.Start);
			if (ifRange.Contains(caretPos))
			{
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// The gates run in sequence and the first failure returns None: the element must be an If,
		/// the caret must be placed correctly, the host must allow this provider here, and no
		/// directive may be enclosed. Branch shapes are not checked at this point.
		/// </summary>
		private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea)
		{
			If activeIf = ea.Element as If;
			if (activeIf == null)
				return RefactoringAvailability.None;
			
			if (!IsValidSelection(activeIf, ea.TextView.Selection, ea.Caret))
				return RefactoringAvailability.None;
			if (!CodeRush.Content.IsAvailable(rpCreateTernaryIf, activeIf))
				return RefactoringAvailability.None;
			if (BreaksCompilerDirectives(activeIf))
				return RefactoringAvailability.None;
			return RefactoringAvailability.Default;
		}

		/// <summary>
		/// Returns a copy of the assigned target for use as the left side of the new assignment, or
		/// null when no target is found.
		/// </summary>
		private Expression GetAssignmentLeftExpressionClone(LanguageElement assignment)
		{
			Expression left = GetAssignmentLeftExpression(assignment);
			if (left == null)
				return null;
			return left.Clone() as Expression;
		}

		/// <summary>
		/// Finds the assigned target in three shapes: an Assignment's left side, a statement whose
		/// first detail node is a unary operator expression, or a unary operator expression itself
		/// (such as an increment). Any other element yields null.
		/// </summary>
		private Expression GetAssignmentLeftExpression(LanguageElement assignment)
		{
			if (assignment == null)
				return null;

			if (assignment is Assignment)
				return (assignment as Assignment).LeftSide;
			if (assignment is Statement)
			{
				if ((assignment as Statement).DetailNodeCount > 0)
				{
					LanguageElement firstNode = (assignment as Statement).DetailNodes[0] as LanguageElement;
					if (firstNode is UnaryOperatorExpression)
						return (firstNode as UnaryOperatorExpression).Expression;
				}
			} else if (assignment is UnaryOperatorExpression)
				return (assignment as UnaryOperatorExpression).Expression;
			return null;
		}

		/// <summary>
		/// Inspects the branch's first child and skips one leading comment through NextCodeSibling.
		/// It returns that child when it is an Assignment, or the first detail node of a non-return
		/// statement; the as-cast makes the result null unless that node is a unary operator
		/// expression.
		/// </summary>
		private LanguageElement GetAssignmentNode(LanguageElement element)
		{
			if (element == null || element.NodeCount < 1)
				return null;

			LanguageElement node = element.Nodes[0] as LanguageElement;
			if (node is Comment)
				node = node.NextCodeSibling;
			if (node is Assignment)
				return node;
			// Return is excluded so that a return statement is never taken by the assignment path,
			// which CreateTernaryIf tries first, and falls through to the return-statement path.
			if (node is Statement && !(node is Return) && node.DetailNodeCount > 0)
				return node.DetailNodes[0] as UnaryOperatorExpression;
			return null;
		}

		/// <summary>
		/// Same first-child lookup as GetAssignmentNode, but it accepts only a Return statement.
		/// </summary>
		private Return GetReturnNode(LanguageElement element)
		{
			if (element == null || element.NodeCount < 1)
				return null;

			LanguageElement node = element.Nodes[0] as LanguageElement;
			if (node is Comment)
				node = node.NextCodeSibling;
			return node as Return;
		}

		/// <summary>
		/// Same first-child lookup, but it accepts only a MethodCall statement.
		/// </summary>
		private MethodCall GetMethodCallNode(LanguageElement element)
		{
			if (element == null || element.NodeCount < 1)
				return null;

			LanguageElement node = element.Nodes[0] as LanguageElement;
			if (node is Comment)
				node = node.NextCodeSibling;
			return node as MethodCall;
		}

		/// <summary>
		/// Renders a node in the active language and strips the trailing line terminator, so the
		/// text can be embedded as a snippet inside a larger expression.
		/// </summary>
		private string GenerateElement(LanguageElement element)
		{
			if (element == null)
				return string.Empty;
			string generatedCode = CodeRush.Language.GenerateElement(element);
			return CodeRush.StrUtil.RemoveLastLineTerminator(generatedCode);
		}
		
		/// <summary>
		/// Gives the value side of a branch: an Assignment's right side, or the operand of a unary
		/// operator. For example, 'count++' gives 'count'.
		/// </summary>
		private Expression GetAssignmentExpression(LanguageElement assignment)
		{
			if (assignment == null)
				return null;
			if (assignment is Assignment)
				return (assignment as Assignment).Expression;
			else if (assignment is UnaryOperatorExpression)
				return (assignment as UnaryOperatorExpression).Expression;
			return null;
		}
		
		/// <summary>
		/// Produces the text for one ternary branch and reports through generatedExpression the
		/// node that text stands for, so a caller can wrap it in a cast. For example, with 'total
		/// += a' in one branch and 'total = b' in the other, the operators differ, so the first
		/// branch text becomes 'total + a' and the new statement assigns with plain '='.
		/// </summary>
		private string GetAssignmentExpressionCode(LanguageElement assignment, bool equalAssignmentType, out Expression generatedExpression)
		{
			generatedExpression = null;
			if (assignment == null)
				return string.Empty;
			
			Expression expr = this.GetAssignmentExpression(assignment);
			if (expr == null)
				return string.Empty;
			
			generatedExpression = expr;
			// The right side is read straight from the document text, so it keeps its original
			// spelling instead of being regenerated.
			string result = this.TextDocument.GetText(expr.Range);
			if (assignment is Assignment)
			{
				// When both branches use the same operator, the new statement reuses that
				// operator, so the right side stays as it is: 'x += a' and 'x += b' become 'x += c
				// ? a : b'.
				if (equalAssignmentType ||
					((Assignment)assignment).AssignmentOperator == AssignmentOperatorType.EqualAssignment)
				{
					return result;
				}

				string operatorText = (assignment as Assignment).Operator?.Value;
				// Drops the last character of a compound operator, so '+=' becomes '+' and '<<='
				// becomes '<<'. A token of one character, or a missing one, leaves the raw
				// right-side text as the result.
				if (operatorText != null && operatorText.Length > 1)
				{
					// Remove '=' sign for complex assignment.
					operatorText = operatorText.Substring(0, operatorText.Length - 1);
					Expression left = (assignment as Assignment).LeftSide;

					if(left != null)
					{
						// The target is cloned, so the binary expression gets its own copy of the
						// node.
						left = left.Clone() as Expression;
					}
					// The right side enters as a snippet of its source text, so generation emits
					// that text unchanged after the operator.
					BinaryOperatorExpression binaryOperator = new BinaryOperatorExpression(left, operatorText, new SnippetExpression(result));
					generatedExpression = binaryOperator;
					result = GenerateElement(binaryOperator);
				}
			} else if (assignment is UnaryOperatorExpression)
			{
				// Anything other than UnaryIncrement is treated as a decrement, so 'i--' yields 'i
				// - 1' and 'i++' yields 'i + 1'.
				BinaryOperatorType operatorType = (assignment is UnaryIncrement) ? BinaryOperatorType.Add : BinaryOperatorType.Subtract;
				BinaryOperatorExpression operatorExpression = new BinaryOperatorExpression(expr, operatorType, new PrimitiveExpression("1"));
				generatedExpression = operatorExpression;
				result = GenerateElement(operatorExpression);
			}
			return result;
		}

		/// <summary>
		/// Gets the declared type of the assignment target from the target's declaration, when that
		/// declaration carries a type reference. It returns null when the left side does not
		/// resolve to such a declaration. The result is the cast type placed around the whole
		/// ternary.
		/// </summary>
		private TypeReferenceExpression GetAssignmentType(Assignment assignment)
		{
			if (assignment == null)
				return null;
			Expression expr = assignment.LeftSide;
			if (expr == null)
				return null;
			IHasType element = expr.GetDeclaration() as IHasType;
			if (element == null)
				return null;
			return element.Type as TypeReferenceExpression;
		}
		
		private string GetFirstConditionalExpression(LanguageElement ifAssignment, bool equalAssignmentType, bool needCasting)
		{
			if (ifAssignment == null)
				return string.Empty;
			Expression expression = null;
			return GetAssignmentExpressionCode(ifAssignment, equalAssignmentType, out expression);
		}

		/// <summary>
		/// True only when both branches are Assignment nodes with the same operator. Unary
		/// operators never match, so 'i++' against 'i += 2' produces a plain '=' assignment.
		/// </summary>
		private bool EqualAssignmentType(LanguageElement ifAssignment, LanguageElement elseAssignment)
		{
			if (ifAssignment == null || elseAssignment == null)
				return false;
			return (ifAssignment is Assignment) && (elseAssignment is Assignment) && ((Assignment)ifAssignment).AssignmentOperator ==
				((Assignment)elseAssignment).AssignmentOperator;
		}
		
		/// <summary>
		/// Gets the language of the given element, or the active language when the element is null.
		/// </summary>
		private LanguageExtensionBase GetLanguageExtension(LanguageElement element)
		{
			if (element == null)
				return CodeRush.Language.ActiveExtension;
			string languageID = CodeRush.Language.GetLanguageID(element);
			return CodeRush.Language.GetLanguageExtension(languageID);
		}

		/// <summary>
		/// Returns the if's own condition node, not a copy. In languages without multi-line
		/// comments, its comment nodes are stripped in place, because a line comment inside the
		/// condition would swallow the rest of a one-line ternary.
		/// </summary>
		private Expression GetIfExpression(If activeIf)
		{
			if (activeIf == null)
				return null;
			Expression expression = activeIf.Expression;
			if (expression == null)
				return null;
			if (!CodeRush.Language.SupportsMultiLineComments(GetLanguageExtension(activeIf)))
				RemoveComments(expression);
			return expression;
		}
		
		private void RemoveComments(LanguageElement element)
		{
			if (element == null)
				return;
			RemoveCommentsFromNodes(element.Nodes);
			RemoveCommentsFromNodes(element.DetailNodes);
		}
		
		/// <summary>
		/// Removes comment nodes and recurses into every other node. After each RemoveAt, the index
		/// and the count both step back, so the node that shifted into slot i is still visited. For
		/// example, with [a, comment, b], removing slot 1 moves b into slot 1 and i returns to 1.
		/// </summary>
		private void RemoveCommentsFromNodes(NodeList nodes)
		{
			if (nodes == null)
				return;
			int nodesCount = nodes.Count;
			for (int i = 0; i < nodesCount; i++)
			{
				LanguageElement node = nodes[i] as LanguageElement;
				if (node is Comment)
				{
					nodes.RemoveAt(i);
					i--;
					nodesCount--;
					continue;
				}
				else 
					RemoveComments(node);
			}
		}
		
		/// <summary>
		/// Searches depth-first through the base-type hierarchy. It is true if the destination is
		/// one of the given types or any of their ancestors, compared by reference identity.
		/// </summary>
		private bool CheckTypeCastability(ITypeElement[] baseTypes, ITypeElement destinationType)
		{
			foreach (ITypeElement baseType in baseTypes)
			{
				if (baseType == destinationType)
					return true;
					
				ITypeElement[] types = baseType.GetBaseTypes();
				if (CheckTypeCastability(types, destinationType))
					return true;
			}
			return false;
		}
		
		/// <summary>
		/// The search starts from the source's base types, so a type never counts as castable to
		/// itself; callers test equality separately through TypeComparer.
		/// </summary>
		private bool CheckTypeCastability(ITypeElement sourceType, ITypeElement destinationType)
		{
			if (sourceType == null)
				return false;
				
			ITypeElement[] baseTypes = sourceType.GetBaseTypes();
			return CheckTypeCastability(baseTypes, destinationType);
		}
		
		/// <summary>
		/// Resolves the types of both branch values and of the target, then decides where casts go.
		/// The whole ternary is cast when either value is a lambda or anonymous method, or when one
		/// branch type derives from the other and each derives from or equals the target type.
		/// Otherwise, outside Basic, each branch whose type derives from the target gets its own
		/// cast. For example, with target Animal and branches Dog and Cat (unrelated), each branch
		/// is cast to Animal. With branches Dog and Animal, the whole ternary is cast instead.
		/// </summary>
		private void TakeDecisionAboutCasting(LanguageElement ifAssignment, LanguageElement elseAssignment, out bool needCastForResult, 
			out bool needCastForIfBranch, out bool needCastForElseBranch)
		{
			Expression ifExpression = GetAssignmentExpression(ifAssignment);
			Expression elseExpression = GetAssignmentExpression(elseAssignment);
			Expression leftExpression = GetAssignmentLeftExpression(ifAssignment);
			
			ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
			ITypeElement ifType = ifExpression.Resolve(resolver) as ITypeElement;
			ITypeElement elseType = elseExpression.Resolve(resolver) as ITypeElement;
			ITypeElement leftType = leftExpression.Resolve(resolver) as ITypeElement;

			// checkTypes holds when either branch type has the other among its ancestors.
			bool checkTypes = CheckTypeCastability(ifType, elseType) || CheckTypeCastability(elseType, ifType);
			bool checkIfLeftTypes = CheckTypeCastability(ifType, leftType);
			bool checkElseLeftTypes = CheckTypeCastability(elseType, leftType);
			
			if (ifExpression.ElementType == LanguageElementType.AnonymousMethodExpression ||
				ifExpression.ElementType == LanguageElementType.LambdaExpression ||
				elseExpression.ElementType == LanguageElementType.AnonymousMethodExpression ||
				elseExpression.ElementType == LanguageElementType.LambdaExpression)
				needCastForResult = true;
			else
				needCastForResult = checkTypes &&
					(checkIfLeftTypes ||
					TypeComparer.TypesAreEqual(resolver, ifType, leftType) == true) &&
					(checkElseLeftTypes || TypeComparer.TypesAreEqual(resolver, elseType, leftType) == true);
		
			// Branch casts exclude a whole-result cast and are never used in Basic, where the
			// result-cast flag goes onto the conditional expression instead.
			needCastForIfBranch = !CodeRush.Language.IsBasic && !needCastForResult && checkIfLeftTypes;
			needCastForElseBranch = !CodeRush.Language.IsBasic && !needCastForResult && checkElseLeftTypes;
		}

		/// <summary>
		/// Returns the branch text, wrapped when needCast is set in a cast to the resolved type of
		/// the target. The target is read through a direct cast to Assignment, and the type
		/// reference is simplified for the file. The cast wraps a copy of the node the out overload
		/// reported, which may be an expanded compound expression.
		/// </summary>
		private string GetAssignmentExpressionCode(LanguageElement ifAssignment, bool equalAssignmentType, bool needCast)
		{
			Expression resultExpression = null;
			string expressionCode = GetAssignmentExpressionCode(ifAssignment, equalAssignmentType, out resultExpression);
			if(!needCast)
				return expressionCode;
			TypeReferenceExpression typeReference = SourceModelUtils.CreateTypeReference((
				((Assignment)ifAssignment).LeftSide.Resolve(ParserServices.SourceTreeResolver)) as ITypeElement, true);
			LanguageElement castExpression = new TypeCastExpression(SourceModelUtils.SimplifyTypeReference(ifAssignment.FileNode, typeReference), resultExpression.Clone() as Expression);
			return GenerateElement(castExpression);
		}

		/// <summary>
		/// Builds 'target op cond ? a : b' and generates it in the language of the if-branch
		/// assignment. The condition is cloned and the branch values enter as text snippets. The
		/// operator is the shared one when both branches match and plain '=' otherwise. For
		/// example, 'if (c) x = 1; else x = 2;' becomes 'x = c ? 1 : 2;'.
		/// </summary>
		private string GenerateTernaryIfFromAssignments(ElementBuilder elementBuilder, Expression activeIfExpression, LanguageElement ifAssignment, LanguageElement elseAssignment)
		{
			if (elementBuilder == null || activeIfExpression == null || ifAssignment == null || elseAssignment == null)
				return string.Empty;
				
			bool equalAssignmentType = EqualAssignmentType(ifAssignment, elseAssignment);
			bool needCastForResult;
			bool needCastForIf, needCastForElse;
			TakeDecisionAboutCasting(ifAssignment, elseAssignment, out needCastForResult, out needCastForIf, out needCastForElse);
			string ifExpressionCode = GetAssignmentExpressionCode(ifAssignment, equalAssignmentType, needCastForIf);
			string elseExpressionCode = GetAssignmentExpressionCode(elseAssignment, equalAssignmentType, needCastForElse);

			LanguageElement ternary = new ConditionalExpression(activeIfExpression.Clone() as Expression,
				new SnippetExpression(ifExpressionCode), new SnippetExpression(elseExpressionCode));
			
			// In Basic, the decision to cast the result is handed to the conditional's own flag.
			// Elsewhere, the parenthesized ternary is cast to the target's declared type.
			if (CodeRush.Language.IsBasicLanguage(GetLanguageExtension(ifAssignment).LanguageID))
				(ternary as ConditionalExpression).IsNeededResultsCasting = needCastForResult;
			else if (needCastForResult)
				ternary = new TypeCastExpression(GetAssignmentType((ifAssignment as Assignment)),
					new ParenthesizedExpression(ternary as Expression));
					
			elementBuilder.AddAssignment(null, 
				this.GetAssignmentLeftExpressionClone(ifAssignment),
				ternary,
				equalAssignmentType ? ((Assignment)ifAssignment).AssignmentOperator : AssignmentOperatorType.EqualAssignment);
			return elementBuilder.GenerateCode(GetLanguageExtension(ifAssignment).LanguageID);
		}


		
		/// <summary>
		/// Takes an element builder for the if's language and passes on the condition after comment
		/// stripping.
		/// </summary>
		private string GenerateTernaryIfFromAssignments(If activeIf, LanguageElement ifAssignment, LanguageElement elseAssignment)
		{
			if(activeIf == null || ifAssignment == null || elseAssignment == null)
				return string.Empty;

			ElementBuilder elementBuilder = CodeRush.Language.GetElementBuilder(GetLanguageExtension(activeIf));
			
			return this.GenerateTernaryIfFromAssignments(elementBuilder, GetIfExpression(activeIf), ifAssignment, elseAssignment);
		}
		
		/// <summary>
		/// Wraps a copy of the expression in a cast to a copy of the type. An anonymous method is
		/// parenthesized first, so the cast applies to the whole method. If either argument is
		/// null, the original expression is returned unchanged.
		/// </summary>
		private Expression AddCastToObjectToExpression(TypeReferenceExpression type, Expression expression)
		{
			if (type == null || expression == null)
				return expression;
			TypeReferenceExpression clonedType = type.Clone() as TypeReferenceExpression;
			Expression clonedExpression = expression.Clone() as Expression;
			if (clonedType == null && clonedExpression == null)
				return expression;
			if (clonedExpression is AnonymousMethodExpression)
			{
				clonedExpression = new ParenthesizedExpression(clonedExpression);
			}
			return new TypeCastExpression(clonedType, clonedExpression);
		}

		/// <summary>
		/// Returns a copy of the enclosing method's declared return type, or null when there is no
		/// enclosing method or it is not a function.
		/// </summary>
		private TypeReferenceExpression GetMethodType(LanguageElement element)
		{
			if (element == null)
				return null;
			Method method = element.GetParentMethod();

			if (method == null || method.MethodType != MethodTypeEnum.Function)
				return null;

			return method.MemberTypeReference.Clone() as TypeReferenceExpression;
		}

		/// <summary>
		/// Builds 'condition ? first : second' from copies of all three inputs, so the originals
		/// stay attached to their own trees. Returns null if any input or copy is missing.
		/// </summary>
		private ConditionalExpression CreateConditionalExpression(Expression condition, Expression firstExpression, Expression secondExpression)
		{
			if (condition == null || firstExpression == null || secondExpression == null)
				return null;
			Expression cond = condition.Clone() as Expression;
			Expression ifExpr = firstExpression.Clone() as Expression;
			Expression elseExpr = secondExpression.Clone() as Expression;
			if (cond == null || ifExpr == null || elseExpr == null)
				return null;
			return new ConditionalExpression(cond, ifExpr, elseExpr);
		}

		/// <summary>
		/// Builds 'return cond ? a : b' in the active language. IsNeededResultsCasting judges
		/// whether the values need a cast against the type of the enclosing method or property.
		/// </summary>
		private string GenerateTernaryIfFromReturnStatements(ElementBuilder elementBuilder, Expression activeIfExpression, Expression ifReturnExpression, Expression elseReturnExpression)
		{
			if (elementBuilder == null || activeIfExpression == null || ifReturnExpression == null || elseReturnExpression == null)
				return string.Empty;
			
			LanguageElement methodDeclaration = activeIfExpression.GetParentMethodOrProperty();
			bool needResultsCasting = this.IsNeededResultsCasting(methodDeclaration, ifReturnExpression, elseReturnExpression);

			LanguageElement ternary = this.CreateConditionalExpression(activeIfExpression, ifReturnExpression, elseReturnExpression);
			if (ternary == null)
				return string.Empty;
			
			// In Basic, the conditional's flag is set when a cast is needed or when the host IDE
			// version check passes. Elsewhere, the parenthesized ternary is cast to the method's
			// return type.
			if (CodeRush.Language.IsBasic)
				(ternary as ConditionalExpression).IsNeededResultsCasting = needResultsCasting ||
					CodeRush.VSSettings.VersionAtMost(VisualStudioVersion.VS2005);
			else if (needResultsCasting)
				ternary = new TypeCastExpression(
					this.GetMethodType(activeIfExpression), 
					new ParenthesizedExpression(ternary as Expression));
					
			elementBuilder.AddReturn(null, ternary);
			return elementBuilder.GenerateCode();
		}

		/// <summary>
		/// Uses the active language's builder and passes on the two returned expressions together
		/// with the stripped condition.
		/// </summary>
		private string GenerateTernaryIfFromReturnStatements(If activeIf, Return ifReturn, Return elseReturn)
		{
			if(activeIf == null || ifReturn == null || elseReturn == null)
				return string.Empty;
			
			ElementBuilder elementBuilder = CodeRush.Language.GetActiveElementBuilder();
			return this.GenerateTernaryIfFromReturnStatements(elementBuilder, GetIfExpression(activeIf), ifReturn.Expression, elseReturn.Expression);
		}

		/// <summary>
		/// Gets the type of the first parameter of the method that the call's source expression
		/// names. It returns null when that method cannot be found or has no parameters.
		/// FormCallArguments uses it as the cast type for an argument value.
		/// </summary>
		private TypeReferenceExpression GetMethodCallType(IWithSource call)
		{
			if (call == null)
				return null;
			Expression source = null;
			source = call.Source as Expression;

			if (source == null)
				return null;
			Method method = source.GetDeclaration() as Method;
			if (method == null || method.Parameters == null || method.ParameterCount == 0)
				return null;
			Param parameter = method.Parameters[0] as Param;
			if (parameter == null)
				return null;
			return parameter.MemberTypeReference;
		}
		
		/// <summary>
		/// Declares a variable that holds the if condition. Its name is 'condition' unless the
		/// name-conflict resolver picks another to avoid a clash. It is implicitly typed when the
		/// code style asks for that and typed as System.Boolean otherwise.
		/// </summary>
		private InitializedVariable CreateConditionVariable(ElementBuilder builder, If activeIf)
		{
			Expression ifExpression = GetIfExpression(activeIf);
			bool needImplicitDeclaration = CodeRush.CodeStyle.UseImplicitVariable;
			
			string varName = NameCollision.ResolveNameConflicts(activeIf, "condition", null, true);
			
			InitializedVariable condVar = null;
			if (needImplicitDeclaration)
				condVar = builder.BuildImplicitVariable(varName, ifExpression);
			else
			{
				TypeReferenceExpression type = builder.BuildTypeReference("System.Boolean");
				condVar = builder.BuildInitializedVariable(type, varName, ifExpression);
			}
			return condVar;
		}

		/// <summary>
		/// Merges two calls that differ only in their arguments into one call with ternary
		/// arguments. For example, 'if (c) Log(a, 1); else Log(b, 1);' becomes 'Log(c ? a : b,
		/// 1);'. The two copies used for comparison get the originals' parents, so lookups that
		/// walk up the tree see the same context. The third copy is the one rewritten and emitted.
		/// </summary>
		private string GenerateTernaryIfFromMethodCalls(If activeIf, MethodCall ifCall, MethodCall elseCall)
		{
			if(activeIf == null || ifCall == null || elseCall == null)
				return string.Empty;
			
			ElementBuilder elementBuilder = CodeRush.Language.GetActiveElementBuilder();
			InitializedVariable condVariable = this.CreateConditionVariable(elementBuilder, activeIf);
			ElementReferenceExpression condVarReference = elementBuilder.BuildElementReference(condVariable.Name);
			MethodCall ifCallClone = ifCall.Clone() as MethodCall;
			MethodCall ifCallCloneParentClone = ifCall.Clone() as MethodCall;
			ifCallCloneParentClone.SetParent(ifCall.Parent);
			MethodCall elseCallCloneParentClone = elseCall.Clone() as MethodCall;
			elseCallCloneParentClone.SetParent(elseCall.Parent);

			List<CallArugmnetsReplacementInfo> replacements = this.ProcessResultCall(ifCallClone, ifCallCloneParentClone, elseCallCloneParentClone);
			if (this.HasMultipleArgumentReplacements(replacements))
			{
				// With several differing arguments, the condition is stored once in the new
				// variable and each ternary tests that variable. For example, 'Log(a, x)' against
				// 'Log(b, y)' yields the variable declaration followed by 'Log(condition ? a : b,
				// condition ? x : y)'.
				this.ProcessCallArgumentReplacements(replacements, condVarReference);
				return this.GenerateCodeForElements(condVariable, ifCallClone);
			}
			else
			{
				// With at most one differing argument, the condition itself goes into the ternary
				// and only the rewritten call is emitted.
				Expression expression = GetIfExpression(activeIf);
				this.ProcessCallArgumentReplacements(replacements, expression);
				return this.GenerateCodeForElements(ifCallClone);
			}
		}

		private void ProcessCallArgumentReplacements(List<CallArugmnetsReplacementInfo> replacements, Expression conditionExpression)
		{
			if (replacements == null)
				return;

			foreach (CallArugmnetsReplacementInfo replacement in replacements)
			{
				this.ProcessCallArgumentReplacement(replacement, conditionExpression);
			}
		}

		/// <summary>
		/// Rebuilds the target's argument list: it takes the current arguments, detaches them all,
		/// puts a ternary at each recorded index and appends the list back in order. An index whose
		/// ternary cannot be built keeps its original argument.
		/// </summary>
		private void ProcessCallArgumentReplacement(CallArugmnetsReplacementInfo replacement, Expression conditionExpression)
		{
			if (replacement == null)
				return;

			IWithArguments target = replacement.Target;
			List<Expression> arguments = GetCallArguments(target);
			this.RemoveCallArguments(target);

			foreach (ArgumentReplacementInfo info in replacement.ArgReplacements)
			{
				int index = info.ArgumentIndex;
				Expression newExpression = this.GetConditionalExpressionForReplacement(info, conditionExpression);
				if (newExpression != null)
					arguments[index] = newExpression;
			}
			AddCallArguments(target, arguments);
		}

		/// <summary>
		/// Builds 'cond ? trueValue : falseValue' for one argument and carries over whether its
		/// results need casting.
		/// </summary>
		private Expression GetConditionalExpressionForReplacement(ArgumentReplacementInfo info, Expression conditionExpression)
		{
			ConditionalExpression conExpression = CreateConditionalExpression(conditionExpression, info.TrueExpression, info.FalseExpression);
			if (conExpression == null)
				return null;
			conExpression.IsNeededResultsCasting = info.NeedsCasting;
			return conExpression;
		}

		/// <summary>
		/// True when more than one call in the chain has replacement info, or the single one has
		/// more than one argument to replace. For example, one info with one argument gives false,
		/// so the condition is inlined.
		/// </summary>
		private bool HasMultipleArgumentReplacements(List<CallArugmnetsReplacementInfo> replacements)
		{
			if (replacements == null || replacements.Count == 0)
				return false;
			if (replacements.Count > 1)
				return true;
			return replacements[0].ArgReplacementsCount > 1;
		}

		/// <summary>
		/// Puts the nodes into one element list and generates them together in the order given, so
		/// the variable declaration precedes the call.
		/// </summary>
		private string GenerateCodeForElements(params LanguageElement[] elements)
		{
			ElementList elementList = new ElementList();
			foreach (LanguageElement element in elements)
				elementList.AddNode(element);
			return DevExpress.CodeRush.Core.CodeRush.Language.GenerateElement(elementList);
		}

		/// <summary>
		/// Walks the three calls in step, starting at the calls themselves and moving to each one's
		/// Source at every level, and collects replacement info from ProcessCallPart. The walk
		/// stops when any of the three runs out of sources.
		/// </summary>
		private List<CallArugmnetsReplacementInfo> ProcessResultCall(MethodCall clone, MethodCall ifCall, MethodCall elseCall)
		{
			List<CallArugmnetsReplacementInfo> replacements = new List<CallArugmnetsReplacementInfo>();
			IWithSource ifParent = ifCall as IWithSource;
			IWithSource elseParent = elseCall as IWithSource;
			IWithSource cloneParent = clone as IWithSource;
			bool isLanguageCaseSensitive = 
				ParserServices.LanguageService.IsLanguageCaseSensitive(ifCall);
			// Upper bound on the number of chain levels visited.
			int MAX_CALL_REFERENCE_COUNT = 100;
			for (int i = 0; i < MAX_CALL_REFERENCE_COUNT; i++)
			{
				if (ifParent == null || elseParent == null || cloneParent == null)
					break;
				CallArugmnetsReplacementInfo replacement = ProcessCallPart(ifParent as IWithArguments, 
					elseParent as IWithArguments, cloneParent as IWithArguments, isLanguageCaseSensitive);
				// Levels that are not calls, or whose argument counts differ, return null and are
				// skipped.
				if(replacement != null)
				{
					replacements.Add(replacement);
				}
				ifParent = ifParent.Source as IWithSource;
				elseParent = elseParent.Source as IWithSource;
				cloneParent = cloneParent.Source as IWithSource;
			}
			return replacements;
		}

		/// <summary>
		/// Holds the plan for one call in the chain: the node whose arguments are rewritten
		/// (Target) and the argument positions to change.
		/// </summary>
		private class CallArugmnetsReplacementInfo
		{
			private List<ArgumentReplacementInfo> _ArgReplacements;

			public CallArugmnetsReplacementInfo()
			{
				_ArgReplacements = new List<ArgumentReplacementInfo>();
			}

			public void AddArgReplacements(IEnumerable<ArgumentReplacementInfo> items)
			{
				_ArgReplacements.AddRange(items);
			}

			public void AddArgReplacement(ArgumentReplacementInfo info)
			{
				_ArgReplacements.Add(info);
			}

			public IWithArguments Target { get; set; }
			public IEnumerable<ArgumentReplacementInfo> ArgReplacements 
			{
				get
				{
					return _ArgReplacements;
				}
			}

			public int ArgReplacementsCount { get { return _ArgReplacements.Count; } }
		}

		/// <summary>
		/// Holds one argument position, the two values for its ternary, and whether the conditional
		/// needs its results cast.
		/// </summary>
		private class ArgumentReplacementInfo
		{
			public int ArgumentIndex { get; set; }
			public Expression TrueExpression { get; set; }
			public Expression FalseExpression { get; set; }
			public bool NeedsCasting { get; set; }
		}

		/// <summary>
		/// Null equals only null. Otherwise both sides are converted to language elements and
		/// compared structurally with IsIdenticalTo.
		/// </summary>
		private bool IsExpressionsAreEqual(IExpression expr1, IExpression expr2, bool isCaseSensitive)
		{
			if (expr1 == null)
				return (expr2 == null);
			if (expr2 == null)
				return false;
			Expression expression1 = expr1.ToLanguageElement() as Expression;
			Expression expression2 = expr2.ToLanguageElement() as Expression;
			if (expression1 == null || expression2 == null)
				return false;
			return expression1.IsIdenticalTo(expression2);
		}

		/// <summary>
		/// Wraps the argument in a cast to System.Object, with the type name simplified for the
		/// file, and keeps its parent. It writes the cast back into the call's argument collection
		/// at the same index, so the call and the returned value both carry it. Null literals,
		/// out-of-range indexes and null inputs come back unchanged.
		/// </summary>
		private Expression AddTypeCastExpressionIfStruct(Expression arg, IWithArguments argSource, int argIndex)
		{
			if (arg == null || argSource == null || (argIndex < 0 || argIndex >= argSource.Args.Count) || 
				IsNullPrimitiveExpression(arg))
				return arg;
			LanguageElement parent = arg.Parent;
			arg = new TypeCastExpression(SourceModelUtils.SimplifyTypeReference(arg.FileNode, new TypeReferenceExpression("System.Object")),
					arg);
			arg.SetParent(parent);
			((ExpressionCollection)argSource.Args)[argIndex] = arg;
			return arg;
		}

		/// <summary>
		/// Compares the two calls' arguments position by position, from last to first, and records
		/// each position where they differ; the order of the list does not matter because each
		/// entry carries its index. When the callee's parameter at that position is declared as
		/// System.Object, both values are cast to Object first. If the values still need result
		/// casting outside Basic, the true value is also cast to the type of the first parameter of
		/// the method named by the call's source.
		/// </summary>
		private List<ArgumentReplacementInfo> FormCallArguments(List<Expression> arguments, IWithArguments ifQualifier, IWithArguments elseQualifier, bool isCaseSensitive)
		{
			List<ArgumentReplacementInfo> replacements = new List<ArgumentReplacementInfo>();
			for(int i = ifQualifier.Args.Count - 1; i >= 0; i--)
			{
				Expression qualifier1 = ifQualifier.Args[i] as Expression;
				Expression qualifier2 = elseQualifier.Args[i] as Expression;
				if (IsExpressionsAreEqual(qualifier1, qualifier2, isCaseSensitive))
					continue;

				ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
				// The callee is looked up from the if-branch call, and the parameter check applies
				// only while i is within the callee's parameter count.
				IMethodElement method = resolver.GetDeclaration(ifQualifier as IElement) as IMethodElement;
				if (method != null && i < method.Parameters.Count)
				{
					IElement paramType = resolver.GetDeclaration((method.Parameters[i] as IHasType).Type);
					if(paramType != null && paramType.FullName == "System.Object")
					{
						qualifier1 = AddTypeCastExpressionIfStruct(qualifier1, ifQualifier, i);
						qualifier2 = AddTypeCastExpressionIfStruct(qualifier2, elseQualifier, i);
					}
				}

				// No target declaration is passed here, so only the two argument types are
				// compared.
				bool needsCasting = IsNeededResultsCasting(null, qualifier1, qualifier2);
				if (needsCasting && !CodeRush.Language.IsBasic)
					qualifier1 = AddCastToObjectToExpression(GetMethodCallType(ifQualifier as IWithSource), qualifier1);

				ArgumentReplacementInfo replacement = new ArgumentReplacementInfo()
				{
					ArgumentIndex = i,
					NeedsCasting = needsCasting,
					TrueExpression = qualifier1,
					FalseExpression = qualifier2
				};
				replacements.Add(replacement);
			}
			return replacements;
		}

		/// <summary>
		/// Detaches each argument node from the call element. It does nothing unless the call is
		/// also a LanguageElement.
		/// </summary>
		private void RemoveCallArguments(IWithArguments withArguments)
		{
			List<Expression> arguments = GetCallArguments(withArguments);
			if (arguments == null)
				return;
			LanguageElement element = withArguments as LanguageElement;
			if(element != null)
			{
				foreach(Expression operand in arguments)
				{
					element.RemoveNode(operand);
				}
			}
		}

		/// <summary>
		/// Appends the arguments in list order through the modifier interface. A call that does not
		/// implement that interface is left unchanged.
		/// </summary>
		private void AddCallArguments(IWithArguments withArguments, List<Expression> arguments)
		{
			if (withArguments == null || arguments == null)
				return;
			IWithArgumentsModifier modifier = withArguments as IWithArgumentsModifier;
			if (modifier == null)
				return;
			foreach(Expression argument in arguments)
			{
				modifier.AddArgument(argument);
			}
		}

		/// <summary>
		/// Copies the argument nodes into a new list and skips entries that are not Expressions. It
		/// never returns null.
		/// </summary>
		private List<Expression> GetCallArguments(IWithArguments withArguments)
		{
			List<Expression> arguments = new List<Expression>();
			if (withArguments == null)
				return arguments;
			IExpressionCollection args = withArguments.Args;
			if (args == null)
				return arguments;
			for (int i = 0; i < args.Count; i++)
			{
				Expression arg = args[i] as Expression;
				if (arg != null)
					arguments.Add(arg);
			}
			return arguments;
		}

		private bool IsMethodCallOrMethodCallExpression(IWithArguments withArguments)
		{
			if (withArguments is MethodCall)
				return true;
			if (withArguments is MethodCallExpression)
				return true;
			return false;
		}

		/// <summary>
		/// A plan is made only at levels where the rewritten copy is a method call or call
		/// expression and all three calls have the same non-zero argument count. A plan can still
		/// hold no argument replacements when every argument matches.
		/// </summary>
		private CallArugmnetsReplacementInfo ProcessCallPart(IWithArguments ifQualifier, IWithArguments elseQualifier, IWithArguments cloneQualifier, 
			bool isCaseSensitive)
		{
			if (ifQualifier == null || elseQualifier == null || cloneQualifier == null)
				return null;
			if (!IsMethodCallOrMethodCallExpression(cloneQualifier))
				return null;
			List<Expression> arguments = GetCallArguments(cloneQualifier);
			if (arguments.Count == 0 || ifQualifier.Args == null || 
				ifQualifier.Args.Count != arguments.Count || elseQualifier.Args.Count != arguments.Count)
				return null;
			List<ArgumentReplacementInfo> replacements = FormCallArguments(arguments, ifQualifier, elseQualifier, isCaseSensitive);
			CallArugmnetsReplacementInfo info = new CallArugmnetsReplacementInfo() { Target = cloneQualifier };
			info.AddArgReplacements(replacements);
			return info;
		}
		
		/// <summary>
		/// True when both branches start, after at most one leading comment, with an assignment or
		/// a unary-operator statement.
		/// </summary>
		private bool AreNodesAssignments(If activeIf, Else activeElse)
		{
			if (activeIf == null || activeElse == null)
				return false;
			if (GetAssignmentNode(activeIf) != null && GetAssignmentNode(activeElse) != null)
				return true;
			return false;
		}

		/// <summary>
		/// True when both branches start with a return statement.
		/// </summary>
		private bool AreNodesReturnStatements(If activeIf, Else activeElse)
		{
			if (activeIf == null || activeElse == null)
				return false;
			return GetReturnNode(activeIf) != null && GetReturnNode(activeElse) != null;
		}
		
		/// <summary>
		/// True when both branches start with a method call statement.
		/// </summary>
		private bool AreNodesMethodCalls(If activeIf, Else activeElse)
		{
			if (activeIf == null || activeElse == null)
				return false;
			return GetMethodCallNode(activeIf) != null && GetMethodCallNode(activeElse) != null;
		}

		/// <summary>
		/// Picks the leading assignment of each branch and delegates to the assignment generator.
		/// The same pattern follows for returns and calls.
		/// </summary>
		private string GetTernaryIfFromAssignments(If activeIf, Else activeElse)
		{
			if(activeIf == null || activeElse == null)
				return string.Empty;
				
			LanguageElement ifAssignment = this.GetAssignmentNode(activeIf);
			LanguageElement elseAssignment = this.GetAssignmentNode(activeElse);
			return this.GenerateTernaryIfFromAssignments(activeIf, ifAssignment, elseAssignment);
		}
		
		private string GetTernaryIfFromReturnStatements(If activeIf, Else activeElse)
		{
			if(activeIf == null || activeElse == null)
				return string.Empty;
				
			Return ifReturn = this.GetReturnNode(activeIf);
			Return elseReturn = this.GetReturnNode(activeElse);
			return this.GenerateTernaryIfFromReturnStatements(activeIf, ifReturn, elseReturn);
		}
		
		private string GetTernaryIfFromMethodCalls(If activeIf, Else activeElse)
		{
			if(activeIf == null || activeElse == null)
				return string.Empty;
				
			MethodCall ifCall = this.GetMethodCallNode(activeIf);
			MethodCall elseCall = this.GetMethodCallNode(activeElse);
			return this.GenerateTernaryIfFromMethodCalls(activeIf, ifCall, elseCall);
		}
		
		private bool IsNullPrimitiveExpression(Expression exp)
		{
			return exp is PrimitiveExpression && (exp as PrimitiveExpression).IsNullLiteral;
		}

		/// <summary>
		/// Strips any number of nested parentheses, so '((x))' gives 'x'.
		/// </summary>
		private Expression GetExpressionWithOutParens(Expression expression)
		{
			if (expression is ParenthesizedExpression)
			{
				return GetExpressionWithOutParens((expression as ParenthesizedExpression).Expression);
			}
			return expression;
		}

		/// <summary>
		/// Decides whether the ternary's two values need casting. Two anonymous methods always do,
		/// and a null literal on either side never does. When both types resolve, unrelated types
		/// (different names and no widening conversion either way) do. When the types are related,
		/// one side is Int32 and a target type is known, a target that is not Int32 and accepts
		/// neither type by widening also needs the cast. For example, 'return c ? 1 : 2;' in a
		/// method returning short needs it. Unresolved types give false.
		/// </summary>
		private bool IsNeededResultsCasting(LanguageElement elementDeclaration, Expression ifExpression, Expression elseExpression)
		{
			if (ifExpression == null || elseExpression == null)
				return false;
			
			Expression unqualifiedIfExpression = GetExpressionWithOutParens(ifExpression);
			Expression unqualifiedElseExpression = GetExpressionWithOutParens(elseExpression);
			
			if (unqualifiedIfExpression is IAnonymousMethodExpression && unqualifiedElseExpression is IAnonymousMethodExpression)
				return true;
				
			if (IsNullPrimitiveExpression(ifExpression))
				return false;
				
			if (IsNullPrimitiveExpression(elseExpression))
				return false;
				
			ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
			
			ITypeElement ifDeclaration = ifExpression.Resolve(resolver) as ITypeElement;
			ITypeElement elseDeclaration = elseExpression.Resolve(resolver) as ITypeElement;
			
			if (ifDeclaration != null && elseDeclaration != null)
			{
				if (ifDeclaration.FullName != elseDeclaration.FullName && 
					!TypeComparer.HasWideningConversion(resolver, ifDeclaration, elseDeclaration) &&
					!TypeComparer.HasWideningConversion(resolver, elseDeclaration, ifDeclaration))
					return true;
				else 
				{
					if (elementDeclaration != null)
					{
						ITypeElement targetDeclaration = GetTargetElementDeclarationType(resolver, elementDeclaration);
						if (targetDeclaration != null)
						{
							if (ifDeclaration.FullName == "System.Int32" || elseDeclaration.FullName == "System.Int32")
							{
								if (targetDeclaration.FullName != "System.Int32" &&
									!TypeComparer.HasWideningConversion(resolver, ifDeclaration, targetDeclaration) && 
									!TypeComparer.HasWideningConversion(resolver, elseDeclaration, targetDeclaration))
									return true;
							}
						}
					}
				}
			}
			return false;
		}
		
		/// <summary>
		/// Gets the target type from a member's declared type or from an assignment's left side.
		/// Any other element, or a member type that cannot be resolved, gives null.
		/// </summary>
		private ITypeElement GetTargetElementDeclarationType(ISourceTreeResolver resolver, LanguageElement elementDeclaration)
		{
			if (resolver == null || elementDeclaration == null)
				return null;
			
			Member member = elementDeclaration as Member;
			if (member != null)
			{
				TypeReferenceExpression typeReference = member.MemberTypeReference;
				if (typeReference != null)
					return typeReference.Resolve(resolver) as ITypeElement;
				else
					return null;
			}
			Assignment assignment = elementDeclaration as Assignment;
			if (assignment != null)
			{
				return assignment.LeftSide.Resolve(resolver) as ITypeElement;
			}
			return null;
		}
		
		/// <summary>
		/// Tries the shapes in a fixed order (assignments, then returns, then method calls) and
		/// uses the first one that both branches match; if none match, the result is empty. The
		/// trailing line terminator is removed before the text is inserted in place of the if.
		/// </summary>
		private string CreateTernaryIf(If activeIf, Else activeElse)
		{
			string ternaryIfExpression = string.Empty;
			
			if(activeIf == null || activeElse == null)
				return ternaryIfExpression;
			
			if (this.AreNodesAssignments(activeIf, activeElse))
				ternaryIfExpression = this.GetTernaryIfFromAssignments(activeIf, activeElse);
			else if (this.AreNodesReturnStatements(activeIf, activeElse))
				ternaryIfExpression = this.GetTernaryIfFromReturnStatements(activeIf, activeElse);
			else if (this.AreNodesMethodCalls(activeIf, activeElse))
				ternaryIfExpression = this.GetTernaryIfFromMethodCalls(activeIf, activeElse);
			return CodeRush.StrUtil.RemoveLastLineTerminator(ternaryIfExpression);
		}
		
		/// <summary>
		/// Deletes the text from the start of the if through the end of its else and inserts the
		/// new text at the old start. It then formats the inserted range and puts the caret at the
		/// start of the formatted text.
		/// </summary>
		private void ReplaceCurrentIf(TextDocument document, If activeIf, Else activeElse, string ternaryIf)
		{
			if(document == null || activeIf == null || activeElse == null || ternaryIf == null)
				return;
				
			SourceRange deleteRange = new SourceRange(activeIf.Range.Start, activeElse.Range.End);
			
			document.DeleteText(deleteRange);
			
			SourceRange locationRange = document.InsertText(deleteRange.Start, ternaryIf);
			SourceRange formattedRange = document.Format(locationRange);
			CodeRush.Caret.MoveTo(formattedRange.Start);
		}
		
		/// <summary>
		/// Goes ahead only for an If that has an else, and passes that else on as an Else node.
		/// </summary>
		private void ApplyRefactoring(TextDocument document, LanguageElement element)
		{
			if (document == null || element == null)
				return;

			If activeIf = element as If;
			if (activeIf == null || activeIf.ElseStatement == null)
				return;

			#region Main Reffctoring Script

			string ternaryIf = CreateTernaryIf(activeIf, activeIf.ElseStatement as Else);
			ReplaceCurrentIf(document, activeIf, activeIf.ElseStatement as Else, ternaryIf);

			#endregion
		}
		#endregion
		
		#region Refactoring Body

		/// <summary>
		///  Stores a reference to the currently active TextDocument.
		/// </summary>
		private TextDocument _TextDocument;

		/// <summary>
		/// Caches the active document on first read. InitializeFields clears the cache, so the next
		/// read picks up whichever document is active then. GetAssignmentExpressionCode reads
		/// branch source text through this property.
		/// </summary>
		private TextDocument TextDocument
		{
			get
			{
				if (_TextDocument == null)
					_TextDocument = CodeRush.Documents.ActiveTextDocument;
				return _TextDocument;
			}
		}
		
		private void InitializeFields()
		{
			_TextDocument = null;
		}
		
		/// <summary>
		/// Clearing the cache first keeps a document from an earlier check from being read during
		/// this one.
		/// </summary>
		private void rpCreateTernaryIf_CheckAvailability(object sender, DevExpress.Refactor.Core.CheckAvailabilityEventArgs ea)
		{
			this.InitializeFields();
			ea.Availability = this.GetAvailability(ea);
		}

		private void rpCreateTernaryIf_Apply(object sender, DevExpress.Refactor.Core.ApplyRefactoringEventArgs ea)
		{
			this.ApplyRefactoring(ea.TextDocument, ea.Element);
		}

		/// <summary>
		/// Shows the generated text at the top of the if and strikes through both the if and the
		/// else ranges. Copies of both ranges are taken before the text is generated.
		/// </summary>
		private void rpCreateTernaryIf_PreparePreview(object sender, DevExpress.CodeRush.Core.PrepareContentPreviewEventArgs ea)
		{
			If activeIf = ea.Element as If;
			if (activeIf == null || activeIf.ElseStatement == null)
				return;

			SourceRange usingRange = activeIf.Range.Clone();
			SourceRange elseRange = activeIf.ElseStatement.Range.Clone();			

			string ternaryIf = CreateTernaryIf(activeIf, activeIf.ElseStatement as Else);

			ea.AddCodePreview(usingRange.Top, ternaryIf);
			ea.AddStrikethrough(usingRange);
			ea.AddStrikethrough(elseRange);
		}
		#endregion
		
		
		/// <summary>
		/// Answers language support by looking up this provider's name for the requested language.
		/// </summary>
		private void rpCreateTernaryIf_LanguageSupported( LanguageSupportedEventArgs ea )
		{
			ea.Handled = ProductManager.IsLanguageSupported( rpCreateTernaryIf.ProviderName, ea.LanguageID );
		}
	}
}
