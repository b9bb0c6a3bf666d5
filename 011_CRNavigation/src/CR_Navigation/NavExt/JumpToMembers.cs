/*
 * Collects the members of a type as navigation targets. A type start uses its own members, and a
 * member start uses the members of its parent type, so jumping from inside a member reaches its
 * siblings. GetNavigableElements resolves StartType first and then fills a fresh list through the
 * virtual GetMembers. The enum variant reuses this collection but accepts only enumeration starts,
 * which the base class rejects.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_Navigation.NavExt
{
    public class JumpToMembersNavHelper : NavigationHelperBase
    {
        private ITypeElement _StartType;

        public JumpToMembersNavHelper( IElement start )
            : base( start ) { }
        protected override string GetElementDescription( IElement element ) {
            return SignatureBuilder.GetSignature( element );
        }
        /// <summary>
        /// Accepts types and members but excludes enumerations and enum elements, which belong to
        /// the enum subclass instead.
        /// </summary>
        protected override bool CheckStartElementValidation() {
            if( (StartElement is ITypeElement || StartElement is IMemberElement) &&
                !(StartElement is IEnumerationElement) && !(StartElement is IEnumElement) )
                return true;
            return false;
        }
        protected virtual List<IElement> GetMembers( ITypeElement startType, List<IElement> members ) {
            foreach( IMemberElement member in startType.Members ) {
                // Only entries whose IsMember flag is set are kept; the rest of Members is
                // skipped.
                if( member.IsMember )
                    members.Add( member );
            }
            return members;
        }
        private void SetStartType() {
            if( StartElement is ITypeElement)
            {
                StartType = StartElement as ITypeElement;
                return;
            }
            StartType = StartElement.ParentType;
        }
        protected override List<IElement> GetNavigableElements() {
            if( StartElement == null )
                return DefaultNavigableElement;
            // StartType must be set here because GetMembers reads it; a member with no parent type
            // yields the default list.
            SetStartType();
            if( StartType == null )
                return DefaultNavigableElement;
            List<IElement> result = new List<IElement>();
            GetMembers( StartType, result );
            return result;
        }
        protected override bool CheckInsideNavCondition() {
            return StartElement.IsMember;
        }
        public ITypeElement StartType {
            get { return _StartType; }
            set { _StartType = value; }
        }
        public override string Name {
            get { return "Members"; }
        }
    }
    public class JumpToEnumElementsNavHelper : JumpToMembersNavHelper
    {
        public JumpToEnumElementsNavHelper( IElement start )
            : base( start ) { }
        protected override bool CheckStartElementValidation() {
            return StartElement is IEnumerationElement || StartElement is IEnumElement;
        }
        public override string Name {
            get { return "Enum Elements"; }
        }
    }
}
