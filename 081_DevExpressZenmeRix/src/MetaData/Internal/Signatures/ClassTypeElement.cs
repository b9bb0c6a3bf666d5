/*
 * Holds a class type named by a metadata token in a signature, and resolves the real type by
 * passing that token to the scope module's GetType.
 */
namespace DevExpress.ZenmeRix.MetaData.Internal.Signatures {
	using System.Reflection;

	internal class ClassTypeElement : TypeInfoProxyElement {
		uint m_Token;

		public ClassTypeElement(IMetaDataScopeItem owner, SignatureParser parser): base(owner, parser) {
		}
		/// <summary>
		/// This constructor skips parsing, so m_Token stays zero.
		/// </summary>
		public ClassTypeElement(IMetaDataScopeItem owner) {
			SetOwner(owner);
		}
		protected override ITypeInfo GetRealType() {
			return Scope.Module.GetType(m_Token);
		}
		protected override void Parse(SignatureParser parser){
			parser.ReadValue();
			m_Token = parser.ReadToken();
		}
		public uint Token {
			get { return m_Token; }
		}
	}
}
