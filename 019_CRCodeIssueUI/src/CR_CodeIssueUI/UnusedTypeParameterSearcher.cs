using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    /// <summary>
    /// Flags the type parameters of a generic type or method that no type reference within its
    /// declaration names. Members that must keep the signature they override or implement, and
    /// partial types, are left alone.
    /// </summary>
    public class UnusedTypeParameterSearcher : BaseEnumerableCodeIssueSearcher
    {
        protected override ElementTypeFilter GetElementTypeFilter()
        {
            return new ElementTypeFilter(typeof(IGenericElement));
        }
        protected override bool ElementIsAppropriate(IElement element)
        {
            IGenericElement generic = element as IGenericElement;
            IMemberElement member = element as IMemberElement;
            if (generic == null || member == null || !generic.IsGeneric || generic.IsActivatedGeneric)
                return false;
            if (member.IsOverride || member.IsPartial || member.IsExplicitInterfaceMember || member.Implements.Count > 0)
                return false;
            return member.ParentType == null || member.ParentType.ElementType != LanguageElementType.Interface;
        }
        protected override bool ElementHasIssue(ScopeResolveResult resolveResult, IElement element)
        {
            foreach (TextRange range in GetIssueRanges(element))
                return true;
            return false;
        }
        protected override IEnumerable<TextRange> GetIssueRanges(IElement element)
        {
            HashSet<string> used = GetReferencedNames(element);
            foreach (ITypeParameter parameter in ((IGenericElement)element).TypeParameters)
                if (!used.Contains(parameter.Name))
                    yield return parameter.FirstNameRange;
        }

        static HashSet<string> GetReferencedNames(IElement declaration)
        {
            HashSet<string> names = new HashSet<string>();
            AddNames(declaration as IHasType, names);
            foreach (IElement element in SourceModelUtils.GetAllChildrenEnumerator(declaration, null))
            {
                AddNames(element as ITypeReferenceExpression, names);
                AddNames(element as IHasType, names);
            }
            return names;
        }
        static void AddNames(IHasType typed, HashSet<string> names)
        {
            if (typed != null)
                AddNames(typed.Type, names);
        }
        /// <summary>
        /// The name of the reference, of the type it is made of (T[] is made of T) and of its type
        /// arguments.
        /// </summary>
        static void AddNames(ITypeReferenceExpression type, HashSet<string> names)
        {
            for (; type != null; type = type.BaseType)
            {
                names.Add(type.Name);
                foreach (IElement child in SourceModelUtils.GetAllChildrenEnumerator(type, null))
                {
                    ITypeReferenceExpression argument = child as ITypeReferenceExpression;
                    if (argument != null)
                        names.Add(argument.Name);
                }
            }
        }
        protected override CodeIssueType IssueType
        {
            get { return CodeIssueType.DeadCode; }
        }

        protected override string IssueMessage
        {
            get { return "Unused type parameter"; }
        }
    }
}
