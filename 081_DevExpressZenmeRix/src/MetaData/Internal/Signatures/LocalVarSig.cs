/*
 * Parses a local variable signature: a header that must mark a local signature, a count, then one
 * element per local. Each local is routed by peeking at its leading element type. Display text
 * lists the locals one per line.
 */
using System;
using System.Text;
using DevExpress.ZenmeRix.MetaData.Interop;

namespace DevExpress.ZenmeRix.MetaData.Internal.Signatures {
	internal class LocalVarSig : SignatureElement {
		SignatureElement[] m_Vars;
		public LocalVarSig(IMetaDataScopeItem owner, SignatureParser parser) : base(owner, parser) { }
		protected override void Parse(SignatureParser parser) {
			uint flags = parser.ReadValue();
			if(CorCallingConvention.GetCallingConvention(flags) != CorCallingConvention.LOCAL_SIG)
				throw new InvalidOperationException("Not a valid local var signature.");
			// The count sizes the array, so a count of zero gives an empty array and empty display
			// text.
			uint count = parser.ReadValue();
			m_Vars = new SignatureElement[count];
			for(int i = 0; i < count; i++) {
				// Peeking leaves the value unread so the chosen reader can take it. TYPEDBYREF
				// locals use their own reader, and every other value goes to ReadLocalVar.
				uint next = parser.PeekValue();
				switch(next) {
					case CorElementType.TYPEDBYREF:
						m_Vars[i] = parser.ReadTypedByRef(Owner);
						break;
					default:
						m_Vars[i] = parser.ReadLocalVar(Owner);
						break;
				}
			}
		}
		protected override void BuildDisplayText(StringBuilder builder, DisplayTextOptions options) {
			foreach(SignatureElement elem in m_Vars) {
				((IDisplayableItem)elem).BuildDisplayText(builder, options);
				// Every local, the last one included, is followed by CRLF.
				builder.Append("\r\n");
			}
		}
		public SignatureElement[] Vars { get { return m_Vars; } }
	}
}
