/*
 * Inlines local variables that have an initializer. Each reference to such a local is replaced by
 * a clone of the initializer, and the declaration is removed when every reference was replaced.
 * ProcessLocals filters candidates: it skips detail declarations, object creation or anonymous
 * method initializers, unreferenced locals, and locals failing the three optional restrictions set
 * in the constructor. InlineLocal then finds the earliest point past which inlining would change
 * meaning. That point is either the first reference that writes the local or the first later write
 * to a variable the initializer reads, and only references ending before it (widened to an
 * enclosing loop) are inlined. The VariablesCache and Normalizer.Context are updated together with
 * each tree edit, so the references they record keep matching the tree.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization {

	public class InlineTempsNormalizationRule : LocalsNormalizationRule {

		/// <summary>
		/// When true, locals with more than one reference are skipped.
		/// </summary>
		private bool _OnlyForOneReference;
		/// <summary>
		/// When true, a local is skipped if any of its references sits under a logical binary
		/// operation, as decided by ParentedByLogicalOperation.
		/// </summary>
		private bool _DoNotInlineToLogicalOperation;
		/// <summary>
		/// When true, a local is inlined only if its reference lies in the statement right after
		/// the declaration, with only comments, whitespace or multiple-variable siblings between
		/// them.
		/// </summary>
		private bool _OnlyIfReferenceNearInitialization;

		/// <summary>
		/// Disables all three restrictions.
		/// </summary>
		public InlineTempsNormalizationRule() : this(false, false, false) {
		}

		public InlineTempsNormalizationRule(bool onlyForOneReference, bool dontInlineToLogicalOperation, bool onlyIfReferenceNearInitialization) {
			_OnlyForOneReference = onlyForOneReference;
			_DoNotInlineToLogicalOperation = dontInlineToLogicalOperation;
			_OnlyIfReferenceNearInitialization = onlyIfReferenceNearInitialization;
		}

		/// <summary>
		/// True when the element is the left side of an assignment statement or assignment
		/// expression, the operand of a post-increment or post-decrement, or an out/ref argument;
		/// the base helpers first step out of any parentheses around it.
		/// </summary>
		private bool CheckModification(IElement element) {
			return element != null && (InAssignment(element) || InAssignmentExpression(element) || InUnaryOperator(element) || InArgumentDirectionExpression(element));
		}

		/// <summary>
		/// Decides whether walking up from reference to parent still addresses the same storage: a
		/// member access whose Source is the reference (as in x.F), a parenthesized expression, or
		/// an indexer on the reference (as in x[i]). Any other parent ends the walk in
		/// GetsNewValue.
		/// </summary>
		private bool ReferenceParentIsValid(IElement reference, IElement parent) {
			bool referenceParent = parent is IElementReferenceExpression && ((IElementReferenceExpression)parent).Source == reference;
			bool isParenthesisExpr = parent is IParenthesizedExpression;
			bool isIndexerReference = parent is IIndexerExpression && ((IIndexerExpression)parent).Source == reference;

			return referenceParent || isParenthesisExpr || isIndexerReference;
		}

		/// <summary>
		/// Reports whether a reference writes to its variable, either directly or through a chain
		/// of member or indexer accesses. For x.F = 1 the walk goes x to x.F, which is the
		/// assignment's left side, so the result is true; for Foo(x.F) the walk stops at the
		/// argument and returns false.
		/// </summary>
		private bool GetsNewValue(IElementReferenceExpression element) {
			if (element == null) {
				return false;
			}
			IWithSource referenceExpression = element as IWithSource;
			// A reference with its own Source is a member of some other object, not the bare
			// variable, so it never counts as a write here.
			if (referenceExpression != null && referenceExpression.Source != null) {
				return false;
			}

			// The walk stops at the enclosing member so it never leaves the member body.
			for (IElement parent = element; parent != null && !(parent is IMemberElement); parent = parent.Parent) {
				if (CheckModification(parent)) {
					return true;
				}
				IElement parentParent = parent.Parent;
				if (!ReferenceParentIsValid(parent, parentParent)) {
					return false;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the first reference, in enumeration order, that writes to the local, or null
		/// when none does.
		/// </summary>
		private IElement GetFirstModification(IEnumerable<IElement> references) {
			foreach (var element in references) {
				if (GetsNewValue(element as IElementReferenceExpression)) {
					return element;
				}
			}
			return null;
		}

		/// <summary>
		/// For one variable reference inside an initializer, finds a write to that variable that
		/// does not start before the reference: a later reassignment that would make a copy of the
		/// initializer read a different value. Returns null when the reference has no known
		/// declaration or the cache has no scope; otherwise returns the first match in the cache's
		/// enumeration order.
		/// </summary>
		private IElement GetNearestModificationForReference(VariablesCache cache, IElementReferenceExpression reference) {
			var variable = cache.GetDeclaration(reference);
			if (variable == null) {
				return null;
			}
			IElement scope = cache.Scope;
			if (scope == null) {
				return null;
			}
			IEnumerable<IElement> references = cache.GetReferences(variable);
			foreach (var element in references) {
				var expressionToSearch = element as IElementReferenceExpression;
				SourcePoint referenceStart = NormalizationUtils.GetLogicalRange(reference).Start;
				if (expressionToSearch != null) {
					// Writes starting before the reference had already happened when the
					// initializer ran, so only writes at or after it matter.
					if (!NormalizationUtils.GetLogicalRange(expressionToSearch).StartsBefore(referenceStart.Line, referenceStart.Offset)) {
						if (GetsNewValue(expressionToSearch)) {
							return expressionToSearch;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the earliest later write to any variable the initializer reads. An expression of
		/// primitives only yields null, since it reads no variables. Example: for int t = a + b;
		/// with a = 5; on a later line and b++ later still, the result is the reference inside a =
		/// 5.
		/// </summary>
		private IElement GetNearestModificationInExpression(VariablesCache cache, IExpression expr) {
			IElement result = null;

			if (expr == null || NormalizationUtils.ContainsOnlyPrimitives(expr)) {
				return result;
			}
			var expressions = ElementCollector.Collect(expr, new ElementTypeFilter(typeof(IElementReferenceExpression)));
			foreach (IElementReferenceExpression expression in expressions) {
				IElement currentModification = GetNearestModificationForReference(cache, expression);
				if (currentModification != null) {
					if (result == null || StartsBefore(currentModification, result)) {
						result = currentModification;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Compares the start of first with the start of second by logical range; false when either
		/// is null, as in StartsAfter and EndsBefore.
		/// </summary>
		private bool StartsBefore(IElement first, IElement second) {
			if (first == null || second == null) {
				return false;
			}
			SourcePoint referenceStart = NormalizationUtils.GetLogicalRange(second).Start;
			return NormalizationUtils.GetLogicalRange(first).StartsBefore(referenceStart.Line, referenceStart.Offset);
		}

		private bool StartsAfter(IElement first, IElement second) {
			if (first == null || second == null) {
				return false;
			}
			SourcePoint referenceStart = NormalizationUtils.GetLogicalRange(second).Start;
			return NormalizationUtils.GetLogicalRange(first).StartsAfter(referenceStart.Line, referenceStart.Offset);
		}

		/// <summary>
		/// True only when first ends before second starts, so a reference inside the target's own
		/// range is excluded.
		/// </summary>
		private bool EndsBefore(IElement first, IElement second) {
			if (first == null || second == null) {
				return false;
			}
			SourcePoint referenceStart = NormalizationUtils.GetLogicalRange(second).Start;
			return NormalizationUtils.GetLogicalRange(first).EndsBefore(referenceStart.Line, referenceStart.Offset);
		}

		/// <summary>
		/// Collects the references that start after the declaration and end before target, the
		/// earliest modification. If target lies in a loop that does not contain the declaration,
		/// the outermost such loop becomes the cutoff instead. The write could run before any
		/// reference in that loop on a later pass, so in int t = a; while (c) { Use(t); a = 1; }
		/// Use(t) is not inlined.
		/// </summary>
		private IEnumerable<IElement> GetReferencesBeforeTarget(IBaseVariable declaration, IElement target, IEnumerable<IElement> references) {
			var result = new List<IElement>();
			if (target == null) {
				return result;
			}
			var parentLoop = GetParentLoopAfterDeclaration(target, declaration);
			if (parentLoop != null) {
				target = parentLoop;
			}
			// A cutoff that precedes the declaration leaves nothing to inline.
			if (StartsBefore(target, declaration)) {
				return result;
			}
			foreach (IElement element in references) {
				if (StartsAfter(element, declaration) && EndsBefore(element, target)) {
					result.Add(element);
				}
				// This early exit assumes references are enumerated in source order.
				if (StartsAfter(element, target)) {
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Replaces each given reference with its own fresh clone of expression, so no two places
		/// share one node. The cache's reference records are moved to the clone, and the context
		/// transfers inlined-expression tracking to the clone and registers it as an inlined
		/// expression.
		/// </summary>
		private void InlineLocal(VariablesCache variablesCache, IBaseVariable localDeclaration, IEnumerable<IElement> references, IExpression expression) {
			if (expression == null) {
				return;
			}
			foreach (IElement element in references) {
				var newExpression = Normalizer.CloneElement(expression) as IExpression;
				if (newExpression != null) {
					NormalizationUtils.ReplaceChildElement(element, newExpression);
					variablesCache.ReplaceReference(localDeclaration, element, expression, newExpression);
					if (Normalizer.Context != null) {
						Normalizer.Context.ReplaceInlinedExpression(expression, newExpression);
						Normalizer.Context.RegisterInlinedVariableExpression(newExpression);
					}
				}
			}
		}

		/// <summary>
		/// True when the initializer itself writes a variable, e.g. int t = i++; removing such a
		/// declaration would drop that write.
		/// </summary>
		private bool ContainsReassignmentsInExpression(IVariableDeclarationStatement local) {
			var collection = ElementCollector.Collect(local.Expression, new ElementTypeFilter(typeof(IElementReferenceExpression)));
			foreach (IElementReferenceExpression element in collection) {
				if (GetsNewValue(element)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// A declaration whose initializer writes a variable is kept; otherwise it is removed from
		/// both the tree and the cache.
		/// </summary>
		private void RemoveDeclarationIfNeeded(VariablesCache variablesCache, IVariableDeclarationStatement local) {
			if (ContainsReassignmentsInExpression(local)) {
				return;
			}
			NormalizationUtils.RemoveChildElement(local);
			variablesCache.RemoveDeclaration(local, true);
		}

		/// <summary>
		/// IsValidExpressionToInline limits which initializers may be copied to several references.
		/// The cutoff is the earlier of the first write to the local and the first later write to a
		/// variable the initializer reads. With no cutoff, every reference is inlined and the
		/// declaration dropped. Otherwise only references before the cutoff are inlined, and the
		/// declaration is dropped only if that covered all of them.
		/// </summary>
		private void InlineLocal(VariablesCache cache, IVariableDeclarationStatement local, List<IElement> references) {
			var expression = local.Expression;
			if (expression == null) {
				return;
			}
			if (!IsValidExpressionToInline(expression, references.Count)) {
				return;
			}
			var firstModification = GetFirstModification(references);
			var expressionModification = GetNearestModificationInExpression(cache, local.Expression);
			// The initializer-side write wins when there is no write to the local or when it
			// starts first.
			if (firstModification == null || (expressionModification != null && StartsBefore(expressionModification, firstModification))) {
				firstModification = expressionModification;
			}
			if (firstModification == null) {
				InlineLocal(cache, local, references, expression);
				RemoveDeclarationIfNeeded(cache, local);
				return;
			}
			List<IElement> originalList = NormalizationUtils.ConvertToList(references);
			var destList = GetReferencesBeforeTarget(local, firstModification, references);
			var referenceList = NormalizationUtils.ConvertToList(destList);
			// Example: with 3 references of which 2 lie before the cutoff, canRemove is false
			// because the third still reads the declaration.
			bool canRemove = referenceList.Count == originalList.Count;
			InlineLocal(cache, local, destList, expression);
			if (canRemove) {
				RemoveDeclarationIfNeeded(cache, local);
			}
		}

		/// <summary>
		/// True when the expression contains any element that is itself a variable declaration.
		/// </summary>
		private bool ExpressionContainsVariables(IExpression expression) {
			if (expression == null) {
				return false;
			}
			var variables = ElementCollector.Collect(expression, new ElementTypeFilter(typeof(IBaseVariable)));
			if (variables == null) {
				return false;
			}
			return variables.Count > 0;
		}

		/// <summary>
		/// Any initializer may go to a single reference. For several references, initializers that
		/// declare variables, method references, object or array creations and array or object
		/// initializers are refused, because copying them would repeat evaluation or yield separate
		/// instances.
		/// </summary>
		private bool IsValidExpressionToInline(IExpression expression, int referencesCount) {
			if (referencesCount <= 1) {
				return true;
			}
			if (ExpressionContainsVariables(expression)) {
				return false;
			}
			if (expression is IMethodReferenceExpression || expression is IObjectCreationExpression || expression is IArrayCreateExpression ||
				expression is IArrayInitializerExpression || expression is IObjectInitializerExpression) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// Object creation and anonymous method initializers are never inlined, whatever the
		/// reference count; a null declaration or one without an initializer is rejected too.
		/// </summary>
		private bool CanInlineDeclarationExpression(IVariableDeclarationStatement declaration) {
			if (declaration == null || declaration.Expression == null) {
				return false;
			}
			IExpression expression = declaration.Expression;
			if (expression is IObjectCreationExpression) {
				return false;
			}
			if (expression is IAnonymousMethodExpression) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// Walks up through expression ancestors and, at the first binary operator, answers whether
		/// it is a logical operation; a non-expression ancestor ends the search with false. For t
		/// in t &amp;&amp; ok the result is true; in (t + 1) &amp;&amp; ok the first binary
		/// operator is +, so it is false.
		/// </summary>
		private bool ParentedByLogicalOperation(IElement element) {
			while (element != null) {
				if (!(element is IExpression)) {
					return false;
				}
				element = element.Parent;
				if (element is IBinaryOperatorExpression) {
					return element.ElementType == LanguageElementType.LogicalOperation;
				}
			}
			return false;
		}

		private bool ReferenceParentedByLogicalOperation(List<IElement> referencesList) {
			foreach (IElement reference in referencesList) {
				if (ParentedByLogicalOperation(reference)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Accepts only when the reference's statement is a later sibling of the declaration under
		/// the same parent, with only comments, whitespace or multiple-variable elements in
		/// between. Only the first reference is examined; the caller guarantees the list is not
		/// empty.
		/// </summary>
		private bool ReferenceNearInitialization(VariablesCache cache, IVariableDeclarationStatement varDeclaration, List<IElement> referencesList) {
			// A declaration in a multiple-variable list is rejected when it has more than one
			// reference.
			if (varDeclaration.ElementType == LanguageElementType.MultipleVariable && referencesList.Count != 1) {
				return false;
			}
			var reference = referencesList[0];
			if (reference == null) {
				return false;
			}
			var referenceParent = reference.GetParentStatementOrVariable();
			if (referenceParent == null) {
				return false;
			}
			if (varDeclaration.Parent != referenceParent.Parent) {
				return false;
			}
			IElement nextSibling = varDeclaration;
			while (nextSibling != null) {
				nextSibling = nextSibling.NextSibling;
				if (nextSibling == referenceParent) {
					return true;
				}
				if (nextSibling.ElementType != LanguageElementType.Comment && 
					nextSibling.ElementType != LanguageElementType.WhiteSpace &&
					nextSibling.ElementType != LanguageElementType.MultipleVariable)  {
					break;
				}
			}
			return false;
		}

		/// <summary>
		/// Works on a snapshot list of the cache, because InlineLocal removes declarations from the
		/// cache while the loop runs.
		/// </summary>
		protected override void ProcessLocals(IElement element, VariablesCache cache) {
			var declarations = NormalizationUtils.ConvertToList(cache);
			foreach (IBaseVariable variable in declarations) {
				if (NormalizationUtils.IsDetailDeclaration(variable)) {
					continue;
				}
				var varDeclaration = variable as IVariableDeclarationStatement;
				if(!CanInlineDeclarationExpression(varDeclaration)) {
					continue;
				}
				IEnumerable<IElement> references = cache.GetReferences(variable);
				var referencesList = NormalizationUtils.ConvertToList(references);
				// Unreferenced locals are left alone.
				if (references == null || referencesList.Count == 0) {
					continue;
				}
				if (_OnlyForOneReference && referencesList.Count != 1) {
					continue;
				}
				if (_DoNotInlineToLogicalOperation && ReferenceParentedByLogicalOperation(referencesList)) {
					continue;
				}
				if(_OnlyIfReferenceNearInitialization && !ReferenceNearInitialization(cache, varDeclaration, referencesList)) {
					continue;
				}
				InlineLocal(cache, varDeclaration, referencesList);
			}
		}

	}

}
