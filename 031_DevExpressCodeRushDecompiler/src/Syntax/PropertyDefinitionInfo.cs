/*
 * Wraps one property row of metadata and takes most of its answers from an accessor method: the
 * getter when there is one, otherwise the setter. Each accessor is wrapped as a
 * MethodDefinitionInfo on first use. The accessor handles are read once in the constructor, the
 * name and attributes are cached lazily, and the signature is parsed again on every read.
 * Explicit-implementation status, accessibility, modifiers and the implemented interface all come
 * from the chosen accessor.
 */
namespace DevExpress.CodeRush.Decompiler.Syntax {
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection.Metadata;
    using Microsoft.CodeAnalysis;
    using Microsoft.CodeAnalysis.Editing;
    using DevExpress.CodeRush.Metadata;
    using DevExpress.CodeRush.Metadata.DisplayText;

    public struct PropertyDefinitionInfo {
        readonly PropertyDefinition definition;
        readonly IAssemblyItem assembly;
        readonly TypeDefinitionInfo declaringType;
        string name;
        PropertyAccessors accessors;
        IEnumerable<DevExpress.CodeRush.Metadata.Attributes.IAttributeInfo> customAttributes;
        MethodDefinitionInfo? getAccessorInfo;
        MethodDefinitionInfo? setAccessorInfo;

        public PropertyDefinitionInfo(PropertyDefinition definition, IAssemblyItem assembly, TypeDefinitionInfo declaringType) {
            this.definition = definition;
            this.assembly = assembly;
            this.declaringType = declaringType;
            name = null;
            accessors = definition.GetAccessors();
            customAttributes = null;
            getAccessorInfo = null;
            setAccessorInfo = null;
        }
        /// <summary>
        /// Uses the same trimming as for methods, so an explicit implementation's "IFoo.Value"
        /// becomes "Value"; whether the property is explicit is judged from its accessor.
        /// </summary>
        string GetName() {
            var name = assembly.Reader.GetString(definition.Name);
            if(IsExplicitImplementer) {
                var index = name.LastIndexOf('.');
                if(index >= 0)
                    name = name.Substring(index + 1);
            }
            return name;
        }
        /// <summary>
        /// Starts from the accessor's modifiers, then marks the property write-only when it has no
        /// getter and read-only when it has no setter.
        /// </summary>
        public DeclarationModifiers GetDeclarationModifiers(bool supportsModule) {
            var accessor = AccessorInfo;
            var result = accessor.GetDeclarationModifiers(supportsModule);
            return result
                .WithIsWriteOnly(!HasGetAccessor)
                .WithIsReadOnly(!HasSetAccessor);
        }
        /// <summary>
        /// Replaces the cached attribute list with the Except result; only this struct instance
        /// sees the change.
        /// </summary>
        public void ExcludeAttribute(string attributeFullName, out bool contains) {
            customAttributes = CustomAttributes.Except(attributeFullName, out contains);
        }
        public string GetDocumentationId() {
            return string.Format("P:{0}", definition.GetDisplayName(assembly, DisplayTextOptions.FullName));
        }
        public PropertyDefinition Definition => definition;
        public IAssemblyItem Assembly => assembly;
        public TypeDefinitionInfo DeclaringType => declaringType;
        public string Name => name ?? (name = GetName());
        public EntityHandle? GetInterfaceImplementedMember() {
            return AccessorInfo.GetInterfaceImplementedMember();
        }
        public IEnumerable<DevExpress.CodeRush.Metadata.Attributes.IAttributeInfo> CustomAttributes => customAttributes ?? (customAttributes = definition.GetCustomAttributes(assembly));
        public bool IsExplicitImplementer => AccessorInfo.IsExplicitImplementer;
        public DevExpress.CodeRush.Metadata.Signatures.IPropertySignature Signature => DevExpress.CodeRush.Metadata.Signatures.SignatureParser.GetPropertySignature(assembly, definition);
        public Accessibility Accessibility => AccessorInfo.Accessibility;
        public bool HasGetAccessor => !accessors.Getter.IsNil;
        public bool HasSetAccessor => !accessors.Setter.IsNil;
        MethodDefinitionInfo GetAccessorInfoByHandle(MethodDefinitionHandle accessorHandle) {
            var accessorDefinition = assembly.Reader.GetMethodDefinition(accessorHandle);
            return new MethodDefinitionInfo(accessorDefinition, accessorHandle, assembly, declaringType);
        }
        /// <summary>
        /// The getter is preferred, and the setter is used only for a property without a getter.
        /// </summary>
        public MethodDefinitionInfo AccessorInfo => HasGetAccessor ? GetAccessorInfo : SetAccessorInfo;
        /// <summary>
        /// The cached accessor is a nullable struct, so .Value hands out a copy. Values that the
        /// accessor caches lazily while the caller uses that copy are not stored back here.
        /// </summary>
        public MethodDefinitionInfo GetAccessorInfo => getAccessorInfo ?? (getAccessorInfo = GetAccessorInfoByHandle(accessors.Getter)).Value;
        public MethodDefinitionInfo SetAccessorInfo => setAccessorInfo ?? (setAccessorInfo = GetAccessorInfoByHandle(accessors.Setter)).Value;
    }
}
