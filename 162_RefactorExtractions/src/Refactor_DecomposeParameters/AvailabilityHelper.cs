/*
 * Decides whether the decompose-parameters refactoring is offered for the element under the caret
 * or selection. IsAvailable is the entry point and runs a fixed chain of tests. It first refuses
 * null elements and references whose qualified chain starts at the first parameter of an extension
 * method. It then accepts at once when the caret sits inside an argument of a method call.
 * Otherwise it requires a suitable enclosing method, a caret or exact selection match, and either
 * a plain parameter or a qualified reference rooted in a parameter. The helpers keep no state
 * between calls.
 */
using System;
using System.Collections;
using System.Linq;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_DecomposeParameters {
    public class AvailabilityHelper {
        /// <summary>
        /// Collects the ranges where a caret makes the refactoring available. These are the name
        /// and type ranges of the active parameter, with empty ones skipped, or, when there is no
        /// active parameter, the name range of a reference expression. Any other element yields an
        /// empty list, which CaretInRanges treats as unavailable.
        /// </summary>
        ArrayList GetAvailabilityRanges(LanguageElement e) {
            ArrayList ranges = new ArrayList();
            Param param = Utils.GetActiveParameter(e);
            if (param != null) {
                if (!param.NameRange.IsEmpty)
                    ranges.Add(param.NameRange);

                if (!param.TypeRange.IsEmpty)
                    ranges.Add(param.TypeRange);
            }
            else if (e is ReferenceExpressionBase)
                ranges.Add(e.NameRange);
            return ranges;
        }
        /// <summary>
        /// True when the caret lies inside at least one range. An empty caret, a null list or an
        /// empty list each give false. Every item is cast to SourceRange, so the list must hold
        /// only ranges.
        /// </summary>
        bool CaretInRanges(SourcePoint caret, ArrayList ranges) {
            if (caret.IsEmpty)
                return false;
            if (ranges == null)
                return false;
            if (ranges.Count == 0)
                return false;

            int count = ranges.Count;
            for (int i = 0; i < count; i++)
                if (((SourceRange)ranges[i]).Contains(caret))
                    return true;

            return false;
        }
        /// <summary>
        /// Accepts only a const property getter that takes no parameters. A null method gives
        /// false, while a null parameter collection counts as having no parameters.
        /// </summary>
        bool IsConstGetterMethod(IMethodElement method) {
            if (method == null)
                return false;
            if (method.MethodType != MethodTypeEnum.PropertyGet)
                return false;
            if (!method.IsMemberFunctionConst)
                return false;
            if (method.Parameters != null && method.Parameters.Count > 0)
                return false;
            return true;
        }
        bool TestCaretAvailability(SourcePoint caret, SourceRange selection, LanguageElement e) {
            // A selection that spans text rules out caret availability. An empty selection or a
            // zero-length point selection falls through to the range check.
            if ((!selection.IsEmpty) && !selection.IsPoint) return false;

            ArrayList ranges = GetAvailabilityRanges(e);
            return CaretInRanges(caret, ranges);
        }
        /// <summary>
        /// Needs a selection of non-zero length that matches the element exactly. For a reference
        /// it may instead match the reference's name, or the span from the start of the chain's
        /// start element to the end of its end element, as QualifiedExpressionHelper reports them.
        /// </summary>
        bool TestSelectionAvailability(SourceRange selectionRange, LanguageElement element) {
            if (selectionRange.IsEmpty || selectionRange.IsPoint)
                return false;
            if (element.Range == selectionRange)
                return true;
            if (element is ReferenceExpressionBase) {
                if (element.NameRange == selectionRange)
                    return true;
                LanguageElement end = QualifiedExpressionHelper.GetEndElement(element);
                LanguageElement start = QualifiedExpressionHelper.GetStartElement(element);
                if (start != null && end != null && new SourceRange(start.Range.Start, end.Range.End) == selectionRange)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Requires an active method and refuses it when HasCharacteristics matches the combined
        /// Event, Constructor and Destructor flags. A missing method gives false.
        /// </summary>
        bool TestMethodAvailability(LanguageElement e) {
            Method method = Utils.GetActiveMethod(e);
            if (method == null)
                return false;
            if (method.HasCharacteristics(MethodCharacteristics.Event | MethodCharacteristics.Constructor | MethodCharacteristics.Destructor))
                return false;
            return true;
        }
        /// <summary>
        /// IsAvailable calls this only after the method and the caret or selection have passed, and
        /// refuses event handlers.
        /// </summary>
        bool ActiveMethodIsEventHandler(LanguageElement e) {
            Method method = Utils.GetActiveMethod(e);
            if (method == null)
                return false;
            return method.HasCharacteristics(MethodCharacteristics.EventHandler);
        }
        /// <summary>
        /// A parameter qualifies only if it is passed by value and is not a params array. It must
        /// also not be a property accessor's implicit value, must have no default value, and must
        /// belong directly to a Method.
        /// </summary>
        bool TestParamAvailability(LanguageElement e) {
            Param param = Utils.GetActiveParameter(e);
            if (param == null)
                return false;
            if (param.IsReferenceParam || param.IsOutParam || param.IsParamArray)
                return false;
            if (param.ElementType == LanguageElementType.PropertyAccessorValue)
                return false;
            if (!CodeRush.StrUtil.IsNullOrEmpty(param.DefaultValue))
                return false;
            if (!(param.Parent is Method))
                return false;
            return true;
        }
        /// <summary>
        /// Searches method's parameters for name, skipping accessor value parameters. The
        /// comparison ignores case when the active language is not case-sensitive, so there Foo
        /// matches foo. A null method or an empty name gives false.
        /// </summary>
        bool ContainsInParameters(Method method, string name) {
            if (method == null || CodeRush.StrUtil.IsNullOrEmpty(name))
                return false;
            for (int i = 0; i < method.ParameterCount; i++) {
                Param param = method.Parameters[i] as Param;
                if (param != null && param.ElementType != LanguageElementType.PropertyAccessorValue) {
                    if (string.Compare(param.Name, name, !CodeRush.Language.IsCaseSensitive) == 0)
                        return true;
                }
            }
            return false;
        }
        bool TestReferenceAvailability(Expression expr, SourceRange selectionRange) {
            // With the caret on the called method's name, the check moves to the parent
            // expression. The parent becomes null if it is not an Expression, and the type test
            // below then returns false.
            if (expr is MethodReferenceExpression)
                expr = expr.Parent as Expression;

            IHasQualifier iq = expr as IHasQualifier;
            // An unqualified reference with a real selection is replaced by the last element of
            // its chain, which must have a qualifier itself. With only a caret, an unqualified
            // reference continues unchanged. A non-reference, including null, is refused.
            if (iq == null || iq.Qualifier == null) {
                if (expr is ReferenceExpressionBase) {
                    if (!selectionRange.IsEmpty && !selectionRange.IsPoint) {
                        Expression end = QualifiedExpressionHelper.GetEndElement(expr) as Expression;
                        iq = end as IHasQualifier;
                        if (iq == null || iq.Qualifier == null)
                            return false;

                        expr = end;
                    }
                }
                else return false;
            }
            // The leftmost part of the chain must carry the name of a parameter of its own
            // enclosing method, and its resolved declaration must be a parameter element. The name
            // test runs first and avoids the declaration lookup when it fails.
            Expression start = QualifiedExpressionHelper.GetStartElement(expr) as Expression;
            if (start == null || !ContainsInParameters(start.GetParentMethod(), start.Name))
                return false;
            IElement iparent = CodeRush.Source.GetDeclaration(start) as IElement;
            return iparent is IParameterElement;
        }
        /// <summary>
        /// Each access builds a new SourceTreeResolver; nothing is cached.
        /// </summary>
        SourceTreeResolver Resolver {
            get { return new SourceTreeResolver(); }
        }
        /// <summary>
        /// Finds the method reference around the element. If a real selection covers that whole
        /// reference, it climbs to the reference enclosing its parent, so a selected nested call
        /// counts as an argument of the outer call. The call must expose arguments directly or
        /// through its parent, and the caret must fall inside the active argument.
        /// </summary>
        public bool IsAvailableForArgument(SourcePoint caret, SourceRange selection, LanguageElement element) {
            LanguageElement exprMethodReference = CascadeReplacementManager.GetActiveMethodReference(element);
            if (exprMethodReference == null)
                return false;

            if (!selection.IsPoint && selection.Contains(exprMethodReference.Range)) {
                exprMethodReference = CascadeReplacementManager.GetActiveMethodReference(exprMethodReference.Parent);
            }
            if (exprMethodReference == null)
                return false;

            IHasArguments iparams = null;
            if (exprMethodReference is IHasArguments) {
                iparams = (IHasArguments)exprMethodReference;
            }
            else {
                iparams = exprMethodReference.Parent as IHasArguments;
            }
            if (iparams == null)
                return false;

            LanguageElement exprArgument = CascadeReplacementManager.GetActiveArgument(element);
            if (exprArgument == null)
                return false;
            return exprArgument.Contains(caret);
        }
        /// <summary>
        /// The extension-method check runs before the argument shortcut, so a call's receiver
        /// parameter is refused even when the caret is inside an argument.
        /// </summary>
        public bool IsAvailable(SourcePoint caret, SourceRange selection, LanguageElement element) {
            if (element == null)
                return false;
            if (IsExtensionMethodArgument(element))
                return false;
            if (IsAvailableForArgument(caret, selection, element))
                return true;
            if (!TestMethodAvailability(element))
                return false;
            if (!(TestCaretAvailability(caret, selection, element) || TestSelectionAvailability(selection, element)))
                return false;
            if (ActiveMethodIsEventHandler(element))
                return false;
            // A non-reference element reaches TestReferenceAvailability as null, which then
            // returns false. In that case only TestParamAvailability can succeed.
            return TestParamAvailability(element) || TestReferenceAvailability(element as ReferenceExpressionBase, selection);
        }
        /// <summary>
        /// True when the start of the element's qualified chain resolves to index 0 of an extension
        /// method's parameters, which is the receiver the method is invoked on.
        /// </summary>
        bool IsExtensionMethodArgument(LanguageElement element) {
            Expression start = QualifiedExpressionHelper.GetStartElement(element) as Expression;
            if (start == null)
                return false;
            IParameterElement param = CodeRush.Source.GetDeclaration(start) as IParameterElement;
            if (param == null)
                return false;
            IMethodElement method = param.Parent as IMethodElement;
            if (method == null)
                return false;
            return method.IsExtensionMethod() && (method.Parameters.IndexOf(param) == 0);
        }
    }
}
