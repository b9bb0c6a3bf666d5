/*
 * Stands for a type-level generic parameter in a signature, kept as an index. GetRealType finds
 * the declaring type from Owner. If that type implements IGenericResolver, it asks the type for
 * its parameter at the index; otherwise it returns a DefaultGenericParamInfo placeholder.
 */
using System;
using DevExpress.ZenmeRix.MetaData.Internal.Info;

namespace DevExpress.ZenmeRix.MetaData.Internal.Signatures {
    internal class GenericVarTypeElement : TypeInfoProxyElement {
        uint m_Index;
        public GenericVarTypeElement(IMetaDataScopeItem owner, SignatureParser parser) :
            base(owner, parser) {
        }
        /// <summary>
        /// A TypeSpecInfo or MethodSpecInfo owner gives its own Owner, an ITypeInfo owner is used
        /// directly, and a member gives its ParentType. Any other owner gives null.
        /// </summary>
        ITypeInfo GetOwnerType() {
            TypeSpecInfo type = Owner as TypeSpecInfo;
            if (type != null)
                return type.Owner;
            MethodSpecInfo method = Owner as MethodSpecInfo;
            if (method != null)
                return method.Owner;
            var typeInfo = Owner as ITypeInfo;
            if (typeInfo != null)
                return typeInfo;
            var memberInfo = Owner as IMemberInfo;
            if (memberInfo != null)
                return memberInfo.ParentType;
            return null;
        }
        protected override ITypeInfo GetRealType() {
            var ownerType = GetOwnerType() as IGenericResolver;
            if (ownerType == null)
                return new DefaultGenericParamInfo(Scope, Index);
            return ownerType.GetGenericParameter(Index);
        }
        /// <summary>
        /// Skips the element-type marker, then reads the zero-based parameter index.
        /// </summary>
        protected override void Parse(SignatureParser parser) {
            parser.ReadValue();
            m_Index = parser.ReadValue();
        }
        #region ITypeInfo Properties.Generics
        public int Index {
            get { return (int)m_Index; }
        }
        public override int GenericParameterIndex {
            get {
                return this.Index;
            }
        }
        #endregion
    }
}
