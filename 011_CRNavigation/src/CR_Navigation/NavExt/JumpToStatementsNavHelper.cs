/*
 * Collects the statements inside a member as navigation targets, whether the start is the member
 * itself or a statement within it. Both GetNavigableElements and CheckFirstNavigableElement first
 * resolve StartMember from the start element. Each then uses RecurentSearcher over the member's
 * children with an IStatement type filter. Targets are described by their lower-cased element kind
 * and name.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using System.Collections.Generic;

namespace CR_Navigation.NavExt
{
    public class JumpToStatementsNavHelper : NavigationHelperBase
    {
        private IMemberElement _StartMember;

        public JumpToStatementsNavHelper( IElement start )
            : base( start ) { }

        public override string Name {
            get { return "Statements"; }
        }
        protected override string GetElementDescription( IElement element ) {
            return element.ElementType.ToString().ToLower() + " " + element.Name;
        }
        private void SetStartMember() {
            if( StartElement is IMemberElement )
            {
                StartMember = StartElement as IMemberElement;
                return;
            }
            // A statement start resolves to its enclosing member, so the list covers the whole
            // member, not just the statement's own subtree.
            StartMember = StartElement.ParentMember;

        }
        protected override List<IElement> GetNavigableElements() {
            if( StartElement == null )
                return DefaultNavigableElement;
            SetStartMember();
            if( StartMember == null )
                return DefaultNavigableElement;
            // Searches recursively through the children, keeps only IStatement elements, one per
            // start line (statements have no names of their own to tell them apart).
            List<IElement> recursionResult = new List<IElement>();
            RecurentSearcher<IElement>.SearchForElements( StartMember,
                null,
                recursionResult,
                new ElementTypeValidationContainer<IStatement>(),
                new ChildrenCollectonContainer<IElement>(),
                new RangeStartLineEqualityCamparer<IElement>(), true );

            return recursionResult;
        }
        protected override bool CheckFirstNavigableElement() {
            // Resolves StartMember itself rather than relying on a value left by
            // GetNavigableElements.
            SetStartMember();
            if( StartMember == null )
                return false;

            // Uses the same children container and IStatement filter as the full search in
            // GetNavigableElements.
            if( RecurentSearcher<IElement>.CanFindFirstElement( StartMember,
                 null,
                 new ChildrenCollectonContainer<IElement>(),
                 new ElementTypeValidationContainer<IStatement>(), true ) )
                return true;
            return false;
        }
        protected override bool CheckStartElementValidation() {
            // Starts that are neither members nor statements, such as types, are rejected here
            // even though SetStartMember could resolve a parent member for them.
            return StartElement is IMemberElement || StartElement is IStatement;
        }

        public IMemberElement StartMember {
            get { return _StartMember; }
            set { _StartMember = value; }
        }
    }
}
