/*
 * Parses and displays one parameter of a method or property signature. Custom modifiers come
 * first, then a type chosen by the next element marker. Modifiers are rendered only when the
 * caller asks for them.
 */
using System;
using System.Text;
using DevExpress.ZenmeRix.MetaData.Signatures;
using DevExpress.ZenmeRix.MetaData.Interop;
namespace DevExpress.ZenmeRix.MetaData.Internal.Signatures {
	// An optional CA modifier element, followed by a PARAM token 
	// followed by either a token denoting a Type, or one of the following 
	// two elements: BYREF or TYPEDBYREF. 
	internal class ParamElement : SignatureElement, IParameterSignature {
		private CustomModifierInfo[] m_Modifiers;
		private TypeElement m_Type;
		public ParamElement(IMetaDataScopeItem owner, SignatureParser parser) 
			: base(owner, parser) {
		}
		protected override void Parse(SignatureParser parser) {
			m_Modifiers = parser.ReadCustomMods(Owner);
			// The marker is peeked, not read, so the chosen reader sees it itself. BYREF and
			// TYPEDBYREF have dedicated readers, and every other marker is read as an ordinary
			// type.
			switch (parser.PeekValue()) {
				case CorElementType.BYREF:
					m_Type = parser.ReadByRefType(Owner);
					break;
				case CorElementType.TYPEDBYREF:
					m_Type = parser.ReadTypedByRef(Owner);
					break;
				default:
					m_Type = parser.ReadType(Owner);
					break;
			}
		}
		protected override void BuildDisplayText(StringBuilder builder, DisplayTextOptions options) {
			// Each modifier is followed by a space, so the modifiers sit in front of the type
			// text.
			if ((options & DisplayTextOptions.IncludeCustomModifiers) == DisplayTextOptions.IncludeCustomModifiers) {
				foreach (CustomModifierInfo item in m_Modifiers) {
					((IDisplayableItem)item).BuildDisplayText(builder, options);
					builder.Append(' ');
				}
			}
			((IDisplayableItem)m_Type).BuildDisplayText(builder, options);
		}

		#region IParameterSignature Members
		public ICustomModifier[] Modifiers { get { return m_Modifiers; } }
		public ITypeInfo Type { get { return m_Type; } }
		#endregion
	}
}
