/*
 * Accepts an element when a call with the stored arguments fits its parameter count and, where the
 * check applies, its argument directions. The count check always runs first. The direction check
 * is skipped, and the element accepted on count alone, in these cases: Visual Basic or C++ code, a
 * call with no arguments, a COM member, or an extension method on a COM type reachable as an
 * extension call.
 */
using System;
using DevExpress.CodeRush;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;

namespace DevExpress.CodeRush.StructuralParser
{
    public class ParamsCountAndDirectionFilter : ElementFilterBase
    {
        private IExpressionCollection _Arguments;
        private IElementFilter _ParamsCountFilter;
        private IElementFilter _ParamsDirectionFilter;

        public ParamsCountAndDirectionFilter(IExpressionCollection arguments)
        {
            _Arguments = arguments;
            _ParamsCountFilter = new ParamsCountFilter(arguments);
            _ParamsDirectionFilter = new ParamsDirectionFilter(arguments);
        }

        /// <summary>
        /// Null counts as unsupported, which is how a call without arguments skips the direction
        /// check.
        /// </summary>
        private bool LanguageSupportsArgumentDirections(IElement element)
        {
            if (element == null)
                return false;
            if (ParserServices.IsInVisualBasic(element)
                || ParserServices.IsInCPlusPlus(element))
                return false;

            return true;
        }

        private IExpression GetFirstArgument()
        {
            if (_Arguments == null || _Arguments.Count == 0)
                return null;

            return _Arguments[0];
        }

        /// <summary>
        /// Detects an extension method whose first parameter resolves to a COM type, checked
        /// against the expression that contains the first argument; it resolves through
        /// ParserServices.SourceTreeResolver rather than an injected resolver.
        /// </summary>
        private bool IsExtensionComMethod(IElement element, IExpression firstArgument)
        {
            IExpression parent = firstArgument == null ? null : firstArgument.Parent as IExpression;
            if (parent == null)
                return false;
            IMethodElement method = element as IMethodElement;
            if (method == null || !method.IsExtensionMethod())
                return false;
            IParameterElementCollection parameters = method.Parameters;
            if (parameters == null || parameters.Count == 0)
                return false;
            IParameterElement parameter = parameters[0];
            if (parameter == null)
                return false;
            ITypeElement extensionType = ParserServices.SourceTreeResolver.ResolveExpression(parameter.Type) as ITypeElement;
            if (extensionType == null)
                return false;
            return LiteModelUtils.IsComType(extensionType) && ArgumentsHelper.CanBeExtensionMethodCall(ParserServices.SourceTreeResolver, parent);
        }

        private bool CanApplyDirectionFilter(IElement element)
        {
            if (element == null)
                return false;
            if (!LanguageSupportsArgumentDirections(element))
                return false;
            IExpression firstArgument = GetFirstArgument();
            // The call site's language is checked as well, taken from the first argument.
            if (!LanguageSupportsArgumentDirections(firstArgument))
                return false;
            if (LiteModelUtils.IsComMember(element))
                return false;
            if (IsExtensionComMethod(element, firstArgument))
                return false;

            return true;
        }

        public override bool Apply(IElement element)
        {
            if (element == null)
                return false;

            if (!_ParamsCountFilter.Apply(element))
                return false;

            // Where directions cannot be checked, the count check alone decides.
            if (!CanApplyDirectionFilter(element))
                return true;

            return _ParamsDirectionFilter.Apply(element);
        }
    }
}
