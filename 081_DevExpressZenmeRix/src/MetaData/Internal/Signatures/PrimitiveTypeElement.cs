/*
 * Stands for a primitive element such as Int32 or Boolean. It keeps the element-type value itself,
 * read from the signature or passed to the second constructor. That value picks the scope's
 * primitive type, and GetPrimitiveTypeName maps it to the short or namespace-qualified CLR name
 * used by Name, FullName and the display text.
 */
using System.Text;

namespace DevExpress.ZenmeRix.MetaData.Internal.Signatures {
    internal class PrimitiveTypeElement : CoreTypeElement {
        uint m_ElementType;
        #region .ctor
        static PrimitiveTypeElement() {
        }
        public PrimitiveTypeElement(IMetaDataScopeItem owner, SignatureParser parser) :
            base(owner, parser) {
        }
        /// <summary>
        /// Builds the element from a known element-type value without a parser.
        /// </summary>
        public PrimitiveTypeElement(uint elementType) {
            m_ElementType = elementType;
        }
        #endregion
        protected override ITypeInfo GetRealType() {
            return Scope.GetPrimitiveType(m_ElementType);
        }
        /// <summary>
        /// Unlike the other core elements, the value read here is stored, not discarded, because it
        /// names the type.
        /// </summary>
        protected override void Parse(SignatureParser parser) {
            m_ElementType = parser.ReadValue();
        }
        public static string GetPrimitiveTypeFullName(uint elementType) {
            return GetPrimitiveTypeName(elementType, true);
        }
        /// <summary>
        /// Example: ELEMENT_TYPE_I4 gives "System.Int32" when fullName is true and "Int32" when it
        /// is false. Element types not listed here, such as string or object, give null, so Name
        /// and FullName are null for them.
        /// </summary>
        static string GetPrimitiveTypeName(uint elementType, bool fullName) {
            switch (elementType) {
                case Interop.CorElementType.ELEMENT_TYPE_BOOLEAN:
                    return fullName ? "System.Boolean" : "Boolean";
                case Interop.CorElementType.ELEMENT_TYPE_CHAR:
                    return fullName ? "System.Char" : "Char";
                case Interop.CorElementType.ELEMENT_TYPE_I1:
                    return fullName ? "System.SByte" : "SByte";
                case Interop.CorElementType.ELEMENT_TYPE_U1:
                    return fullName ? "System.Byte" : "Byte";
                case Interop.CorElementType.ELEMENT_TYPE_I2:
                    return fullName ? "System.Int16" : "Int16";
                case Interop.CorElementType.ELEMENT_TYPE_U2:
                    return fullName ? "System.UInt16" : "UInt16";
                case Interop.CorElementType.ELEMENT_TYPE_I4:
                    return fullName ? "System.Int32" : "Int32";
                case Interop.CorElementType.ELEMENT_TYPE_U4:
                    return fullName ? "System.UInt32" : "UInt32";
                case Interop.CorElementType.ELEMENT_TYPE_I8:
                    return fullName ? "System.Int64" : "Int64";
                case Interop.CorElementType.ELEMENT_TYPE_U8:
                    return fullName ? "System.UInt64" : "UInt64";
                case Interop.CorElementType.ELEMENT_TYPE_R4:
                    return fullName ? "System.Single" : "Single";
                case Interop.CorElementType.ELEMENT_TYPE_R8:
                    return fullName ? "System.Double" : "Double";
                case Interop.CorElementType.ELEMENT_TYPE_I:
                    return fullName ? "System.IntPtr" : "IntPtr";
                case Interop.CorElementType.ELEMENT_TYPE_U:
                    return fullName ? "System.UIntPtr" : "UIntPtr"; ;
            }
            return null;
        }
        /// <summary>
        /// The scope helper gets both spellings so it can pick the one that fits the options.
        /// </summary>
        protected override void BuildDisplayText(System.Text.StringBuilder builder, DisplayTextOptions options) {
            Scope.BuildCoreTypeDisplayText(builder, options, GetPrimitiveTypeFullName(m_ElementType), GetPrimitiveTypeName(m_ElementType, false));
        }
        #region ITypeInfo Properties
        public override string Name {
            get { return GetPrimitiveTypeName(m_ElementType, false); }
        }
        public override string FullName {
            get { return GetPrimitiveTypeFullName(m_ElementType); }
        }
        #endregion
        /// <summary>
        /// The raw element-type value, for callers that compare against CorElementType constants.
        /// </summary>
        public uint PrimitiveElementType {
            get { return m_ElementType; }
        }
    }
}
