/*
 * Stands for a method-level generic parameter in a signature, stored only as an index into the
 * owning method's generic arguments. GetRealType finds the method through SetMethodOwner or
 * through Owner, and returns that method's argument at the index. When the method can't be found,
 * isn't generic, or the index is out of range, it returns a DefaultGenericParamInfo placeholder
 * for the scope and index.
 */
using System;
using DevExpress.ZenmeRix.MetaData.Internal.Info;

namespace DevExpress.ZenmeRix.MetaData.Internal.Signatures {
    internal class GenericMVarTypeElement : TypeInfoProxyElement {
        uint m_Index;
        IMethodInfo m_MethodOwner;
        #region .ctor
        public GenericMVarTypeElement(IMetaDataScopeItem owner, SignatureParser parser) :
            base(owner, parser) {
        }
        #endregion
        /// <summary>
        /// Starts from the explicit method owner if one was set, otherwise from Owner. A
        /// MethodSpecInfo gives its MethodOwner and a plain IMethodInfo is used directly. Otherwise
        /// a TypeSpecInfo Owner that carries a MethodOwner is used. Returns null when none of these
        /// apply.
        /// </summary>
        IMethodInfo GetParentMethodInfo() {
            var parent = m_MethodOwner == null ? Owner : m_MethodOwner as IMetaDataScopeItem;
            var methodSpec = parent as MethodSpecInfo;
            if (methodSpec != null)
                return methodSpec.MethodOwner;
            var methodInfo = parent as IMethodInfo;
            if (methodInfo != null)
                return methodInfo;
            var spec = Owner as TypeSpecInfo;   // this may be generic param of MemberRef
            if (spec != null && spec.MethodOwner != null)
                return spec.MethodOwner;
            return null;
        }
        protected override ITypeInfo GetRealType() {
            IMethodInfo methodInfo = GetParentMethodInfo();
            // Any failed condition, including an index of 2 for a method with two generic
            // arguments, falls back to the placeholder.
            if (methodInfo == null ||
                !methodInfo.IsGeneric ||
                !methodInfo.HasGenericParameters ||
                m_Index >= methodInfo.GenericArguments.Length)
                return new DefaultGenericParamInfo(Scope, Index);
            return methodInfo.GenericArguments[m_Index];
        }
        /// <summary>
        /// Skips the element-type marker, then reads the zero-based parameter index.
        /// </summary>
        protected override void Parse(SignatureParser parser) {
            parser.ReadValue();
            m_Index = parser.ReadValue();
        }
        /// <summary>
        /// Overrides Owner as the starting point of the lookup in GetParentMethodInfo.
        /// </summary>
        public void SetMethodOwner(IMethodInfo method) {
            m_MethodOwner = method;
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
        #region Internal Properties
        public IMethodInfo MethodOwner {
            get { return m_MethodOwner; }
        }
        #endregion
    }
}
