/*
 * Wraps one event definition read through System.Reflection.Metadata and exposes its name,
 * attributes, documentation id and accessor methods. Each value is fetched on first use and cached
 * in a field. Whether the event explicitly implements an interface, and which interface member it
 * implements, comes from one representative accessor. Because the type is a struct, a cached value
 * stays only in the copy whose getter filled it.
 */
namespace DevExpress.CodeRush.Decompiler.Syntax {
    using System.Collections.Generic;
    using System.Reflection.Metadata;
    using System.Reflection.Metadata.Ecma335;
    using DevExpress.CodeRush.Metadata;
    using DevExpress.CodeRush.Metadata.Attributes;
    using DevExpress.CodeRush.Metadata.DisplayText;

    public struct EventDefinitionInfo {
        readonly EventDefinition definition;
        readonly IAssemblyItem assembly;
        readonly TypeDefinitionInfo declaringType;
        string name;
        EventAccessors accessors;
        IEnumerable<IAttributeInfo> customAttributes;
        MethodDefinitionInfo? addAccessorInfo;
        MethodDefinitionInfo? removeAccessorInfo;
        MethodDefinitionInfo? raiseAccessorInfo;
        public EventDefinitionInfo(EventDefinition definition, IAssemblyItem assembly, TypeDefinitionInfo declaringType) {
            this.definition = definition;
            this.assembly = assembly;
            this.declaringType = declaringType;
            name = null;
            // Accessor handles are read eagerly. A missing accessor appears as a nil handle, which
            // the HasAddAccessor, HasRemoveAccessor and HasRaiseAccessor properties test.
            accessors = definition.GetAccessors();
            customAttributes = null;
            addAccessorInfo = null;
            removeAccessorInfo = null;
            raiseAccessorInfo = null;
        }
        /// <summary>
        /// For an explicit implementation the metadata name is qualified with the interface, so
        /// everything up to the last dot is dropped. For example,
        /// "System.ComponentModel.INotifyPropertyChanged.PropertyChanged" becomes
        /// "PropertyChanged", and a name with no dot stays whole.
        /// </summary>
        string GetName() {
            var name = assembly.Reader.GetString(definition.Name);
            if(IsExplicitImplementer) {
                var index = name.LastIndexOf('.');
                if(index >= 0)  {
                    name = name.Substring(index + 1);
                }
            }
            return name;
        }
        public EventDefinition Definition { get { return definition; } }
        public IAssemblyItem Assembly { get { return assembly; } }
        public TypeDefinitionInfo DeclaringType { get { return declaringType; } }
        public string Name { get { return name ?? (name = GetName()); } }
        public bool IsExplicitImplementer { get { return AccessorInfo.IsExplicitImplementer; } }
        public IEnumerable<IAttributeInfo> CustomAttributes {
            get { return customAttributes ?? (customAttributes = definition.GetCustomAttributes(assembly)); }
        }
        public EntityHandle? GetInterfaceImplementedMember() {
            return AccessorInfo.GetInterfaceImplementedMember();
        }
        public bool HasAddAccessor { get { return accessors.Adder.IsNil == false; } }
        public bool HasRemoveAccessor { get { return accessors.Remover.IsNil == false; } }
        public bool HasRaiseAccessor { get { return accessors.Raiser.IsNil == false; } }
        /// <summary>
        /// Each accessor info receives this event's declaring type rather than one looked up from
        /// the accessor method.
        /// </summary>
        MethodDefinitionInfo GetAccessorInfo(MethodDefinitionHandle accessorHandle) {
            return new MethodDefinitionInfo(assembly.Reader.GetMethodDefinition(accessorHandle), accessorHandle, assembly, declaringType);
        }

        /// <summary>
        /// The "E:" prefix is the XML documentation id form for events, followed by the
        /// namespace-qualified display name.
        /// </summary>
        public string GetDocumentationId() {
            return string.Format("E:{0}", definition.GetDisplayName(assembly, DisplayTextOptions.DisplayNamespace));
        }

        /// <summary>
        /// The order matters: add is used first, then remove, and raise only when neither of the
        /// others exists.
        /// </summary>
        MethodDefinitionInfo AccessorInfo {
            get { return HasAddAccessor ? AddAccessorInfo : HasRemoveAccessor ? RemoveAccessorInfo : RaiseAccessorInfo; }
        }
        /// <summary>
        /// The null check on the nullable field makes GetAccessorInfo run only once, and later
        /// reads return the stored value. The remove and raise properties below work the same way.
        /// </summary>
        public MethodDefinitionInfo AddAccessorInfo {
            get {
                if(addAccessorInfo == null)
                    addAccessorInfo = GetAccessorInfo(accessors.Adder);
                return addAccessorInfo.Value;
            }
        }
        public MethodDefinitionInfo RemoveAccessorInfo {
            get {
                if(removeAccessorInfo == null)
                    removeAccessorInfo = GetAccessorInfo(accessors.Remover);
                return removeAccessorInfo.Value;
            }
        }
        public MethodDefinitionInfo RaiseAccessorInfo {
            get {
                if(raiseAccessorInfo == null)
                    raiseAccessorInfo = GetAccessorInfo(accessors.Raiser);
                return raiseAccessorInfo.Value;
            }
        }
    }
}
