/*
 * Stands for the one-value string element of a signature; Parse only consumes it. The real type is
 * the scope's string type, while Name, FullName and the display text come from the fixed
 * constants.
 */
namespace DevExpress.ZenmeRix.MetaData.Internal.Signatures {
    internal class StringTypeElement : CoreTypeElement {
        public const string STR_SystemString = "System.String";
        const string STR_String = "String";
        #region .ctor
        public StringTypeElement(IMetaDataScopeItem owner, SignatureParser parser) :
            base(owner, parser) {
        }
        #endregion
        protected override ITypeInfo GetRealType() {
            return Scope.StringType;
        }
        protected override void Parse(SignatureParser parser) {
            parser.ReadValue();
        }
        protected override void BuildDisplayText(System.Text.StringBuilder builder, DisplayTextOptions options) {
            Scope.BuildCoreTypeDisplayText(builder, options, STR_SystemString, STR_String);
        }
        #region ITypeInfo Properties
        public override string Name {
            get { return STR_String; }
        }
        public override string FullName {
            get { return STR_SystemString; }
        }
        #endregion
    }
}
