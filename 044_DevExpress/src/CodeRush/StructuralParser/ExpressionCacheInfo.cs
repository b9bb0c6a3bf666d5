/*
 * Wraps an expression that is a type reference from a referenced assembly and precomputes
 * FullSignature, a key made of the assembly cookie text followed directly by the type signature.
 * Instances come only from GetMetaDataTypeRef, which returns null unless both conditions hold, so
 * through that path IsMetaDataTypeRef is always true. FullSignature has a setter, so callers may
 * replace the computed key after construction.
 */
namespace DevExpress.CodeRush.StructuralParser {
    class ExpressionCacheInfo {
        private ExpressionCacheInfo(IExpression expression, ITypeReferenceExpression typeRef, bool inReferencedAssembly) {
            _Expression = expression;
            _TypeRef = typeRef;
            // The assembly prefix is added to the signature only when this flag is set.
            _IsMetaDataTypeRef = typeRef != null && inReferencedAssembly;
            string assemblyName = string.Empty;
            if(_IsMetaDataTypeRef) {
                assemblyName = GetAssemblyName(typeRef);
            }
            // Lite metadata references carry a ready-made full signature; any other reference has
            // its signature built by LiteModelUtils.GetSignaturePart.
            LiteMetaDataQualifiedTypeReferenceExpression liteTypeRef = typeRef as LiteMetaDataQualifiedTypeReferenceExpression;
            string signature = (liteTypeRef == null) ?
                LiteModelUtils.GetSignaturePart(typeRef) : liteTypeRef.FullSignature;
            // Cookie text and signature are joined with no separator; without a cookie the key is
            // just the signature.
            _FullSignature = assemblyName + signature;
        }
        /// <summary>
        /// Returns the cookie's string form when the reference implements IHasTypeAssemblyCookie,
        /// otherwise an empty string.
        /// </summary>
        private string GetAssemblyName(ITypeReferenceExpression typeRef) {
            IHasTypeAssemblyCookie typeRefWithCookie = typeRef as IHasTypeAssemblyCookie;
            if(typeRefWithCookie != null) {
                return typeRefWithCookie.TypeAssemblyCookie.ToString();
            }
            return string.Empty;
        }
        static public ExpressionCacheInfo GetMetaDataTypeRef(IExpression expression) {
            bool inReferencedAssembly = expression.InReferencedAssembly;
            if(!inReferencedAssembly)
                return null;
            ITypeReferenceExpression typeRef = expression as ITypeReferenceExpression;
            if(typeRef == null)
                return null;
            return new ExpressionCacheInfo(expression, typeRef, inReferencedAssembly);
        }

        IExpression _Expression;
        ITypeReferenceExpression _TypeRef;
        string _FullSignature;
        bool _IsMetaDataTypeRef;
        public IExpression Expression { get { return _Expression; } }
        public ITypeReferenceExpression TypeRef { get { return _TypeRef; } }
        public string FullSignature { get { return _FullSignature; } set { _FullSignature = value; } }
        public bool IsMetaDataTypeRef { get { return _IsMetaDataTypeRef; } }
        /// <summary>
        /// Recomputed from the type reference on every read rather than taken from FullSignature,
        /// so a changed FullSignature does not affect it.
        /// </summary>
        public string AssemblyName { get { return GetAssemblyName(_TypeRef); } }
    }
}
