/*
 * Targets the base members an overriding member overrides, as found by
 * ElementHelper.GetBaseMembers. The start must be a member that ElementHelper reports as an
 * override. CheckFirstNavigableElement also requires it to be abstract, override or virtual and to
 * have at least one base member. Targets carry only a place label because their description is
 * empty.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_Navigation.NavExt
{
    public class JumpToOverridesWithinAncestorsNavHelper : NavigationHelperBase
    {
        public JumpToOverridesWithinAncestorsNavHelper( IMemberElement start )
            : base( start ) {
        }
        private IMemberElement[] GetBaseMembers( IMemberElement memberElement ) {
            return ElementHelper.GetBaseMembers( memberElement );
        }
        protected override string GetElementDescription( IElement element ) {
            // An empty description leaves only the place text, such as " in class Base", to tell
            // targets apart.
            return string.Empty;
        }
        protected override string GetElementPlaceDescription( IElement element ) {
            if( element.InReferencedAssembly )
                return " in " + element.RootNamespaceFullName;
            else
                return " in " + element.ParentType.ElementType.ToString().ToLower() + " " + element.ParentType.Name;
        }
        /// <summary>
        /// Returns true unconditionally, so any caret position passes this check.
        /// </summary>
        protected override bool CheckCaretPosition() {
            return true;
        }
        protected override bool CheckStartElementValidation() {
            if( !StartElement.IsMember )
                return false;
            return ElementHelper.IsOverride( StartElement as IMemberElement );
        }
        protected override List<IElement> GetNavigableElements() {
            if( StartElement == null )
                return DefaultNavigableElement;

            IMemberElement member = StartElement as IMemberElement;
            if( member == null )
                return DefaultNavigableElement;
            IMemberElement[] members = GetBaseMembers( member );
            // A null or empty lookup falls back to the default list.
            if( members == null || members.Length == 0 )
                return DefaultNavigableElement;
            return new List<IElement>( members );
        }
        protected override bool CheckFirstNavigableElement() {
            if( StartElement == null )
               return false;
            IMemberElement member = StartElement as IMemberElement;
            // A member that is none of abstract, override or virtual is ruled out before the base
            // lookup runs.
            if( member == null || (!member.IsAbstract && !member.IsOverride && !member.IsVirtual ) )
                return false;
            IMemberElement[] members = GetBaseMembers( member );
            return ( members != null && members.Length != 0 );
        }
        public override string Name {
            get { return "Overrides Within Ancestors"; }
        }
    }
}
