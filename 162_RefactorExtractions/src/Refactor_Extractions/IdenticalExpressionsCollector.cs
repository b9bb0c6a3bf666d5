/*
 * Finds, within a method or accessor, the expressions that compute the same value as a target
 * expression. Every expression in the scope is tested against the target: an exact structural
 * match, an event reference matched by name, or a consecutive run of operands inside a longer
 * operator chain, which is wrapped in a new AssociativeContainerExpression attached to the source
 * tree. Candidates that share operands with an earlier candidate are dropped, then those that are
 * themselves written to or are separated from the target by such a write. Each survivor must
 * finally use the same locals as the target, each last changed at the same reference. A references
 * cache built once per call is shared by the target and all candidates.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;

namespace Refactor_Extractions
{
    public partial class IdenticalExpressionsCollector
    {
        #region Constructors
        public IdenticalExpressionsCollector()
        {
        }
        #endregion

        #region LanguageElement Name and Range Comparaison
        /// <summary>
        /// Linear search for the first non-null element with the same Name and the same Range as
        /// element; null when the collection is null or nothing matches. Requiring equal ranges
        /// means a match is the same source location, not just the same name.
        /// </summary>
        private LanguageElement FindElementByNameAndRange(LanguageElementCollection collection, LanguageElement element)
        {
            if (collection == null) return null;
            for (int i = 0; i < collection.Count; i++)
            {
                LanguageElement element1 = collection[i];
                if (element1 == null) continue;
                if (element1.Name != element.Name) continue;
                if (element1.Range != element.Range) continue;
                return element1;
            }
            return null;
        }
        /// <summary>
        /// Treats two collections as equal when both are null or empty, or when they have equal
        /// counts and every element of first has a name-and-range match in second. For example {a
        /// at 3:5} against {a at 3:5} is true, against {a at 7:5} is false.
        /// </summary>
        private bool AreIdenticalElements(LanguageElementCollection first, LanguageElementCollection second)
        {
            if ((first == null || first.Count == 0) && (second == null || second.Count == 0)) return true;
            if (first == null || second == null) return false;
            if (first.Count != second.Count) return false;
            
            for (int i = 0; i < first.Count; i++)
            {
                LanguageElement element = first[i];
                if (FindElementByNameAndRange(second, element) == null) return false;
            }
            return true;
        }
        #endregion

        /// <summary>
        /// Handles statement assignments; the next method handles assignments used as expressions.
        /// Both require the reference to be the LeftSide object itself and the expression's range
        /// to fall inside the value side.
        /// </summary>
        private bool IsLeftSideAssignment(Expression expression, ElementReferenceExpression reference)
        {
            if (expression == null || reference == null) return false;
            Assignment assignment = reference.GetParent(LanguageElementType.Assignment) as Assignment;
            if (assignment == null) return false;
            if (assignment.LeftSide != reference) return false;
            return assignment.Expression.Contains(expression.Range);
        }

        /// <summary>
        /// Same test against an AssignmentExpression, checking RightSide instead of Expression.
        /// </summary>
        private bool IsLeftSideAssignmentExpression(Expression expression, ElementReferenceExpression reference)
        {
            if (expression == null || reference == null) return false;
            AssignmentExpression expr = reference.GetParent(LanguageElementType.AssignmentExpression) as AssignmentExpression;
            if (expr == null) return false;
            if (expr.LeftSide != reference) return false;
            return expr.RightSide.Contains(expression.Range);
        }
        /// <summary>
        /// The last reference of the local that changes it before the expression is evaluated: a
        /// modified reference that starts before the expression, but not the left side of an
        /// assignment whose value holds the expression (x = x + 1 changes x after reading it).
        /// Null when the local is not changed before the expression.
        /// </summary>
        private LanguageElement GetNearestModifiedReference(ArrayList references, Expression expression)
        {
            if (references == null || expression == null) return null;
            LanguageElement result = null;
            for (int i = 0; i < references.Count; i++)
            {
                ElementReferenceExpression reference = references[i] as ElementReferenceExpression;
                if (reference == null || !reference.IsModified) continue;
                // References that do not start before the expression are ignored, since they
                // cannot affect the value it reads.
                if (!reference.StartsBefore(expression)) continue;
                if (IsLeftSideAssignment(expression, reference) || IsLeftSideAssignmentExpression(expression, reference)) continue;
                // Keeps the latest-starting qualifying reference, so with a = 1; a = 2; before the
                // expression, the a in a = 2 is returned.
                if (result == null || reference.StartsAfter(result))
                    result = reference;
            }
            return result;
        }
        /// <summary>
        /// Collects, for each BaseVariable in locals, its latest change before expression; locals
        /// never changed before it add nothing, so the result can be shorter than locals.
        /// References lists are stored in referencesCache keyed by the variable, so later
        /// candidates using the same local reuse the stored list instead of asking the variable
        /// again.
        /// </summary>
        private LanguageElementCollection GetNearestModifiedReferences(Hashtable referencesCache, Expression expression, LanguageElementCollection locals)
        {
            LanguageElementCollection result = new LanguageElementCollection();
            for (int i = 0; i < locals.Count; i++)
            {
                BaseVariable reference = locals[i] as BaseVariable;
                if(reference == null) continue;
                ArrayList references = null;
                object cached = referencesCache[reference];
                if(cached != null)
                {
                    references = (ArrayList)cached;
                } else {
                    references = reference.References;
                    referencesCache.Add(reference, references);
                }
                LanguageElement assignment = GetNearestModifiedReference(references, expression);
                if(assignment != null)
                {
                    result.Add(assignment);
                }
            }
            return result;
        }
        /// <summary>
        /// Two expressions count as having the same value when they use the same set of locals and
        /// each local was last changed at the same reference before each of them. For y = a + b; a
        /// = 2; z = a + b; with y's a + b as target, z's a + b fails, because its nearest change of
        /// a is the a in a = 2, which the target's set does not contain.
        /// </summary>
        private bool HasIdenticalValue(Expression target, Expression expression, LanguageElementCollection targetLocals, LanguageElementCollection targetReferences, Hashtable referencesCache)
        {
            if (expression == null) return false;
            LanguageElementCollection locals = SourceUtils.GetUsedLocalDeclarations(expression);
            if (!AreIdenticalElements(targetLocals, locals))
                return false;
            LanguageElementCollection references = GetNearestModifiedReferences(referencesCache, expression, locals);
            if (!AreIdenticalElements(targetReferences, references))
                return false;
            return true;
        }

        /// <summary>
        /// True when the first declaration the source tree resolver finds for target is an event;
        /// false when target is null or the declaration is not an event.
        /// </summary>
        private bool IsEventReference(Expression target)
        {
            if (target == null) return false;
            IElement typeResolver = ParserServices.SourceTreeResolver.FindFirstElementDeclaration(target);
            if(typeResolver is IEventElement) return true;
            return false;
        }
        /// <summary>
        /// Tests every expression in allExpressions against target; when a match is a run of
        /// operands inside a longer chain, the synthetic container for that run is collected
        /// instead of the enclosing expression. The event check is done once here because it
        /// depends only on target.
        /// </summary>
        private ExpressionCollection GetSimilarExpressions(IEnumerable allExpressions, Expression target)
        {
            bool isEvent = IsEventReference(target);
            ExpressionCollection result = new ExpressionCollection();
            
            foreach(Expression exp in allExpressions)
            {
                Expression optimized;
                if (IsSimilarExpression(exp, target, isEvent, out optimized))
                {
                    if (optimized == null)
                    {
                        result.Add(exp);
                    } else {
                        result.Add(optimized);
                    }
                }
            }
            // Overlapping matches are pruned only after all candidates are known.
            return RemoveIntersectingExpressions(result, target);
        }
        /// <summary>
        /// Records both operands of a binary candidate in intersections and returns false, or
        /// returns true, meaning drop, when either operand was already recorded by an earlier
        /// candidate. A null input, meaning a candidate that is not binary, is never dropped here.
        /// </summary>
        private bool RemoveIntersectingBinaryExpression(Hashtable intersections, BinaryOperatorExpression binaryExp)
        {
            if(binaryExp == null)
            {
                return false;
            }
            if (intersections.ContainsKey(binaryExp.LeftSide))
            {
                return true;
            }
            if (intersections.ContainsKey(binaryExp.RightSide))
            {
                return true;
            }
            intersections.Add(binaryExp.LeftSide, binaryExp);
            intersections.Add(binaryExp.RightSide, binaryExp);
            return false;
        }
        /// <summary>
        /// Same rule for an associative container: it is dropped when any of its parts is already
        /// recorded, otherwise all its parts are recorded. Binary and associative candidates share
        /// one table, so they also exclude each other.
        /// </summary>
        private bool RemoveIntersectingAssociativeExpression(Hashtable intersections, AssociativeContainerExpression associative)
        {
            if (associative == null)
            {
                return false;
            }
            ExpressionCollection associativeParts = associative.Expressions;
            bool existIntersect = false;
            int count = associativeParts.Count;
            for (int i = 0; i < count; i++)
            {
                Expression exp = associativeParts[i];
                if (intersections.ContainsKey(exp))
                {
                    existIntersect = true;
                    break;
                }
            }
            if (existIntersect)
            {
                return true;
            }
            for (int i = 0; i < count; i++)
            {
                Expression exp = associativeParts[i];
                intersections.Add(exp, exp);
            }
            return false;
        }
        /// <summary>
        /// Keeps candidates in their original order, so the first candidate to claim an operand
        /// wins. Expressions that are neither binary nor associative always pass through, since
        /// both helpers return false for them. Example: once a + b is kept, a later container for b
        /// + c built on that same b node is dropped.
        /// </summary>
        private ExpressionCollection RemoveIntersectingExpressions(ExpressionCollection result, Expression target)
        {
            if ((result == null) || (result.Count == 0))
            {
                return result;
            }
            ExpressionCollection optimized = new ExpressionCollection();
            Hashtable intersections = new Hashtable();
            int count = result.Count;
            for (int i = 0; i < count; i++)
            {
                Expression exp = result[i];
                BinaryOperatorExpression binaryExp = exp as BinaryOperatorExpression;
                if (RemoveIntersectingBinaryExpression(intersections, binaryExp))
                {
                    continue;
                }
		        AssociativeContainerExpression associative = exp as AssociativeContainerExpression;
                if (RemoveIntersectingAssociativeExpression(intersections, associative))
				{
					continue;
				}
                optimized.Add(exp);
            }
            return optimized;
        }
        /// <summary>
        /// Reads the operator of a chain: for an associative container, from the binary expression
        /// directly holding its first part; otherwise from exp itself when it is binary. Returns
        /// None for null or non-binary input.
        /// </summary>
        private BinaryOperatorType GetBinaryOperatorType(Expression exp)
        {
            if (exp == null) return BinaryOperatorType.None;
            BinaryOperatorExpression binaryExp = null;
            AssociativeContainerExpression associative = exp as AssociativeContainerExpression;
            if (associative != null && associative.Expressions != null && associative.Expressions.Count > 0)
            {
                binaryExp = associative.Expressions[0].Parent as BinaryOperatorExpression;
            } else
            {
                binaryExp = exp as BinaryOperatorExpression;
            }
            if (binaryExp == null) return BinaryOperatorType.None;
            return binaryExp.BinaryOperator;
        }
        /// <summary>
        /// Matches two references of the same name, both unqualified, where one is an
        /// ElementReferenceExpression and the other a MethodReferenceExpression, so the same name
        /// parsed in the two forms still matches. Identical pairs are already accepted by the
        /// caller before this is reached.
        /// </summary>
        private bool IsIdenticalToEventReference(Expression exp, Expression target)
        {
            if (exp == null || target == null) return false;
            ReferenceExpressionBase leftSide = exp as ReferenceExpressionBase;
            ReferenceExpressionBase rightSide = target as ReferenceExpressionBase;
            if (leftSide == null || rightSide == null) return false;
            if (!SourceModelUtils.NamesMatch(leftSide, rightSide))
            {
                return false;
            }
            // Both sides must agree on having a qualifier, and only the unqualified case goes on
            // to the kind test.
            bool noLeftParent = leftSide.Qualifier == null;
            bool noRightParent = rightSide.Qualifier == null;
            if (noLeftParent != noRightParent)
                return false;
            if (!noLeftParent)
                return false;
            return (leftSide is ElementReferenceExpression && rightSide is MethodReferenceExpression
                || (leftSide is MethodReferenceExpression && rightSide is ElementReferenceExpression));
        }
        /// <summary>
        /// Returns true with result null for an exact match or an event-reference match, so the
        /// caller keeps exp itself. Otherwise both are split into associative parts, and exp must
        /// contain the target's parts as one consecutive run; that run becomes a new
        /// AssociativeContainerExpression spanning its first part's start to its last part's end,
        /// attached to the source tree and returned through result.
        /// </summary>
        private bool IsSimilarExpression(Expression exp, Expression target, bool isEvent, out Expression result)
        {
            result = null;
            if (exp == null || target == null) return false;
            if (target.IsIdenticalTo(exp)) return true;
            // For event targets no partial-chain matching is attempted.
            if (isEvent)
            {
                return IsIdenticalToEventReference(exp, target);
            }
            ExpressionCollection targetParts = ExpressionHelper.GetAssociativeExpressionParts(target);
            ExpressionCollection expParts = ExpressionHelper.GetAssociativeExpressionParts(exp);
            ExpressionCollection associativeParts = GetSimilarExpressionParts(expParts, targetParts);
            if (associativeParts == null) return false;
            result = new AssociativeContainerExpression(associativeParts);
            SourcePoint start = associativeParts[0].Range.Start;
            SourcePoint end = associativeParts[associativeParts.Count-1].Range.End;
            result.SetRange(new SourceRange(start, end));
            SourceUtils.AttachToSourceTree(result);
            // Identical operands are not enough; the operators joining them must agree too. result
            // is already set when this fails, but the false return makes the caller ignore it.
            if (!CheckOperatorTypes(targetParts, associativeParts))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// For each part after the first, compares the operator of the binary expression directly
        /// containing that part, so n parts give n - 1 comparisons. Fails on unequal counts or on
        /// any part without a binary parent.
        /// </summary>
        private bool CheckOperatorTypes(ExpressionCollection first, ExpressionCollection second)
        {
            if ((first == null) || (second == null)) return false;
            if (first.Count != second.Count) return false;
            int count = first.Count;
            for (int i = 1; i < count; i++)
            {
                Expression firstPart = first[i];
                if(firstPart == null) return false;
                BinaryOperatorExpression firstType = firstPart.Parent as BinaryOperatorExpression;
                if(firstType == null) return false;
                Expression secondPart = second[i];
                if (secondPart == null) return false;
                BinaryOperatorExpression secondType = secondPart.Parent as BinaryOperatorExpression;
                if (secondType == null) return false;
                if (firstType.BinaryOperator != secondType.BinaryOperator)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Matches target parts from last to first, each searched backwards from just before the
        /// previous match, so matches keep source order; Insert(0) returns them in source order.
        /// Example: expParts [a, b, c, d] and targetParts [b, c] find c at 2 then b at 1, giving
        /// [b, c]. Null when a part is not found or the indices are not consecutive, as for [b, x,
        /// c].
        /// </summary>
        private ExpressionCollection GetSimilarExpressionParts(ExpressionCollection expParts, ExpressionCollection targetParts)
        {
            if ((expParts == null) || (targetParts == null)) return null;
            ExpressionCollection result = new ExpressionCollection();
            ArrayList indexList = new ArrayList();
            int count = targetParts.Count;
            int start = expParts.Count - 1;
            for (int i = count-1; i>=0; i--)
            {
                Expression exp = targetParts[i];
                int index = FindSimilarExpression(expParts, exp, start);
                if(index < 0)
                {
                    return null;
                }
                // When index is 0 and target parts remain, start becomes -1, the next search
                // returns -1 and the method returns null.
                start = index-1;
                indexList.Add(index);
                result.Insert(0, expParts[index]);
            }
            if (!CheckSimilarExpressionsIndexList(indexList))
            {
                return null;
            }
            return result;
        }
        /// <summary>
        /// Returns the highest index at or below index whose element IsIdenticalTo target, or -1
        /// for null input, a start outside the list, or no match.
        /// </summary>
        private int FindSimilarExpression(ExpressionCollection list, Expression target, int index)
        {
            if((list == null) || (target == null)) return -1;
            if ((index < 0) || (index >= list.Count)) return -1;
            int count = list.Count;
            for (int i = index; i >= 0; i--)
            {
                Expression exp = list[i];
                // A part never matches the very same node object, so the target's own nodes inside
                // exp are not counted as matches of themselves.
                if(target == exp) continue;
                if (target.IsIdenticalTo(exp))
                {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// indexList holds decreasing indices, so reading it from the end gives ascending ones,
        /// each of which must be exactly one more than the previous: [2, 1] passes, [2, 0] fails. A
        /// null or empty list fails.
        /// </summary>
        private bool CheckSimilarExpressionsIndexList(ArrayList indexList)
        {
            if ( (indexList == null) || (indexList.Count == 0) ) return false;
            int prev = -1;
            for (int i = indexList.Count - 1; i >= 0; i--)
            {
                int index = (int)indexList[i];
                if(prev < 0)
                {
                    prev = index;
                } else if(index != (prev+1))
                {
                    return false;
                }
                prev = index;
            }
            return true;
        }

        /// <summary>
        /// Among expressions that start before target, returns the one starting latest, that is the
        /// closest preceding one; null if none.
        /// </summary>
        private Expression GetTopNearestExpression(ExpressionCollection expressions, Expression target)
        {
            if ((expressions == null) || (target == null)) return null;
            Expression topNearest = null;
            int count = expressions.Count;
            for (int i = 0; i < count; i++)
            {
                Expression exp = expressions[i];
                if(exp == null) continue;
                if (exp.StartsBefore(target))
                {
                    if (topNearest == null)
                    {
                        topNearest = exp;
                    } else if(exp.StartsAfter(topNearest))
                    {
                        topNearest = exp;
                    }
                }
            }
            return topNearest;
        }
        /// <summary>
        /// Mirror of the method above: the earliest-starting expression that starts after target;
        /// null if none.
        /// </summary>
        private Expression GetBottomNearestExpression(ExpressionCollection expressions, Expression target)
        {
            if ((expressions == null) || (target == null)) return null;
            Expression bottomNearest = null;
            int count = expressions.Count;
            for (int i = 0; i < count; i++)
            {
                Expression exp = expressions[i];
                if (exp == null) continue;
                if (exp.StartsAfter(target))
                {
                    if (bottomNearest == null)
                    {
                        bottomNearest = exp;
                    }
                    else if (exp.StartsBefore(bottomNearest))
                    {
                        bottomNearest = exp;
                    }
                }
            }
            return bottomNearest;
        }

        /// <summary>
        /// True when exp is itself the LeftSide of its enclosing Assignment or
        /// AssignmentExpression; an exp merely inside the left side, such as the index in arr[i] =
        /// 3, does not count.
        /// </summary>
        private bool IsLeftSideAssignmentExpression(Expression exp)
        {
            if (exp == null) return false;
            Assignment assignment = exp.GetParent(LanguageElementType.Assignment) as Assignment;
            if((assignment != null) && (assignment.LeftSide == exp))
            {
                return true;
            }
            AssignmentExpression expr = exp.GetParent(LanguageElementType.AssignmentExpression) as AssignmentExpression;
            if ((expr != null) && (expr.LeftSide == exp))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// True for anything inside a ref or out argument, because only the enclosing
        /// ArgumentDirectionExpression is checked, not whether exp is its direct operand.
        /// </summary>
        private bool IsRefOrOutExpression(Expression exp)
        {
            if (exp == null) return false;
            ArgumentDirectionExpression argDirExp = exp.GetParent(LanguageElementType.ArgumentDirectionExpression) as ArgumentDirectionExpression;
            if (argDirExp != null)
            {
                if (argDirExp.Direction == ArgumentDirection.Ref || argDirExp.Direction == ArgumentDirection.Out)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// True only when exp is the direct operand of an enclosing increment or decrement.
        /// </summary>
        private bool IsIncrementOrDecrementExpression(Expression exp)
        {
            if (exp == null) return false;
            UnaryIncrement inc = exp.GetParent(LanguageElementType.UnaryIncrement) as UnaryIncrement;
            if ( (inc != null) && (inc.Expression == exp))
            {
                return true;
            }
            UnaryDecrement dec = exp.GetParent(LanguageElementType.UnaryDecrement) as UnaryDecrement;
            if ((dec != null) && (dec.Expression == exp))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// An expression counts as a write when any of the three checks above holds.
        /// </summary>
        private bool IsModifiedExpression(Expression exp)
        {
            if (exp == null) return false;
            if(IsLeftSideAssignmentExpression(exp))
            {
                return true;
            }
            if (IsRefOrOutExpression(exp))
            {
                return true;
            }
            if(IsIncrementOrDecrementExpression(exp))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Filters expressions down to the writes among them, keeping their order; null input gives
        /// an empty collection.
        /// </summary>
        private ExpressionCollection GetModifiedExpressions(ExpressionCollection expressions)
        {
            ExpressionCollection result = new ExpressionCollection();
            if (expressions == null) return result;
            int count = expressions.Count;
            for (int i = 0; i < expressions.Count; i++)
            {
                Expression exp = expressions[i];
                if(exp == null) continue;
                if(IsModifiedExpression(exp))
                {
                    result.Add(exp);
                }
            }
            return result;
        }
        /// <summary>
        /// Drops candidates whose value may differ from the target's because of a write among the
        /// candidates themselves. target is always kept, and a candidate that is itself a write is
        /// dropped. A later candidate is dropped when the closest write before it lies after
        /// target; an earlier one, when the closest write after it lies before target. Example with
        /// target x in y = x; x = 5; z = x;: the x in x = 5 is a write, and the x in z = x is
        /// dropped because that write lies between them.
        /// </summary>
        private ExpressionCollection GetExpressionsWithoutReassignments(ExpressionCollection expressions, Expression target)
        {
            ExpressionCollection result = new ExpressionCollection();
            if (expressions == null) return result;
            ExpressionCollection modifiedExpressions = GetModifiedExpressions(expressions); //assigments,inc/dec,ref/out
            if ( (modifiedExpressions == null) || (modifiedExpressions.Count == 0) )
            {
                // With no writes, the input collection itself is returned, not a new one.
                return expressions;
            }
            int count = expressions.Count;
            for (int i = 0; i < expressions.Count; i++)
            {
                Expression exp = expressions[i];
                if (exp == target)
                {
                    result.Add(exp);
                    continue;
                }
                Expression node = null;
                bool include = true;
                if(modifiedExpressions.Contains(exp))
                {
                    include = false;
                } else if (exp.StartsAfter(target))
                {
                     node = GetTopNearestExpression(modifiedExpressions, exp);
                    if((node != null) && node.StartsAfter(target))
                    {
                        include = false;
                    }
                } else
                {
                    node = GetBottomNearestExpression(modifiedExpressions, exp);
                    if ((node != null) && node.StartsBefore(target))
                    {
                        include = false;
                    }
                }
                if(include)
                {
                    result.Add(exp);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns an collection of expressions that have identical exressions
        /// </summary>
        public LanguageElementCollection GetIdenticalValueExpressions(Expression target)
        {
            // The search scope is the enclosing method or accessor; outside one, the cast gives
            // null and the overload returns an empty collection.
            Member memberElement = target.GetParentMethodOrAccessor() as Member;
            return GetIdenticalValueExpressions(memberElement, target);
        }

        /// <summary>
        /// Returns target first, followed by every expression in scope that passes the similarity,
        /// overlap, write and local-value checks in that order; when scope or target is null the
        /// result is empty. When no other candidate survives, only target is returned.
        /// </summary>
        public LanguageElementCollection GetIdenticalValueExpressions(LanguageElement scope, Expression target)
        {
            LanguageElementCollection result = new LanguageElementCollection();
            if ((scope == null) || (target == null)) return result;
            result.Add(target);
            ElementEnumerable enumerable = new ElementEnumerable(scope, typeof (Expression), true);
            if (enumerable == null) return result;
            ExpressionCollection similarExpressions = GetSimilarExpressions(enumerable, target);
            if ((similarExpressions == null) || (similarExpressions.Count == 0))
            {
                return result;
            }
            similarExpressions = GetExpressionsWithoutReassignments(similarExpressions, target);
            if ((similarExpressions == null) || (similarExpressions.Count == 0))
            {
                return result;
            }
            // One references cache serves the target and every candidate, so each local's
            // References list is shared across them.
            Hashtable referencesCache = new Hashtable();
            LanguageElementCollection targetLocals = SourceUtils.GetUsedLocalDeclarations(target);
            // The target's own latest change per local is the baseline every candidate must
            // reproduce.
            LanguageElementCollection targetReferences = GetNearestModifiedReferences(referencesCache, target, targetLocals);
            foreach (Expression exp in similarExpressions)
            {
                // target is already the first entry of result.
                if (exp == target) continue;
                if (HasIdenticalValue(target, exp, targetLocals, targetReferences, referencesCache))
                {
                    result.Add(exp);
                }
            }
            return result;
        }
        
    }
}
