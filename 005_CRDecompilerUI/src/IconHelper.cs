/*
 * Maps metadata elements to positions in the image list that CreateImageList builds. There are two
 * parallel sets of lookups. One takes resolved IMetaDataInfo objects and reads their properties.
 * The other takes an AssemblyItem plus a descriptor and decodes the raw metadata flags stored for
 * the descriptor's token. Both compute most indexes as a base Images value plus a visibility
 * offset. Both GetIconIndex dispatchers test element kinds in a fixed order and return -1 when
 * nothing matches or the flags are unavailable.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.ZenmeRix.MetaData;
using DevExpress.ZenmeRix.MetaData.Interop.Flags;
using DevExpress.CodeRush.StructuralParser;

namespace CR_DecompilerUI {
    class IconHelper {
        /// <summary>
        /// In metadata a C# static class appears as a type that is both abstract and sealed, so
        /// this test picks the static-class icon.
        /// </summary>
        static bool IsStaticType(ITypeInfo type) {
            return type != null && type.IsAbstract && type.IsSealed;
        }
        /// <summary>
        /// Offsets 0 to 4 select among the images that follow each Images base value, and any
        /// visibility not listed falls back to offset 0.
        /// </summary>
        static int GetVisibilityOffset(Visibility visibility) {
            switch(visibility) {
                case Visibility.CompilerControlled: return 0;
                case Visibility.Private: return 1;
                case Visibility.Protected: return 2;
                case Visibility.Internal: return 3;
                case Visibility.Public: return 4;
                default: return 0;
            }
        }
        /// <summary>
        /// Example: if Images.Method were 10, a public method would map to 14 and a private one to
        /// 11.
        /// </summary>
        static int GetImageIndex(Images elementIndex, Visibility visibility) {
            return (int)elementIndex + GetVisibilityOffset(visibility);
        }

        public static ImageList CreateImageList() {
            // The icon strip comes from an embedded resource. Two images from the shared 16x16
            // list and the loading image are then appended in this order, so their positions
            // follow the strip's own images.
            ImageList imageList = SharedImages.CreateImageList(Assembly.GetExecutingAssembly(), "CR_DecompilerUI.Images.Icons.png");
            imageList.Images.Add(SharedImages.Images16x16.Images[49]);
            imageList.Images.Add(SharedImages.Images16x16.Images[348]);
            imageList.Images.Add(Properties.Resources.loading);
            return imageList;
        }
        /// <summary>
        /// Delegates are classes and enums are value types, so both are tested before the class and
        /// value-type checks. Likewise, value type is tested before class.
        /// </summary>
        public static int GetTypeIconIndex(ITypeInfo typeInfo) {
            if(typeInfo == null)
                return -1;
            if(typeInfo.IsDelegate)
                return GetImageIndex(Images.Delegate, typeInfo.Visibility);
            if(typeInfo.IsEnum)
                return GetImageIndex(Images.Enumeration, typeInfo.Visibility);
            if(typeInfo.IsInterface)
                return GetImageIndex(Images.Interface, typeInfo.Visibility);
            if(typeInfo.IsValueType)
                return GetImageIndex(Images.Struct, typeInfo.Visibility);
            if(typeInfo.IsClass)
                return GetImageIndex(IsStaticType(typeInfo) ? Images.StaticClass : Images.Class, typeInfo.Visibility);
            return -1;
        }
        public static int GetMethodIconIndex(IMethodInfo methodInfo) {
            if(methodInfo.IsConstructor)
                return GetImageIndex(methodInfo.IsStatic ? Images.StaticConstructor : Images.Constructor, methodInfo.Visibility);
            return GetImageIndex(methodInfo.IsStatic ? Images.StaticMethod : Images.Method, methodInfo.Visibility);
        }
        public static int GetFieldIconIndex(IFieldInfo fieldInfo) {
            if(fieldInfo == null)
                return -1;
            // Enum members are literal fields and would otherwise take the constant icon, so
            // public members of an enum get a fixed index before the const test.
            if(fieldInfo.ParentType.IsEnum && fieldInfo.Visibility == Visibility.Public)
                return 83;
            if(fieldInfo.IsConst)
                return GetImageIndex(Images.Constant, fieldInfo.Visibility);
            return GetImageIndex(fieldInfo.IsStatic ? Images.StaticField : Images.Field, fieldInfo.Visibility);
        }
        public static int GetEventIconIndex(IEventInfo eventInfo) {
            return GetImageIndex(eventInfo.IsStatic ? Images.StaticEvent : Images.Event, eventInfo.Visibility);
        }
        public static int GetPropertyIconIndex(IPropertyInfo propertyInfo) {
            return GetImageIndex(propertyInfo.IsStatic ? Images.StaticProperty : Images.Property, propertyInfo.Visibility);
        }
        public static int GetAssemblyIconIndex(IAssemblyInfo assemblyInfo) {
            if(assemblyInfo == null)
                return -1;
            // Assemblies carry no visibility here, so the compiler-controlled offset of 0 selects
            // the base Reference image.
            return GetImageIndex(Images.Reference, Visibility.CompilerControlled);
        }

        /// <summary>
        /// The first interface the info implements wins, in the order type, method, field,
        /// property, event, assembly. A null info fails every cast and returns -1.
        /// </summary>
        public static int GetIconIndex(IMetaDataInfo info) {
            ITypeInfo typeInfo = info as ITypeInfo;
            if(typeInfo != null)
                return GetTypeIconIndex(typeInfo);
            IMethodInfo methodInfo = info as IMethodInfo;
            if(methodInfo != null)
                return GetMethodIconIndex(methodInfo);
            IFieldInfo fieldInfo = info as IFieldInfo;
            if(fieldInfo != null)
                return GetFieldIconIndex(fieldInfo);
            IPropertyInfo propertyInfo = info as IPropertyInfo;
            if(propertyInfo != null)
                return GetPropertyIconIndex(propertyInfo);
            IEventInfo eventInfo = info as IEventInfo;
            if(eventInfo != null)
                return GetEventIconIndex(eventInfo);
            IAssemblyInfo assemblyInfo = info as IAssemblyInfo;
            if(assemblyInfo != null)
                return GetAssemblyIconIndex(assemblyInfo);
            return -1;
        }

        public static int GetTypeIconIndex(AssemblyItem assemblyItem, TypeDescriptor type) {
            // A result of -1 means no flags are stored for the token and gives no icon. The kind
            // tests then follow the same order as the ITypeInfo overload, with visibility taken
            // from the type flags.
            int metaDataFlags = assemblyItem.GetMetaDataFlags(type.Token);
            if(metaDataFlags == -1)
                return -1;
            IMetaDataScope scope = assemblyItem.Scope;
            Visibility visibility = MetaDataAttrFlagsHelper.TypeVisibility(metaDataFlags);
            if(MetaDataAttrFlagsHelper.IsDelegate(type.Token, metaDataFlags, scope))
                return GetImageIndex(Images.Delegate, visibility);
            if(MetaDataAttrFlagsHelper.IsEnum(type.Token, metaDataFlags, scope))
                return GetImageIndex(Images.Enumeration, visibility);
            if(MetaDataAttrFlagsHelper.IsInterfaceType(metaDataFlags))
                return GetImageIndex(Images.Interface, visibility);
            if(MetaDataAttrFlagsHelper.IsValueType(type.Token, metaDataFlags, scope))
                return GetImageIndex(Images.Struct, visibility);
            if(MetaDataAttrFlagsHelper.IsClassType(metaDataFlags))
                return GetImageIndex(MetaDataAttrFlagsHelper.IsStaticType(metaDataFlags) ? Images.StaticClass : Images.Class, visibility);
            return -1;
        }
        public static int GetMethodIconIndex(AssemblyItem assemblyItem, MethodDescriptor method) {
            int metaDataFlags = assemblyItem.GetMetaDataFlags(method.Token);
            if(metaDataFlags == -1)
                return -1;
            IMetaDataScope scope = assemblyItem.Scope;
            Visibility visibility = MetaDataAttrFlagsHelper.MethodVisibility(metaDataFlags);
            // Constructors are recognised from the flags alone, and each kind then picks its
            // static or instance image.
            if(MetaDataAttrFlagsHelper.IsConstructorMethod(metaDataFlags))
                return GetImageIndex(MetaDataAttrFlagsHelper.IsStaticMethod(metaDataFlags) ? Images.StaticConstructor : Images.Constructor, visibility);
            return GetImageIndex(MetaDataAttrFlagsHelper.IsStaticMethod(metaDataFlags) ? Images.StaticMethod : Images.Method, visibility);
        }
        public static int GetFieldIconIndex(AssemblyItem assemblyItem, FieldDescriptor field) {
            int metaDataFlags = assemblyItem.GetMetaDataFlags(field.Token);
            if(metaDataFlags == -1)
                return -1;
            IMetaDataScope scope = assemblyItem.Scope;
            Visibility visibility = MetaDataAttrFlagsHelper.FieldVisibility(metaDataFlags);
            // The as-cast leaves parentType null when the parent is not a type descriptor, and the
            // enum test is then skipped.
            TypeDescriptor parentType = assemblyItem.GetParentDescriptor(field) as TypeDescriptor;
            // This reads the flags of the parent type and passes them to IsEnum together with the
            // parent's token.
            int typeTokenFlags = parentType != null ? assemblyItem.GetMetaDataFlags(parentType.Token) : -1;
            // All four conditions must hold. A field whose parent flags are unavailable therefore
            // falls through to the const and static tests.
            if(parentType != null && typeTokenFlags != -1 && MetaDataAttrFlagsHelper.IsEnum(parentType.Token, typeTokenFlags, scope) && visibility == Visibility.Public)
                return 83;
            // Constness is read through the scope from the field token, not from the flags already
            // loaded.
            if(MetaDataAttrFlagsHelper.IsConstField(field.Token, scope))
                return GetImageIndex(Images.Constant, visibility);
            return GetImageIndex(MetaDataAttrFlagsHelper.IsStaticField(metaDataFlags) ? Images.StaticField : Images.Field, visibility);
        }
        public static int GetPropertyIconIndex(AssemblyItem assemblyItem, PropertyDescriptor property) {
            int metaDataFlags = assemblyItem.GetMetaDataFlags(property.Token);
            if(metaDataFlags == -1)
                return -1;
            // Property visibility and staticness are decoded with the method-flag helpers from the
            // property's own flags. The event overload below does the same.
            Visibility visibility = MetaDataAttrFlagsHelper.MethodVisibility(metaDataFlags);
            return GetImageIndex(MetaDataAttrFlagsHelper.IsStaticMethod(metaDataFlags) ? Images.StaticProperty : Images.Property, visibility);
        }
        public static int GetEventIconIndex(AssemblyItem assemblyItem, EventDescriptor @event) {
            int metaDataFlags = assemblyItem.GetMetaDataFlags(@event.Token);
            if(metaDataFlags == -1)
                return -1;
            Visibility visibility = MetaDataAttrFlagsHelper.MethodVisibility(metaDataFlags);
            return GetImageIndex(MetaDataAttrFlagsHelper.IsStaticMethod(metaDataFlags) ? Images.StaticEvent : Images.Event, visibility);
        }
        public static int GetNamespaceIconIndex(NamespaceDescriptor @namespace) {
            // Every namespace shares one fixed index, and the descriptor is not inspected.
            return 80;
        }

        /// <summary>
        /// Dispatches on the descriptor's runtime type in the order type, method, field, property,
        /// event, namespace. Anything else, including null, returns -1.
        /// </summary>
        public static int GetIconIndex(AssemblyItem assemblyItem, IDescriptor descriptor) {
            TypeDescriptor type = descriptor as TypeDescriptor;
            if(type != null)
                return GetTypeIconIndex(assemblyItem, type);
            MethodDescriptor method = descriptor as MethodDescriptor;
            if(method != null)
                return GetMethodIconIndex(assemblyItem, method);
            FieldDescriptor field = descriptor as FieldDescriptor;
            if(field != null)
                return GetFieldIconIndex(assemblyItem, field);
            PropertyDescriptor property = descriptor as PropertyDescriptor;
            if(property != null)
                return GetPropertyIconIndex(assemblyItem, property);
            EventDescriptor eventDescr = descriptor as EventDescriptor;
            if(eventDescr != null)
                return GetEventIconIndex(assemblyItem, eventDescr);
            NamespaceDescriptor namespaceDescr = descriptor as NamespaceDescriptor;
            if(namespaceDescr != null)
                return GetNamespaceIconIndex(namespaceDescr);
            return -1;
        }
    }
}
