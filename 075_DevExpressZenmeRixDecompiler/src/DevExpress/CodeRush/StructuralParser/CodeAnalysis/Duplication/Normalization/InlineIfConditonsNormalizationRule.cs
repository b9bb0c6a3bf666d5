/*
 * Rewrites a local variable that is set and then tested only by the if statement right after the
 * assignment, so that the if tests the assigned expression directly. ProcessLocals asks the
 * Normalizer for a variables cache. For each declaration statement that has references, it calls
 * InlineIfConditionals, which pairs the initializer and every assignment of the variable with the
 * if statement that follows it. If every reference fits that pattern, each if condition becomes a
 * clone of its paired expression, inverted when the if tests the variable through a logical
 * inversion, and the assignments are removed. The helpers find writes by walking up from a
 * reference and compare positions by the start of each element's first name range.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization;
using DevExpress.CodeRush.StructuralParser;
using System.Linq.Expressions;
using System.Linq;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization {
	public class InlineIfConditonsNormalizationRule : LocalsNormalizationRule {
		public InlineIfConditonsNormalizationRule() : base() { }

		private bool CheckModification(IElement element) {
			return element != null && (InAssignment(element) || InAssignmentExpression(element) || InUnaryOperator(element) || InArgumentDirectionExpression(element));
		}

		/// <summary>
		/// Lets the upward walk continue only through wrappers that keep the reference as the
		/// target: a member access or indexer whose Source is the current element, or parentheses.
		/// </summary>
		private bool ReferenceParentIsValid(IElement reference, IElement parent) {
			return (parent is IElementReferenceExpression && ((IElementReferenceExpression)parent).Source == reference)
			|| parent is IParenthesizedExpression
			|| (parent is IIndexerExpression && ((IIndexerExpression)parent).Source == reference);
		}

		/// <summary>
		/// Qualified references return false at once. Otherwise the walk climbs parent by parent
		/// until it reaches a member element, asking CheckModification at each level. For `a[i] =
		/// 5` starting at `a`, the walk reaches the indexer `a[i]` because its Source is `a`, and
		/// CheckModification is asked about that indexer. Any other kind of parent ends the walk
		/// with false.
		/// </summary>
		private bool GetsNewValue(IElementReferenceExpression element) {
			if(element == null)
				return false;
			if(element is IWithSource && ((IWithSource)element).Source != null)
				return false;
			IElement current = element;
			while(current != null && !(current is IMemberElement)) {
				if(CheckModification(current))
					return true;
				IElement parent = current.Parent;
				if(!ReferenceParentIsValid(current, parent))
					return false;
				current = parent;
			}
			return false;
		}

		IElement GetFirstModification(IEnumerable<IElement> references) {
			foreach(IElement reference in references)
				if(GetsNewValue(reference as IElementReferenceExpression))
					return reference;
			return null;
		}

		/// <summary>
		/// Returns the first reference of the same declaration, in cache order, that starts at or
		/// after this reference's name and receives a new value. Returns null when the reference
		/// has no variable declaration or the cache has no scope.
		/// </summary>
		IElement GetNearestModificationForReference(VariablesCache cache, IElementReferenceExpression reference) {
			IBaseVariable declaration = Normalizer.GetFirstDeclaration(reference) as IBaseVariable;
			if(declaration == null)
				return null;
			if(cache.Scope == null)
				return null;
			IEnumerable<IElement> references = cache.GetReferences(declaration);
			foreach(IElement element in references) {
				IElementReferenceExpression elementReference = element as IElementReferenceExpression;
				TextPoint start = reference.FirstNameRange.Start;
				if(elementReference != null) {
					if(!elementReference.FirstRange.StartsBefore(start.Line, start.Offset) && GetsNewValue(elementReference))
						return elementReference;
				}
			}
			return null;
		}

		/// <summary>
		/// An expression whose collected expression descendants are all primitives counts as
		/// constant. An empty collection also yields true, because the loop never runs.
		/// </summary>
		bool ContainsOnlyPrimitives(IExpression expr) {
			if(expr == null)
				return false;
			if(expr is IPrimitiveExpression)
				return true;
			IEnumerable<IElement> children = ElementCollector.Collect(expr, new ElementTypeFilter(typeof(IExpression)));
			foreach(IElement element in children) {
				if(!(element is IPrimitiveExpression))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Across every reference inside expr, keeps the modification that starts earliest, using
		/// StartsBefore. Constant-only expressions are skipped and give null.
		/// </summary>
		IElement GetNearestModificationInExpression(VariablesCache cache, IExpression expr) {
			IElement nearestModification = null;
			if(expr == null || ContainsOnlyPrimitives(expr))
				return nearestModification;
			foreach(IElementReferenceExpression element in ElementCollector.Collect(expr, new ElementTypeFilter(typeof(IElementReferenceExpression)))) {
				IElement currentModification = GetNearestModificationForReference(cache, element);
				if(currentModification != null) {
					if(nearestModification == null || StartsBefore(currentModification, nearestModification))
						nearestModification = currentModification;
				}
			}
			return nearestModification;
		}

		/// <summary>
		/// All three comparisons measure first's name range against the start of second's name
		/// range. They give false when either side is null.
		/// </summary>
		bool StartsBefore(IElement first, IElement second) {
			if(first == null || second == null)
				return false;
			TextPoint secondStart = second.FirstNameRange.Start;
			return first.FirstNameRange.StartsBefore(secondStart.Line, secondStart.Offset);
		}

		bool StartsAfter(IElement first, IElement second) {
			if(first == null || second == null)
				return false;
			TextPoint secondStart = second.FirstNameRange.Start;
			return first.FirstNameRange.StartsAfter(secondStart.Line, secondStart.Offset);
		}

		bool EndsBefore(IElement first, IElement second) {
			if(first == null || second == null)
				return false;
			TextPoint secondStart = second.FirstNameRange.Start;
			return first.FirstNameRange.EndsBefore(secondStart.Line, secondStart.Offset);
		}

		/// <summary>
		/// Collects references that lie after the declaration and end before the target. When the
		/// target sits in a loop reported by GetParentLoopAfterDeclaration, that loop becomes the
		/// target. The break relies on the references arriving in source order.
		/// </summary>
		IEnumerable<IElement> GetReferencesBeforeTarget(IBaseVariable declaration, IElement target, IEnumerable<IElement> references) {
			List<IElement> result = new List<IElement>();
			if(target == null)
				return result;
			IElement parentLoop = GetParentLoopAfterDeclaration(target, declaration);
			if(parentLoop != null)
				target = parentLoop;
			if(StartsBefore(target, declaration))
				return result;
			foreach(IElement current in references) {
				if(StartsAfter(current, declaration) && EndsBefore(current, target))
					result.Add(current);
				if(StartsAfter(current, target))
					break;
			}
			return result;
		}

		/// <summary>
		/// Each reference gets its own clone, so no node is shared between positions in the tree.
		/// The cache is told about every swap so its reference lists stay current.
		/// </summary>
		void InlineLocal(VariablesCache variablesCache, IBaseVariable localDeclaration, IEnumerable<IElement> references, IExpression expression) {
			if(expression == null)
				return;
			foreach(IElement elRef in references) {
				IExpression clone = Normalizer.CloneElement(expression) as IExpression;
				if(clone != null) {
					NormalizationUtils.ReplaceChildElement(elRef, clone);
					variablesCache.ReplaceReference(localDeclaration, elRef, expression, clone);
				}
			}
		}

		bool ContainsReassignmentsInExpression(IVariableDeclarationStatement local) {
			foreach(IElementReferenceExpression reference in ElementCollector.Collect(local.Expression, new ElementTypeFilter(typeof(IElementReferenceExpression)))) {
				if(GetsNewValue(reference))
					return true;
			}
			return false;
		}

		/// <summary>
		/// The declaration is kept when its initializer contains a reference that GetsNewValue
		/// reports as written, because removing the declaration would drop that write.
		/// </summary>
		void RemoveDeclarationIfNeeded(VariablesCache variablesCache, IVariableDeclarationStatement local) {
			if(ContainsReassignmentsInExpression(local))
				return;
			NormalizationUtils.RemoveChildElement(local);
			variablesCache.RemoveDeclaration(local);
		}

		/// <summary>
		/// Returns the assignment statement only when this reference is its left side, for example
		/// `b` in `b = x &gt; 0;`.
		/// </summary>
		IElement GetCondition(IElementReferenceExpression elementReference) {
			if(elementReference == null)
				return null;
			IAssignmentStatement assignment = elementReference.Parent as IAssignmentStatement;
			if(assignment == null || assignment.LeftSide != elementReference)
				return null;
			return assignment;
		}

		/// <summary>
		/// Returns the if statement whose condition is this reference, either directly as `if (b)`
		/// or through one inversion as `if (!b)`.
		/// </summary>
		IElement GetConditionReference(IExpression expression) {
			if(expression == null)
				return null;
			ILogicalInversionExpression inverted = expression.Parent as ILogicalInversionExpression;
			if(inverted != null)
				expression = inverted;
			IIfStatement ifStatement = expression.Parent as IIfStatement;
			if(ifStatement == null || ifStatement.Condition != expression)
				return null;
			return ifStatement;
		}

		/// <summary>
		/// The pattern holds only if every reference is an assignment target or an if condition,
		/// and each write element has a following sibling that is one of the collected if
		/// statements. Any other reference aborts the rewrite for this variable, with nothing
		/// changed. For example, `bool b = x &gt; 0; if (b) ...; b = y; if (!b) ...` yields two
		/// write elements and two ifs. The first if then tests a clone of `x &gt; 0`, and the
		/// second tests an inverted clone of `y`.
		/// </summary>
		void InlineIfConditionals(VariablesCache cache, IVariableDeclarationStatement local, List<IElement> references) {
			List<IElement> conditionElements = new List<IElement>();
			List<IElement> conditionReferenceElements = new List<IElement>();
			if(local.Expression != null)
				conditionElements.Add(local);
			foreach(IElement elementVariableReference in references) {
				IElementReferenceExpression elementReferenceExpression = elementVariableReference as IElementReferenceExpression;
				if(elementReferenceExpression == null)
					return;
				IElement condition = GetCondition(elementReferenceExpression);
				if(condition != null)
					conditionElements.Add(condition);
				else {
					IElement conditionReference = GetConditionReference(elementReferenceExpression);
					if(conditionReference != null)
						conditionReferenceElements.Add(conditionReference);
					else
						return;
				}
			}
			// With a different number of writes and tests, some value is read elsewhere or some
			// test has no preceding write, so nothing is changed.
			if(conditionElements.Count != conditionReferenceElements.Count)
				return;
			Dictionary<IElement, IElement> conditionWithCondtionReference = new Dictionary<IElement, IElement>();
			foreach(IElement conditionElement in conditionElements) {
				IIfStatement conditionIfStatement = conditionElement.NextSibling as IIfStatement;
				if(conditionIfStatement == null || !conditionReferenceElements.Contains(conditionIfStatement))
					return;
				conditionWithCondtionReference.Add(conditionElement, conditionIfStatement);
			}
			foreach(IElement conditionElement in conditionWithCondtionReference.Keys) {
				IExpression conditionExpression = null;
				IVariableDeclarationStatement conditionVariableDeclaration = conditionElement as IVariableDeclarationStatement;
				if(conditionVariableDeclaration != null) {
					conditionExpression = conditionVariableDeclaration.Expression as IExpression;
				}
				else {
					conditionExpression = (conditionElement as IAssignmentStatement).Expression;
				}
				if(conditionExpression != null) {
					IIfStatement statement = conditionWithCondtionReference[conditionElement] as IIfStatement;
					if(statement != null) {
						IExpression statementCondition = statement.Condition as IExpression;
						if(statementCondition != null) {
							IExpression clone = Normalizer.CloneElement(conditionExpression) as IExpression;;
							if(clone != null) {
								if(statementCondition is ILogicalInversionExpression) {
									clone = NormalizationUtils.InvertExpression(clone, Normalizer);
								}
								// The write is removed only after its clone has been placed in the
								// if. If it were removed earlier, its expression would be lost.
								NormalizationUtils.ReplaceChildElement(statementCondition as IElement, clone);
								NormalizationUtils.RemoveChildElement(conditionElement);
							}
						}
					}
				}
			}
			// A declaration without an initializer was never among the removed write elements, so
			// it is removed here. A declaration with an initializer was already removed in the
			// loop above.
			if(local.Expression == null) {
				NormalizationUtils.RemoveChildElement(local);
			}
		}

		/// <summary>
		/// Object creation initializers are refused here, while any other non-null initializer is
		/// accepted.
		/// </summary>
		bool CanInlineDeclarationExpression(IVariableDeclarationStatement declaration) {
			if(declaration == null || declaration.Expression == null)
				return false;
			if(declaration.Expression is IObjectCreationExpression)
				return false;
			return true;
		}

		/// <summary>
		/// Detail declarations, variables that are not declaration statements, and variables with
		/// no references are skipped before any rewriting.
		/// </summary>
		protected override void ProcessLocals(IElement element, VariablesCache locals) {
			VariablesCache cache = Normalizer.RequestVariablesCache(element);
			var variables = NormalizationUtils.ConvertToList<IBaseVariable>(cache);
			foreach(IBaseVariable variable in variables) {
				if(NormalizationUtils.IsDetailDeclaration(variable))
					continue;
				IVariableDeclarationStatement declaration = variable as IVariableDeclarationStatement;
				if(declaration == null)
					continue;
				IEnumerable<IElement> referencesAfterDeclaration = cache.GetReferences(variable);
				var referencesAfterCondition = NormalizationUtils.ConvertToList<IElement>(referencesAfterDeclaration);
				if(referencesAfterDeclaration == null || referencesAfterCondition.Count == 0)
					continue;
				InlineIfConditionals(cache, declaration, referencesAfterCondition);
			}
		}
	}
}
