/*
 * Lists every member sharing the start member's name in its parent type, so the user can cycle
 * through overloads. FindMembers supplies the matches, which ParentTypeMembers caches on first
 * read. SearchInAncestors decides whether inherited members are included, so a subclass can widen
 * the search. One match or fewer counts as no overloads.
 */
using DevExpress.CodeRush.Core;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;

namespace CR_Navigation.NavExt
{
    public class JumpToOverloadsNavHelper : NavigationHelperBase
    {
        /// <summary>
        /// Cached result of GetParentTypesMembers; a null result is not kept, so the lookup repeats
        /// on each read while it stays null.
        /// </summary>
        private IMemberElementCollection _ParentTypeMembers;
        public JumpToOverloadsNavHelper( IMemberElement start )
            : base( start ) {
        }
        protected override string GetElementDescription( IElement element ) {
            return SignatureBuilder.GetSignature( element );
        }
        protected override string GetElementPlaceDescription( IElement element ) {
            // Members from referenced assemblies are placed by root namespace, and source members
            // by their parent type's lower-cased kind and name, e.g. " in class Foo".
            if( element.InReferencedAssembly )
                return " in " + element.RootNamespaceFullName;
            else
                return " in " + element.ParentType.ElementType.ToString().ToLower() + " " + element.ParentType.Name;
        }
       
        protected override List<IElement> GetNavigableElements() {
            if( StartElement == null )
                return DefaultNavigableElement;
            if( ParentTypeMembers == null || ParentTypeMembers.Count <= 1 )
                return DefaultNavigableElement;
            List<IElement> result = new List<IElement>();
            foreach( IMemberElement member in ParentTypeMembers ) {
                result.Add( member );
            }
            return result;
        }

        /// <summary>
        /// Applies the same more-than-one-match rule as GetNavigableElements.
        /// </summary>
        protected override bool CheckFirstNavigableElement() { 
            if( ParentTypeMembers == null || ParentTypeMembers.Count <= 1 )
                return false;
            return true;
        }
        protected override bool CheckStartElementValidation() {
            return StartElement is IMemberElement;
        }
        protected IMemberElementCollection GetParentTypesMembers( bool searchInAncestors ) {
            // Returns null for a start with no parent type; otherwise matches by the start's name
            // with the Member filter.
            ITypeElement startParentType = StartElement.ParentType;
            if( startParentType == null )
                return null;
            return startParentType.FindMembers( StartElement.Name, ElementFilters.Member, searchInAncestors );
        }


        public IMemberElementCollection ParentTypeMembers {
            get {
                if( _ParentTypeMembers == null )
                    _ParentTypeMembers = GetParentTypesMembers( SearchInAncestors );
                return _ParentTypeMembers;
            }
        }
        protected virtual bool SearchInAncestors {
            get { return false; }
        }
        public override string Name {
            get {
                return "Overloads";
            }
        }
    }
}
