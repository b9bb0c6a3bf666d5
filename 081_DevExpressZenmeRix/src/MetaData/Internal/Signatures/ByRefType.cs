/*
 * Marks a type as by-reference: it supplies '&' as its type character and reports IsByRef as true.
 */
namespace DevExpress.ZenmeRix.MetaData.Internal.Signatures {
	internal class ByRefType: TypeWithMods {
		public ByRefType(IMetaDataScopeItem owner, SignatureParser parser): base(owner, parser) {
		}
		protected override char TypeChar
		{
			get {
				return '&';
			}
		}
		public override bool IsByRef
		{
			get {
				return true;
			}
		}
	}
}
