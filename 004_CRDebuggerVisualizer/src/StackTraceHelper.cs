/*
 * Finds the stack frame and argument expression that passed the bad value named by an exception's
 * parameter name, and marks that frame for outlining. AnalyzeIssues runs once per ExceptionInfo
 * and calls FindStackTraceLineWithWrongArgument. That method walks frames from the throwing method
 * outward. For each caller it finds the parameter's position, locates the single matching call in
 * the caller's source on the frame's line, and follows the argument back through unqualified
 * locals and unmodified parameters. Where the trail stops, the caller frame and argument range are
 * reported as a WrongArgument.
 */
using System;
using System.Linq;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.CallStack;
using DevExpress.CodeRush.StructuralParser;
using EnvDTE;
using Expression = DevExpress.CodeRush.StructuralParser.Expression;

namespace CR_DebuggerVisualizer
{
	internal static class StackTraceHelper
	{
		public static void AnalyzeIssues(ExceptionInfo exceptionInfo)
		{
			// The completion flag is set whether or not an issue is found, so later calls for the
			// same exception do nothing.
			if (exceptionInfo == null || exceptionInfo.StackTraceIssuesAnalysisComplete)
				return;
			IStackLineIssue issue = FindStackTraceLineWithWrongArgument(exceptionInfo);
			if (issue != null)
			{
				// The range is SourceRange.Empty when the blamed frame is known but its argument
				// could not be located.
				issue.LineInfo.NeedsOutline = true;
				issue.LineInfo.SelectionRange = issue.Range;
			}
			exceptionInfo.StackTraceIssuesAnalysisComplete = true;
		}

		private static WrongArgument FindStackTraceLineWithWrongArgument(ExceptionInfo exceptionInfo)
		{
			// Analysis needs a parameter name and at least one frame beyond the throwing one to
			// act as a caller.
			if (string.IsNullOrEmpty(exceptionInfo.ParameterName))
				return null;
			if (exceptionInfo.StackTrace.Count < 2)
				return null;
			// nextIndex always points at the frame treated as the caller of calledStackLine.
			int nextIndex = 1;
			StackLineInfo calledStackLine = exceptionInfo.StackTrace[0];
			string parameterName = exceptionInfo.ParameterName;
			int parameterIndex = FindParameterIndex(calledStackLine, parameterName);
			// Skips leading frames that carry no parameter information. It stops at the first
			// frame that lists parameters, even if the name is absent there (index stays -1). For
			// example, with frame 0 listing no parameters and frame 1 listing "value",
			// calledStackLine becomes frame 1 and nextIndex becomes 2.
			while (parameterIndex == -1 && nextIndex < exceptionInfo.StackTrace.Count)
			{
				if (calledStackLine.Parameters == null || calledStackLine.Parameters.Count == 0)
				{
					calledStackLine = exceptionInfo.StackTrace[nextIndex];
					nextIndex++;
					parameterIndex = FindParameterIndex(calledStackLine, parameterName);
				}
				else
					break;
			}
			while (nextIndex < exceptionInfo.StackTrace.Count)
			{
				StackLineInfo callingStackLine = exceptionInfo.StackTrace[nextIndex];
				// Possibly compiler-injected frames are skipped, but never past the last frame, so
				// the last frame is used even if it could be injected.
				while (callingStackLine.CanBeCompilerInjectedCall() && nextIndex < exceptionInfo.StackTrace.Count - 1)
				{
					nextIndex ++;
					callingStackLine = exceptionInfo.StackTrace[nextIndex];
				}
				// If the caller cannot be resolved to exactly one source member, the caller frame
				// is blamed without a range.
				IMemberElement callingMember = callingStackLine.GetSingleMatchingMember();
				if (callingMember == null)
					return new WrongArgument(callingStackLine, nextIndex);
				Member member = callingMember.ToLanguageElement() as Member;
				if (member == null)
					return new WrongArgument(callingStackLine, nextIndex);
				// A parameterIndex of -1 makes FindSuspectExpression return null, which also
				// blames the caller without a range.
				Expression suspectExpression = FindSuspectExpression(member, calledStackLine, parameterName, parameterIndex, callingStackLine.LineNumber);
				if (suspectExpression == null)
					return new WrongArgument(callingStackLine, nextIndex);
				BaseVariable currentVariable;
				SourceRange expressionArgumentRange;
				// Each pass records the argument's range before unwrapping it, so the reported
				// range covers the written argument text, such as "(x)" rather than "x".
				do
				{
					expressionArgumentRange = suspectExpression.Range;
					suspectExpression = GetCoreExpression(suspectExpression);
					ElementReferenceExpression elementReferenceExpression = suspectExpression as ElementReferenceExpression;
					// Qualified references such as a.b, and anything other than a plain name, end
					// the trail at this frame.
					if (elementReferenceExpression == null || elementReferenceExpression.Qualifier != null)
						return new WrongArgument(callingStackLine, nextIndex, expressionArgumentRange);
					BaseVariable baseVariable = elementReferenceExpression.GetDeclaration(true) as BaseVariable;
					if (baseVariable == null)
						return new WrongArgument(callingStackLine, nextIndex, expressionArgumentRange);
					currentVariable = baseVariable;
					// Only locals and parameters can be traced further; a field, for example, ends
					// the trail here.
					if (!currentVariable.IsLocal && !currentVariable.IsParameter)
						return new WrongArgument(callingStackLine, nextIndex, expressionArgumentRange);
					// An unmodified parameter passes the blame outward: the do loop exits and the
					// outer loop continues with the next caller.
					if (currentVariable.IsParameter)
					{
						if (IsMutated(member, baseVariable))
							return new WrongArgument(callingStackLine, nextIndex, expressionArgumentRange);
					}
					else
					{
						// A local continues the trail with its initializer, but only if it is not
						// modified between the end of that initializer and the end of the member.
						suspectExpression = GetInitializationExpression(baseVariable);
						if (suspectExpression == null || IsMutated(member, baseVariable, new SourceRange(suspectExpression.Range.End, member.Range.End)))
							return new WrongArgument(callingStackLine, nextIndex, expressionArgumentRange);
					}
				} while (currentVariable.IsLocal && !currentVariable.IsParameter);
				// The traced parameter's name becomes the name looked up in the next callee's
				// parameter list. For example, if Foo passed its own parameter x to Bar, the next
				// pass treats Foo's frame as the callee and searches it for x.
				parameterName = currentVariable.Name;
				calledStackLine = callingStackLine;
				parameterIndex = FindParameterIndex(calledStackLine, parameterName);
				nextIndex++;
			}
			// Running out of frames yields no issue, so nothing is outlined.
			return null;
		}

		/// <summary>
		/// Repeatedly strips postfix increment or decrement and parentheses in any nesting; for
		/// example, ((x))++ reduces to x. Prefix operators are kept and end the trail in the
		/// caller.
		/// </summary>
		private static Expression GetCoreExpression(Expression expression)
		{
			bool tryToGetCore = true;
			while (tryToGetCore)
			{
				tryToGetCore = false;
				UnaryOperatorExpression unpary = expression as UnaryOperatorExpression;
				if (unpary != null && unpary.IsPostOperator)
				{
					expression = unpary.Expression;//x++, x--
					tryToGetCore = true;
				}
				ParenthesizedExpression parExpression = expression as ParenthesizedExpression;
				if (parExpression != null)
				{
					expression = parExpression.Expression;//(x)
					tryToGetCore = true;
				}
			}
			return expression;
		}

		/// <summary>
		/// Searches initialization expression for the specified <see cref="BaseVariable" /> in its scope.
		/// </summary>
		/// <param name="variable">An instance of <see cref="BaseVariable"/></param>
		/// <returns>Initilization expression.</returns>
		private static Expression GetInitializationExpression(BaseVariable variable)
		{
			// A variable declared with an initializer uses that initializer. Otherwise the first
			// reference, in References order, that is the left side of an assignment statement or
			// assignment expression supplies the value.
			var initializedVariable = variable as InitializedVariable;
			if (initializedVariable != null)
				return GetRightSideFromAssignment(initializedVariable.Expression);

			foreach (ElementReferenceExpression variableReference in variable.References)
			{
				var assignment = variableReference.Parent as Assignment;
				if (assignment != null && assignment.LeftSide == variableReference)
					return GetRightSideFromAssignment(assignment.Expression);

				var assignmentExpression = variableReference.Parent as AssignmentExpression;
				if (assignmentExpression != null && assignmentExpression.LeftSide == variableReference)
					return GetRightSideFromAssignment(assignmentExpression.RightSide);
			}
			return null;
		}

		/// <summary>
		/// Follows chained assignments to the final right side; for example, a = b = c yields c.
		/// </summary>
		private static Expression GetRightSideFromAssignment(Expression expression)
		{
			var assignmentExpression = expression as AssignmentExpression;
			if (assignmentExpression == null)
				return expression;
			return GetRightSideFromAssignment(assignmentExpression.RightSide);
		}

		/// <summary>
		/// Looks at references named like the called member, indexers and constructor initializers
		/// inside the member. When a line number is given, only candidates on that line count.
		/// Exactly one candidate must yield an argument; a second match makes the result ambiguous
		/// and returns null.
		/// </summary>
		private static Expression FindSuspectExpression(LanguageElement suspectElement, StackLineInfo called, string parameterName, int parameterIndex, int? lineNumber)
		{
			if (parameterIndex == -1 || string.IsNullOrEmpty(parameterName))
				return null;

			Expression result = null;
			foreach (LanguageElement element in new ElementEnumerable(suspectElement, new PredicateElementFilter(e => e is ReferenceExpressionBase && e.Name == called.MemberName ||
																													  e is IndexerExpression ||
																													  e is ConstructorInitializer), true))
			{
				if (lineNumber != null)
				{
					ConstructorInitializer ctorInitializer = element as ConstructorInitializer;
					if(ctorInitializer != null)
					{
						Member ctor = element.GetParentMethod(); 
						if(ctor == null)
							continue;
						// A constructor initializer is matched by its constructor's start line,
						// moved up to the earliest attribute section, rather than by its own line.
						int startLineNumber = ctor.StartLine;
						//We deal with non-open-source code, so range can be wrong.
						foreach (AttributeSection attributeSection in ctor.AttributeSections)
						{
							if (attributeSection.StartLine < startLineNumber)
								startLineNumber = attributeSection.StartLine;
						}
						if (startLineNumber != lineNumber)
							continue;
					}
					else
					{
						// Other candidates are compared by the start line of the enclosing
						// statement or variable declaration.
						LanguageElement placeToCompare = element as Statement ?? element as BaseVariable ?? element.GetParentStatementOrVariable();
						if (placeToCompare == null || placeToCompare.StartLine != lineNumber)
							continue;
					}
				}
				// The arguments may belong to the candidate itself or to its parent, for example a
				// method reference whose parent is the call carrying the arguments.
				IWithArguments withArguments = element as IWithArguments;
				if (withArguments == null)
					withArguments = element.Parent as IWithArguments;
				if (withArguments != null)
				{
					Expression currentExpression = GetArgumentExpression(parameterName, parameterIndex, withArguments);
					if (currentExpression != null)
					{
						if (result != null)
							return null;
						result = currentExpression;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the zero-based position by exact, case-sensitive name match, or -1 when the
		/// frame lists no parameters or the name is absent.
		/// </summary>
		private static int FindParameterIndex(StackLineInfo lineInfo, string parameterName)
		{
			if (lineInfo == null || string.IsNullOrEmpty(parameterName))
				return -1;
			if(lineInfo.Parameters == null)
				return -1;
			for (int i = 0; i < lineInfo.Parameters.Count; i++)
			{
				if (lineInfo.Parameters[i].Name == parameterName)
					return i;
			}
			return -1; // Not found the key
		}

		private static Expression GetArgumentExpression(string parameterName, int index, IWithArguments withArguments)
		{
			if (withArguments == null)
				return null;
			Expression argumentExpression = ArgumentsHelper.GetArgument(withArguments.Args, index, parameterName) as Expression;
			// For a named attribute argument, only the value on the right side is returned, so
			// tracing continues from the value expression.
			AttributeVariableInitializer initializer = argumentExpression as AttributeVariableInitializer;
			if (initializer != null)
				argumentExpression = initializer.RightSide;
			return argumentExpression;
		}

		/// <summary>
		/// Checks the whole member, which is used for parameters.
		/// </summary>
		private static bool IsMutated(Member scope, BaseVariable declaration)
		{
			if (scope == null || declaration == null)
				return false;
			return IsMutated(scope, declaration, scope.Range);
		}

		/// <summary>
		/// Reports whether the variable is written anywhere within rangeToInspect. A null scope or
		/// declaration counts as not modified.
		/// </summary>
		private static bool IsMutated(Member scope, BaseVariable declaration, SourceRange rangeToInspect)
		{
			if (scope == null || declaration == null)
				return false;
			NodesSelection nodes = NodesSelection.Get(scope, rangeToInspect);
			return VariableUsageInfo.Calculate(declaration, nodes).IsModifiedInsideRange;
		}
	}
}
