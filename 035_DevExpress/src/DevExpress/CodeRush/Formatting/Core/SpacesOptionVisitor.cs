/*
 * Dispatches a SpacesOption value to one of four abstract handlers chosen by its Tag, so a
 * subclass supplies one result of type T for each spacing kind. Visit reads the tag, casts the
 * option to the matching case, unwraps its nested item twice and passes the inner option object to
 * the handler.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Runtime.CompilerServices;
namespace DevExpress.CodeRush.Formatting.Core
{
    [Serializable, AbstractClass, CompilationMapping(SourceConstructFlags.ObjectType)]
    public abstract class SpacesOptionVisitor<T>
    {
        /// <summary>
        /// Subclasses implement these four handlers; Visit calls each one with object as T0.
        /// </summary>
        public abstract T VisitBeforeMethodCallParentheses<T0>(BeforeMethodCallParenthesesOption beforeMethodCallParenthesesOption);
        public abstract T VisitAfterLogicalNot<T0>(AfterLogicalNotOperatorOption afterLogicalNotOperatorOption);
        public abstract T VisitArroundLogicalOperators<T0>(AroundLogicalOperatorsOption aroundLogicalOperatorsOption);
        public abstract T VisitMethodCallParentheses<T0>(WithinMethodCallParenthesesOption withinMethodCallParanthesesOption);

        public T Visit(SpacesOption option)
        {
            switch (option.Tag)
            {
                case SpacesOption.Tags.AfterTokenSpaces:
                    return VisitAfterLogicalNot<object>(((SpacesOption.AfterTokenSpaces) option).item.item);
                case SpacesOption.Tags.AroundTokenSpaces:
                    return VisitArroundLogicalOperators<object>(((SpacesOption.AroundTokenSpaces) option).item.item);
                case SpacesOption.Tags.WithinTokensSpaces:
                    return VisitMethodCallParentheses<object>(((SpacesOption.WithinTokensSpaces) option).item.item);
                // BeforeTokenSpaces shares the default branch, so any other tag is also cast to
                // BeforeTokenSpaces, and that cast throws InvalidCastException unless the option
                // really is that case.
                case SpacesOption.Tags.BeforeTokenSpaces:
                default:
                    return VisitBeforeMethodCallParentheses<object>(((SpacesOption.BeforeTokenSpaces) option).item.item);
            }
        }
    }

}
