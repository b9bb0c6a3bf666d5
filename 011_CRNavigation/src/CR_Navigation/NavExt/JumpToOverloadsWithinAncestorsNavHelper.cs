/*
 * Widens the overload search to inherited members. It is offered only when that wider search finds
 * more matches than the parent type alone, meaning at least one overload comes from an ancestor.
 */
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;

namespace CR_Navigation.NavExt
{
    public class JumpToOverloadsWithinAncestorsNavHelper : JumpToOverloadsNavHelper
    {
        public JumpToOverloadsWithinAncestorsNavHelper( IMemberElement start )
            : base( start ) {
        }
        protected override bool SearchInAncestors {
            get {
                return true;
            }
        }
        protected override bool CheckAdditionalCondition() {
            if( NavigableElements.Count <= GetParentTypesMembers(false).Count )
                return false;
            return true;
        }
    }
}
