/*
 * Stands for the one-value object element of a signature; Parse only consumes it. The real type is
 * the scope's object type, while Name, FullName and the display text come from the fixed
 * constants, whether or not the scope resolves that type.
 */
namespace DevExpress.ZenmeRix.MetaData.Internal.Signatures {
    internal class ObjectTypeElement : CoreTypeElement {
        public const string STR_SystemObject = "System.Object";
        const string STR_Object = "Object";
        #region .ctor
        public ObjectTypeElement(IMetaDataScopeItem owner, SignatureParser parser) :
            base(owner, parser) {
        }
        #endregion
        protected override ITypeInfo GetRealType() {
            return Scope.ObjectType;
        }
        protected override void Parse(SignatureParser parser) {
            parser.ReadValue();
        }
        protected override void BuildDisplayText(System.Text.StringBuilder builder, DisplayTextOptions options) {
            Scope.BuildCoreTypeDisplayText(builder, options, STR_SystemObject, STR_Object);
        }
        #region ITypeInfo Properties
        public override string Name {
            get { return STR_Object; }
        }
        public override string FullName {
            get { return STR_SystemObject; }
        }
        #endregion
    }
}
