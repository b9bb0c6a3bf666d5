/*
 * Jumps from an element to one enclosing element: its syntactic parent, or in the subclasses its
 * parent type or parent member. Each list holds at most one element, so going to a next target is
 * disabled. CheckAdditionalCondition refuses the jump when that target is a source file.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
namespace CR_Navigation.NavExt
{
    public class JumpToParentNavHelper : NavigationHelperBase
    {
        public override bool CanGoToNext {
            get {
                return false;
            }
        }

        /// <summary>
        /// The plain parent jump does not select its target; the type and member variants turn
        /// selection on.
        /// </summary>
        public override bool SelectNavTarget {
            get { return false; }
        }
        public JumpToParentNavHelper( IElement start )
            : base( start ) { }

        public override bool AvailableJumpFirst() {
            return NavigableElements.Count >= 1;
        }
        protected virtual IElement GetParent() {
            IElement parent = StartElement.Parent;
            if( parent == null )
                return null;
            // A parent with the same name as the start is skipped for the grandparent, e.g. a
            // start named Foo whose parent is also named Foo jumps to that parent's parent.
            if( parent.Name.Equals( StartElement.Name ) )
                parent = parent.Parent;
            if( parent == null )
                return null;
            return parent;
        }

        protected override System.Collections.Generic.List<IElement> GetNavigableElements() {
            if( StartElement == null )
                return DefaultNavigableElement;

            List<IElement> result = new List<IElement>();
            IElement parent = GetParent();
            if( parent == null )
                return DefaultNavigableElement;
            result.Add( parent );
            return result;
        }
        protected override bool CheckAdditionalCondition() {
            if( GetFirst() is ISourceFile )
                return false;
            return true;
        }
    }
    public class JumpToParentTypeNavHelper : JumpToParentNavHelper
    {
        public JumpToParentTypeNavHelper( IElement start )
            : base( start ) { }

        /// <summary>
        /// Only the target choice changes; the single-element list, the source-file check and the
        /// disabled next step are inherited.
        /// </summary>
        protected override IElement GetParent() {
            return StartElement.ParentType;
        }
        public override bool SelectNavTarget {
            get {
                return true;
            }
        }
    }
    class JumpToParentMemberNavHelper : JumpToParentNavHelper
    {
        public JumpToParentMemberNavHelper( IElement start )
            : base( start ) { }
        protected override IElement GetParent() {
            return StartElement.ParentMember;
        }
        public override bool SelectNavTarget {
            get {
                return true;
            }
        }
    }
}
