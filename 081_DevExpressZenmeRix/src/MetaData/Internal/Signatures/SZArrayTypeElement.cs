/*
 * Stands for a single-dimensional, zero-based array in a signature, holding custom modifiers and
 * an element type. Names are built from the element type with "[]" appended. Base type,
 * interfaces, fields, methods, properties and events all come from the scope's array type, and
 * each falls back to the base implementation when that type is missing.
 */
using System.Text;

namespace DevExpress.ZenmeRix.MetaData.Internal.Signatures {
    internal class SZArrayTypeElement : TypeElement {
        CustomModifierInfo[] m_Modifiers;
        TypeElement m_Type;
        public SZArrayTypeElement(IMetaDataScopeItem owner, SignatureParser parser) :
            base(owner, parser) {
        }
        /// <summary>
        /// Skips the array marker, then reads the custom modifiers and the element type in that
        /// order.
        /// </summary>
        protected override void Parse(SignatureParser parser) {
            parser.ReadValue();
            m_Modifiers = parser.ReadCustomMods(Owner);
            m_Type = parser.ReadType(Owner);
        }
        /// <summary>
        /// When modifiers are requested, each one is written followed by a space before the base
        /// class writes the array text.
        /// </summary>
        protected override void BuildDisplayText(StringBuilder builder, DisplayTextOptions options) {
            if ((options & DisplayTextOptions.IncludeCustomModifiers) == DisplayTextOptions.IncludeCustomModifiers) {
                foreach (var modifier in m_Modifiers) {
                    ((IDisplayableItem)modifier).BuildDisplayText(builder, options);
                    builder.Append(' ');
                }
            }
            base.BuildDisplayText(builder, options);
        }
        #region ITypeInfo Members
        public override ITypeInfo[] GetInterfaces() {
            // Without a base type this returns the shared empty array rather than null.
            return BaseType == null ? MemoryHelper.EmptyTypeArray : BaseType.GetInterfaces();
        }
        /// <summary>
        /// Walks the base chain: true if the array base type's full name equals typeName, or if
        /// that base type is itself a subclass of typeName.
        /// </summary>
        public override bool IsSubclassOf(string typeName) {
            if (BaseType == null)
                return false;
            return BaseType.FullName == typeName || BaseType.IsSubclassOf(typeName);
        }
        #endregion
        #region ITypeInfo Properties
        /// <summary>
        /// Example: an element named Int32 gives "Int32[]", and FullName likewise gives
        /// "System.Int32[]".
        /// </summary>
        public override string Name {
            get { return m_Type.Name + "[]"; }
        }
        public override string Namespace {
            get { return m_Type.Namespace; }
        }
        public override string FullName {
            get { return m_Type.FullName + "[]"; }
        }
        /// <summary>
        /// Uses the element type's short assembly name, such as "System.Int32[], mscorlib", and
        /// falls back to "mscorlib" when the element type or its assembly is null.
        /// </summary>
        public override string FullyQualifiedName {
            get {
                string assemblyName = "mscorlib";
                if (Type != null && Type.Assembly != null)
                    assemblyName = Type.Assembly.Name;
                return FullName + ", " + assemblyName;
            }
        }
        public override ITypeInfo BaseType {
            get { return Scope.ArrayType; }
        }
        public override ITypeInfo[] Interfaces {
            get {
                if (BaseType == null)
                    return base.Interfaces;
                return BaseType.Interfaces;
            }
        }
        public override Visibility Visibility {
            get { return Visibility.Public; }
        }
        public override bool HasElementType {
            get { return true; }
        }
        public override ITypeInfo ElementType {
            get { return m_Type; }
        }
        public override bool IsArray {
            get { return true; }
        }
        public override bool IsClass {
            get { return true; }
        }
        public override IFieldInfo[] Fields {
            get {
                if (BaseType == null)
                    return base.Fields;
                return BaseType.Fields;
            }
        }
        /// <summary>
        /// No-op; fields and methods are read from BaseType, so there is nothing of this element's
        /// own to load.
        /// </summary>
        public override void LoadMethodsForced() {
        }
        public override void LoadFieldsForced() {
        }
        public override IMethodInfo[] Methods {
            get {
                if (BaseType == null)
                    return base.Methods;
                return BaseType.Methods;
            }
        }
        public override IPropertyInfo[] Properties {
            get {
                if (BaseType == null)
                    return base.Properties;
                return BaseType.Properties;
            }
        }
        public override IEventInfo[] Events {
            get {
                if (BaseType == null)
                    return base.Events;
                return BaseType.Events;
            }
        }
        /// <summary>
        /// An array of T[] still holds a generic parameter, so this follows the element type.
        /// </summary>
        public override bool HasGenericParameters {
            get {
                return m_Type.HasGenericParameters;
            }
        }
        #endregion
        #region Internal Properties
        public TypeElement Type {
            get { return m_Type; }
        }
        public CustomModifierInfo[] CustomModifiers {
            get { return m_Modifiers; }
        }
        #endregion
    }
}
