/*
 * Stands for the typed-reference element and can also serve as a local variable. The real type is
 * looked up once by name in mscorlib and cached in a static field shared by every instance and
 * scope until Clear resets it. As a local it is never pinned.
 */
namespace DevExpress.ZenmeRix.MetaData.Internal.Signatures {
    internal class TypedByRefElement : TypeInfoProxyElement, ILocalVariable {
        #region static
        static Info.TypeInfo _RealType;
        /// <summary>
        /// Drops the shared cache so the next lookup searches the current scope again.
        /// </summary>
        public static void Clear() {
            _RealType = null;
        }
        #endregion
        #region .ctor
        public TypedByRefElement(IMetaDataScopeItem owner, SignatureParser parser) :
            base(owner, parser) {
        }
        #endregion
        /// <summary>
        /// The first instance to resolve the type fills the cache. If the search returns null, the
        /// next call searches again.
        /// </summary>
        protected override ITypeInfo GetRealType() {
            if (_RealType == null)
                _RealType = Scope.SearchForType("System.TypedReference", "mscorlib");
            return _RealType;
        }
        protected override void Parse(SignatureParser parser) {
            parser.ReadValue();
        }
        #region ILocalVariable Members
        ITypeInfo ILocalVariable.Type {
            get { return this.GetRealType(); }
        }
        bool ILocalVariable.Pinned {
            get { return false; }
        }
        #endregion
    }
}
