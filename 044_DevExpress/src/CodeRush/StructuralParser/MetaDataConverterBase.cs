/*
 * Turns metadata descriptions of types and members into a lightweight source-model tree of
 * namespace, type and member elements. Subclasses supply every concrete element through the
 * abstract Create* factories; this base decides which factory to call and then fills in names,
 * type references, modifiers, attributes, type parameters and parameters through modifier
 * interfaces. Type references are built recursively, with nested and generic types split into a
 * parent reference and their own slice of generic arguments. The public Build* entry points place
 * built types into a collector under their namespace, first linking a nested type to its chain of
 * declaring types. All names pass through an optional string-interning store, and a type
 * projection can rename types, hide whole types, and replace or filter members.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.CodeRush.Common;
using DevExpress.ZenmeRix.MetaData;

namespace DevExpress.CodeRush.StructuralParser {
  internal abstract class MetaDataConverterBase {
    /// <summary>
    /// Name of the instance field that metadata gives every enum to hold its value.
    /// IsHiddenEnumElement drops any field with this name, so it never shows up as an enum member.
    /// </summary>
    private const string STR_EnumValue = "value__";
    /// <summary>
    /// Only the first character is used, by GetSimpleName, to find the last dotted segment of a
    /// namespace name.
    /// </summary>
    private const string STR_Separator = ".";
    /// <summary>
    /// IsVoidType compares full type names against this. NewDelegate also uses it as the default
    /// return type when no Invoke method is found.
    /// </summary>
    private const string STR_SystemVoid = "System.Void";

    /// <summary>
    /// Optional interning store. When it is null, Intern hands strings back unchanged, so equal
    /// names are not shared.
    /// </summary>
    GlobalStringStorage _Strings;
    /// <summary>
    /// Set by both constructors. GetTypeRefName asks it for replacement names, BuildType returns
    /// null for types it reports as projected, and BuildTypeChildren takes injected members and a
    /// member filter from it.
    /// </summary>
    IMetaDataTypeProjection _TypeProjection;

    #region Abstract

    /// <summary>
    /// The factories only create elements. The base class casts each result with 'as' to modifier
    /// interfaces (IMethodElementModifier, ITypeElementModifier and so on) and configures it
    /// through them.
    /// </summary>
    protected internal abstract IMethodElement CreateGetter(string name, ITypeReferenceExpression type);
    protected internal abstract IMethodElement CreateSetter(string name);
    protected abstract IMethodElement CreateEventAdd(string name);
    protected abstract IMethodElement CreateEventRemove(string name);
    protected abstract IMethodElement CreateConstructor(IMethodInfo method, string name);
    protected internal abstract IMethodElement CreateProcedure(string name);
    protected internal abstract IMethodElement CreateFunction(string name, ITypeReferenceExpression type);
    protected abstract IMethodElement CreateDestructor(string name);
    protected abstract IDelegateElement CreateDelegate(string name, ITypeReferenceExpression type);
    protected abstract ITypeParameter CreateTypeParameter(string name);
    protected abstract IEnumerationElement CreateEnumeration(string name);
    protected abstract IInterfaceElement CreateInterface(string name);
    protected abstract IClassElement CreateClass(string name);
    protected abstract IModuleElement CreateModule(string name);
    protected abstract IStructElement CreateStruct(string name);
    protected abstract IEnumElement CreateEnumElement(string name, IPrimitiveExpression value);
    protected abstract IFieldElement CreateField(IFieldInfo field, ITypeReferenceExpression type);
    protected abstract IEventElement CreateEvent(string name, ITypeReferenceExpression type);
    protected internal abstract IPropertyElement CreateProperty(string name, ITypeReferenceExpression type, bool isIndexer);
    protected internal abstract IParameterElement CreateParameter(string name, ITypeReferenceExpression type);
    protected abstract IParameterElement CreateOptionalParameter(string name, ITypeReferenceExpression type, IExpression expression);
    protected abstract IAttributeElement CreateAttribute(string name, ITypeReferenceExpression typeRef, AttributeTargetType targetType);
    protected internal abstract ITypeReferenceExpression CreateSimpleTypeReferenceExpression(string name);
    protected internal abstract ITypeReferenceExpression CreateSimpleGenericTypeReferenceExpression(string name, ITypeReferenceExpressionCollection typeArguments);
    protected abstract ITypeReferenceExpression CreateQualifiedTypeReferenceExpression(string name, ITypeReferenceExpression source);
    protected abstract ITypeReferenceExpression CreateQualifiedGenericTypeReferenceExpression(string name, ITypeReferenceExpression source, ITypeReferenceExpressionCollection typeArguments);
    protected internal abstract ITypeReferenceExpression CreateArrayTypeReferenceExpression(ITypeReferenceExpression type, ushort rank);
    protected abstract IElementReferenceExpression CreateElementReferenceExpression(string name);
    protected abstract IQualifiedElementReferenceExpression CreateQualifiedElementReferenceExpression(IFieldInfo field);
    protected abstract IAssignmentExpression CreateAssignmentExpression(IExpression leftSide, IExpression rightSide);
    protected abstract IBinaryOperatorExpression CreateBinaryOperatorExpression(IExpression leftSide, IExpression rightSide, BinaryOperatorType binaryOperator);
    protected abstract ITypeReferenceExpression CreateDynamicTypeReference();
    protected abstract ITypeOfExpression CreateTypeOfExpression(ITypeInfo typeInfo);
    protected abstract NodeList CreateTypeReferenceExpressionCollection();
    protected abstract ITypeReferenceExpression CreatePointerTypeReferenceExpression(ITypeReferenceExpression baseType);

    /// <summary>
    /// Called from finally blocks, so it also runs when building threw. For arrays and pointers it
    /// receives a null reference, because those paths return without assigning the local result.
    /// BuildAttribute also calls it with a null typeInfo after it renames an attribute's qualifier
    /// reference.
    /// </summary>
    protected abstract void PostProcessTypeReferenceExpression(ITypeReferenceExpression typeReference, ITypeInfo typeInfo);
    /// <summary>
    /// Runs in BuildAttribute's finally block. It gets a null attribute when the info or its type
    /// is null, or when building failed before the attribute was created.
    /// </summary>
    protected abstract void PostProcessAttribute(IAttributeElement attribute, ICustomAttributeInfo attributeInfo);
    protected abstract void PostProcessElementReferenceExpression(IElementReferenceExpression elementReference, CustomAttributeArgument argument);

    protected abstract IPrimitiveExpression CreatePrimitiveExpression(object value);
    protected abstract ITypeParameterConstraint CreateTypeParameterConstraint(ITypeReferenceExpression type);
    protected abstract NodeList CreateTypeParameterCollection();

    /// <summary>
    /// Decides per element whether SetBaseTypes records the metadata base type as the primary
    /// ancestor. Interfaces are added regardless of this answer.
    /// </summary>
    protected abstract bool NeedAddPrimaryAncestor(IElement element, ITypeInfo baseType);

    /// <summary>
    /// First check in BuildType(ITypeInfo). Returning true makes that call return null, and
    /// BuildTypes then leaves the type out.
    /// </summary>
    protected abstract bool NeedSkipType(ITypeInfo type);
    #endregion

    #region Constructor
    /// <summary>
    /// Builds a converter with no interning store, so every name stays the string instance that
    /// metadata returned.
    /// </summary>
    public MetaDataConverterBase(): this(null) {
    }

    /// <summary>
    /// storage may be null. The projection is always created here, whatever storage is passed.
    /// </summary>
    public MetaDataConverterBase(GlobalStringStorage storage) {
      _Strings = storage;
      _TypeProjection = new DefaultLiteMetaTypeProjection();
    }
    #endregion

    #region Utils
    /// <summary>
    /// Returns the store's shared instance for s. Without a store the input comes back as is.
    /// </summary>
    protected string Intern(string s) {
      return _Strings == null ? s : _Strings.InternString(s);
    }

    /// <summary>
    /// Gives the short declared name with the by-ref suffix and signature part stripped. It is used
    /// for declaration names and generic parameter names; references to outer types use
    /// GetTypeRefName instead.
    /// </summary>
    string GetName(ITypeInfo typeInfo) {
      if (typeInfo == null)
        return string.Empty;

      string name = MetaDataUtils.RemoveByRefSuffix(typeInfo.Name);
      name = SourceModelUtils.RemoveSignaturePart(name);
      return Intern(name);
    }

    /// <summary>
    /// Builds the name used inside type references, always from the generic definition so that no
    /// argument lists appear. Non-nested types use their full name and nested types their plain
    /// Name, because a parent reference qualifies them. The projection is looked up by full name
    /// and replaces the name only when it returns a non-empty string.
    /// </summary>
    internal string GetTypeRefName(ITypeInfo typeInfo) {
      if (typeInfo == null) {
        return string.Empty;
      }

      if(typeInfo.IsGeneric && typeInfo.GenericDefinition != null) {
        typeInfo = typeInfo.GenericDefinition;
      }

      string fullName = MetaDataUtils.GetFullTypeName(typeInfo);
      string name = typeInfo.IsNested ? typeInfo.Name : fullName;
      if (_TypeProjection != null) {
        string projection = _TypeProjection.ProjectType(fullName);
        if (!string.IsNullOrEmpty(projection)) {
          name = projection;
        }
      }
      name = MetaDataUtils.RemoveByRefSuffix(name);
      name = SourceModelUtils.RemoveSignaturePart(name);
      return Intern(name);
    }

    /// <summary>
    /// Member names keep no signature part. Null gives an empty string.
    /// </summary>
    string GetName(IMemberInfo memberInfo) {
      if (memberInfo == null)
        return string.Empty;

      string name = memberInfo.Name;
      name = SourceModelUtils.RemoveSignaturePart(name);
      return Intern(name);
    }

    /// <summary>
    /// Null and empty give an empty string. Anything else loses its by-ref suffix and is interned.
    /// </summary>
    string GetSimpleTypeName(string typeName) {
      if (typeName == null || typeName == string.Empty)
        return string.Empty;

      typeName = MetaDataUtils.RemoveByRefSuffix(typeName);

      return Intern(typeName);
    }

    /// <summary>
    /// Walks the element-type chain from the outermost type inward, appending every type that is
    /// not by-ref. For example, an array whose element is a rank-2 array of int yields [outer
    /// array, int[,], int], so the non-array type always ends up last.
    /// </summary>
    void GetTypeInfoList(ArrayList types, ITypeInfo typeInfo) {
      if (!typeInfo.IsByRef)
        types.Add(typeInfo);

      if (!typeInfo.HasElementType || typeInfo.ElementType == null)
        return;

      GetTypeInfoList(types, typeInfo.ElementType);
    }

    /// <summary>
    /// Covariant metadata parameters map to Out, contravariant ones to In, and anything else,
    /// including a null info, to None.
    /// </summary>
    TypeParameterDirection GetTypeParameterDirection(IGenericParamInfo info) {
      if (info == null)
        return TypeParameterDirection.None;

      switch (info.TypeParameterDirection) {
        case DevExpress.ZenmeRix.MetaData.TypeParameterDirection.Covariant:
          return TypeParameterDirection.Out;
        case DevExpress.ZenmeRix.MetaData.TypeParameterDirection.Contravariant:
          return TypeParameterDirection.In;
        default:
          return TypeParameterDirection.None;
      }
    }
    #endregion

    #region Namespace
    LiteMetaDataNamespaceElement CreateNamespace(string name) {
      return new LiteMetaDataNamespaceElement(name);
    }
    #endregion

    #region Methods
    /// <summary>
    /// Constructors are named after their declaring type rather than after the metadata method
    /// name. A method with a null or System.Void return type becomes a procedure; any other becomes
    /// a function whose return type is 'dynamic' when the method is flagged dynamic.
    /// </summary>
    IMethodElement CreateMethod(IMethodInfo method) {
      if (method == null)
        return null;

      string name = GetName(method);
      ITypeInfo parentType = method.ParentType;
      if (method.IsConstructor && parentType != null)
        name = GetName(parentType);

      if (method.IsConstructor)
        return CreateConstructor(method, name);

      ITypeInfo returnType = method.ReturnType;
      if (returnType == null)
        return CreateProcedure(name);

      if (IsVoidType(returnType))
        return CreateProcedure(name);

      ITypeReferenceExpression type = NewTypeReference(returnType, method.IsDynamic);
      return CreateFunction(name, type);
    }
    #endregion

    #region Arguments
    /// <summary>
    /// Only named attribute arguments have a field or property name. For positional ones this
    /// returns null, and CreateAttributeArgument then emits the bare value.
    /// </summary>
    IElementReferenceExpression CreateElementReferenceExpression(CustomAttributeArgument argument) {
      string name = argument.FieldOrPropName;
      if (string.IsNullOrEmpty(name))
        return null;

      IElementReferenceExpression res = CreateElementReferenceExpression(name);
      PostProcessElementReferenceExpression(res, argument);
      return res;
    }
    #endregion

    #region ArrayElement
    /// <summary>
    /// Counts the commas after the last '[' in the type name. For example, "Int32[,]" gives the
    /// substring "[,]", which has one comma, so the rank is 2; "Int32[]" gives 1. A null or empty
    /// name, or a name without '[', also gives 1.
    /// </summary>
    ushort GetArrayRank(ITypeInfo type) {
      if (type == null)
        return 1;

      string name = type.Name;
      if (name == null || name.Length == 0)
        return 1;

      int pos = name.LastIndexOf("[");
      if (pos < 0)
        return 1;

      name = name.Substring(pos);
      ushort res = 1;
      for (int i = 0; i < name.Length; i++) {
        if (name[i] == ',')
          res++;
      }

      return res;
    }
    #endregion

    #region TypeReference
    /// <summary>
    /// Takes the list from GetTypeInfoList, outermost first. It builds the last (innermost) entry
    /// as the base and then wraps it once for each earlier entry, in index order, using that
    /// entry's rank. For example, [T0 rank 1, T1 rank 2, int] gives int, then a rank-1 array of
    /// that, then a rank-2 array of the result.
    /// </summary>
    ITypeReferenceExpression NewTypeReference(ArrayList types) {
      if (types == null || types.Count == 0)
        return null;

      if (types.Count == 1) {
        ITypeInfo info1 = (ITypeInfo)types[0];
        return NewTypeReference(info1);
      }

      ITypeReferenceExpression res = null;
      ITypeInfo ownerType = (ITypeInfo)types[types.Count - 1];
      res = NewTypeReference(ownerType);

      for (int i = 0; i < types.Count - 1; i++) {
        ushort rank = GetArrayRank((ITypeInfo)types[i]);
        ITypeReferenceExpression arr = CreateArrayTypeReferenceExpression(res, rank);
        res = arr;
      }

      return res;
    }

    /// <summary>
    /// Matches only by name, against every type argument already present on the parent reference. A
    /// null collection or an empty name never matches.
    /// </summary>
    bool IsArgumentToExclude(string argumentName, ITypeReferenceExpressionCollection argumentsToExclude) {
      if (argumentsToExclude == null || string.IsNullOrEmpty(argumentName))
        return false;

      foreach (ITypeReferenceExpression argumentToExclude in argumentsToExclude) {
        if (argumentToExclude.Name == argumentName) {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Builds references for the given generic arguments. It skips null entries and any argument
    /// whose name already appears among the base element's type arguments, so arguments of the
    /// enclosing type are not repeated on the nested one. The 'as' cast gives null when the
    /// factory's NodeList does not implement the collection interface.
    /// </summary>
    ITypeReferenceExpressionCollection NewTypeReferences(ITypeInfo[] types, ITypeReferenceExpression baseTypeForElementsToExclude) {
      if (types == null)
        return null;

      NodeList list = CreateTypeReferenceExpressionCollection();

      int count = types.Length;
      ITypeReferenceExpressionCollection argumentsToExclude = null;
      if (baseTypeForElementsToExclude != null) {
        argumentsToExclude = baseTypeForElementsToExclude.TypeArguments;
      }

      for (int i = 0; i < count; i++) {
        ITypeInfo info = types[i];
        if (info == null || IsArgumentToExclude(info.Name, argumentsToExclude))
          continue;

        ITypeReferenceExpression el = NewTypeReference(info);
        if (el != null)
          list.Add(el);
      }

      return list as ITypeReferenceExpressionCollection;
    }

    /// <summary>
    /// The dynamic flag wins over the actual metadata type, which is then ignored.
    /// </summary>
    ITypeReferenceExpression NewTypeReference(ITypeInfo typeInfo, bool isDynamic) {
      if (isDynamic)
        return CreateDynamicTypeReference();
      return NewTypeReference(typeInfo);
    }

    /// <summary>
    /// Metadata lists the generic arguments of a nested type with its declaring type's arguments
    /// first; this returns only the slice that belongs to this type. For
    /// Outer&lt;A&gt;.Inner&lt;B&gt; the type has 2 arguments and the parent 1, so count is 1, and
    /// supplied [X, Y] gives [Y]. If fewer arguments are supplied, the trailing slots stay null and
    /// NewTypeReferences skips them.
    /// </summary>
    internal ITypeInfo[] GetGenericArguments(ITypeInfo type, ITypeInfo[] genericArguments) {
      if (type == null || genericArguments == null)
        return new ITypeInfo[0];

      int length = type.GenericArgumentsCount;
      ITypeInfo parentType = type.ParentType;
      int superpos = parentType == null ? 0 : parentType.GenericArgumentsCount;
      int count = length - superpos;

      ITypeInfo[] res = new ITypeInfo[count];

      int len = Math.Min(count, genericArguments.Length - superpos);
      for(int i = 0; i < len; i++)
        res[i] = genericArguments[superpos + i];

      return res;
    }

    /// <summary>
    /// Non-generic and null types give an empty array instead of whatever GenericArguments holds.
    /// </summary>
    ITypeInfo[] GetGenericArguments(ITypeInfo type) {
      if (type == null)
        return new ITypeInfo[0];

      if (!type.IsGeneric)
        return new ITypeInfo[0];

      return type.GenericArguments;
    }

    /// <summary>
    /// The argument source for a top-level call is the type's own GenericArguments. The delegate is
    /// evaluated only when the nested or generic path needs it.
    /// </summary>
    internal ITypeReferenceExpression NewTypeReference(ITypeInfo typeInfo) {
      if (typeInfo == null) {
        return null;
      }

      return NewTypeReference(typeInfo, () => GetGenericArguments(typeInfo));
    }

    /// <summary>
    /// This is the core recursive builder. genericArguments gives the full argument list of the
    /// outermost constructed type, and each recursion level slices its own part out of that list
    /// with GetGenericArguments(type, args).
    /// </summary>
    internal ITypeReferenceExpression NewTypeReference(ITypeInfo typeInfo, Func<ITypeInfo[]> genericArguments) {
      if (typeInfo == null)
        return null;

      ITypeReferenceExpression res = null;
      // The finally block makes the post-process hook run on every exit path, with res still null
      // on the array and pointer returns.
      try {
        // Arrays are flattened into their element chain and rebuilt as nested array references. An
        // array that reports no element type gives null.
        if (typeInfo.IsArray) {
          if (typeInfo.HasElementType) {
            ArrayList typeList = new ArrayList();
            GetTypeInfoList(typeList, typeInfo);
            return NewTypeReference(typeList);
          } else
            return null;
        }

        // For pointers this code takes the pointee from BaseType and wraps its reference.
        if (typeInfo.IsPointer) {
          ITypeReferenceExpression baseType = NewTypeReference(typeInfo.BaseType);
          return CreatePointerTypeReferenceExpression(baseType);
        }

        // A plain type gets a single simple reference. Generic parameters keep their bare name
        // (such as T), while other types get the full or projected name.
        if (!typeInfo.IsGeneric && !typeInfo.IsNested) {
          if(typeInfo.IsGenericParameter)
            res = CreateSimpleTypeReferenceExpression(GetName(typeInfo));
          else
            res = CreateSimpleTypeReferenceExpression(GetTypeRefName(typeInfo));
          return res;
        }

        // Nested or generic path: the parent reference is built first and receives the parent's
        // slice of the same argument list. It is null when there is no declaring type.
        ITypeInfo parentType = typeInfo.ParentType;
        ITypeReferenceExpression baseElement = NewTypeReference(parentType, () => GetGenericArguments(parentType, genericArguments.Invoke()));

        // The type's own arguments, minus those the parent reference already carries.
        ITypeInfo[] typeArguments = GetGenericArguments(typeInfo, genericArguments.Invoke());
        ITypeReferenceExpressionCollection types = NewTypeReferences(typeArguments, baseElement);

        // Picks one of four shapes. For Outer<int>.Inner<string> (metadata arguments [int,
        // string]), the parent slice [int] gives the simple generic reference Outer<int>, and the
        // own slice [string] gives the qualified generic reference Inner<string> under it. A
        // non-generic nested type becomes a qualified reference that uses its short name.
        if (typeInfo.IsGeneric && types != null && types.Count > 0) {
          if (baseElement != null)
            res = CreateQualifiedGenericTypeReferenceExpression(GetTypeRefName(typeInfo), baseElement, types);
          else
            res = CreateSimpleGenericTypeReferenceExpression(GetTypeRefName(typeInfo), types);
        } else if (baseElement != null)
          res = CreateQualifiedTypeReferenceExpression(GetName(typeInfo), baseElement);
        else
          res = CreateSimpleTypeReferenceExpression(GetTypeRefName(typeInfo));

        return res;
      } finally {
        PostProcessTypeReferenceExpression(res, typeInfo);
      }
    }
    #endregion

    #region Parameters
    /// <summary>
    /// Replaces the element's whole parameter collection. A null element or null collection leaves
    /// it unchanged.
    /// </summary>
    void SetParameters(LiteMetaDataMethodElement element, LiteParameterElementCollection parameters) {
      if (element == null || parameters == null)
        return;
      element.Parameters = parameters;
    }

    /// <summary>
    /// Adds converted parameters one by one. Nothing happens when the info array is null or empty,
    /// because GetParameters then returns null.
    /// </summary>
    void SetParameters(IWithParametersModifier element, IParameterInfo[] parameters) {
      if (element == null || parameters == null)
        return;

      IElementCollection list = GetParameters(parameters);
      if (list == null)
        return;

      foreach (IParameterElement item in list)
        element.AddParameter(item);
    }

    /// <summary>
    /// A parameter whose conversion failed (NewParameter returned null) is left out, so the result
    /// can be shorter than the input. Empty input gives null rather than an empty collection.
    /// </summary>
    IElementCollection GetParameters(IParameterInfo[] parameters) {
      if (parameters == null || parameters.Length == 0)
        return null;

      IElementCollection col = new IElementCollection();
      for (int i = 0; i < parameters.Length; i++) {
        IParameterElement newParam = NewParameter(parameters[i]);
        if (newParam != null)
          col.Add(newParam);
      }

      return col;
    }

    /// <summary>
    /// For by-ref parameters, only out without in maps to Out; in-and-out and plain by-ref both map
    /// to ByRef. ParamArray is checked only for parameters that are not by-ref. Everything else is
    /// In.
    /// </summary>
    ArgumentDirection GetParamDirection(IParameterInfo param) {
      if (MetaDataUtils.IsByRefType(param.Type)) {
        if (param.IsIn && param.IsOut)
          return ArgumentDirection.ByRef;
        else if (param.IsOut)
          return ArgumentDirection.Out;
        else
          return ArgumentDirection.ByRef;
      }

      if (param.IsParamArray)
        return ArgumentDirection.ParamArray;

      return ArgumentDirection.In;
    }
    #endregion

    /// <summary>
    /// A type that has an element type (array, pointer or by-ref) is never treated as void, even
    /// when its element is System.Void.
    /// </summary>
    bool IsVoidType(ITypeInfo type) {
      if (type == null || type.HasElementType)
        return false;
      return type.FullName == STR_SystemVoid;
    }

    #region Setter/Getter
    /// <summary>
    /// Uses the raw metadata method name, without GetName's signature stripping or interning.
    /// </summary>
    IMethodElement NewSetter(IMethodInfo method) {
      IMethodElement element = CreateSetter(method.Name);
      SetMethodDetails(element, method);
      return element;
    }

    /// <summary>
    /// The getter's declared type comes from the accessor's return type, honouring the dynamic
    /// flag.
    /// </summary>
    IMethodElement NewGetter(IMethodInfo method) {
      ITypeReferenceExpression type = NewTypeReference(method.ReturnType, method.IsDynamic);
      IMethodElement element = CreateGetter(method.Name, type);
      SetMethodDetails(element, method);
      return element;
    }
    #endregion

    #region Event
    /// <summary>
    /// Event accessors get the same modifier, attribute and parameter handling as ordinary methods.
    /// </summary>
    IMethodElement NewEventAdd(IMethodInfo method) {
      IMethodElement element = CreateEventAdd(method.Name);
      SetMethodDetails(element, method);
      return element;
    }

    IMethodElement NewEventRemove(IMethodInfo method) {
      IMethodElement element = CreateEventRemove(method.Name);
      SetMethodDetails(element, method);
      return element;
    }
    #endregion

    #region Method
    /// <summary>
    /// CreateMethod may return null for a null info; SetMethodDetails ignores a null element, so
    /// null is passed through.
    /// </summary>
    IMethodElement NewMethod(IMethodInfo method) {
      IMethodElement element = CreateMethod(method);
      SetMethodDetails(element, method);
      return element;
    }
    #endregion

    #region Attributes
    /// <summary>
    /// Builds the qualifier System.Runtime.InteropServices as a chain of qualified references and
    /// attaches the attribute name separately, the same split BuildAttribute produces.
    /// </summary>
    IAttributeElement CreateComImportAttribute() {
      ITypeReferenceExpression typeSystem = CreateSimpleTypeReferenceExpression("System");
      ITypeReferenceExpression typeRuntime = CreateQualifiedTypeReferenceExpression("Runtime", typeSystem);
      ITypeReferenceExpression typeInterop = CreateQualifiedTypeReferenceExpression("InteropServices", typeRuntime);
      return CreateAttribute("ComImportAttribute", typeInterop, AttributeTargetType.None);
    }

    /// <summary>
    /// The first argument is always the import scope as a primitive value. After it come the
    /// remaining import arguments that metadata reports, each converted by CreateAttributeArgument.
    /// Arguments are only added when the attribute supports IWithArgumentsModifier.
    /// </summary>
    IAttributeElement CreateDllImportAttribute(IMethodInfo info) {
      ITypeReferenceExpression typeSystem = CreateSimpleTypeReferenceExpression("System");
      ITypeReferenceExpression typeRuntime = CreateQualifiedTypeReferenceExpression("Runtime", typeSystem);
      ITypeReferenceExpression typeInterop = CreateQualifiedTypeReferenceExpression("InteropServices", typeRuntime);

      IAttributeElement attr = CreateAttribute("DllImportAttribute", typeInterop, AttributeTargetType.None);
      IWithArgumentsModifier atrrMods = attr as IWithArgumentsModifier;

      if (atrrMods != null) {
        atrrMods.AddArgument(CreatePrimitiveExpression(info.GetImportScope()));
        CustomAttributeArgument[] args = info.GetImportAttributeArguments();
        if (args != null && args.Length > 0) {
          for (int i = 0; i < args.Length; i++) {
            atrrMods.AddArgument(CreateAttributeArgument(args[i]));
          }
        }
      }
      return attr;
    }

    /// <summary>
    /// Qualified under System.Runtime.CompilerServices. Its arguments are exactly the method-impl
    /// arguments that metadata reports.
    /// </summary>
    IAttributeElement CreateMethodImplAttribute(IMethodInfo info) {
      ITypeReferenceExpression typeSystem = CreateSimpleTypeReferenceExpression("System");
      ITypeReferenceExpression typeRuntime = CreateQualifiedTypeReferenceExpression("Runtime", typeSystem);
      ITypeReferenceExpression typeInterop = CreateQualifiedTypeReferenceExpression("CompilerServices", typeRuntime);

      IAttributeElement attr = CreateAttribute("MethodImplAttribute", typeInterop, AttributeTargetType.None);
      IWithArgumentsModifier attrMods = attr as IWithArgumentsModifier;

      if (attrMods != null) {
        CustomAttributeArgument[] args = info.GetMethodImplAttributeArguments();
        if (args != null && args.Length > 0) {
          for (int i = 0; i < args.Length; i++) {
            attrMods.AddArgument(CreateAttributeArgument(args[i]));
          }
        }
      }
      return attr;
    }

    /// <summary>
    /// Takes no arguments and is qualified only by System.
    /// </summary>
    IAttributeElement CreateSerializableAttribute() {
      ITypeReferenceExpression typeSystem = CreateSimpleTypeReferenceExpression("System");
      IAttributeElement element = CreateAttribute("SerializableAttribute", typeSystem, AttributeTargetType.None);
      return element;
    }

    /// <summary>
    /// Its arguments are the layout arguments reported by the type's metadata.
    /// </summary>
    IAttributeElement CreateStructLayoutAttribute(ITypeInfo  typeInfo) {
      ITypeReferenceExpression typeSystem = CreateSimpleTypeReferenceExpression("System");
      ITypeReferenceExpression typeRuntime = CreateQualifiedTypeReferenceExpression("Runtime", typeSystem);
      ITypeReferenceExpression typeInterop = CreateQualifiedTypeReferenceExpression("InteropServices", typeRuntime);

      IAttributeElement attr = CreateAttribute("StructLayoutAttribute", typeInterop, AttributeTargetType.None);
      IWithArgumentsModifier attrMods = attr as IWithArgumentsModifier;

      if (attrMods != null) {
        CustomAttributeArgument[] args = typeInfo.GetStructLayoutArguments();
        if (args != null && args.Length > 0) {
          for (int i = 0; i < args.Length; i++) {
            attrMods.AddArgument(CreateAttributeArgument(args[i]));
          }
        }
      }
      return attr;
    }
    #endregion

    #region Modifiers
    /// <summary>
    /// Applies everything shared by methods and accessors, in this order: extension flag, operator
    /// flags, type parameters, access modifiers, custom attributes, a synthesized interop
    /// attribute, then parameters. mods is used without a null check, so an element that is not an
    /// IMethodElementModifier throws here.
    /// </summary>
    void SetMethodDetails(IMethodElement method, IMethodInfo info) {
      if (method == null || info == null)
        return;

      IMethodElementModifier mods = method as IMethodElementModifier;

      LiteMetaDataMethodElement liteElement = method as LiteMetaDataMethodElement;
      if (liteElement != null)
        liteElement.SetExtension(info.IsExtensionMethod);

      // Operators are recognised by name only, and only on static methods. For example, static
      // "op_Addition" becomes a class operator, and "op_Implicit" is also marked as an implicit
      // cast.
      if (info.IsStatic) {
        string name = method.Name;
        mods.SetIsClassOperator(name != null && name.StartsWith("op_"));
        mods.SetIsImplicitCast(name == "op_Implicit");
        mods.SetIsExplicitCast(name == "op_Explicit");
      }

      // Passing the declaring type removes type parameters that really belong to that type, so a
      // method inside Foo<T> does not redeclare T.
      SetTypeParameters(mods, info, info.ParentType);
      SetAccessModifiers(mods, info);
      SetAttributes(mods, info);

      // P/Invoke takes priority, so a method flagged both ways gets only DllImport.
      if (info.IsPInvokeImpl) {
        mods.AddAttribute(CreateDllImportAttribute(info));
      } else if (info.IsExternMethodImpl) {
        mods.AddAttribute(CreateMethodImplAttribute(info));
      }

      SetParameters(mods, info.Parameters);
    }

    /// <summary>
    /// Moves the attribute sections of an accessor so that their parent is the owning property or
    /// event element. Only parents that are both IElementModifier and IAttributeSectionElement are
    /// re-parented; other attributes are left as they are.
    /// </summary>
    protected void SetAttributesParent(IElement parent, IHasAttributes element) {
      if (element == null || parent == null)
        return;

      foreach (IAttributeElement attribute in element.Attributes)
        if (attribute.Parent is IElementModifier) {
          IElementModifier mods = (IElementModifier)attribute.Parent;
          if (mods is IAttributeSectionElement)
            mods.SetParent(parent);
        }
    }

    /// <summary>
    /// Accessors are built before the property element and attached to it afterwards. Any
    /// parameters make the property an indexer. Visibility and the other modifiers come from the
    /// getter, or from the setter when there is no getter; with neither, SetAccessModifiers returns
    /// early and the defaults stay.
    /// </summary>
    IPropertyElement NewProperty(IPropertyInfo property) {
      ITypeReferenceExpression propertyType = null;
      if (property.Type != null)
        propertyType = NewTypeReference(property.Type, property.IsDynamic);

      IMethodElement getter = null;
      IMethodElement setter = null;
      if (property.CanRead && property.GetMethod != null)
        getter = NewGetter(property.GetMethod);
      if (property.CanWrite && property.SetMethod != null)
        setter = NewSetter(property.SetMethod);

      IParameterInfo[] parameters = property.Parameters;
      bool isIndexer = parameters != null && parameters.Length != 0;

      IPropertyElement element = CreateProperty(property.Name, propertyType, isIndexer);
      IPropertyElementModifier mods = element as IPropertyElementModifier;

      if (isIndexer)
        SetParameters(mods, parameters);

      SetAttributes(mods, property);

      mods.SetGetMethod(getter);
      mods.SetSetMethod(setter);

      SetAttributesParent(element as IElement, getter);
      SetAttributesParent(element as IElement, setter);

      IMethodInfo accessHelper = property.GetMethod == null ? property.SetMethod : property.GetMethod;
      SetAccessModifiers(mods, accessHelper);
      return element;
    }

    /// <summary>
    /// Constants are not marked static, even though metadata constants are static fields. Only
    /// initonly fields become read-only.
    /// </summary>
    IFieldElement NewField(IFieldInfo field) {
      if (field == null)
        return null;

      ITypeReferenceExpression fieldType = null;
      if (field.Type != null)
        fieldType = NewTypeReference(field.Type, field.IsDynamic);

      IFieldElement element = CreateField(field, fieldType);
      IMemberElementModifier mods = element as IMemberElementModifier;

      SetAccessModifiers(mods, field, field.IsConst);
      SetAttributes(mods, field);
      return element;
    }

    /// <summary>
    /// Private fields and the value__ storage field are not enum members.
    /// </summary>
    bool IsHiddenEnumElement(IFieldInfo field) {
      return field.Visibility == Visibility.Private || field.Name == STR_EnumValue;
    }

    /// <summary>
    /// The field's metadata value is wrapped as a primitive expression. Hidden fields give null,
    /// which BuildMembers drops.
    /// </summary>
    IEnumElement NewEnumElement(IFieldInfo field) {
      if (IsHiddenEnumElement(field))
        return null;

      IEnumElement element = CreateEnumElement(field.Name, CreatePrimitiveExpression(field.Value));
      IMemberElementModifier mods = element as IMemberElementModifier;

      SetAccessModifiers(mods, field, false);
      SetAttributes(mods, field);
      return element;
    }

    /// <summary>
    /// Any exception while converting is swallowed and gives null, and GetParameters then leaves
    /// the parameter out instead of failing the whole method.
    /// </summary>
    IParameterElement NewParameter(IParameterInfo param) {
      ITypeReferenceExpression paramType = null;
      try {
        if (param.Type != null)
          paramType = NewTypeReference(param.Type, param.IsDynamic);

        IParameterElement element = null;
        // Optional parameters carry their default value as a primitive expression.
        if (!param.IsOptional)
          element = CreateParameter(param.Name, paramType);
        else {
          element = CreateOptionalParameter(param.Name, paramType, CreatePrimitiveExpression(param.Value));
        }
        IParameterElementModifier mods = element as IParameterElementModifier;
        if (mods != null) {
          mods.SetDirection(GetParamDirection(param));
          SetAttributes(mods, param);
        }

        return element;
      } catch {
      }
      return null;
    }

    /// <summary>
    /// Visibility starts as Public from SetAccessModifiers(IEventInfo). When an add method exists,
    /// its modifiers are then applied to the event, overwriting visibility and setting abstract,
    /// virtual, override and extern. The remove method never affects the event's modifiers.
    /// </summary>
    IEventElement NewEvent(IEventInfo aEvent) {
      ITypeReferenceExpression eventType = NewTypeReference(aEvent.Type);

      IEventElement element = CreateEvent(aEvent.Name, eventType);
      IEventElementModifier mods = element as IEventElementModifier;

      SetAccessModifiers(mods, aEvent);
      IHasAttributesModifier attrMods = element as IHasAttributesModifier;
      SetAttributes(attrMods, aEvent);

      IMethodElement addMethod = null;
      if (aEvent.AddMethod != null) {
        SetAccessModifiers(mods, aEvent.AddMethod);
        addMethod = NewEventAdd(aEvent.AddMethod);
        mods.SetAddMethod(addMethod);
      }

      IMethodElement removeMethod = null;
      if (aEvent.RemoveMethod != null) {
        removeMethod = NewEventRemove(aEvent.RemoveMethod);
        mods.SetRemoveMethod(removeMethod);
      }


      SetAttributesParent(mods as IElement, addMethod);
      SetAttributesParent(mods as IElement, removeMethod);
      return element;
    }

    /// <summary>
    /// Any visibility not listed here maps to Illegal.
    /// </summary>
    MemberVisibility GetMemberVisibility(Visibility visibility) {
      MemberVisibility res = MemberVisibility.Illegal;
      if (visibility == Visibility.Private)
        res = MemberVisibility.Private;
      else if (visibility == Visibility.Public)
        res = MemberVisibility.Public;
      else if (visibility == Visibility.Protected)
        res = MemberVisibility.Protected;
      else if (visibility == Visibility.Internal)
        res = MemberVisibility.Internal;
      else if (visibility == Visibility.ProtectedInternal)
        res = MemberVisibility.ProtectedInternal;
      return res;
    }

    /// <summary>
    /// Metadata encodes a static class as abstract plus sealed, so abstract and sealed are each set
    /// only without the other, and static only with both. For example, a static class gives static
    /// only, and an abstract class gives abstract only. Non-class types, such as interfaces, are
    /// never marked abstract or sealed.
    /// </summary>
    void SetAccessModifiers(IMemberElementModifier element, ITypeInfo type) {
      element.SetVisibility(GetMemberVisibility(type.Visibility));
      element.SetIsAbstract(type.IsAbstract && type.IsClass && !type.IsSealed);
      element.SetIsSealed(type.IsSealed && type.IsClass && !type.IsAbstract);
      element.SetIsStatic(type.IsAbstract && type.IsSealed);
    }

    /// <summary>
    /// Virtual means a new-slot hide-by-sig virtual that is neither abstract nor final. Override
    /// means a hide-by-sig virtual that reuses an existing slot. For example, flags
    /// virtual|hidebysig|newslot give virtual, and virtual|hidebysig give override. A final
    /// override is still reported as override.
    /// </summary>
    void SetAccessModifiers(IMemberElementModifier element, IMethodInfo method) {
      if (element == null || method == null)
        return;

      element.SetVisibility(GetMemberVisibility(method.Visibility));
      element.SetIsAbstract(method.IsAbstract);
      element.SetIsVirtual(!method.IsAbstract && method.IsVirtual && method.IsHideBySig && method.IsNewSlot && !method.IsFinal);
      element.SetIsOverride(method.IsVirtual && method.IsHideBySig && !method.IsNewSlot);
      element.SetIsStatic(method.IsStatic);
      element.SetIsExtern(method.IsExtern);
    }

    /// <summary>
    /// isConst suppresses static because metadata constants are static fields.
    /// </summary>
    void SetAccessModifiers(IMemberElementModifier element, IFieldInfo field, bool isConst) {
      element.SetVisibility(GetMemberVisibility(field.Visibility));
      element.SetIsStatic(field.IsStatic && !isConst);
      element.SetIsReadOnly(field.IsInitOnly);
    }

    /// <summary>
    /// Events always start as public here; NewEvent may then overwrite this from the add accessor.
    /// </summary>
    void SetAccessModifiers(IMemberElementModifier element, IEventInfo aEvent) {
      element.SetVisibility(GetMemberVisibility(Visibility.Public));
      element.SetIsStatic(aEvent.IsStatic);
    }
    #endregion

    #region Attribute
    /// <summary>
    /// A single field info is wrapped into a one-item list so that flag combinations and single
    /// values share one path. The references are joined left-nested with bitwise or: [A, B, C]
    /// gives (A | B) | C. An empty list or any other value type gives null.
    /// </summary>
    IExpression CreateAttributeEnumArgument(object _value) {
      List<IFieldInfo> value = _value as List<IFieldInfo>;

      if (value == null) {
        IFieldInfo val = _value as IFieldInfo;
        if (val != null)
          value = new List<IFieldInfo>() { val };
      }

      if (value == null)
        return null;

      int num = value.Count;

      if (num == 0)
        return null;

      IExpression res = CreateQualifiedElementReferenceExpression(value[0]);;

      for (int i = 1; i < num; i++) {
        IExpression field = CreateQualifiedElementReferenceExpression(value[i]);
        res = CreateBinaryOperatorExpression(res, field, BinaryOperatorType.BitwiseOr);            
      }
      return res;
    }

    /// <summary>
    /// Argument kinds not handled by the switch, and values that fail to convert, give null. Named
    /// arguments are wrapped as Name = value; positional ones return the bare value.
    /// </summary>
    IExpression CreateAttributeArgument(CustomAttributeArgument argument) {
      if (argument == null)
        return null;

      IExpression val = null;
      switch (argument.Type) {
        case CustomAttributeArgumentType.PrimitiveValue:
          val = CreatePrimitiveExpression(argument.Value);
          break;
        case CustomAttributeArgumentType.EnumElement:
          val = CreateAttributeEnumArgument(argument.Value);
          break;
        case CustomAttributeArgumentType.TypeOfExpression:
          val = CreateTypeOfExpression(argument.Value as ITypeInfo);
          break;
      }

      if (val == null)
        return null;

      IExpression elementRef = CreateElementReferenceExpression(argument);
      if (elementRef == null)
        return val;

      return CreateAssignmentExpression(elementRef, val);
    }

    /// <summary>
    /// Only attributes whose parent is an assembly get the Assembly target. All others get None.
    /// </summary>
    AttributeTargetType GetAttributeTargetType(ICustomAttributeInfo attributeInfo) {
      if (attributeInfo == null)
        return AttributeTargetType.None;
      if (attributeInfo.Parent is IAssemblyInfo)
        return AttributeTargetType.Assembly;
      return AttributeTargetType.None;
    }

    /// <summary>
    /// The full type reference of the attribute is reduced to its qualifier: the last dotted
    /// segment is removed, and the attribute name is passed separately. For example, a reference
    /// named "System.ObsoleteAttribute" is renamed "System" and the name is "ObsoleteAttribute". A
    /// name without a dot gives no qualifier.
    /// </summary>
    internal IAttributeElement BuildAttribute(ICustomAttributeInfo attrInfo) {
      IAttributeElement res = null;
      try {
        if (attrInfo == null || attrInfo.Type == null)
          return null;

        ITypeInfo attributeType = attrInfo.Type;
        ITypeReferenceExpression typeRef = NewTypeReference(attributeType);

        string sns = typeRef.Name;
        if(sns.Contains(".")) {
          int pos = sns.LastIndexOf(".");
          sns = sns.Remove(pos);
          sns = Intern(sns);
          IElementModifier typeRefMods = typeRef as IElementModifier;
          if(typeRefMods != null) {
            typeRefMods.SetName(sns);
          }
          // The renamed reference is post-processed again with a null type info, because it no
          // longer matches attributeType.
          PostProcessTypeReferenceExpression(typeRef, null);
        } else {
          typeRef = null;
        }

        res = CreateAttribute(GetName(attributeType), typeRef, GetAttributeTargetType(attrInfo));

        IWithArgumentsModifier mods = res as IWithArgumentsModifier;
        if (mods != null) {
          CustomAttributeArgument[] args = attrInfo.Arguments;
          if (args != null && args.Length > 0) {
            for (int i = 0; i < args.Length; i++) {
              IExpression newArg = CreateAttributeArgument(args[i]);
              mods.AddArgument(newArg);
            }
          }
        }
      } finally {
        // Runs even when res is still null because of an early return or a throw.
        PostProcessAttribute(res, attrInfo);
      }

      return res;
    }

    /// <summary>
    /// Asks for non-inherited custom attributes only. The result is never null, and attributes that
    /// fail to build are dropped.
    /// </summary>
    LiteAttributeElementCollection GetAttributes(IAttributeSupporter meta) {
      ICustomAttributeInfo[] infos = meta.GetCustomAttributes(false);
      if (infos == null || infos.Length == 0)
        return new LiteAttributeElementCollection();

      LiteAttributeElementCollection res = new LiteAttributeElementCollection();
      int n = infos.Length;
      for (int i = 0; i < n; i++) {
        IAttributeElement attribute = BuildAttribute(infos[i]);
        if (attribute != null)
          res.Add(attribute);
      }

      return res;
    }

    /// <summary>
    /// Plain members get neither the ComImport flag nor the Serializable flag.
    /// </summary>
    void SetAttributes(IHasAttributesModifier element, IAttributeSupporter meta) {
      SetAttributes(element, meta, false, false);
    }

    /// <summary>
    /// StructLayout is added directly, before the custom attributes. When the metadata has no other
    /// custom attributes the method returns early, so the ComImport and Serializable flags are then
    /// not applied.
    /// </summary>
    void SetAttributes(IHasAttributesModifier element, IAttributeSupporter meta, bool isImport, bool isSerializable) {
      ITypeInfo structInfo = meta as ITypeInfo;
      if (structInfo != null && structInfo.HasStructLayoutAttribute) {
        element.AddAttribute(CreateStructLayoutAttribute(structInfo));
      }

      LiteAttributeElementCollection attributes = GetAttributes(meta);
      if (attributes == null || attributes.Count == 0)
          return;

      if (isImport)
        attributes.Add(CreateComImportAttribute());
      if (isSerializable)
        attributes.Add(CreateSerializableAttribute());

      foreach (IAttributeElement attribute in attributes)
        element.AddAttribute(attribute);
    }
    #endregion

    #region TypeParameters
    /// <summary>
    /// A matching entry is removed from the list, so each excluded name suppresses only one
    /// parameter. For example, parent [T] and member [T, U] gives T skipped (and removed) and U
    /// kept.
    /// </summary>
    bool HasInExcludedParams(ArrayList excludedParams, string paramName) {
      if (excludedParams == null || paramName == null || paramName.Length == 0)
        return false;

      for (int i = 0; i < excludedParams.Count; i++) {
        ITypeInfo info = excludedParams[i] as ITypeInfo;
        if (info != null && info.Name == paramName) {
          excludedParams.RemoveAt(i);
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Direction and constraints are applied only when the info is an IGenericParamInfo; otherwise
    /// the parameter carries just its name.
    /// </summary>
    ITypeParameter GetTypeParameterFromTypeInfo(ITypeInfo info, ArrayList excludedParams) {
      if (info == null || HasInExcludedParams(excludedParams, info.Name))
        return null;

      ITypeParameter res = CreateTypeParameter(GetName(info));
      IGenericParamInfo gInfo = info as IGenericParamInfo;
      ITypeParameterModifier mods = res as ITypeParameterModifier;
      if (mods != null) {
        mods.SetDirection(GetTypeParameterDirection(gInfo));
        ConvertTypeParameterConstraints(mods, gInfo);
      }

      return res;
    }

    /// <summary>
    /// Each constraint type becomes a constraint element. Constraints whose reference cannot be
    /// built are skipped.
    /// </summary>
    void ConvertTypeParameterConstraints(ITypeParameterModifier liteTypeParameter, IGenericParamInfo genericParamInfo) {
      if (liteTypeParameter == null || genericParamInfo == null || genericParamInfo.GenericParamConstraints == null)
        return;

      foreach (ITypeInfo constraint in genericParamInfo.GenericParamConstraints) {
        ITypeReferenceExpression typeRef = NewTypeReference(constraint);
        if (typeRef != null) {
          ITypeParameterConstraint liteConstraint = CreateTypeParameterConstraint(typeRef);
          liteTypeParameter.AddConstraint(liteConstraint);
        }
      }
    }

    /// <summary>
    /// The list is a mutable copy because HasInExcludedParams removes entries from it while
    /// matching.
    /// </summary>
    ArrayList GetParamsToExclude(ITypeInfo info) {
      ArrayList res = new ArrayList();

      if (info == null || info.GenericArguments == null || info.GenericArguments.Length == 0)
        return res;

      int count = info.GenericArguments.Length;
      for (int i = 0; i < count; i++)
        res.Add(info.GenericArguments[i]);

      return res;
    }

    /// <summary>
    /// Returns null for a null or non-generic supporter. Otherwise it returns the remaining
    /// parameters in metadata order, after removing those inherited from parent.
    /// </summary>
    ITypeParameterCollection GetTypeParameters(IGenericsSupporter generic, ITypeInfo parent) {
      if (generic == null || !generic.IsGeneric)
        return null;

      ArrayList excluded = GetParamsToExclude(parent);

      ITypeInfo[] args = generic.GenericArguments;
      NodeList nodeParams = CreateTypeParameterCollection();
      for (int i = 0; i < args.Length; i++) {
        ITypeParameter param = GetTypeParameterFromTypeInfo(args[i], excluded);
        if (param != null)
          nodeParams.Add(param);
      }

      return nodeParams as ITypeParameterCollection;
    }

    /// <summary>
    /// generic is dereferenced without a null check, so callers must pass a non-null supporter.
    /// </summary>
    void SetTypeParameters(IGenericElementModifier element, IGenericsSupporter generic, ITypeInfo parent) {
      if (element == null || !generic.IsGeneric)
        return;

      ITypeParameterCollection typeParameters = GetTypeParameters(generic, parent);

      if (typeParameters == null || typeParameters.Count == 0)
        return;

      foreach (ITypeParameter param in (ITypeParameterCollection)typeParameters)
        element.AddTypeParameter(param);
    }
    #endregion

    #region BaseTypes
    /// <summary>
    /// Every interface listed in metadata is added as a secondary ancestor, in array order.
    /// </summary>
    void SetBaseTypes(ITypeElementModifier element, ITypeInfo type) {
      if (element == null || type == null)
        return;

      if (NeedAddPrimaryAncestor(element as IElement, type.BaseType))
        element.SetPrimaryAncestor(NewTypeReference(type.BaseType));

      ITypeInfo[] interfaces = type.Interfaces;
      if (interfaces != null && interfaces.Length > 0) {
        int n = interfaces.Length;
        for (int i = 0; i < n; i++) {
          ITypeInfo ancestor = interfaces[i];
          ITypeReferenceExpression baseType = NewTypeReference(ancestor);
          element.AddSecondaryAncestor(baseType);
        }
      }
    }
    #endregion

    #region Types
    /// <summary>
    /// ComImport and Serializable come from the type's own flags. Dependency-property overrides are
    /// recorded last, after the class is fully configured.
    /// </summary>
    IClassElement NewClass(ITypeInfo type) {
      IClassElement element = CreateClass(GetName(type));
      ITypeElementModifier mods = element as ITypeElementModifier;

      SetTypeParameters(mods, type, type.ParentType);
      SetBaseTypes(mods, type);
      SetAccessModifiers(mods, type);
      SetAttributes(mods, type, type.IsImport, type.IsSerializable);

      SetDependencyOverrides(type, element);

      return element;
    }

    /// <summary>
    /// Runs only when ParserServices reports that the service is available. For each dependency
    /// property that overrides metadata and has a default value and a registered name, it records
    /// an override: the default value's FullSignature when it is a reference expression, otherwise
    /// its Name. The class is cast directly to IHasDependencyPropertyOverrides.
    /// </summary>
    static void SetDependencyOverrides(ITypeInfo type, IClassElement lClass) {
      if(lClass == null || type == null)
        return;
      if(ParserServices.HasDecompilerService) {
        var dependencyInfos = ParserServices.DecompilerService.GetDependencyInfos(type);
        if(dependencyInfos == null)
          return;
        foreach(var info in dependencyInfos) {
          IDependencyPropertyInfo p = info as IDependencyPropertyInfo;
          if(p != null && p.IsOverrideMetadata && p.DefaultValue != null && !String.IsNullOrEmpty(p.RegisteredName)) {
            string val = p.DefaultValue.Name;
            if(p.DefaultValue is IReferenceExpression)
              val = ((IReferenceExpression)p.DefaultValue).FullSignature;
            ((IHasDependencyPropertyOverrides)lClass).RegisterOverride(p.RegisteredName, val);
          }
        }
      }
    }

    /// <summary>
    /// Modules get no type parameters and no ComImport or Serializable attributes.
    /// </summary>
    IModuleElement NewModule(ITypeInfo type) {
      IModuleElement element = CreateModule(GetName(type));
      ITypeElementModifier mods = element as ITypeElementModifier;

      SetBaseTypes(mods, type);
      SetAccessModifiers(mods, type);
      SetAttributes(mods, type);

      return element;
    }

    /// <summary>
    /// Structs get type parameters but no ComImport or Serializable attributes.
    /// </summary>
    IStructElement NewStruct(ITypeInfo type) {
      IStructElement element = CreateStruct(GetName(type));
      ITypeElementModifier mods = element as ITypeElementModifier;

      SetTypeParameters(mods, type, type.ParentType);
      SetBaseTypes(mods, type);
      SetAccessModifiers(mods, type);
      SetAttributes(mods, type);
      return element;
    }

    /// <summary>
    /// Interfaces can get ComImport but never Serializable.
    /// </summary>
    IInterfaceElement NewInterface(ITypeInfo type) {
      IInterfaceElement element = CreateInterface(GetName(type));
      ITypeElementModifier mods = element as ITypeElementModifier;

      SetTypeParameters(mods, type, type.ParentType);
      SetBaseTypes(mods, type);
      SetAccessModifiers(mods, type);
      SetAttributes(mods, type, type.IsImport, false);

      return element;
    }

    /// <summary>
    /// Enumerations get neither type parameters nor synthesized attributes. Their members come in
    /// later through BuildMember.
    /// </summary>
    IEnumerationElement NewEnumeration(ITypeInfo type) {
      IEnumerationElement element = CreateEnumeration(GetName(type));
      ITypeElementModifier mods = element as ITypeElementModifier;

      SetBaseTypes(mods, type);
      SetAccessModifiers(mods, type);
      SetAttributes(mods, type);
      return element;
    }

    /// <summary>
    /// A case-sensitive comparison against "Invoke", used to find the delegate's signature method.
    /// </summary>
    bool CheckInvokeMethod(IMethodInfo method) {
      if (method == null)
        return false;
      return string.Compare(method.Name, "Invoke") == 0;
    }

    /// <summary>
    /// A delegate's signature comes from its Invoke method: the return type and parameters. Without
    /// one, the delegate returns a simple System.Void reference and has no parameters.
    /// </summary>
    IDelegateElement NewDelegate(ITypeInfo type) {
      if (type == null)
        return null;

      ITypeReferenceExpression typeElement = CreateSimpleTypeReferenceExpression(STR_SystemVoid);
      IParameterInfo[] parameters = null;

      MethodPredicate pred = new MethodPredicate(CheckInvokeMethod);
      IMethodInfo method = type.FindMethod(pred);

      if (method != null) {
        if (method.ReturnType != null)
          typeElement = NewTypeReference(method.ReturnType);
        parameters = method.Parameters;
      }

      IDelegateElement element = CreateDelegate(GetName(type), typeElement);
      IWithParametersModifier elementMods = element as IWithParametersModifier;

      if (parameters != null)
        SetParameters(elementMods, parameters);

      ITypeElementModifier mods = element as ITypeElementModifier;

      SetTypeParameters(mods, type, type.ParentType);
      SetBaseTypes(mods, type);
      SetAccessModifiers(mods, type);
      SetAttributes(mods, type);
      return element;
    }

    /// <summary>
    /// The order of checks matters. Enums are value types, so they are tested before structs.
    /// Metadata delegates are classes, so delegates are tested before IsClass. Any type that
    /// matches nothing falls back to a class.
    /// </summary>
    internal ITypeElement BuildType(ITypeInfo type) {
      if (NeedSkipType(type))
        return null;

      if (_TypeProjection != null && _TypeProjection.IsProjectedType(type))
        return null;

      if (type.IsEnum) {
        return NewEnumeration(type);
      }

      if (type.IsInterface) {
        return NewInterface(type);
      }

      if (type.IsVBModule) {
        return NewModule(type);
      }

      if (type.IsValueType) {
        return NewStruct(type);
      }

      if (type.IsDelegate) {
        return NewDelegate(type);
      }

      if (type.IsClass) {
        return NewClass(type);
      }

      return NewClass(type);
    }
    #endregion

    #region Members
    /// <summary>
    /// Fields of an enum become enum elements, which may be null for hidden fields. Any member kind
    /// not listed gives null.
    /// </summary>
    internal IMemberElement BuildMember(IMemberInfo member) {
      if (member == null)
        return null;

      IMemberInfo typeMember = (IMemberInfo)member;
      if (typeMember is IFieldInfo) {
        IFieldInfo field = (IFieldInfo)member;
        ITypeInfo declaringType = field.ParentType;
        if (declaringType.IsEnum)
          return NewEnumElement(field);
        else
          return NewField(field);
      } else if (typeMember is IMethodInfo) {
        return NewMethod((IMethodInfo)member);
      }
      else if (typeMember is IPropertyInfo) {
        return NewProperty((IPropertyInfo)member);
      } else if (typeMember is IEventInfo) {
        return NewEvent((IEventInfo)member);
      }

      return null;
    }

    /// <summary>
    /// Returns the last dotted segment; for example, "System.Collections" gives "Collections". A
    /// name without a dot comes back as is.
    /// </summary>
    string GetSimpleName(string name) {
      if (name == null || name.Length == 0)
        return string.Empty;

      int pos = name.LastIndexOf(STR_Separator[0]);
      if (pos < 0)
        return name;

      return name.Substring(pos + 1);
    }

    /// <summary>
    /// Builds one namespace element per non-empty simple name. The result is never null.
    /// </summary>
    LiteElementCollection BuildNameSpaces(string[] namespaces) {
      LiteElementCollection res = new LiteElementCollection();
      if (namespaces == null || namespaces.Length == 0)
        return res;

      for (int i = 0; i < namespaces.Length; i++) {
        string name = GetSimpleName(namespaces[i]);
        if (name != null && name.Length != 0)
          res.Add(CreateNamespace(name));
      }
      return res;
    }

    /// <summary>
    /// Types skipped or projected by BuildType are left out. The result is never null.
    /// </summary>
    IElementCollection BuildTypes(ITypeInfo[] types) {
      IElementCollection res = new IElementCollection();
      if (types == null || types.Length == 0)
        return res;

      int n = types.Length;
      for (int i = 0; i < n; i++) {
        ITypeElement type = BuildType(types[i]);
        if (type != null)
          res.Add(type);
      }

      return res;
    }

    /// <summary>
    /// The filter comes from the projection; a member for which it returns true is left out.
    /// Members BuildMember cannot convert are dropped too.
    /// </summary>
    IElementCollection BuildMembers(List<IMemberInfo> members, Predicate<IMemberInfo> projectionFilter) {
      IElementCollection res = new IElementCollection();
      if (members == null || members.Count == 0)
        return res;

      int n = members.Count;
      for (int i = 0; i < n; i++) {
        IMemberInfo info = members[i];
        if (projectionFilter != null && projectionFilter(info))
          continue;
        IMemberElement member = BuildMember(info);
        if (member != null)
          res.Add(member);
      }

      return res;
    }
    #endregion

    #region Type Settings
    /// <summary>
    /// Reuses a type that is already in the collector under its full name and sets
    /// returnFromCollector. Otherwise it builds a new, unattached element, which may be null.
    /// </summary>
    ITypeElement RequestType(IElementCollection collector, ITypeInfo type, out bool returnFromCollector) {
      returnFromCollector = false;
      string name = MetaDataUtils.GetFullTypeName(type);
      LiteElement exist = LiteModelUtils.FindElementByFullName(collector, name, true) as LiteElement;
      if (exist != null) {
        returnFromCollector = true;
        return exist as LiteMetaDataTypeElement;
      }
      return BuildType(type);
    }

    /// <summary>
    /// Walks outward through the declaring types, adding each element as a member of its newly
    /// built or found parent. The walk stops at the first parent that already exists in the
    /// collector, or at one that cannot be built. It returns the outermost element reached, and
    /// nameSpace ends as the namespace of the last parent visited.
    /// </summary>
    ITypeElement BuildParentTypesChain(IElementCollection collector, ITypeInfo type, ITypeElement element, out string nameSpace) {
      nameSpace = null;

      if (element == null || collector == null)
        return null;

      // An element that already has a parent is already linked, so no chain is built.
      if (element.Parent != null)
        return element;

      ITypeInfo parent = type.ParentType;
      ITypeElement el = element;

      while (parent != null) {
        nameSpace = parent.Namespace;
        bool returnFromCollector = false;
        ITypeElement res = RequestType(collector, parent, out returnFromCollector);
        if (res == null)
          break;

        ITypeElementModifier mods = res as ITypeElementModifier;
        if (mods != null)
          mods.AddMember(el as LiteMetaDataMemberElement);
        // For A.B.C with only B already in the collector, C is added to B and the loop stops here,
        // returning C. If nothing exists yet, C goes into a new B, B into a new A, and A is
        // returned.
        if (returnFromCollector)
          break;

        parent = parent.ParentType;
        el = res;
      }

      return el;
    }

    /// <summary>
    /// Maps each member child's signature to the first child with that signature; later duplicates
    /// are ignored. Returns null when the parent has no children collection.
    /// </summary>
    private Hashtable HashChildren(LiteMetaDataTypeElement parent) {
      IElementCollection children = parent.Children;
      if (children == null)
        return null;

      Hashtable res = new Hashtable();
      int n = children.Count;
      for (int i = 0; i < n; i++) {
        IElement el = children[i];
        if (el != null && el is IMemberElement) {
          string archorKey = SignatureBuilder.GetSignature(el);
          if (!res.ContainsKey(archorKey))
            res.Add(archorKey, el);
        }
      }
      return res;
    }

    /// <summary>
    /// Only LiteMetaDataMemberElement items are added. Everything else in the collection is dropped
    /// without notice.
    /// </summary>
    void AddMembers(LiteMetaDataTypeElement parent, IElementCollection members) {
      if (parent == null || members == null)
        return;

      int n = members.Count;
      for (int i = 0; i < n; i++) {
        LiteMetaDataMemberElement child = members[i] as LiteMetaDataMemberElement;
        if (child != null)
          parent.AddMember(child);
      }
    }

    /// <summary>
    /// Only LiteMetaDataNamespaceElement items are attached as children.
    /// </summary>
    void AddNamespaces(LiteMetaDataNamespaceElement parent, LiteElementCollection namespaces) {
      if (parent == null || namespaces == null)
        return;

      int n = namespaces.Count;
      for (int i = 0; i < n; i++) {
        LiteMetaDataNamespaceElement child = namespaces[i] as LiteMetaDataNamespaceElement;
        if (child != null)
          parent.AddChild(child);
      }
    }
        
    /// <summary>
    /// Only LiteMetaDataTypeElement items are attached; nulls and other kinds are skipped.
    /// </summary>
    void AddTypes(LiteMetaDataNamespaceElement parent, IElementCollection types) {
      if (parent == null || types == null)
        return;

      int n = types.Count;
      for (int i = 0; i < n; i++) {
        LiteMetaDataTypeElement child = types[i] as LiteMetaDataTypeElement;
        if (child != null)
          parent.AddChild(child);
      }
    }
    #endregion

    #region Public
    #region Namespaces
    /// <summary>
    /// Makes sure the namespace and every child namespace are present in the collector by full
    /// name. It then builds the types into the collector, where each is placed under its own
    /// namespace. The array of built types is not kept.
    /// </summary>
    public LiteMetaDataNamespaceElement BuildNamespace(LiteElementCollection collector, string fullName, ITypeInfo[] types, string[] childNamespaces) {
      if (collector == null || fullName == null)
        return null;

      LiteMetaDataNamespaceElement namespc = LiteModelUtils.RequestMetaDataNamespace(collector, fullName);

      if (childNamespaces != null)
        for (int i = 0; i < childNamespaces.Length; i++)
          LiteModelUtils.RequestMetaDataNamespace(collector, childNamespaces[i]);

      if (types != null)
        BuildTypes(collector, types);
      return namespc;
    }

    /// <summary>
    /// Unlike BuildNamespace, this attaches children directly to the given element: child
    /// namespaces by their simple name, and types without any collector lookup.
    /// </summary>
    public void BuildNamespaceChildren(LiteMetaDataNamespaceElement element, ITypeInfo[] types, string[] childNamespaces) {
      if (element == null || (types == null && childNamespaces == null))
        return;

      LiteElementCollection namespaces = BuildNameSpaces(childNamespaces);
      if (namespaces != null)
        AddNamespaces(element, namespaces);

      IElementCollection liteTypes = BuildTypes(types);
      if (liteTypes != null)
        AddTypes(element, liteTypes);
    }
    #endregion

    #region Type
    /// <summary>
    /// Projected members are added first. The real members follow, minus those the projection's
    /// filter rejects. Nested types go last and are added as members. Without projected members the
    /// filter stays null and every member is converted.
    /// </summary>
    public void BuildTypeChildren(LiteMetaDataTypeElement element, ITypeInfo type, List<IMemberInfo> members, ITypeInfo[] nestedTypes) {
      if (element == null)
        return;

      Predicate<IMemberInfo> filter = null;
      IEnumerable<ProjectedMember> projectedMembers = _TypeProjection == null ? null : _TypeProjection.GetProjectedMembers(type, out filter);
      if (projectedMembers != null) {
        foreach (ProjectedMember pm in projectedMembers) {
          if (pm != null) {
            LiteMetaDataMemberElement projectedMember = pm.CreateMember(this) as LiteMetaDataMemberElement;
            if (projectedMember != null)
              element.AddMember(projectedMember);
          }
        }
      }
      if(members != null && members.Count > 0) {
        IElementCollection liteMembers = BuildMembers(members, filter);
        if (liteMembers != null)
          AddMembers(element, liteMembers);
      }

      if (nestedTypes != null && nestedTypes.Length > 0) {
        IElementCollection liteTypes = BuildTypes(nestedTypes);
        if (liteTypes != null)
          AddMembers(element, liteTypes);
      }
    }

    /// <summary>
    /// For a nested type, the chain of declaring types is linked first. Its namespace is the type's
    /// own when that is non-empty, otherwise the one found while walking the parents. The top
    /// element is placed into the collector only when it is still unattached. The type itself is
    /// returned, not the top of the chain.
    /// </summary>
    public ITypeElement BuildType(IElementCollection collector, ITypeInfo type) {
      if (collector == null || type == null)
        return null;

      ITypeElement liteType = BuildType(type);
      if (liteType == null)
        return null;

      string ns;
      string typeNs = type.Namespace;
      ITypeElement el = liteType;
      if (type.IsNested) {
        el = BuildParentTypesChain(collector, type, liteType, out ns);
        if (typeNs != null && typeNs.Length > 0)
          ns = typeNs;
      } else {
        ns = typeNs;
      }

      if (ns != null) {
        if (el.Parent == null && el is LiteElement) {
          LiteModelUtils.PlaceElementToCollector(collector, ns, (LiteElement)el);
        }
      }
      return liteType;
    }

    /// <summary>
    /// Returns the types that were built, in input order, leaving out those that were skipped. Null
    /// arguments give an empty array.
    /// </summary>
    public LiteElement[] BuildTypes(LiteElementCollection collector, ITypeInfo[] types) {
      if (collector == null || types == null)
        return new LiteElement[0];

      ArrayList res = new ArrayList();
      int count = types.Length;
      for (int i = 0; i < count; i++) {
        ITypeElement type = BuildType(collector, types[i]);
        if (type != null)
          res.Add(type);
      }
      return (LiteElement[])res.ToArray(typeof(LiteElement));
    }
    #endregion
    #endregion
  }
}
