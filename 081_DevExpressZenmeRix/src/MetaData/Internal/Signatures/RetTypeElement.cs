/*
 * Parses and displays a return type: custom modifiers, then a type selected by the next marker. It
 * mirrors ParamElement but also accepts VOID, which is legal only in a return position.
 */
using System;
using System.Text;
using DevExpress.ZenmeRix.MetaData.Signatures;
using DevExpress.ZenmeRix.MetaData.Interop;
namespace DevExpress.ZenmeRix.MetaData.Internal.Signatures {
	internal class RetTypeElement : SignatureElement, IReturnTypeSignature {
		private CustomModifierInfo[] m_Modifiers;
		private TypeElement m_Type;

		public RetTypeElement(IMetaDataScopeItem owner, SignatureParser parser) 
			: base(owner, parser) {
		}
		protected override void Parse(SignatureParser parser) {
			m_Modifiers = parser.ReadCustomMods(Owner);
			// The marker is peeked so the chosen reader consumes it. VOID gets its own reader, and
			// any other marker besides the two by-ref forms is read as a type.
			switch (parser.PeekValue()) {
				case CorElementType.BYREF:
					m_Type = parser.ReadByRefType(Owner);
					break;
				case CorElementType.TYPEDBYREF:
					m_Type = parser.ReadTypedByRef(Owner);
					break;
				case CorElementType.VOID:
					m_Type = parser.ReadVoid(Owner);
					break;
				default:
					m_Type = parser.ReadType(Owner);
					break;
			}
		}
		protected override void BuildDisplayText(StringBuilder builder, DisplayTextOptions options) {
			// With IncludeCustomModifiers set, each modifier is written before the type, followed
			// by a space.
			if ((options & DisplayTextOptions.IncludeCustomModifiers) == DisplayTextOptions.IncludeCustomModifiers) {
				foreach (CustomModifierInfo item in m_Modifiers) {
					((IDisplayableItem)item).BuildDisplayText(builder, options);
					builder.Append(' ');
				}
			}
			((IDisplayableItem)m_Type).BuildDisplayText(builder, options);
		}
		#region IReturnTypeSignature Members
		public ICustomModifier[] Modifiers { get { return m_Modifiers; } }
		public ITypeInfo Type { get { return m_Type; } }
		#endregion
	}
}
