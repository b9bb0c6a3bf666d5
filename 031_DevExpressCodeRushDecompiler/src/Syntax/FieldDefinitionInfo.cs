/*
 * Describes a field known either by its own definition or by a member reference, and gives both
 * forms one set of members for names, signature, declaring type, attributes and annotations. Most
 * values are computed on first read and cached. ResolveIfNeed swaps in the target definition and
 * its assembly at most once. The members that need a definition call it first; the name,
 * signature, handle and annotation members read whichever form is stored at that moment. So their
 * results depend on whether a resolving member ran earlier.
 */
namespace DevExpress.CodeRush.Decompiler.Syntax {
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Reflection.Metadata;
    using System.Reflection.Metadata.Ecma335;
    using DevExpress.CodeRush.Metadata;
    using DevExpress.CodeRush.Metadata.Attributes;
    using DevExpress.CodeRush.Metadata.DisplayText;
    using DevExpress.CodeRush.Metadata.Signatures;
    using Microsoft.CodeAnalysis;
    /// <summary>
    /// Each constructor sets exactly one of definition and fieldReference. The assembly field is
    /// the one that form is read from, and it changes when a reference resolves.
    /// </summary>
    public class FieldDefinitionInfo {
        FieldDefinition? definition;
        MemberReference? fieldReference;
        IAssemblyItem assembly;
        bool resolved;
        string name;
        string fullName;
        IFieldSignature signature;
        IEnumerable<IAttributeInfo> customAttributes;
        TypeDefinitionInfo declaringType;
        string GetName() {
            if(definition != null)
                return assembly.Reader.GetString(definition.Value.Name);
            if(fieldReference != null)
                return assembly.Reader.GetString(fieldReference.Value.Name);
            return null;
        }
        string GetFullName() {
            if(definition != null)
                return definition.Value.GetDisplayName(assembly, DisplayTextOptions.DisplayNamespace);
            if(fieldReference != null)
                return fieldReference.Value.GetDisplayName(assembly, DisplayTextOptions.DisplayNamespace);
            return null;
        }
        IFieldSignature GetSignature() {
            if(definition != null)
                return assembly.GetFieldSignature(definition.Value);
            if(fieldReference != null)
                return (IFieldSignature)assembly.GetMemberSignature(fieldReference.Value);
            return null;
        }
        /// <summary>
        /// For a reference, the Parent handle is cast to TypeReferenceHandle. That cast throws when
        /// the parent is another kind of handle, such as a type specification.
        /// </summary>
        TypeDefinitionInfo GetDeclaringTypeInfo() {
            if(definition != null)
                return new TypeDefinitionInfo(definition.Value.GetDeclaringType(), assembly);
            if(fieldReference != null)
                return new TypeDefinitionInfo(assembly.Reader.GetTypeReference((TypeReferenceHandle)fieldReference.Value.Parent), assembly);
            return null;
        }
        /// <summary>
        /// The flag is set before the attempt, so a failed or throwing resolve is not retried and
        /// the field stays a reference. On success, definition and assembly are replaced together
        /// because a definition handle is only meaningful within its own assembly.
        /// </summary>
        void ResolveIfNeed() {
            if(resolved || definition != null)
                return;
            try {
                resolved = true;
                if(fieldReference != null) {
                    IAssemblyItem targetAssembly;
                    var result = fieldReference.Value.Resolve(assembly, out targetAssembly);
                    if(result != null) {
                        definition = result;
                        assembly = targetAssembly;
                    }
                }
            }
            catch {
                //do nothing
            }
        }
        public FieldDefinitionInfo(FieldDefinition definition, IAssemblyItem assembly)
        : this(definition, assembly, null) {
        }
        public FieldDefinitionInfo(FieldDefinition definition, IAssemblyItem assembly, TypeDefinitionInfo declaringType) {
            this.definition = definition;
            this.fieldReference = null;
            this.assembly = assembly;
            this.declaringType = declaringType;
            this.name = null;
            this.signature = null;
            this.customAttributes = null;
        }
        public FieldDefinitionInfo(MemberReference fieldReference, IAssemblyItem assembly)
        : this(fieldReference, assembly, null) {
        }
        public FieldDefinitionInfo(MemberReference fieldReference, IAssemblyItem assembly, TypeDefinitionInfo declaringType) {
            this.definition = null;
            this.fieldReference = fieldReference;
            this.assembly = assembly;
            this.declaringType = declaringType;
            this.name = null;
            this.signature = null;
            this.customAttributes = null;
        }

        public string GetDocumentationId() {
            return string.Format("F:{0}", FullName);
        }

        public IAssemblyItem Assembly { get { return assembly; } }
        public TypeDefinitionInfo DeclaringType { get { return declaringType ?? (declaringType = GetDeclaringTypeInfo()); } }
        public string Name { get { return name ?? (name = GetName()); } }
        public string FullName { get { return fullName ?? (fullName = GetFullName()); } }
        public IFieldSignature Signature { get { return signature ?? (signature = GetSignature()); } }
        public ITypeSignature Type { get { return Signature.Type; } }
        public IEnumerable<IAttributeInfo> CustomAttributes {
            // Unresolved references report no attributes. References are resolved before reading.
            get { ResolveIfNeed(); return definition == null ? Enumerable.Empty<IAttributeInfo>() : customAttributes ?? (customAttributes = definition.Value.GetCustomAttributes(assembly)); }
        }
        /// <summary>
        /// This does not resolve the reference. It links through the reference unless an earlier
        /// call has already replaced it with a definition.
        /// </summary>
        public SyntaxAnnotation NavLinkAnnotation {
            get {
                if(definition == null)
                    return Annotations.NavLinkAnnotation(Assembly, fieldReference.Value);
                return Annotations.NavLinkAnnotation(Assembly, definition.Value);
            }
        }
        /// <summary>
        /// Only a definition gets a declaration annotation, so a field still held as a reference
        /// returns null.
        /// </summary>
        public SyntaxAnnotation DeclarationAnnotation {
            get {
                if(definition == null)
                    return null;
                return Annotations.DeclarationAnnotation(Assembly, definition.Value);
            }
        }
        public bool IsBackingField() {
            ResolveIfNeed();
            if(definition == null)
                return false;
            return definition.Value.IsBackingField(assembly);
        }
        /// <summary>
        /// Attributes is evaluated first and resolves the reference, so the definition check sees
        /// the result. An unresolved reference has Attributes equal to PrivateScope, whose value is
        /// zero, and is reported as static.
        /// </summary>
        public bool IsStatic() {
            if(Attributes == FieldAttributes.PrivateScope && definition == null)
                return true;
            return Attributes.HasFlag(FieldAttributes.Static);
        }
        /// <summary>
        /// Returns a nil ConstantHandle when the field cannot be resolved, the same result as a
        /// definition that has no constant.
        /// </summary>
        public ConstantHandle GetDefaultValue() {
            ResolveIfNeed();
            if(definition == null)
                return default(ConstantHandle);
            return definition.Value.GetDefaultValue();
        }

        /// <summary>
        /// Unlike DeclaringType, this never resolves and never casts. For a reference it returns
        /// the raw Parent handle of whatever kind, and it returns a default Handle only if neither
        /// form is set.
        /// </summary>
        public Handle GetDeclaringTypeHandle() {
            if(this.definition != null) {
                return definition.Value.GetDeclaringType();
            }
            if(this.fieldReference != null) {
                return fieldReference.Value.Parent;
            }
            return new Handle();
        }

        /// <summary>
        /// PrivateScope, the zero value, stands in for unknown attributes when resolution fails.
        /// </summary>
        public FieldAttributes Attributes {
            get {
                ResolveIfNeed();
                return definition == null ? FieldAttributes.PrivateScope : definition.Value.Attributes;
            }
        }

        /// <summary>
        /// Builds the same name that NavLinkAnnotation puts on its second line, with the same
        /// options, and it also does not resolve the reference.
        /// </summary>
        public string GetNavName() {
            if(this.definition != null)
                return MetadataPathBuilder.NavName(definition.Value, assembly, DisplayTextOptions.WithImplementedType | DisplayTextOptions.DisplayNamespace);
            if(this.fieldReference != null)
                return MetadataPathBuilder.NavName(fieldReference.Value, assembly, DisplayTextOptions.WithImplementedType | DisplayTextOptions.DisplayNamespace);
            return null;
        }
    }
}
