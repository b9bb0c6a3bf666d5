/*
 * Two navigation helpers built on NavigationHelperBase: one lists members in descendant classes
 * that implement an interface member, and the other lists the places where a class or struct is
 * created with an object-creation expression. Each helper first checks that its start element is
 * valid. CheckFirstNavigableElement then reports whether at least one target exists, and
 * GetNavigableElements builds the full list. Both methods of a helper share one filter:
 * IsAppropriateMember for implementations, GetInstantiations for instantiations. For generic
 * interfaces, the implementations helper resolves the type behind the active element once, caches
 * it, and keeps only implementations whose matching ancestor resolves to that same type.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.VSCore;
using DevExpress.CodeRush.UserControls;

namespace CR_Navigation.NavExt
{
    /// <summary>
    /// The start element is the interface member to look up. The active element is what the caret
    /// is on, and it is used only to narrow the results when the interface member is generic.
    /// </summary>
    public class JumpToImplementationsHelper : NavigationHelperBase
    {
        /// <summary>
        /// When this is itself a member, GetSourceType returns null, so generic filtering accepts
        /// every candidate.
        /// </summary>
        IElement _ActiveElement;
        /// <summary>
        /// Filled lazily by GetSourceType on the first generic check and reused for every later
        /// candidate. A null result is not kept, so resolution is tried again on the next call.
        /// </summary>
        ITypeElement _SourceType;
        
        public JumpToImplementationsHelper(IMemberElement start, IElement active) : base(start)
        {
            _ActiveElement = active;

        }
        protected override string GetElementDescription(IElement element)
        {
            return string.Empty;
        }
        /// <summary>
        /// Builds the signature followed by where the element lives. Elements from referenced
        /// assemblies get their root namespace. Source elements get the lowercased kind and name of
        /// their parent type, so a member of class Repository ends with " in class Repository".
        /// </summary>
        protected override string GetElementPlaceDescription(IElement element)
        {

            String elementPlace = SignatureBuilder.GetSignature(element);
            if (element.InReferencedAssembly)
            {
                return elementPlace + " in " + element.RootNamespaceFullName;
            }

            return elementPlace + " in " + ((IElement)element.ParentType).ElementType.ToString().ToLower() +
                      " " + (((IElement)element.ParentType).Name);
        }

        /// <summary>
        /// The caret position places no restriction on this helper.
        /// </summary>
        protected override bool CheckCaretPosition()
        {
            return true;
        }
        /// <summary>
        /// Accepts only a member whose parent type is an interface.
        /// </summary>
        protected override bool CheckStartElementValidation()
        {
            if (StartElement == null)
                return false;
            if (!StartElement.IsMember)
                return false;
            if (!(StartElement.ParentType is IInterfaceElement))
                return false;
            
            return true;

        }

        /// <summary>
        /// Searches descendant classes across the start element's solution, falling back to the
        /// active solution, and keeps only the members that IsAppropriateMember accepts.
        /// </summary>
        protected override List<IElement> GetNavigableElements()
        {
            if (StartElement == null)
                return DefaultNavigableElement;

            CascadeMemberSearcher searcher = new CascadeMemberSearcher();
            // The fallback applies when the start element's Solution is not a SolutionElement.
            LanguageElement baseElement = StartElement.Solution as SolutionElement ?? CodeRush.Source.ActiveSolution;
            IMemberElement[] members = searcher.FindMembers(StartElement as IMemberElement, true, baseElement, SearchTarget.DescendantClasses);
            List<IElement> result = new List<IElement>();

            foreach (IMemberElement member in members)
            {
                if (IsAppropriateMember(member))
                    result.Add(member);
            }


            return result;
        }

        /// <summary>
        /// Rejects abstract members, members whose names differ, members that do not implement an
        /// interface, and methods with a different parameter count. For a generic start element,
        /// any failed lookup on the generic path accepts the member instead of rejecting it: no
        /// source type, no matching ancestor, or an unresolved ancestor.
        /// </summary>
        private bool IsAppropriateMember(IMemberElement member)
        {
            string memberName = String.Empty;
            if (member.IsAbstract) return false;

            // An explicit implementation carries a qualified name, so "IDisposable.Dispose"
            // becomes "Dispose" by cutting at the last dot. A dot at index 0 leaves the name
            // unchanged.
            if (member.IsExplicitInterfaceMember)
            {
                //remove namespace and class name from the name of the member
                
                memberName = member.Name;
                if (memberName != null)
                {
                    int last = memberName.LastIndexOf(".");
                    if (last > 0)
                        memberName = memberName.Substring(last + 1);
                }
            }
            else
            {
                memberName = member.Name;
            }

            if (memberName != StartElement.Name) return false;

            if (!SourceModelUtils.IsInterfaceImplementedMember(member))
                return false;

            // Only the counts are compared, so a method with the same name and count but different
            // parameter types still passes.
            if (StartElement is IMethodElement && member is IMethodElement)
            {
                if (((StartElement as IMethodElement).Parameters.Count) != ((member as IMethodElement).Parameters.Count))
                    return false;
            }
            

            // Keeps the member only when its type's ancestor that corresponds to the interface
            // resolves to the same type as the active element's source. This separates, for
            // example, implementations of a generic interface built over different type arguments.
            if (StartElement is IGenericElement)
            {
                SourceTreeResolver resolver = new SourceTreeResolver();
                
                
                ITypeElement sourceType = GetSourceType(resolver);
                if (sourceType == null) return true;
                
                IExpression ancestorExpr = GetAncestorExpr(resolver, member.ParentType);
                if (ancestorExpr == null) return true;
                
                IElement resolvedAncestor = resolver.ResolveExpression(ancestorExpr);
                if (resolvedAncestor == null) return true;

                bool areTypesEqual = DevExpress.CodeRush.StructuralParser.CodeAnalysis.TypeComparer.TypesAreEqual(resolver, sourceType, resolvedAncestor);
                return areTypesEqual;
            }
            return true;
        }

        /// <summary>
        /// Returns the first ancestor of the candidate's parent type whose declaration equals the
        /// interface declaring the start element. Returns null when nothing matches or an argument
        /// is null.
        /// </summary>
        private IExpression GetAncestorExpr(SourceTreeResolver resolver, ITypeElement memberType)
        {
            if (resolver == null || memberType == null) return null;

            IEnumerable<IExpression> ancestors = GetAncestors(memberType);
            
            foreach (IExpression ancestor in ancestors)
            {
                if (ancestor != null)
                {
                    IElement resolvedAncestor = ancestor.GetDeclaration();
                    if (DevExpress.CodeRush.StructuralParser.CodeAnalysis.TypeComparer.TypesAreEqual(resolver, StartElement.ParentType, resolvedAncestor))
                    {
                        return ancestor;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Yields the primary ancestor first, which may be null and is skipped by the caller, then
        /// each secondary ancestor.
        /// </summary>
        private IEnumerable<IExpression> GetAncestors(ITypeElement type)
        {
            if (type == null)
                yield break;

            yield return type.PrimaryAncestor;

            foreach (IExpression ancestor in type.SecondaryAncestors)
                yield return ancestor;
        }

        /// <summary>
        /// The expression to resolve is the active element's Source when it has one, otherwise the
        /// active element itself when it is an expression. A resolution that does not give a type
        /// element yields null.
        /// </summary>
        private ITypeElement GetSourceType(ISourceTreeResolver resolver)
        {
            if (_SourceType != null) return _SourceType;
            if (_ActiveElement != null && _ActiveElement is IMemberElement) return null;
            
            IExpression source = null;

            if (_ActiveElement is IWithSource)
            {
                IWithSource sourceHolder = _ActiveElement as IWithSource;
                source = sourceHolder.Source;
            }
            
            if (source == null)
                source = _ActiveElement as IExpression;

            if (source == null || resolver == null) return null;

            _SourceType = resolver.ResolveExpression(source) as ITypeElement;
            
            return _SourceType;
        }

        #region NavigationHelperBase Members

        /// <summary>
        /// Runs the same search as GetNavigableElements but stops at the first acceptable member.
        /// It also returns false when the start member has no parent type or no solution can be
        /// found.
        /// </summary>
        protected override bool CheckFirstNavigableElement()
        {
            if (StartElement.ParentType == null)
                return false;
            
            CascadeMemberSearcher searcher = new CascadeMemberSearcher();
            LanguageElement baseElement = StartElement.Solution as SolutionElement ?? CodeRush.Source.ActiveSolution;
            if (baseElement == null)
                return false;
            
            IMemberElement[] members = searcher.FindMembers(StartElement as IMemberElement, true, baseElement, SearchTarget.DescendantClasses);


            foreach (IMemberElement member in members)
            {
                if (IsAppropriateMember(member))
                    return true;
            }
            
            return false;
        }

        public override string Name
        {
            get { return "Implementations"; }
        }
        #endregion
    }
    /// <summary>
    /// The start element may be a type declaration, a type reference, or an object creation
    /// expression.
    /// </summary>
    public class JumpToIsntantiationsNavHelper : NavigationHelperBase
    {
        public JumpToIsntantiationsNavHelper(IElement start) : base(start) { }

        public override bool CanGoToNext
        {
            get 
            {
                return false;
            }
        }

        public override bool ShowObjectBrowser
        {
            get 
            {
                return false;
            }
        }
        protected override List<IElement> GetNavigableElements()
        {
            if (StartElement == null) return DefaultNavigableElement;

            return GetInstantiations(false);
        }

        /// <summary>
        /// Collects references to the target type whose parent is an object creation expression and
        /// skips the reference navigation started from. With breakOnFirst it stops after the first
        /// hit, which is all CheckFirstNavigableElement needs.
        /// </summary>
        private List<IElement> GetInstantiations(bool breakOnFirst)
        {
            List<IElement> result = new List<IElement>();
            ITypeElement type = GetTargetType();

            if (type == null) return result;
            foreach (IElement reference in type.FindAllReferences())
            {
                if (reference.Parent is IObjectCreationExpression && !IsStartElement(reference))
                {
                    result.Add(reference);
                    if (breakOnFirst)
                    {
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Matches by first name range and file name rather than by object identity. When the start
        /// element is a type declaration, no reference type is found, so no reference is excluded.
        /// </summary>
        private bool IsStartElement(IElement reference)
        {
            if (reference == null) return false;
            if (StartElement == null) return false;

            ITypeReferenceExpression referenceType = StartElement as ITypeReferenceExpression;

            if (referenceType == null)
            {
                IObjectCreationExpression ancestor = StartElement as IObjectCreationExpression;
                if (ancestor != null)
                    referenceType = ancestor.ObjectType;
            }

            if (referenceType == null) return false;

            return referenceType.FirstNameRange == reference.FirstNameRange && 
                   referenceType.FirstFile != null && reference.FirstFile != null &&
                   referenceType.FirstFile.Name == reference.FirstFile.Name;
        }

        protected override bool CheckFirstNavigableElement()
        {
            if (StartElement == null) return false;

            List<IElement> instantiations = GetInstantiations(true);
            return instantiations != null && instantiations.Count > 0;
        }

        /// <summary>
        /// The caret must lie on one of the start element's name ranges. For an object creation, it
        /// may also lie anywhere from the start of the expression to the end of its first name
        /// range, which covers the text before the type name.
        /// </summary>
        protected override bool CheckCaretPosition()
        {
            IElement start = StartElement;
            if (start == null)
                return false;


            SourcePoint caret = Caret;

            foreach (SourceRange range in start.NameRanges)
            {
                if (range.Contains(caret))
                {
                    return true;
                }
            }

            // Also check the range of the object creation expression itself
            IObjectCreationExpression instance = start as IObjectCreationExpression;
            if (instance != null && instance.ObjectType != null)
            {
                SourceRange ctorRange = new SourceRange(instance.FirstRange.Start, instance.FirstNameRange.End);
                if (ctorRange.Contains(caret))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Only classes and structs qualify. Interfaces, other kinds, and references that cannot be
        /// resolved are rejected.
        /// </summary>
        protected override bool CheckStartElementValidation()
        {
            ITypeElement type = GetTargetType();
            if (type == null) return false;

            return (type.ElementType == LanguageElementType.Class || type.ElementType == LanguageElementType.Struct);
        }

        /// <summary>
        /// Tries a type declaration first, then resolves a type reference, then resolves a creation
        /// expression's object type. Anything else, or a resolution that is not a type element,
        /// gives null.
        /// </summary>
        private ITypeElement GetTargetType()
        {
            ITypeElement type = StartElement as ITypeElement;

            if (type == null)
            {
                ITypeReferenceExpression typeRef = StartElement as ITypeReferenceExpression;
                if (typeRef != null)
                {
                    type = typeRef.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
                }
                else
                {
                    IObjectCreationExpression instance = StartElement as IObjectCreationExpression;
                    if (instance != null && instance.ObjectType != null)
                    {
                        type = instance.ObjectType.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
                    }
                }
            }
            return type;
        }

        /// <summary>
        /// Uses the enclosing member's full name, else the parent type's name, else the element's
        /// own full name. A null element gives an empty string without the " in " prefix.
        /// </summary>
        protected override string GetElementPlaceDescription(IElement element)
        {
            string place = "";
            if(element == null)
                return place;
            IMemberElement member = element.ParentMember;
            if(member != null)
                place = member.FullName;
            else if (element.ParentType != null)
                place = element.ParentType.Name;
            else
                place = element.FullName;
            return " in " + place;
        }

        public override string Name
        {
            get { return "Instantiations"; }
        }
    }
}
