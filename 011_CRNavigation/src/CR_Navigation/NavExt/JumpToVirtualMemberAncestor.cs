/*
 * Jumps from a member to the matching member of a base type, found by
 * SourceTreeResolver.GetBaseMember. CheckFirstNavigableElement checks availability separately: it
 * walks the base types of the parent type and looks for a member that IsValidMember accepts under
 * the start's name. The abstract subclass narrows that test from virtual to abstract ancestors.
 * The list holds at most one element, so stepping to a next target is disabled.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_Navigation.NavExt
{
    public class JumpToVirtualMemberAncestorNavHelper : NavigationHelperBase
    {
        public JumpToVirtualMemberAncestorNavHelper( IMemberElement start )
            : base( start ) {
        }
        protected override string GetElementDescription( IElement element ) {
            return SignatureBuilder.GetSignature( element );
        }
        protected override string GetElementPlaceDescription( IElement element ) {
            if( element.InReferencedAssembly )
                return " in " + element.RootNamespaceFullName;
            else
                return " in " + element.ParentType.ElementType.ToString().ToLower() + " " + element.ParentType.Name;
        }
        public override bool CanGoToNext {
            get {
                return false;
            }
        }
        protected override bool CheckStartElementValidation() {
            if( !StartElement.IsMember )
                return false;
            // Members that are themselves abstract or virtual are rejected; only a member that is
            // neither can start this jump.
            return !ElementHelper.IsAbstractOrVirtual( StartElement as IMemberElement );
        }
        /// <summary>
        /// Virtual hook that lets a subclass change which ancestor members count as a match for the
        /// start's name.
        /// </summary>
        protected virtual bool IsValidMember(string startElementName , IMemberElement member ) {
            return ElementHelper.IsVirtualAncestor( member, startElementName );
        }
        protected override List<IElement> GetNavigableElements() {
            if( StartElement == null )
                return DefaultNavigableElement;
            if( string.IsNullOrEmpty( StartElement.Name ) )
                return DefaultNavigableElement;
            if( StartElement.ParentType == null )
                return DefaultNavigableElement;
            List<IElement> result = new List<IElement>();
            SourceTreeResolver resolved = new SourceTreeResolver();
            // The single base member from the resolver becomes the only target; a null result
            // falls back to the default list.
            IMemberElement member = resolved.GetBaseMember( StartElement as IMemberElement );
            if( member == null )
                return DefaultNavigableElement;
            result.Add( member );
            return result;
        }
        protected override bool CheckFirstNavigableElement() {
            if( string.IsNullOrEmpty( StartElement.Name ) )
                return false;
            ITypeElement startType = StartElement.ParentType;
            if( startType == null )
                return false;
            // A type with no base type cannot have an ancestor member, so the recursive search is
            // skipped.
            if( startType.GetBaseType() == null )
                return false;
            List<IElement> recursionResult = new List<IElement>();
            // Gathers base types through BaseTypesCollectionContainer, treating types with equal
            // full names as duplicates.
            RecurentSearcher<ITypeElement>.SearchForElements( startType,
                       null ,
                       recursionResult,
                       new ElementTypeValidationContainer<ITypeElement>(),
                       new BaseTypesCollectionContainer<ITypeElement>(),
                       new FullNameEqualityCamparer<ITypeElement>(), true );
            foreach( ITypeElement type in recursionResult ) {
                // Types whose Members collection is null are skipped rather than iterated.
                if( type.Members == null )
                    continue;
                foreach( IMemberElement member in type.Members ) {
                    if( IsValidMember(StartElement.Name , member ) )
                        return true;
                }
            }
            return false;
        }
    }
    public class JumpToAbstractMemberAncestorNavHelper : JumpToVirtualMemberAncestorNavHelper
    {
        public JumpToAbstractMemberAncestorNavHelper( IMemberElement start )
            : base( start ) { 
        }
        protected override bool IsValidMember( string startElementName, IMemberElement member ) {
            return ElementHelper.IsAbstractAncestor( member, startElementName );
        }
    }
}
