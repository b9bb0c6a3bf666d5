/*
 * Stands for an unmanaged pointer element; it supplies '*' as the TypeWithMods type character and
 * reports IsPointer.
 */
namespace DevExpress.ZenmeRix.MetaData.Internal.Signatures {
    internal class PtrTypeElement : TypeWithMods {
        public PtrTypeElement(IMetaDataScopeItem owner, SignatureParser parser) :
            base(owner, parser) {
        }
        protected override char TypeChar {
            get { return '*'; }
        }
        #region ITypeInfo Properties
        public override bool IsPointer {
            get { return true; }
        }
        #endregion
    }
}
