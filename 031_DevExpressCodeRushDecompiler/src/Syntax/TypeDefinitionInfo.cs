/*
 * Describes a type either from its own definition row or from a type reference that is resolved to
 * a definition when needed. Names, namespace, kind, attributes, interfaces, events and custom
 * attributes are computed lazily and cached. An instance built from a reference starts with no
 * definition, no definition handle and no declaring assembly; reading Definition attempts the
 * resolution, which can fill in both the definition and the declaring assembly. The name-like
 * values check for a definition first and fall back to the reference, so which one they use
 * depends on whether Definition was read before them.
 */
namespace DevExpress.CodeRush.Decompiler.Syntax {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Reflection.Metadata;
    using Microsoft.CodeAnalysis;
    using Microsoft.CodeAnalysis.CSharp;
    using Microsoft.CodeAnalysis.Editing;
    using DevExpress.CodeRush.Metadata;
    using DevExpress.CodeRush.Metadata.Attributes;
    using DevExpress.CodeRush.Metadata.DisplayText;

    public class TypeDefinitionInfo {
        /// <summary>
        /// The assembly that holds the definition. It equals Assembly for an instance built from a
        /// definition and is set by resolution for one built from a reference.
        /// </summary>
        IAssemblyItem declaringAssembly;
        TypeDefinition? definition;
        TypeReference? typeReference;
        string name;
        string fullName;
        string navName;
        string namespaceName;
        TypeDefinitionKind? kind;
        TypeAttributes? attributes;
        IEnumerable<IAttributeInfo> customAttributes;
        IEnumerable<EntityHandle> baseInterfaces;
        IEnumerable<EventDefinition> events;
        /// <summary>
        /// Resolution failures are swallowed and leave definition empty, so a later read of
        /// Definition tries again.
        /// </summary>
        void ResolveIfNeed() {
            if(definition.HasValue)
                return;
            try {
                definition = typeReference.Value.Resolve(Assembly, out declaringAssembly);
            }
            catch {
            }
        }
        /// <summary>
        /// This and the other name getters do not resolve anything: they use a definition only if
        /// one is already present, otherwise the reference, and return null when neither exists.
        /// </summary>
        string GetName() {
            if(definition.HasValue)
                return DeclaringAssembly.Reader.GetString(definition.Value.Name);
            if(typeReference.HasValue)
                return Assembly.Reader.GetString(typeReference.Value.Name);
            return null;
        }
        string GetFullName() {
            if(definition.HasValue)
                return DevExpress.CodeRush.Metadata.MetadataExt.GetDisplayName(definition.Value, DeclaringAssembly, DisplayTextOptions.FullName);
            if(typeReference.HasValue)
                return typeReference.Value.GetDisplayName(Assembly, DisplayTextOptions.FullName);
            return null;
        }
        string GetNavName() {
            if(definition.HasValue)
                return definition.Value.NavName(DeclaringAssembly, DisplayTextOptions.FullName | DisplayTextOptions.WhitespaceAfterComma);
            if(typeReference.HasValue)
                return typeReference.Value.NavName(Assembly, DisplayTextOptions.FullName | DisplayTextOptions.WhitespaceAfterComma);
            return null;
        }
        /// <summary>
        /// Cuts the generic arity suffix, so "List`1" becomes "List".
        /// </summary>
        string WithoutGenericParamsCount(string name) {
            var index = name.IndexOf('`');
            if(index >= 0)
                return name.Substring(0, index);
            return name;
        }
        string GetNamespaceName() {
            if(definition.HasValue)
                return DeclaringAssembly.Reader.GetString(definition.Value.Namespace);
            if(typeReference.HasValue)
                return Assembly.Reader.GetString(typeReference.Value.Namespace);
            return null;
        }
        /// <summary>
        /// Returns null when there is no definition handle, which is always the case for an
        /// instance built from a reference; Kind then falls back to Class.
        /// </summary>
        TypeDefinitionKind? GetTypeDefinitionKind() {
            if(DefinitionHandle.IsNil)
                return null;
            return DevExpress.CodeRush.Metadata.MetadataExt.Kind(Definition, DeclaringAssembly, Attributes);
        }
        /// <summary>
        /// A type without a definition handle is treated as NotPublic.
        /// </summary>
        TypeAttributes GetAttributes() {
            if(!DefinitionHandle.IsNil)
                return Definition.Attributes;
            return TypeAttributes.NotPublic;
        }
        /// <summary>
        /// TypeDefinition does not carry its own handle, so it is recovered from the declaring type
        /// of the first method, or failing that the first field. A type with neither gets a nil
        /// handle, which makes Kind report Class and Attributes report NotPublic.
        /// </summary>
        static TypeDefinitionHandle GetHandle(TypeDefinition definition, IAssemblyItem assembly) {
            var methods = definition.GetMethods();
            if(methods.Count > 0)
                return assembly.Reader.GetMethodDefinition(methods.First()).GetDeclaringType();
            var fields = definition.GetFields();
            if(fields.Count > 0)
                return assembly.Reader.GetFieldDefinition(fields.First()).GetDeclaringType();
            return new TypeDefinitionHandle();
        }
        /// <summary>
        /// Enumeration is deferred, so Definition is read only when the sequence is iterated;
        /// BaseInterfaces materializes the sequence once.
        /// </summary>
        IEnumerable<EntityHandle> GetBaseInterfaces() {
            var definition = Definition;
            var reader = DeclaringAssembly.Reader;
            foreach(var handle in definition.GetInterfaceImplementations())
                yield return reader.GetInterfaceImplementation(handle).Interface;
        }
        IEnumerable<EventDefinition> GetEvents() {
            var definition = Definition;
            var reader = DeclaringAssembly.Reader;
            foreach(var handle in definition.GetEvents())
                yield return reader.GetEventDefinition(handle);
        }
        /// <summary>
        /// Any exception while reading the definition gives a nil handle. The result is not cached,
        /// so each read of BaseType runs this again.
        /// </summary>
        EntityHandle GetBaseType() {
            try {
                var definition = Definition;
                return definition.BaseType;
            }
            catch {
                return new EntityHandle();
            }
        }
        public TypeDefinitionInfo(TypeDefinitionHandle handle, IAssemblyItem assembly)
            : this(handle, assembly.Reader.GetTypeDefinition(handle), assembly) {
        }
        public TypeDefinitionInfo(TypeDefinition definition, IAssemblyItem assembly)
            : this(GetHandle(definition, assembly), definition, assembly) {
        }
        public TypeDefinitionInfo(TypeDefinitionHandle handle, TypeDefinition definition, IAssemblyItem assembly) {
            DefinitionHandle = handle;
            this.definition = definition;
            // An instance built from a definition is its own declaring assembly.
            this.Assembly = declaringAssembly = assembly;
        }
        public TypeDefinitionInfo(TypeReference reference, IAssemblyItem assembly) {
            this.typeReference = reference;
            this.Assembly = assembly;
        }
        public TypeDefinitionHandle DefinitionHandle { get; }
        public IAssemblyItem Assembly { get; }
        public IAssemblyItem DeclaringAssembly => declaringAssembly;
        public string Name => name ?? (name = WithoutGenericParamsCount(GetName()));
        public string NamespaceName => namespaceName ?? (namespaceName = GetNamespaceName());
        public string NavName => navName ?? (navName = GetNavName());
        public string FullName => fullName ?? (fullName = GetFullName());
        /// <summary>
        /// A null kind from GetTypeDefinitionKind is not stored, so it is recomputed on each read
        /// and Class is returned.
        /// </summary>
        public TypeDefinitionKind Kind => kind ?? (kind = GetTypeDefinitionKind()) ?? TypeDefinitionKind.Class;
        public TypeAttributes Attributes => attributes ?? (attributes = GetAttributes()) ?? TypeAttributes.NotPublic;
        public TypeDefinition Definition {
            get {
                ResolveIfNeed();
                // An unresolved reference gives a default TypeDefinition rather than null.
                return definition ?? new TypeDefinition();
            }
        }
        public bool IsModule => Kind == TypeDefinitionKind.Module;
        public bool IsInterface => Kind == TypeDefinitionKind.Interface;
        public bool IsEnum => Kind == TypeDefinitionKind.Enum;
        /// <summary>
        /// Matches the open generic Nullable by its metadata full name, including the arity suffix.
        /// </summary>
        public bool IsNullable => FullName == "System.Nullable`1";
        public Accessibility Accessibility => Attributes.GetAccessibility();
        public EntityHandle BaseType => GetBaseType();
        public IEnumerable<EntityHandle> BaseInterfaces => baseInterfaces ?? (baseInterfaces = GetBaseInterfaces().ToListSafe());
        public IEnumerable<IAttributeInfo> CustomAttributes => customAttributes ?? (customAttributes = Definition.GetCustomAttributes(DeclaringAssembly).ToListSafe());
        public IEnumerable<EventDefinition> Events => events ?? (events = GetEvents().ToListSafe());
        /// <summary>
        /// True for any instance built from a reference, even after Definition has resolved it.
        /// </summary>
        public bool IsReference => typeReference != null;
        public TypeReference Reference => typeReference ?? new TypeReference();
        public string GetDocumentationId() {
            return string.Format("T:{0}", FullName);
        }
    }
}
