/*
 * Converts assembly metadata descriptions (type, member, parameter and attribute infos) into the
 * structural parser's tree of language elements. The public entry points work against a collector
 * of elements already built: BuildType creates an element for a type, hangs it under elements for
 * its enclosing types and places the outermost one in its namespace. BuildNamespace,
 * BuildNamespaceChildren and BuildTypeChildren fill in namespaces, nested types and members on
 * demand. Private builders pick an element kind for each type or member, then shared setters copy
 * visibility, modifiers, attributes, generic parameters, base types and type references onto it.
 * The class holds no state; everything flows through arguments and the collector.
 */
using System;
using System.Collections;
using DevExpress.ZenmeRix.MetaData;
using EnvDTE;
namespace DevExpress.CodeRush.StructuralParser
{
    public class MetaDataConverter
    {
        // Types
        private static string GetName(ITypeInfo typeInfo)
        {
            // A null type gives an empty name, so callers such as NewClass need no null check of
            // their own.
            if (typeInfo == null)
                return string.Empty;
            return SourceModelUtils.RemoveSignaturePart(typeInfo.Name);
        }

        // Members
        private static string GetName(IMemberInfo memberInfo)
        {
            if (memberInfo == null)
                return string.Empty;
            return SourceModelUtils.RemoveSignaturePart(memberInfo.Name);
        }

        /// <summary>
        /// Appends the type and then, recursively, each element type, so the list runs from the
        /// outermost array type to the innermost element; for int[][] it holds int[][], int[], int.
        /// </summary>
        private static void GetTypeInfoList(ArrayList types, ITypeInfo typeInfo)
        {
            types.Add(typeInfo);
            if (!typeInfo.HasElementType || typeInfo.ElementType == null)
                return;
            GetTypeInfoList(types, typeInfo.ElementType);
        }

        /// <summary>
        /// Rebuilds an array type reference from the list made by GetTypeInfoList: the last entry
        /// is the innermost element type, and each other entry adds one array wrapper of rank 1
        /// around it.
        /// </summary>
        private static TypeReferenceExpression NewTypeReference(ArrayList types)
        {
            if (types == null || types.Count == 0)
                return null;
            // A single entry has no array layer, so it is named directly: generic parameters keep
            // their bare name and other types go through GetSimpleTypeName.
            if (types.Count == 1)
            {
                ITypeInfo info1 = (ITypeInfo)types[0];
                if (info1.IsGenericParameter)
                    return new TypeReferenceExpression(info1.Name);
                return new TypeReferenceExpression(GetSimpleTypeName(info1.FullName));
            }
            TypeReferenceExpression typeReferenceExpression = null;
            ITypeInfo info2 = (ITypeInfo)types[types.Count - 1];
            if (info2.IsGenericParameter)
                typeReferenceExpression = new TypeReferenceExpression(info2.Name);
            else
                typeReferenceExpression = new TypeReferenceExpression(GetSimpleTypeName(info2.FullName));
            // Wraps Count - 1 times; for [int[][], int[], int] the start is int, then int[], then
            // int[][], and each wrapper also holds the previous reference as a detail node.
            for (int index = 0; index < types.Count - 1; ++index)
            {
                TypeReferenceExpression reference = new TypeReferenceExpression(typeReferenceExpression, 1);
                reference.AddDetailNode(typeReferenceExpression);
                typeReferenceExpression = reference;
            }
            return typeReferenceExpression;
        }

        private static TypeReferenceExpressionCollection NewTypeReferences(ITypeInfo[] types)
        {
            if (types == null)
                return null;
            TypeReferenceExpressionCollection references = new TypeReferenceExpressionCollection();
            int length = types.Length;
            for (int index = 0; index < length; ++index)
            {
                TypeReferenceExpression reference = NewTypeReference(types[index]);
                if (reference != null)
                    references.Add(reference);
            }
            return references;
        }

        /// <summary>
        /// Plain types become a reference by name, generic or nested types get a qualifier chain
        /// and type arguments, and arrays go through the element type list; null, and arrays
        /// without an element type, yield null.
        /// </summary>
        private static TypeReferenceExpression NewTypeReference(ITypeInfo typeInfo)
        {
            if (typeInfo == null)
                return null;
            if (!typeInfo.IsArray)
            {
                if (!typeInfo.IsGeneric && !typeInfo.IsNested)
                {
                    if (typeInfo.IsGenericParameter)
                        return new TypeReferenceExpression(typeInfo.Name);
                    return new TypeReferenceExpression(GetSimpleTypeName(typeInfo.FullName));
                }
                // Recursing through ParentType gives the reference its enclosing types as a
                // qualifier chain; a top-level generic type has no parent and gets a bare
                // reference.
                TypeReferenceExpression parent = NewTypeReference(typeInfo.ParentType);
                TypeReferenceExpression reference;
                if (parent != null)
                    reference = new TypeReferenceExpression(GetName(typeInfo), SourceRange.Empty, parent);
                else
                    reference = new TypeReferenceExpression(GetName(typeInfo));
                if (typeInfo.IsGeneric)
                {
                    // Generic arguments are converted recursively; arguments that give no
                    // reference are skipped, and an empty result leaves TypeArguments unset.
                    TypeReferenceExpressionCollection expressionCollection = NewTypeReferences(typeInfo.GenericArguments);
                    if (expressionCollection != null && expressionCollection.Count > 0)
                        reference.TypeArguments = expressionCollection;
                }
                return reference;
            }
            if (typeInfo.HasElementType)
            {
                ArrayList types = new ArrayList();
                GetTypeInfoList(types, typeInfo);
                return NewTypeReference(types);
            }
            return null;
        }

        /// <summary>
        /// Only names the language service reports as built in are shortened; without a language
        /// service, or for any other name, the full name comes back unchanged, and null or empty
        /// gives empty.
        /// </summary>
        private static string GetSimpleTypeName(string typeName)
        {
            if (typeName == null || typeName == string.Empty)
                return string.Empty;
            if (!ParserServices.HasLanguageService)
                return typeName;
            ILanguageService languageService = ParserServices.LanguageService;
            if (!languageService.IsBuiltInType(typeName))
                return typeName;
            return languageService.GetSimpleTypeName(typeName);
        }

        /// <summary>
        /// The same reference object serves both as the member's type reference and as a detail
        /// node of the member.
        /// </summary>
        private static void SetTypeReference(Member member, ITypeInfo typeInfo)
        {
            TypeReferenceExpression reference = NewTypeReference(typeInfo);
            member.MemberTypeReference = reference;
            member.AddDetailNode(reference);
        }

        private static void SetParameters(MemberWithParameters member, LanguageElementCollection parameters)
        {
            if (member == null || parameters == null)
                return;
            member.SetParameters(parameters);
        }

        /// <summary>
        /// Parameters whose conversion fails come back null from NewParameter and are left out, so
        /// the result can be shorter than the metadata list.
        /// </summary>
        private static LanguageElementCollection GetParameters(IParameterInfo[] parameters)
        {
            LanguageElementCollection elements = new LanguageElementCollection();
            for (int index = 0; index < parameters.Length; ++index)
            {
                LanguageElement element = NewParameter(parameters[index]);
                if (element != null)
                    elements.Add(element);
            }
            return elements;
        }


        /// <summary>
        /// Checks run in a fixed order and the first match wins: an in flag beats out, out beats
        /// by-ref, and by-ref beats params; a parameter with none of these counts as IN.
        /// </summary>
        private static ArgumentDirection GetParamDirection(IParameterInfo param)
        {
            if (param.IsIn)
                return ArgumentDirection.IN;
            if (param.IsOut)
                return ArgumentDirection.OUT;
            if (MetaDataUtils.IsByRefType(param.Type))
                return ArgumentDirection.INOUT;
            if (param.IsParamArray)
                return ArgumentDirection.PARAMARRAY;
            return ArgumentDirection.IN;
        }

        private static LanguageElement NewMethod(IMethodInfo method)
        {
            // The detail type starts as Void and becomes the return type's name, with any by-ref
            // suffix removed, when a return type is present.
            string detailType = "Void";
            if (method.ReturnType != null)
                detailType = MetaDataUtils.GetUnderlyingTypeName(method.ReturnType);
            string memberName = GetName(method);
            // Constructors take the declaring type's name instead of the metadata name, which in
            // the CLR is .ctor.
            if (method.IsConstructor && method.ParentType != null)
                memberName = GetName(method.ParentType);
            Method element = new Method(detailType, memberName);
            // Method kind ends as Constructor for constructors, Function when a return type info
            // exists, and Void otherwise.
            element.MethodType = DevExpress.CodeRush.StructuralParser.MethodTypeEnum.Void;
            if (method.IsConstructor)
                element.MethodType = DevExpress.CodeRush.StructuralParser.MethodTypeEnum.Constructor;
            else if (method.ReturnType != null)
                element.MethodType = DevExpress.CodeRush.StructuralParser.MethodTypeEnum.Function;
            // The declaring type is passed so that generic arguments whose names match the type's
            // own generic arguments are left off the method's generic modifier.
            SetGenericModifier(element, method, method.ParentType);
            SetTypeReference(element, method.ReturnType);
            SetAccessModifiers(element, method);
            SetAttributes(element, method);
            SetParameters(element, GetParameters(method.Parameters));
            return element;
        }

        /// <summary>
        /// Keeps only Param elements and drops the one named value, the implicit setter argument,
        /// so an indexer setter with (i, value) leaves (i).
        /// </summary>
        private static LanguageElementCollection ExcludeValueParameter(LanguageElementCollection parameters)
        {
            LanguageElementCollection elements = new LanguageElementCollection();
            for (int index = 0; index < parameters.Count; ++index)
            {
                Param param = parameters[index] as Param;
                if (param != null && !(param.Name == "value"))
                    elements.Add(param);
            }
            return elements;
        }

        /// <summary>
        /// Builds a property with Get and Set child nodes, each holding a full Method for its
        /// accessor; visibility, modifiers and attributes come from the getter only.
        /// </summary>
        private static LanguageElement NewProperty(IPropertyInfo property)
        {
            string detailType = "Void";
            if (property.Type != null)
                detailType = MetaDataUtils.GetUnderlyingTypeName(property.Type);
            Property property1 = new Property(detailType, property.Name);
            SetTypeReference(property1, property.Type);
            Method method1 = null;
            if (property.CanRead && property.GetMethod != null)
            {
                SetAccessModifiers(property1, property.GetMethod);
                SetAttributes(property1, property.GetMethod);
                Method method2 = (Method)NewMethod(property.GetMethod);
                Get get = new Get();
                get.AddNode(method2);
                property1.AddNode(get);
                // Remembers an accessor that has parameters, which marks the property as indexed.
                if (method2.ParameterCount > 0)
                    method1 = method2;
            }
            if (property.CanWrite && property.SetMethod != null)
            {
                Method method2 = (Method)NewMethod(property.SetMethod);
                Set set = new Set();
                set.AddNode(method2);
                property1.AddNode(set);
                // The setter is checked after the getter, so when both have parameters the
                // setter's list is the one used.
                if (method2.ParameterCount > 0)
                    method1 = method2;
            }
            // Only indexed properties get a parameter list: for an int indexer the getter has (i),
            // the setter (i, value), and the property ends up with (i).
            if (method1 != null)
            {
                LanguageElementCollection parameters = ExcludeValueParameter(method1.Parameters);
                SetParameters(property1, parameters);
            }
            return property1;
        }

        /// <summary>
        /// Fields become Variables with the field's visibility and static flag; no attributes are
        /// copied.
        /// </summary>
        private static BaseVariable NewField(IFieldInfo field)
        {
            string detailType = "Void";
            if (field.Type != null)
                detailType = MetaDataUtils.GetUnderlyingTypeName(field.Type);
            Variable variable = new Variable(detailType, field.Name);
            SetTypeReference(variable, field.Type);
            SetAccessModifiers(variable, field);
            return variable;
        }

        /// <summary>
        /// Private fields and value__, the CLR's hidden storage field of an enum, give null and are
        /// dropped by BuildMembers; other fields become enum elements carrying only their name.
        /// </summary>
        private static EnumElement NewEnumElement(IFieldInfo field)
        {
            string detailType = "Void";
            if (field.Visibility == DevExpress.ZenmeRix.MetaData.Visibility.Private)
                return null;
            if (field.Name == "value__")
                return null;
            if (field.Type != null)
                detailType = MetaDataUtils.GetUnderlyingTypeName(field.Type);
            return new EnumElement(field.Name);
        }

        private static Param NewParameter(IParameterInfo param)
        {
            string detailType = "Void";
            // Any exception while reading the parameter is swallowed and null is returned, which
            // GetParameters treats as a parameter to skip.
            try
            {
                if (param.Type != null)
                    detailType = MetaDataUtils.GetUnderlyingTypeName(param.Type);
                Param param1 = new Param(detailType, param.Name);
                SetTypeReference(param1, param.Type);
                param1.Direction = GetParamDirection(param);
                param1.IsOptional = param.IsOptional;
                // Parameters get Local visibility rather than one taken from metadata.
                param1.SetVisibility(MemberVisibility.Local);
                SetAttributes(param1, param);
                return param1;
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// The event's own modifiers are set first and then overwritten by the add accessor's
        /// modifiers when that accessor exists; attributes come from the add accessor only.
        /// </summary>
        private static Event NewEvent(IEventInfo aEvent)
        {
            Event element = new Event(aEvent.Name);
            element.MemberType = MetaDataUtils.GetUnderlyingTypeName(aEvent.Type);
            SetTypeReference(element, aEvent.Type);
            SetAccessModifiers(element, aEvent);
            if (aEvent.AddMethod != null)
            {
                SetAccessModifiers(element, aEvent.AddMethod);
                SetAttributes(element, aEvent.AddMethod);
                Method method = (Method)NewMethod(aEvent.AddMethod);
                EventAdd eventAdd = new EventAdd();
                eventAdd.AddNode(method);
                element.AddNode(eventAdd);
            }
            // The remove accessor only adds an EventRemove node holding its Method and leaves the
            // event's modifiers alone.
            if (aEvent.RemoveMethod != null)
            {
                Method method = (Method)NewMethod(aEvent.RemoveMethod);
                EventRemove eventRemove = new EventRemove();
                eventRemove.AddNode(method);
                element.AddNode(eventRemove);
            }
            return element;
        }

        // Generic
        private static MemberVisibility GetMemberVisibility(DevExpress.ZenmeRix.MetaData.Visibility visibility)
        {
            // Any visibility outside the five mapped values stays Illegal.
            MemberVisibility visibility1 = MemberVisibility.Illegal;
            if (visibility == DevExpress.ZenmeRix.MetaData.Visibility.Private)
                visibility1 = MemberVisibility.Private;
            else if (visibility == DevExpress.ZenmeRix.MetaData.Visibility.Public)
                visibility1 = MemberVisibility.Public;
            else if (visibility == DevExpress.ZenmeRix.MetaData.Visibility.Protected)
                visibility1 = MemberVisibility.Protected;
            else if (visibility == DevExpress.ZenmeRix.MetaData.Visibility.Internal)
                visibility1 = MemberVisibility.Internal;
            else if (visibility == DevExpress.ZenmeRix.MetaData.Visibility.ProtectedInternal)
                visibility1 = MemberVisibility.ProtectedInternal;
            return visibility1;
        }

        /// <summary>
        /// Each SetAccessModifiers overload starts from a fresh AccessSpecifiers so no earlier
        /// flags linger, then copies only the flags its metadata kind offers.
        /// </summary>
        private static void SetAccessModifiers(AccessSpecifiedElement element, ITypeInfo type)
        {
            element.SetAccessSpecifiers(new AccessSpecifiers());
            element.SetVisibility(GetMemberVisibility(type.Visibility));
            element.IsAbstract = type.IsAbstract;
            element.IsSealed = type.IsSealed;
        }

        private static void SetAccessModifiers(AccessSpecifiedElement element, IMethodInfo method)
        {
            element.SetAccessSpecifiers(new AccessSpecifiers());
            element.SetVisibility(GetMemberVisibility(method.Visibility));
            element.IsAbstract = method.IsAbstract;
            element.IsVirtual = method.IsVirtual;
            element.IsStatic = method.IsStatic;
            element.IsNew = method.IsHideBySig;
            element.IsSealed = method.IsFinal;
        }

        private static void SetAccessModifiers(AccessSpecifiedElement element, IFieldInfo field)
        {
            element.SetAccessSpecifiers(new AccessSpecifiers());
            element.SetVisibility(GetMemberVisibility(field.Visibility));
            element.IsStatic = field.IsStatic;
        }

        private static void SetAccessModifiers(AccessSpecifiedElement element, IEventInfo aEvent)
        {
            element.SetAccessSpecifiers(new AccessSpecifiers());
            // This overload always sets Public; NewEvent then replaces it with the add accessor's
            // visibility when there is one.
            element.SetVisibility(GetMemberVisibility(DevExpress.ZenmeRix.MetaData.Visibility.Public));
            element.IsStatic = aEvent.IsStatic;
        }

        /// <summary>
        /// Copies only attribute names into new Attribute elements without their arguments; null
        /// entries are skipped, and if nothing remains the element's attributes are left untouched.
        /// </summary>
        private static void SetAttributes(CodeElement element, IAttributeSupporter meta)
        {
            ICustomAttributeInfo[] attributes = meta.GetCustomAttributes(false);
            if (attributes == null || attributes.Length == 0)
                return;
            LanguageElementCollection attrs = new LanguageElementCollection();
            int length = attributes.Length;
            for (int index = 0; index < length; ++index)
            {
                ICustomAttributeInfo attributeInfo = attributes[index];
                if (attributeInfo != null)
                {
                    Attribute attribute = new Attribute();
                    attribute.Name = attributeInfo.Name;
                    attrs.Add(attribute);
                }
            }
            if (attrs == null || attrs.Count <= 0)
                return;
            element.SetAttributes(attrs);
        }

        /// <summary>
        /// Removes the first type info with the given name, so each excluded name suppresses at
        /// most one generic argument.
        /// </summary>
        private static bool HasInExcludedParams(ArrayList excludedParams, string paramName)
        {
            if (excludedParams == null || paramName == null || paramName.Length == 0)
                return false;
            for (int index = 0; index < excludedParams.Count; ++index)
            {
                ITypeInfo info = excludedParams[index] as ITypeInfo;
                if (info != null && info.Name == paramName)
                {
                    excludedParams.RemoveAt(index);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Generic parameters become a bare TypeParameter, while a concrete type in the argument
        /// list also gets a type reference as a detail node; a name consumed from the exclusion
        /// list gives null.
        /// </summary>
        private static TypeParameter GetTypeParameterFromTypeInfo(ITypeInfo info, ArrayList excludedParams)
        {
            if (info == null || HasInExcludedParams(excludedParams, info.Name))
                return null;
            TypeParameter typeParameter = new TypeParameter(GetName(info));
            if (info.IsGenericParameter)
                return typeParameter;
            typeParameter.AddDetailNode(NewTypeReference(info));
            return typeParameter;
        }

        /// <summary>
        /// Returns a fresh list copy of the parent's generic arguments, because HasInExcludedParams
        /// removes entries from it as matches are found.
        /// </summary>
        private static ArrayList GetParamsToExclude(ITypeInfo info)
        {
            ArrayList arrayList = new ArrayList();
            if (info == null || info.GenericArguments == null || info.GenericArguments.Length == 0)
                return arrayList;
            int length = info.GenericArguments.Length;
            for (int index = 0; index < length; ++index)
                arrayList.Add(info.GenericArguments[index]);
            return arrayList;
        }

        /// <summary>
        /// Leaves out generic arguments that repeat the parent's: in CLR metadata a nested type of
        /// Outer&lt;T&gt; lists T again, so Outer&lt;T&gt;.Inner&lt;U&gt; reports T and U and only
        /// U is kept.
        /// </summary>
        private static TypeParameterCollection GetTypeParameters(IGenericsSupporter generic, ITypeInfo parent)
        {
            if (generic == null || !generic.IsGeneric)
                return null;
            ArrayList arrayList = GetParamsToExclude(parent);
            ITypeInfo[] genericArguments = generic.GenericArguments;
            TypeParameterCollection parameterCollection = new TypeParameterCollection();
            for (int index = 0; index < genericArguments.Length; ++index)
            {
                TypeParameter typeParameterFromTypeInfo = GetTypeParameterFromTypeInfo(genericArguments[index], arrayList);
                if (typeParameterFromTypeInfo != null)
                    parameterCollection.Add(typeParameterFromTypeInfo);
            }
            return parameterCollection;
        }

        /// <summary>
        /// No generic modifier is set when the element is null, the metadata is not generic, or
        /// every argument was excluded.
        /// </summary>
        private static void SetGenericModifier(AccessSpecifiedElement element, IGenericsSupporter generic, ITypeInfo parent)
        {
            if (element == null || !generic.IsGeneric)
                return;
            TypeParameterCollection typeParameters = GetTypeParameters(generic, parent);
            if (typeParameters == null || typeParameters.Count == 0)
                return;
            GenericModifier genericModifier = new GenericModifier(typeParameters);
            element.SetGenericModifier(genericModifier);
        }

        /// <summary>
        /// Base type and interfaces become ancestor type references on any type declaration; Class
        /// elements also record them as full-name strings in AncestorName and Implements.
        /// </summary>
        private static void SetBaseTypes(TypeDeclaration element, ITypeInfo type)
        {
            if (element == null || type == null)
                return;
            Class element1 = element as Class;
            if (type.BaseType != null)
            {
                if (element1 != null)
                    element1.AncestorName = type.BaseType.FullName;
                element.PrimaryAncestorType = NewTypeReference(type.BaseType);
            }
            ITypeInfo[] interfaces = type.Interfaces;
            if (interfaces == null || interfaces.Length == 0)
                return;
            int length = interfaces.Length;
            for (int index = 0; index < length; ++index)
            {
                ITypeInfo typeInfo = interfaces[index];
                if (element1 != null)
                    element1.Implements.Add(typeInfo.FullName);
                element.AddSecondaryAncestorType(NewTypeReference(typeInfo));
            }
        }
        private static LanguageElement NewClass(ITypeInfo type)
        {
            Class element = new Class(GetName(type));
            SetGenericModifier(element, type, type.ParentType);
            SetBaseTypes(element, type);
            SetAccessModifiers(element, type);
            SetAttributes(element, type);
            return element;
        }

        private static LanguageElement NewModule(ITypeInfo type)
        {
            Module element = new Module(GetName(type));
            SetAccessModifiers(element, type);
            SetAttributes(element, type);
            return element;
        }

        private static LanguageElement NewStruct(ITypeInfo type)
        {
            Struct element = new Struct(GetName(type));
            SetGenericModifier(element, type, type.ParentType);
            SetBaseTypes(element, type);
            SetAccessModifiers(element, type);
            SetAttributes(element, type);
            return element;
        }

        private static LanguageElement NewInterface(ITypeInfo type)
        {
            Interface element = new Interface(GetName(type));
            SetGenericModifier(element, type, type.ParentType);
            SetBaseTypes(element, type);
            SetAccessModifiers(element, type);
            SetAttributes(element, type);
            return element;
        }

        private static LanguageElement NewEnumeration(ITypeInfo type)
        {
            Enumeration element = new Enumeration(GetName(type));
            SetAccessModifiers(element, type);
            SetAttributes(element, type);
            return element;
        }

        private static LanguageElement NewDelegate(ITypeInfo type)
        {
            DelegateDefinition element = new DelegateDefinition(GetName(type));
            SetGenericModifier(element, type, type.ParentType);
            SetAccessModifiers(element, type);
            SetAttributes(element, type);
            return element;
        }

        /// <summary>
        /// Order of checks matters: in metadata enums are also value types and delegates are
        /// classes, so those tests must come before IsValueType and the final class default.
        /// </summary>
        private static LanguageElement BuildType(ITypeInfo type)
        {
            if (type.IsDelegate)
                return NewDelegate(type);
            if (type.IsEnum)
                return NewEnumeration(type);
            if (type.IsInterface)
                return NewInterface(type);
            if (type.IsVBModule)
                return NewModule(type);
            if (type.IsValueType)
                return NewStruct(type);
            return NewClass(type);
        }

        /// <summary>
        /// Dispatches by member kind; fields of an enum become enum elements, and a member of any
        /// other kind yields null.
        /// </summary>
        private static LanguageElement BuildMember(IMemberInfo member)
        {
            if (member == null)
                return null;
            if (member is IFieldInfo)
            {
                IFieldInfo field = (IFieldInfo)member;
                ITypeInfo parentType = field.ParentType;
                if (parentType.IsEnum)
                    return NewEnumElement(field);
                return NewField(field);
            }
            if (member is IMethodInfo)
                return NewMethod((IMethodInfo)member);
            if (member is IPropertyInfo)
                return NewProperty((IPropertyInfo)member);
            if (!(member is IEventInfo))
                return null;
            return NewEvent((IEventInfo)member);
        }

        // Build
        private static string GetSimpleName(string name)
        {
            // Keeps the text after the last dot, so System.Collections gives Collections; a name
            // without a dot is returned whole.
            if (name == null || name.Length == 0)
                return string.Empty;
            int num = name.LastIndexOf(MetaDataUtils.NameSeparator);
            if (num < 0)
                return name;
            return name.Substring(num + 1);
        }

        /// <summary>
        /// Each namespace becomes a Namespace named by its last segment only; names that come out
        /// empty are skipped.
        /// </summary>
        private static LanguageElementCollection BuildNameSpaces(string[] namespaces)
        {
            LanguageElementCollection elements = new LanguageElementCollection();
            if (namespaces == null || namespaces.Length == 0)
                return elements;
            int length = namespaces.Length;
            for (int index = 0; index < length; ++index)
            {
                string name = GetSimpleName(namespaces[index]);
                if (name != null && name.Length != 0)
                    elements.Add(new Namespace(name));
            }
            return elements;
        }

        /// <summary>
        /// Builds detached elements only; nothing here places them in a collector or namespace.
        /// </summary>
        private static LanguageElementCollection BuildTypes(ITypeInfo[] types)
        {
            LanguageElementCollection elements = new LanguageElementCollection();
            if (types == null || types.Length == 0)
                return elements;
            int length = types.Length;
            for (int index = 0; index < length; ++index)
            {
                LanguageElement element = BuildType(types[index]);
                if (element != null)
                    elements.Add(element);
            }
            return elements;
        }

        private static LanguageElementCollection BuildMembers(IMemberInfo[] members)
        {
            LanguageElementCollection elements = new LanguageElementCollection();
            if (members == null || members.Length == 0)
                return elements;
            int length = members.Length;
            for (int index = 0; index < length; ++index)
            {
                LanguageElement element = BuildMember(members[index]);
                if (element != null)
                    elements.Add(element);
            }
            return elements;
        }

        /// <summary>
        /// Reuses an element already in the collector under the type's full name, with nested
        /// separators turned into dots, and builds a new one only when none is found.
        /// </summary>
        private static LanguageElement RequestType(LanguageElementCollection collector, ITypeInfo type)
        {
            string fullTypeName = MetaDataUtils.GetFullTypeName(type);
            LanguageElement elementByFullName = SourceModelUtils.FindElementByFullName(collector, fullTypeName);
            if (elementByFullName != null)
                return elementByFullName;
            return BuildType(type);
        }

        /// <summary>
        /// Walks ParentType outward and puts each element under the element for its enclosing type;
        /// nameSpace ends as the namespace of the outermost parent visited. An element that already
        /// has a parent is returned as it is.
        /// </summary>
        private static LanguageElement BuildParentTypesChain(LanguageElementCollection collector, ITypeInfo element, LanguageElement languageElement, out string nameSpace)
        {
            nameSpace = null;
            if (languageElement == null || collector == null)
                return null;
            if (languageElement.Parent != null)
                return languageElement;
            ITypeInfo info = element.ParentType;
            LanguageElement child = languageElement;
            while (info != null)
            {
                nameSpace = info.Namespace;
                LanguageElement elementFroTypeInfo = RequestType(collector, info);
                if (elementFroTypeInfo == null)
                    break;
                // When RequestType returns an element already in the tree, the walk still climbs,
                // but the returned root then has a parent, so BuildType does not place it again.
                elementFroTypeInfo.AddNode(child);
                child = elementFroTypeInfo;
                info = info.ParentType;
            }
            return child;
        }

        /// <summary>
        /// Each node is handed to SourceModelUtils.AddNodeIfNeeded, which decides whether it is
        /// actually added.
        /// </summary>
        private static void AddNodesIfNeeded(LanguageElement parent, LanguageElementCollection nodes)
        {
            if (parent == null || nodes == null)
                return;
            int num = nodes.Count;
            for (int index = 0; index < num; ++index)
                SourceModelUtils.AddNodeIfNeeded(parent, nodes[index]);
        }

        /// <summary>
        /// Makes sure the namespace and each child namespace exist in the collector, then builds
        /// and places every given type; the namespace returned is the one for fullName.
        /// </summary>
        public static Namespace BuildNamespace(LanguageElementCollection collector, string fullName, ITypeInfo[] types, string[] childNamespaces)
        {
            if (collector == null || fullName == null)
                return null;
            Namespace nameSpace = SourceModelUtils.RequestNamespace(collector, fullName);
            if (childNamespaces != null)
            {
                int length = childNamespaces.Length;
                for (int index = 0; index < length; ++index)
                    SourceModelUtils.RequestNamespace(collector, childNamespaces[index]);
            }
            if (types != null)
                BuildTypes(collector, types);
            return nameSpace;
        }

        public static void BuildNamespaceChildren(LanguageElement element, ITypeInfo[] types, string[] childNamespaces)
        {
            // && binds tighter than ||, so this returns when element is null or when both arrays
            // are null.
            if (element == null || types == null && childNamespaces == null)
                return;
            // Child namespaces are added with AddNodes, with no check for ones already present,
            // while types go through AddNodesIfNeeded.
            LanguageElementCollection nodes1 = BuildNameSpaces(childNamespaces);
            if (nodes1 != null)
                element.AddNodes(nodes1);
            LanguageElementCollection nodes2 = BuildTypes(types);
            if (nodes2 == null)
                return;
            AddNodesIfNeeded(element, nodes2);
        }

        public static void BuildTypeChildren(LanguageElement element, IMemberInfo[] members, ITypeInfo[] nestedTypes)
        {
            // Nested types are built even when there are no members.
            if (element == null)
                return;
            LanguageElementCollection nodes1 = BuildMembers(members);
            if (nodes1 != null)
                AddNodesIfNeeded(element, nodes1);
            LanguageElementCollection nodes2 = BuildTypes(nestedTypes);
            if (nodes2 == null)
                return;
            AddNodesIfNeeded(element, nodes2);
        }

        /// <summary>
        /// Builds the element for a type, links it under elements for its enclosing types and
        /// places the outermost one in the collector under its namespace; the type's own element is
        /// returned, not the root of the chain.
        /// </summary>
        public static LanguageElement BuildType(LanguageElementCollection collector, ITypeInfo type)
        {
            if (collector == null || type == null)
                return null;
            LanguageElement languageElement = BuildType(type);
            string nameSpace;
            LanguageElement parent = languageElement;
            if (type.IsNested)
            {
                parent = BuildParentTypesChain(collector, type, languageElement, out nameSpace);
                // A nested type's own non-empty namespace takes precedence over the one found on
                // its outermost parent.
                if (type.Namespace != null && type.Namespace.Length > 0)
                    nameSpace = type.Namespace;
            }
            else
                nameSpace = type.Namespace;
            // Placing happens only for a root with no parent yet, so an element already in the
            // tree is not added a second time.
            if (nameSpace != null && parent.Parent == null)
                SourceModelUtils.PlaceElementToCollector(collector, nameSpace, parent);
            return languageElement;
        }

        /// <summary>
        /// Types that give no element are skipped, so the result may be shorter than the input;
        /// null arguments give an empty array.
        /// </summary>
        public static LanguageElement[] BuildTypes(LanguageElementCollection collector, ITypeInfo[] types)
        {
            if (collector == null || types == null)
                return new LanguageElement[0];
            ArrayList arrayList = new ArrayList();
            int length = types.Length;
            for (int index = 0; index < length; ++index)
            {
                LanguageElement languageElement = BuildType(collector, types[index]);
                if (languageElement != null)
                    arrayList.Add(languageElement);
            }
            return (LanguageElement[])arrayList.ToArray(typeof(LanguageElement));
        }
    }
}
