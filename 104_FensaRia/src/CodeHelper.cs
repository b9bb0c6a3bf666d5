/*
 * Static comparisons and searches over CodeRush parse-tree elements. The CheckIndexerExpressions
 * overloads all reduce to a pairwise check of two argument collections, and that check uses
 * CheckQualifiers to compare reference chains name by name. HasNonCommentElements tells whether a
 * collection holds anything besides comments. ExpressionHasActiveReferences asks whether any known
 * reference falls inside an expression, its descendants or its source chain, using the recursive
 * child search and the name-range test.
 */
using System.Linq;
using System;
using DevExpress.CodeRush.StructuralParser;
using System.Collections;
using System.Collections.Generic;

namespace FensaRia
{
    sealed class CodeHelper
    {
        /// <summary>
        /// Null on either side yields false instead of a match; otherwise the collection overload
        /// decides.
        /// </summary>
        public static bool CheckIndexerExpressions(IWithArguments first, IWithArguments second)
        {
            if (first == null || second == null)
                return false;

            IExpressionCollection firstArgs = first.Args;
            IExpressionCollection secondArgs = second.Args;

            return CheckIndexerExpressions(firstArgs, secondArgs);
        }

        public static bool CheckIndexerExpressions(IIndexerExpression first, IIndexerExpression second)
        {
            if (first == null || second == null)
                return false;
            IExpressionCollection firstArgs = first.Arguments;
            IExpressionCollection secondArgs = second.Arguments;

            return CheckIndexerExpressions(firstArgs, secondArgs);
        }

        /// <summary>
        /// Arguments match only when the counts agree and each pair has the same element type and
        /// name and is either two primitives or two element references. Any other kind of argument
        /// makes the result false, even when both sides are identical. Two empty collections give
        /// true.
        /// </summary>
        public static bool CheckIndexerExpressions(IExpressionCollection firstArgs, IExpressionCollection secondArgs)
        {
            if (firstArgs == null || secondArgs == null)
                return false;
            if (firstArgs.Count != secondArgs.Count)
                return false;
            for (int i = 0; i < firstArgs.Count; i++)
            {
                IExpression firstArgExp = firstArgs[i];
                IExpression secondArgExp = secondArgs[i];
                if (firstArgExp.ElementType != secondArgExp.ElementType)
                    return false;
                if (firstArgExp.Name != secondArgExp.Name)
                    return false;
                if ((firstArgExp is IPrimitiveExpression) && (secondArgExp is IPrimitiveExpression))
                {
                    object firstObjectValue = (firstArgExp as IPrimitiveExpression).Value;
                    object secondObjectValue = (secondArgExp as IPrimitiveExpression).Value;
                    // Two null values count as equal and a single null is a mismatch; otherwise
                    // values are compared by their ToString text, not by type.
                    if ((firstObjectValue != null || secondObjectValue != null))
                    {
                        if ((firstObjectValue == null || secondObjectValue == null))
                            return false;

                        if (firstObjectValue.ToString() != secondObjectValue.ToString())
                            return false;
                    }
                }
                else if ((firstArgExp is IElementReferenceExpression) && (secondArgExp is IElementReferenceExpression))
                {
                    if (!CheckQualifiers(firstArgExp as IWithSource, secondArgExp as IWithSource))
                        return false;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Walks both Source chains in step, comparing names from the outermost reference inward,
        /// and the chains match only if they end together. For x.Items against y.Items, Items
        /// matches and then x differs from y, so the result is false. If 100 levels pass with no
        /// difference, the chains are taken as equal.
        /// </summary>
        public static bool CheckQualifiers(IWithSource ifQualifier, IWithSource elseQualifier)
        {
            for (int i = 0; i < 100; i++)
            {
                if (ifQualifier == null && elseQualifier == null)
                    return true;
                if (ifQualifier != null && elseQualifier == null)
                    return false;
                if (ifQualifier == null && elseQualifier != null)
                    return false;
                if (ifQualifier.Name != elseQualifier.Name)
                    return false;
                ifQualifier = ifQualifier.Source as IWithSource;
                elseQualifier = elseQualifier.Source as IWithSource;
            }
            return true;
        }

        /// <summary>
        /// Null and empty collections both give false; the loop stops at the first element that is
        /// not a Comment.
        /// </summary>
        public static bool HasNonCommentElements(IElementCollection elements)
        {
            if (elements == null)
                return false;
            bool result = false;
            foreach (IElement element in elements)
            {
                if (!(element is Comment))
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// For each known reference, succeeds if its name start lies in the expression's own name
        /// range or in that of any descendant. If none does, the search repeats on the expression's
        /// Source, so for a.b.c it moves from the c node to a.b and then to a. A null at any step
        /// ends with false.
        /// </summary>
        public static bool ExpressionHasActiveReferences(IElementCollection references, IExpression exp)
        {
            if (references == null || exp == null)
                return false;
            foreach(IElement knownReference in references)
            {
                if (RangeContainsPoint(exp, knownReference))
                    return true;
                if (ExpressionHasReference(exp.Children, knownReference))
                    return true;
            }
            if (exp is IWithSource)
                return ExpressionHasActiveReferences(references, (exp as IWithSource).Source);
            return false;
        }

        /// <summary>
        /// Depth-first search over the children, skipping any that are not IElement and stopping at
        /// the first hit.
        /// </summary>
        private static bool ExpressionHasReference(IEnumerable children, IElement reference)
        {
            if (children == null || reference == null)
                return false;
            foreach (IElement child in children.OfType<IElement>())
            {
                    if (RangeContainsPoint(child, reference))
                        return true;
                    if (ExpressionHasReference(child.Children, reference))
                        return true;
            }
            return false;
        }

        /// <summary>
        /// Compares positions only: true when the start of the reference's first name range lies
        /// inside the element's first name range.
        /// </summary>
        static bool RangeContainsPoint(IElement exp, IElement reference)
        {
            if (exp == null || reference == null)
                return false;

            return exp.FirstNameRange.Contains(reference.FirstNameRange.Start);
        }
    }
}
