/*
 * Models a constructed generic type, such as a list of integers, read from a metadata signature,
 * or built directly when base types and interfaces are rewritten. Parse reads the generic
 * definition and the argument list. Most type queries then go to that definition through RealType.
 * BaseType and GetInterfaces return versions of the definition's base type and interfaces, with
 * the definition's own type parameters replaced by this instance's arguments. IsGenericDefinition
 * detects an instance whose arguments are exactly the owner's own parameters in order, which
 * stands for the open definition itself.
 */
using System;
using System.Text;
using DevExpress.ZenmeRix.MetaData.Internal.Info;

namespace DevExpress.ZenmeRix.MetaData.Internal.Signatures {
    internal class GenericInstanceTypeElement : TypeInfoProxyElement {
        /// <summary>
        /// The generic definition being instantiated; GetRealType returns it, so RealType, FullName
        /// and Assembly all come from it.
        /// </summary>
        TypeElement m_GenericType;
        /// <summary>
        /// Type arguments in signature order; positions match the definition's generic parameters.
        /// </summary>
        TypeElement[] m_GenericArguments;

        #region .ctor
        /// <summary>
        /// Parsing constructor; the base constructor is expected to call Parse, which fills both
        /// fields.
        /// </summary>
        public GenericInstanceTypeElement(IMetaDataScopeItem owner, SignatureParser parser) :
            base(owner, parser) {
        }
        /// <summary>
        /// Builds an instance without parsing; GetActivatedBaseType uses this to make the rewritten
        /// base type or interface.
        /// </summary>
        public GenericInstanceTypeElement(TypeElement genericType, TypeElement[] genericArguments) {
            m_GenericType = genericType;
            m_GenericArguments = genericArguments;
        }
        #endregion
        /// <summary>
        /// Builds a reflection-style name. For example, a definition named
        /// System.Collections.Generic.List`1 with a System.Int32 argument gives
        /// "System.Collections.Generic.List`1[[System.Int32]]". Generic-parameter arguments are
        /// added by bare name without inner brackets. When fullyQualified is true, the definition's
        /// assembly full name is appended after ", ".
        /// </summary>
        string GetName(bool fullyQualified) {
            StringBuilder builder = MemoryHelper.RequestStringBuilder();
            try {
                builder.Append(RealType.FullName);
                // An open definition keeps only the definition's name, so no argument list is
                // written.
                if (!IsGenericDefinition) {
                    builder.Append("[");
                    for (int i = 0; i < m_GenericArguments.Length; i++) {
                        if (i > 0)
                            builder.Append(",");
                        var genericArgument = m_GenericArguments[i];
                        if (genericArgument.IsGenericParameter)
                            builder.Append(genericArgument.Name);
                        else
                            builder.AppendFormat("[{0}]",
                                fullyQualified ? genericArgument.FullyQualifiedName : genericArgument.FullName);
                    }
                    builder.Append("]");
                }
                if (fullyQualified) {
                    IAssemblyInfo assembly = RealType.Assembly;
                    if (assembly != null) {
                        builder.Append(", ");
                        builder.Append(RealType.Assembly.FullName);
                    }
                }
                return builder.ToString();
            }
            finally {
                // The builder comes from a shared pool, so it goes back in finally even if a name
                // lookup throws.
                MemoryHelper.ReleaseStringBuilder(builder);
            }
        }
        /// <summary>
        /// Finds where genericParameter sits among type's generic arguments by comparing names, so
        /// T matches the first slot of Foo&lt;T,U&gt; and U the second. Returns -1 for null input,
        /// a type with no arguments, or no match.
        /// </summary>
        int GetGenericParameterIndex(ITypeInfo type, ITypeInfo genericParameter) {
            if (type == null || genericParameter == null)
                return -1;
            ITypeInfo[] arguments = type.GenericArguments;
            if (arguments == null || arguments.Length == 0)
                return -1;
            for (int i = 0; i < arguments.Length; i++) {
                ITypeInfo argument = arguments[i];
                if (argument != null && argument.Name == genericParameter.Name)
                    return i;
            }
            return -1;
        }
        /// <summary>
        /// Replaces type parameters in genericInstance, a base-type or interface signature written
        /// against the definition, with this instance's arguments. Example: this is
        /// Derived&lt;int&gt;, and Derived&lt;T&gt; declares base Base&lt;T&gt;. Argument T is a
        /// generic parameter. The resolver returns its info, GetGenericParameterIndex finds it at
        /// position 0 of m_GenericType, and args[0] becomes int, giving Base&lt;int&gt;. Arguments
        /// that are not parameters are copied as they are. A null argument or a parameter with no
        /// match makes the whole result null.
        /// </summary>
        ITypeInfo GetActivatedBaseType(GenericInstanceTypeElement genericInstance, IGenericResolver genericResolver) {
            if (genericInstance == null || genericResolver == null)
                return null;
            TypeElement[] types = genericInstance.m_GenericArguments;
            if (types == null)
                return null;
            int count = types.Length;
            var args = new TypeElement[count];
            for (int i = 0; i < count; i++) {
                TypeElement parameter = types[i];
                if (parameter == null)
                    return null;
                if (parameter.IsGenericParameter) {
                    ITypeInfo genericParameter = genericResolver.GetGenericParameter(parameter.GenericParameterIndex);
                    int index = GetGenericParameterIndex(m_GenericType, genericParameter);
                    if (index < 0)
                        return null;
                    args[i] = m_GenericArguments[index];
                }
                else args[i] = parameter;
            }
            return new GenericInstanceTypeElement(genericInstance.m_GenericType, args);
        }
        /// <summary>
        /// The definition's base type, rewritten for this instance's arguments by the overload
        /// below.
        /// </summary>
        ITypeInfo GetBaseType() {
            if (RealType == null)
                return null;
            return GetActivatedBaseType(RealType.BaseType);
        }
        /// <summary>
        /// Only a TypeSpecInfo whose signature is itself a generic instance can need rewriting; any
        /// other base type is returned as it is. If the rewrite fails and returns null, the
        /// original base type is kept, so callers get a type whenever one exists.
        /// </summary>
        ITypeInfo GetActivatedBaseType(ITypeInfo baseType) {
            if (baseType == null)
                return null;
            var type = baseType as TypeSpecInfo;
            if (type == null)
                return baseType;
            var signature = type.Signature as GenericInstanceTypeElement;
            if (signature == null)
                return baseType;
            // The TypeSpecInfo is cast to IGenericResolver to resolve the parameter indexes found
            // in its own signature.
            ITypeInfo info = GetActivatedBaseType(signature, (IGenericResolver)type);
            if (info == null)
                return baseType;
            return info;
        }
        /// <summary>
        /// Writes C#-style text. With FullNames unset, "List`1" with an Int32 argument becomes
        /// "List&lt;Int32&gt;". The arity suffix after the backtick is cut off, unless the backtick
        /// is the first character. QualifyNames adds the assembly text in square brackets before
        /// the name. Each argument writes its own text with the same options, separated by commas.
        /// </summary>
        protected override void BuildDisplayText(System.Text.StringBuilder builder, DisplayTextOptions options) {
            if (IsGeneric) {
                if ((options & DisplayTextOptions.QualifyNames) == DisplayTextOptions.QualifyNames) {
                    builder.Append('[');
                    ((IDisplayableItem)Assembly).BuildDisplayText(builder, options);
                    builder.Append(']');
                }
                string typeName;
                if ((options & DisplayTextOptions.FullNames) == DisplayTextOptions.FullNames)
                    typeName = this.FullName;
                else
                    typeName = this.Name;
                int pos = typeName.IndexOf('`');
                if (pos > 0)
                    typeName = typeName.Substring(0, pos);
                builder.Append(typeName);
                builder.Append('<');
                if (m_GenericArguments.Length > 0)
                    ((IDisplayableItem)m_GenericArguments[0]).BuildDisplayText(builder, options);
                if (m_GenericArguments.Length > 1) {
                    for (int i = 1; i < m_GenericArguments.Length; i++) {
                        builder.Append(',');
                        ((IDisplayableItem)m_GenericArguments[i]).BuildDisplayText(builder, options);
                    }
                }
                builder.Append('>');
            }
            else base.BuildDisplayText(builder, options);
        }
        protected override ITypeInfo GetRealType() {
            return m_GenericType;
        }
        /// <summary>
        /// The first value read is the element-type marker that introduced this element. The next
        /// ReadType reads the definition, then comes an unsigned argument count followed by that
        /// many types.
        /// </summary>
        protected override void Parse(SignatureParser parser) {
            parser.ReadValue();
            m_GenericType = parser.ReadType(Owner);
            uint genCount = parser.ReadValue();
            m_GenericArguments = new TypeElement[genCount];
            for (int i = 0; i < (long)genCount; i++)
                m_GenericArguments[i] = parser.ReadType(Owner);
        }
        #region ITypeInfo Members
        /// <summary>
        /// Each interface of the definition goes through GetActivatedBaseType, so
        /// IEnumerable&lt;T&gt; on the definition becomes IEnumerable&lt;int&gt; here. A null or
        /// empty interface array is returned as it is.
        /// </summary>
        public override ITypeInfo[] GetInterfaces() {
            if (RealType == null)
                return null;
            var interfaces = RealType.Interfaces;
            if (interfaces == null || interfaces.Length == 0)
                return interfaces;
            int count = interfaces.Length;
            var result = new ITypeInfo[count];
            for (int i = 0; i < interfaces.Length; i++)
                result[i] = GetActivatedBaseType(interfaces[i]);
            return result;
        }
        #endregion
        #region ITypeInfo Properties
        /// <summary>
        /// Returns the definition's name without the argument list; GetName is the method that
        /// builds a name with arguments.
        /// </summary>
        public override string FullName {
            get { return RealType.FullName; }
        }
        public override string FullyQualifiedName {
            get { return RealType.FullyQualifiedName; }
        }
        public override ITypeInfo BaseType {
            get { return GetBaseType(); }
        }
        #endregion
        #region ITypeInfo Properties.Generics
        public override ITypeInfo GenericDefinition {
            get { return m_GenericType; }
        }
        public override bool IsGeneric {
            get { return true; }
        }
        /// <summary>
        /// Climbs TypeSpecInfo owners to the outermost owner, then requires the same number of
        /// arguments as that owner has. Every argument must also be a class type parameter whose
        /// index equals its position. Example: an owner with two generic arguments and arguments
        /// !0,!1 gives true. Arguments !1,!0, or int,!1, give false.
        /// </summary>
        public override bool IsGenericDefinition {
            get {
                ITypeInfo owner = GetParentType();
                var owningType = owner as TypeSpecInfo;
                while (owningType != null && owningType.Owner != null) {
                    owner = owningType.Owner;
                    owningType = owner as TypeSpecInfo;
                }
                if (owner == null)
                    return false;
                if (owner.GenericArguments.Length != m_GenericArguments.Length)
                    return false;
                for (int i = 0; i < m_GenericArguments.Length; i++) {
                    if (!(m_GenericArguments[i] is GenericVarTypeElement)
                        || ((GenericVarTypeElement)m_GenericArguments[i]).Index != i) {
                        return false;
                    }
                }
                return true;
            }
        }
        /// <summary>
        /// True when any argument, checked recursively through its own HasGenericParameters, still
        /// contains an unresolved generic parameter.
        /// </summary>
        public override bool HasGenericParameters {
            get {
                foreach (ITypeInfo typeInfo in m_GenericArguments) {
                    if (typeInfo.HasGenericParameters)
                        return true;
                }
                return false;
            }
        }
        public override ITypeInfo[] GenericArguments {
            get { return m_GenericArguments; }
        }
        /// <summary>
        /// Reports 0 when the argument array is null.
        /// </summary>
        public override int GenericArgumentsCount {
            get {
                if (m_GenericArguments == null)
                    return 0;
                return m_GenericArguments.Length;
            }
        }
        #endregion
        #region Internal Properties
        internal TypeElement GenericType {
            get { return m_GenericType; }
        }
        #endregion
    }
}
