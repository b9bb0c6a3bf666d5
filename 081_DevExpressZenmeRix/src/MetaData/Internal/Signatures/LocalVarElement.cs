/*
 * Reads one local-variable entry from a local signature, in this order: custom modifiers, any
 * number of pinned markers, then the type. The type is read through ReadByRefType when the next
 * value is the by-ref marker, and through ReadType otherwise. The display text lists the modifiers
 * when asked, then "pinned " when set, then the type's own text.
 */
using System.Text;

namespace DevExpress.ZenmeRix.MetaData.Internal.Signatures {
    internal class LocalVarElement : SignatureElement, ILocalVariable {
        CustomModifierInfo[] m_Modifiers;
        bool m_Pinned;
        TypeElement m_Type;
        public LocalVarElement(IMetaDataScopeItem owner, SignatureParser parser) :
            base(owner, parser) {
        }
        protected override void Parse(SignatureParser parser) {
            m_Modifiers = parser.ReadCustomMods(Owner);
            uint val = parser.PeekValue();
            // Repeated pinned markers are each consumed but still leave a single flag; PeekValue
            // keeps the type's own first value unread.
            while (val == Interop.CorElementType.ELEMENT_TYPE_PINNED) {
                parser.ReadValue();
                m_Pinned = true;
                val = parser.PeekValue();
            }
            if (val == Interop.CorElementType.ELEMENT_TYPE_BYREF)
                m_Type = parser.ReadByRefType(Owner);
            else
                m_Type = parser.ReadType(Owner);
        }
        /// <summary>
        /// Each modifier is followed by one space, so one modifier on a pinned local yields "mod
        /// pinned type".
        /// </summary>
        protected override void BuildDisplayText(StringBuilder builder, DisplayTextOptions options) {
            if ((options & DisplayTextOptions.IncludeCustomModifiers) == DisplayTextOptions.IncludeCustomModifiers) {
                foreach (var modifier in m_Modifiers) {
                    ((IDisplayableItem)modifier).BuildDisplayText(builder, options);
                    builder.Append(' ');
                }
            }
            if (m_Pinned)
                builder.Append("pinned ");
            ((IDisplayableItem)m_Type).BuildDisplayText(builder, options);
        }
        #region Public Properties
        public CustomModifierInfo[] Modifiers {
            get { return m_Modifiers; }
        }
        bool ILocalVariable.Pinned {
            get { return m_Pinned; }
        }
        public TypeElement Type {
            get { return m_Type; }
        }
        ITypeInfo ILocalVariable.Type {
            get { return this.Type; }
        }
        #endregion
    }
}
