/*
 * Base class for rules that rewrite the local variables of one member. ExecuteForMember asks the
 * Normalizer for a VariablesCache over the member, passes it to the subclass's ProcessLocals and
 * returns the member element itself. If no cache comes back, the member is skipped. The protected
 * helpers first step out of any parentheses around a reference, then classify how it is written:
 * assignment, post-increment or post-decrement, or out/ref argument. They also find the loops
 * enclosing an element, up to the member boundary.
 */
namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization {
	public abstract class LocalsNormalizationRule : SinglePassMemberNormalizationRule {

		protected abstract void ProcessLocals(IElement element, VariablesCache variablesCache);

		public LocalsNormalizationRule() : base() {
		}

		/// <summary>
		/// Counts for, foreach, while and do statements as loops.
		/// </summary>
		private bool IsLoop(IElement element) {
			if (element == null) {
				return false;
			}
			return element is IForStatement || element is IForEachStatement || element is IWhileStatement || element is IDoStatement;
		}

		/// <summary>
		/// Returns the nearest enclosing loop, or element itself when checkSelf is set and it is a
		/// loop; null when a member is reached first. element must not be null.
		/// </summary>
		private IElement GetParentLoop(IElement element, bool checkSelf) {
			if (IsLoop(element) && checkSelf) {
				return element;
			}
			element = element.Parent;
			while (element != null && !IsLoop(element)) {
				if (ElementFilters.IsMember(element)) {
					return null;
				}
				element = element.Parent;
			}
			return element;
		}

		protected override IElement ExecuteForMember(IElement element) {
			VariablesCache variablesCache = Normalizer.RequestVariablesCache(element);
			if (variablesCache == null) {
				return element;
			}
			ProcessLocals(element, variablesCache);
			return element;
		}

		/// <summary>
		/// Walks outward through enclosing loops and returns the outermost one that does not
		/// contain the declaration. The result is null when there is no loop or the innermost loop
		/// already contains it. Example: for a declaration inside a for and a start element in a
		/// while nested in that for, the while is returned.
		/// </summary>
		protected IElement GetParentLoopAfterDeclaration(IElement startElement, IBaseVariable declaration) {
			IElement lastLoop = null;
			for (var parentLoop = GetParentLoop(startElement, true); parentLoop != null; parentLoop = GetParentLoop(parentLoop, false)) {
				if (declaration.IsParentedBy(parentLoop)) {
					return lastLoop;
				}
				lastLoop = parentLoop;
			}
			return lastLoop;
		}

		/// <summary>
		/// Climbs out of nested parentheses: for x in ((x)) it returns the outer ((x)) node, so the
		/// parent checks below see the real operator.
		/// </summary>
		protected IElement GetLastParenthesizedExpressionIfNeeded(IElement element) {
			var parentheses = element.Parent as IParenthesizedExpression;
			if (parentheses == null) {
				return element;
			}
			return GetLastParenthesizedExpressionIfNeeded(parentheses);
		}

		/// <summary>
		/// Returns the assignment statement only when the reference is its left side; for x in y =
		/// x the result is null.
		/// </summary>
		protected IAssignmentStatement GetInitializationAssignment(IElement reference) {
			if (reference == null) {
				return null;
			}
			reference = GetLastParenthesizedExpressionIfNeeded(reference);
			var assignment = reference.Parent as IAssignmentStatement;
			if (assignment != null && assignment.LeftSide == reference) {
				return assignment;
			}
			return null;
		}

		protected IAssignmentExpression GetInitializationAssignmentExpression(IElement reference) {
			if (reference == null) {
				return null;
			}
			reference = GetLastParenthesizedExpressionIfNeeded(reference);
			var assignment = reference.Parent as IAssignmentExpression;
			if (assignment != null && assignment.LeftSide == reference) {
				return assignment;
			}
			return null;
		}

		/// <summary>
		/// Only post-increment and post-decrement count; any other unary operator yields null.
		/// </summary>
		protected IUnaryOperatorExpression GetUnaryOperator(IElement reference) {
			if (reference == null) {
				return null;
			}
			reference = GetLastParenthesizedExpressionIfNeeded(reference);
			var unaryExpression = reference.Parent as IUnaryOperatorExpression;
			if (unaryExpression != null) {
				if (unaryExpression.ElementType == LanguageElementType.PostIncrementExpression || unaryExpression.ElementType == LanguageElementType.PostDecrementExpression) {
					return unaryExpression;
				}
			}
			return null;
		}

		/// <summary>
		/// Only out and ref arguments count as writes; plain arguments yield null.
		/// </summary>
		protected IArgumentDirectionExpression GetArgumentDirectionExpression(IElement reference) {
			if (reference == null) {
				return null;
			}
			reference = GetLastParenthesizedExpressionIfNeeded(reference);
			var arg = reference.Parent as IArgumentDirectionExpression;
			if (arg != null) {
				if (arg.Direction == ArgumentDirection.Out || arg.Direction == ArgumentDirection.Ref) {
					return arg;
				}
			}
			return null;
		}

		protected bool InAssignment(IElement reference) {
			return GetInitializationAssignment(reference) != null;
		}

		protected bool InAssignmentExpression(IElement reference) {
			return GetInitializationAssignmentExpression(reference) != null;
		}

		protected bool InUnaryOperator(IElement reference) {
			return GetUnaryOperator(reference) != null;
		}

		protected bool InArgumentDirectionExpression(IElement reference) {
			return GetArgumentDirectionExpression(reference) != null;
		}

		protected bool InMethodReferenceExpression(IElement reference) {
			if (reference == null) {
				return false;
			}
			return reference.Parent is IMethodReferenceExpression;
		}
	}

}
