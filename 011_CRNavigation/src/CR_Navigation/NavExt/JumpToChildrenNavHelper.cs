/*
 * Offers the start element's direct children as navigation targets, in the order its Children
 * collection yields them.
 */
using DevExpress.CodeRush.Core;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;

namespace CR_Navigation.NavExt
{
    public class JumpToChildrenNavHelper : NavigationHelperBase
    {
        public JumpToChildrenNavHelper( IElement start )
            : base( start ) {
        }
        public override bool AvailableJumpFirst() {
            return NavigableElements.Count >= 1;
        }
        protected override List<IElement> GetNavigableElements() {
            // With no start element the helper falls back to DefaultNavigableElement instead of
            // building an empty list.
            if( StartElement == null )
                return DefaultNavigableElement;
            List<IElement> result = new List<IElement>();
            foreach( IElement element in StartElement.Children )
                result.Add( element );
            return result;
        }
        public override string Name {
            get { return "Childrens"; }
        }
    }
}
