/*
 * Reads a generic method instantiation blob: a leading GENERICINST marker, an argument count, then
 * one type per argument. Any other leading value stops parsing, which leaves the count at 0 and
 * GenericArguments null.
 */
using System.Text;
using DevExpress.ZenmeRix.MetaData.Signatures;
using DevExpress.ZenmeRix.MetaData.Interop;
namespace DevExpress.ZenmeRix.MetaData.Internal.Signatures {
	internal class MethodSpecSig : SignatureElement {
		private uint m_GenericArgumentCount;
		private TypeElement[] m_GenericArgumentTypes;
		public MethodSpecSig(IMetaDataScopeItem owner, SignatureParser parser)
			: base(owner, parser) {
		}
		protected override void Parse(SignatureParser parser) {
			uint callingConvention = parser.ReadValue();
			if (callingConvention != CorCallingConvention.GENERICINST) {
				return;
			}
			m_GenericArgumentCount = parser.ReadValue();
			if (m_GenericArgumentCount < 0) {
				return;
			}
			m_GenericArgumentTypes = new TypeElement[m_GenericArgumentCount];
			for (int i = 0; i < m_GenericArgumentCount; i++) {
				m_GenericArgumentTypes[i] = parser.ReadType(Owner);
			}
		}
		public uint GenericArgumentCount { get { return m_GenericArgumentCount; } }
		public TypeElement[] GenericArguments { get { return m_GenericArgumentTypes; } }
		/// <summary>
		/// Writes nothing, so this signature adds no display text.
		/// </summary>
		protected override void BuildDisplayText(StringBuilder builder, DisplayTextOptions options) {
		}
	}
}
