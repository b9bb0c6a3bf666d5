/*
 * Holds a function-pointer type from a signature. Parse skips the leading tag and reads a method
 * signature, with this element as the signature's owner.
 */
namespace DevExpress.ZenmeRix.MetaData.Internal.Signatures {
	internal class FunctionPtrTypeElement : TypeElement {
		SignatureElement m_MethodSig;
		public FunctionPtrTypeElement(IMetaDataScopeItem owner, SignatureParser parser): base(owner, parser) {}
		protected override void Parse(SignatureParser parser)
		{
			parser.ReadValue();
			m_MethodSig = parser.ReadMethodSig(this);
		}

		#region ITypeInfo Members
		/// <summary>
		/// Method and field loading do nothing here.
		/// </summary>
		public override void LoadMethodsForced() {
		}

		public override void LoadFieldsForced() {
		}
		public SignatureElement MethodSig {
			get { return m_MethodSig; }
		}
		#endregion

	}
}
