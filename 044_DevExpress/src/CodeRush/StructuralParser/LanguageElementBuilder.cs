/*
 * Converts Visual Studio EnvDTE code-model elements into structural-parser LanguageElement nodes.
 * CreateAppropriateLanguageElement picks a factory by the element's Kind, and ToLanguageElement
 * adds a source range when the element lives in the project. CreateFromCodeElement then fills in
 * members fetched through the code-model service, one level deep or recursively when full is true.
 * CompleteElement adds to an existing node only the children it does not yet hold, comparing name,
 * kind and, for functions and properties, signature. The collector overload of Build files the
 * result under the namespace path taken from GetNamespaceFullName.
 */
namespace DevExpress.CodeRush.StructuralParser {
  using System;

  using BF = System.Reflection.BindingFlags;

  using DevExpress.ZenmeRix.MetaData;

  /// <summary>
  /// Every member is static and the constructor is private, so the class is never instantiated.
  /// </summary>
  public class LanguageElementBuilder {
    /// <summary>
    /// Used by GetNamespaceFullName to cut the last segment off a dotted namespace name.
    /// </summary>
    private const char CHAR_Separator = '.';
    private LanguageElementBuilder() {
    }
    
    /// <summary>
    /// Maps DTE access to MemberVisibility: protected becomes Family, project becomes Assembly, and
    /// both combined project/protected kinds become FamilyOrAssembly. Any value not listed falls
    /// through to Default.
    /// </summary>
    private static MemberVisibility GetMemberVisibility(EnvDTE.vsCMAccess access) {
      switch (access) {
        case EnvDTE.vsCMAccess.vsCMAccessPublic: return MemberVisibility.Public;
        case EnvDTE.vsCMAccess.vsCMAccessPrivate: return MemberVisibility.Private;
        case EnvDTE.vsCMAccess.vsCMAccessProtected: return MemberVisibility.Family;
        case EnvDTE.vsCMAccess.vsCMAccessProject: return MemberVisibility.Assembly;
        case EnvDTE.vsCMAccess.vsCMAccessProjectOrProtected: return MemberVisibility.FamilyOrAssembly;
        case EnvDTE.vsCMAccess.vsCMAccessAssemblyOrFamily: return MemberVisibility.FamilyOrAssembly;
        default: return MemberVisibility.Default;
      }
    }
    
    private static void SetAccessModifiers(AccessSpecifiedElement element, EnvDTE.vsCMAccess access) {
      element.SetVisibility(GetMemberVisibility(access));
    }
    
    /// <summary>
    /// Only the short Name is copied; no visibility or source range is set here.
    /// </summary>
    private static LanguageElement NewNamespace(EnvDTE.CodeNamespace nameSpace) {
      Namespace langElt = new Namespace(nameSpace.Name);
      return langElt;
    }
    
    private static LanguageElement NewClass(EnvDTE.CodeClass codeClass) {
      Class classElement = new Class(codeClass.Name);
      SetAccessModifiers(classElement, codeClass.Access);
      return classElement;
    }
    
    private static LanguageElement NewStruct(EnvDTE.CodeStruct codeStruct) {
      Struct structElement = new Struct(codeStruct.Name);
      SetAccessModifiers(structElement, codeStruct.Access);
      return structElement;
    }
    
    private static LanguageElement NewDelegateDefinition(EnvDTE.CodeDelegate codeDelegate) {
      DelegateDefinition definitionElt = new DelegateDefinition(codeDelegate.Name);
      SetAccessModifiers(definitionElt, codeDelegate.Access);
      return definitionElt;
    }
    
    private static LanguageElement NewEnumeration(EnvDTE.CodeEnum codeEnum) {
      Enumeration enumElement = new Enumeration(codeEnum.Name);
      SetAccessModifiers(enumElement, codeEnum.Access);
      return enumElement;
    }
    
    private static LanguageElement NewInterface(EnvDTE.CodeInterface codeInterface) {
      Interface interfaceElt = new Interface(codeInterface.Name);
      SetAccessModifiers(interfaceElt, codeInterface.Access);
      return interfaceElt;
    }
    
    /// <summary>
    /// Takes a plain CodeElement, so only the name is carried over, with no type or visibility.
    /// </summary>
    private static LanguageElement NewEvent(EnvDTE.CodeElement codeEvent) {
      Event eventElt = new Event(codeEvent.Name);
      return eventElt;
    }
    
    /// <summary>
    /// The type is the textual form DTE reports through AsString; it is not resolved.
    /// </summary>
    private static LanguageElement NewVariable(EnvDTE.CodeVariable codeVariable) {
      string typeName = codeVariable.Type.AsString;
      Variable variableElt = new Variable(typeName, codeVariable.Name);
      return variableElt;
    }
    
    /// <summary>
    /// Returns a new empty collection, not null, when the input is null or empty. Entries of any
    /// other kind are skipped, so three items of which one is not a parameter yield two Params.
    /// </summary>
    private static LanguageElementCollection NewParameters(EnvDTE.CodeElements elements) {
      if (elements == null)
        return new LanguageElementCollection();
        
      int elementsCount = elements.Count;
        if (elementsCount == 0)
          return new LanguageElementCollection();

        LanguageElementCollection paramCollection = new LanguageElementCollection();
        // DTE collections are indexed from 1, hence the loop runs from 1 to Count inclusive.
        for (int i = 1; i <= elementsCount; i++) {
          EnvDTE.CodeElement element = elements.Item(i);
          if (element.Kind != EnvDTE.vsCMElement.vsCMElementParameter)
            continue;
          EnvDTE.CodeParameter codeParam = (EnvDTE.CodeParameter)element;
          string paramType = codeParam.Type.AsString;
          Param paramElement = new Param(paramType, codeParam.Name);
          paramCollection.Add(paramElement);
        }
        return paramCollection; 
    }
    
    /// <summary>
    /// A null function yields null. Kinds other than constructor, destructor, sub and function
    /// leave MethodType at whatever Method sets by default.
    /// </summary>
    private static LanguageElement NewMethod(EnvDTE.CodeFunction function) {
      if (function == null)
        return null;
      string returnType = function.Type.AsString;
      Method methodElement = new Method(returnType, function.Name);
      if (function.FunctionKind == EnvDTE.vsCMFunction.vsCMFunctionConstructor) {
        methodElement.MethodType = MethodTypeEnum.Constructor;
      } else if (function.FunctionKind == EnvDTE.vsCMFunction.vsCMFunctionDestructor) {
        methodElement.MethodType = MethodTypeEnum.Destructor;
      } else if (function.FunctionKind == EnvDTE.vsCMFunction.vsCMFunctionSub) {
        methodElement.MethodType = MethodTypeEnum.Void;
      } else if (function.FunctionKind == EnvDTE.vsCMFunction.vsCMFunctionFunction) {
        methodElement.MethodType = MethodTypeEnum.Function;
      }

      LanguageElementCollection paramCollection = null;
      // Reading Parameters can throw from the DTE side; the exception is swallowed and
      // paramCollection stays null when it is passed to SetParameters.
      try {
        paramCollection = NewParameters(function.Parameters);
      } catch {
      }
      methodElement.SetParameters(paramCollection);
      return methodElement;
    }
    
    /// <summary>
    /// Adds an empty Get or Set node for each accessor that exists. The indexer parameters are
    /// taken from the getter, or from the setter only when there is no usable getter.
    /// </summary>
    private static LanguageElement NewProperty(EnvDTE.CodeProperty property) {
      if (property == null)
        return null;
      string propType = property.Type.AsString;
      Property propElement = new Property(propType, property.Name);
      // Any exception inside this block is swallowed, so the property comes back with whatever
      // accessor nodes were added before the failure.
      try {
        string prototype = property.get_Prototype((int)EnvDTE.vsCMPrototype.vsCMPrototypeUniqueSignature);
        Method prototypeProvider = null;
        if (property.Getter != null) {
          LanguageElement getter = NewMethod(property.Getter);
          if (getter != null)
            prototypeProvider = (Method)getter;
          Get getExpression = new Get();
          propElement.AddNode(getExpression);
        }
        if (property.Setter != null) {
          LanguageElement setter = NewMethod(property.Setter);
          if(setter != null && prototypeProvider == null)
            prototypeProvider = (Method)setter;
          Set getExpression = new Set();
          propElement.AddNode(getExpression);
        }
        if(prototypeProvider != null)
          propElement.SetParameters(prototypeProvider.Parameters);
      } catch {
      }
      return propElement;
    }
    
    /// <summary>
    /// Kinds without a case, parameters for example, return null, and ToLanguageElement then drops
    /// them.
    /// </summary>
    private static LanguageElement CreateAppropriateLanguageElement(EnvDTE.CodeElement element) {
      switch (element.Kind) {
        case EnvDTE.vsCMElement.vsCMElementNamespace:
          return NewNamespace((EnvDTE.CodeNamespace)element);
        case EnvDTE.vsCMElement.vsCMElementClass:
          return NewClass((EnvDTE.CodeClass)element);
        case EnvDTE.vsCMElement.vsCMElementStruct:
          return NewStruct((EnvDTE.CodeStruct)element);
        case EnvDTE.vsCMElement.vsCMElementDelegate:
          return NewDelegateDefinition((EnvDTE.CodeDelegate)element);
        case EnvDTE.vsCMElement.vsCMElementEnum:
          return NewEnumeration((EnvDTE.CodeEnum)element);
        case EnvDTE.vsCMElement.vsCMElementInterface:
          return NewInterface((EnvDTE.CodeInterface)element);
        case EnvDTE.vsCMElement.vsCMElementFunction:
          return NewMethod((EnvDTE.CodeFunction)element);
        case EnvDTE.vsCMElement.vsCMElementProperty:
          return NewProperty((EnvDTE.CodeProperty)element);
        case EnvDTE.vsCMElement.vsCMElementEvent:
          return NewEvent(element);
        // A variable whose parent is a CodeEnum is an enum member and becomes an EnumElement
        // carrying only its name.
        case EnvDTE.vsCMElement.vsCMElementVariable: {
            EnvDTE.CodeVariable varible = element as EnvDTE.CodeVariable;
            if (varible.Parent is EnvDTE.CodeEnum)
              return new EnumElement(element.Name);
            return NewVariable(varible);
          }
        default:
          return null;
      }
    }
    
    /// <summary>
    /// Line and character offset are copied as DTE reports them, with no conversion.
    /// </summary>
    private static SourcePoint GetSourcePoint(EnvDTE.TextPoint point) {
      return new SourcePoint(point.Line, point.LineCharOffset);
    }
    
    private static SourceRange GetSourceRange(EnvDTE.CodeElement codeElement, EnvDTE.vsCMPart part) {
      EnvDTE.TextPoint start = codeElement.GetStartPoint(part);
      EnvDTE.TextPoint end = codeElement.GetEndPoint(part);
      return new SourceRange(GetSourcePoint(start), GetSourcePoint(end));
    }
    
    /// <summary>
    /// Uses the whole element's start and end points rather than a specific part.
    /// </summary>
    private static SourceRange GetSourceRange(EnvDTE.CodeElement codeElement) {
      EnvDTE.TextPoint start = codeElement.StartPoint;
      EnvDTE.TextPoint end = codeElement.EndPoint;
      return new SourceRange(GetSourcePoint(start), GetSourcePoint(end));
    }

    private static void SetCoordinates(LanguageElement target, EnvDTE.CodeElement codeElement) {
      target.SetRange(GetSourceRange(codeElement));
    }

    /// <summary>
    /// Returns null for null input or an unsupported kind. The range is set only when InfoLocation
    /// is project, so elements from other locations, such as referenced assemblies, are left
    /// without one.
    /// </summary>
    private static LanguageElement ToLanguageElement(EnvDTE.CodeElement element) {
      if (element == null)
        return null;

      LanguageElement languageElt = CreateAppropriateLanguageElement(element);
      if (languageElt == null)
        return null;

      if (element.InfoLocation == EnvDTE.vsCMInfoLocation.vsCMInfoLocationProject)
        SetCoordinates(languageElt, element);

      return languageElt;
    }
    
    private static LanguageElement CreateFromCodeElement(EnvDTE.CodeElement element) {
      return CreateFromCodeElement(element, false);
    }
    /// <summary>
    /// Methods, properties and variables are returned as leaves, without members. For other kinds,
    /// full false adds one level of members and full true builds every level. If ToLanguageElement
    /// yields null, BuildChildren returns at once on the null parent and null is returned.
    /// </summary>
    private static LanguageElement CreateFromCodeElement(EnvDTE.CodeElement element, bool full) {
      if (element == null)
        return null;
      LanguageElement languageElt = ToLanguageElement(element);
      if (languageElt is Method || languageElt is Property || languageElt is Variable)
        return languageElt;
      BuildChildren(languageElt, element, full);
      return languageElt;
    }
    
    /// <summary>
    /// For a type this returns its containing namespace's full name, or empty when it has none. For
    /// a namespace it returns its parent's name, so "A.B.C" gives "A.B" and "A" gives an empty
    /// string. Any other element gives empty.
    /// </summary>
    private static string GetNamespaceFullName(EnvDTE.CodeElement element) {
      if (element == null)
        return string.Empty;
      if (element is EnvDTE.CodeType) {
        EnvDTE.CodeNamespace codeTypeNamespace = ((EnvDTE.CodeType)element).Namespace;
        if (codeTypeNamespace == null)
          return string.Empty;
        return codeTypeNamespace.FullName;
      } else if (element is EnvDTE.CodeNamespace) {
        string namespaceFullName = ((EnvDTE.CodeNamespace)element).FullName;
        int pos = namespaceFullName.LastIndexOf(CHAR_Separator);
        return pos >= 0 ? namespaceFullName.Substring(0, pos) : string.Empty;
      }
      return string.Empty;
    }

    /// <summary>
    /// Builds the element with one level of members, hands it to PlaceElementToCollector together
    /// with its namespace path, and returns the built element.
    /// </summary>
    private static LanguageElement CodeElementToLanguageElement(LanguageElementCollection collector, EnvDTE.CodeElement element) {
      if (element == null)
        return null;
      LanguageElement languageElt = LanguageElementBuilder.Build(element);
      string namespaceFullName = GetNamespaceFullName(element);
      SourceModelUtils.PlaceElementToCollector(collector, namespaceFullName, languageElt);
      return languageElt;
    }
    
    /// <summary>
    /// Pairs each LanguageElement type with its DTE kind; a type not in the list yields false.
    /// </summary>
    private static bool ElementsTypeMatch(LanguageElement element, EnvDTE.CodeElement codeElement) {
      if (element == null || codeElement == null)
        return false;
      if (element is Namespace)
        return codeElement.Kind == EnvDTE.vsCMElement.vsCMElementNamespace;
      if (element is Struct)
        return codeElement.Kind == EnvDTE.vsCMElement.vsCMElementStruct;
      if (element is Enumeration)
        return codeElement.Kind == EnvDTE.vsCMElement.vsCMElementEnum;
      if (element is Interface)
        return codeElement.Kind == EnvDTE.vsCMElement.vsCMElementInterface;
      if (element is DelegateDefinition)
        return codeElement.Kind == EnvDTE.vsCMElement.vsCMElementDelegate;
      if (element is Class)
        return codeElement.Kind == EnvDTE.vsCMElement.vsCMElementClass;
      if (element is Variable)
        return codeElement.Kind == EnvDTE.vsCMElement.vsCMElementVariable;
      if (element is Method)
        return codeElement.Kind == EnvDTE.vsCMElement.vsCMElementFunction;
      if (element is Property)
        return codeElement.Kind == EnvDTE.vsCMElement.vsCMElementProperty;
      if (element is Event)
        return codeElement.Kind == EnvDTE.vsCMElement.vsCMElementEvent;
      if (element is Param)
        return codeElement.Kind == EnvDTE.vsCMElement.vsCMElementParameter;
      return false;
    }
    
    /// <summary>
    /// Only functions and properties can share a name within a type, so only these need a signature
    /// comparison.
    /// </summary>
    private static bool CanBeOverloaded(EnvDTE.CodeElement codeElement) {
      if (codeElement == null)
        return false;
      return (codeElement.Kind == EnvDTE.vsCMElement.vsCMElementFunction || 
        codeElement.Kind == EnvDTE.vsCMElement.vsCMElementProperty);
    }
    
    /// <summary>
    /// Without a language service the name comes back unchanged, so comparisons then use the raw
    /// parsed type name.
    /// </summary>
    private static string ToFullTypeName(string typeName) {
      if (!ParserServices.HasLanguageService)
        return typeName;
      ILanguageService langService = ParserServices.LanguageService;
      return langService.GetFullTypeName(typeName);
    }
    
    /// <summary>
    /// Compares the lists by position, offsetting by 1 for the DTE side. A null on either side or a
    /// count mismatch fails, so two empty lists match but null and empty do not. Each parsed type,
    /// such as "int", is expanded through ToFullTypeName before it is compared with the DTE
    /// AsString text.
    /// </summary>
    private static bool ParamsMatch(LanguageElementCollection elementParams, EnvDTE.CodeElements codeElementParams) {
      if (elementParams == null || codeElementParams == null)
        return false;
      if (elementParams.Count != codeElementParams.Count)
        return false;
      for (int i = 0; i < elementParams.Count; i++) {
        Param param1 = elementParams[i] as Param;
        EnvDTE.CodeParameter param2 = codeElementParams.Item(i + 1) as EnvDTE.CodeParameter;
        if (param1 == null || param2 == null)
          return false;
        string param1FullTypeName = ToFullTypeName(param1.ParamType);
        string param2FullTypeName = param2.Type.AsString;
        if (param1FullTypeName != param2FullTypeName)
          return false;
      }
      return true;
    }
    
    /// <summary>
    /// Destructors match on kind alone, since they carry no parameters. Every other kind must match
    /// its parameters first; constructors and subs then match on MethodType, and functions on the
    /// expanded return type.
    /// </summary>
    private static bool MethodsMatch(LanguageElement element, EnvDTE.CodeElement codeElement) {
      if (element == null || codeElement == null)
        return false;
      if (!(element is Method))
        return false;
      if (codeElement.Kind != EnvDTE.vsCMElement.vsCMElementFunction)
        return false;
      EnvDTE.CodeFunction function = (EnvDTE.CodeFunction)codeElement;
      Method method = (Method)element;
      if (function.FunctionKind == EnvDTE.vsCMFunction.vsCMFunctionDestructor)
        return method.MethodType == MethodTypeEnum.Destructor;
      if (!LanguageElementBuilder.ParamsMatch(method.Parameters, function.Parameters))
        return false;
      if (function.FunctionKind == EnvDTE.vsCMFunction.vsCMFunctionConstructor)
        return method.MethodType == MethodTypeEnum.Constructor;
      if (function.FunctionKind == EnvDTE.vsCMFunction.vsCMFunctionSub)
        return method.MethodType == MethodTypeEnum.Void;
      string funcReturnType = function.Type.AsString;
      string methodReturnType = ToFullTypeName(method.MemberType);
      return methodReturnType == funcReturnType;
    }
    
    /// <summary>
    /// Parameters are read from the getter, or from the setter when there is no getter. An indexer
    /// must match parameter by parameter, a DTE property with no parameters matches only an element
    /// with none, and the expanded property type must then equal the DTE type text.
    /// </summary>
    private static bool PropertiesMatch(LanguageElement element, EnvDTE.CodeElement codeElement) {
      if (element == null || codeElement == null)
        return false;
      if (!(element is Property))
        return false;
      if (codeElement.Kind != EnvDTE.vsCMElement.vsCMElementProperty)
        return false;
      EnvDTE.CodeProperty codeProperty = (EnvDTE.CodeProperty)codeElement;
      Property property = (Property)element;
      string codePropertyReturnType = codeProperty.Type.AsString;
      string propertyReturnType = ToFullTypeName(property.MemberType); 
      EnvDTE.CodeFunction accessor = codeProperty.Getter != null ? codeProperty.Getter : codeProperty.Setter;
      int codeParamCount = (accessor == null || accessor.Parameters == null) ? 0 : accessor.Parameters.Count;
      if (codeParamCount > 0 && !ParamsMatch(property.Parameters, accessor.Parameters))
        return false;
      if (codeParamCount == 0 && property.Parameters != null && property.Parameters.Count > 0)
        return false;
      return propertyReturnType == codePropertyReturnType;
    }
    
    /// <summary>
    /// Anything that is not a Method goes to PropertiesMatch, which rejects everything but a
    /// Property.
    /// </summary>
    private static bool ReturnTypeAndParamsMatch(LanguageElement element, EnvDTE.CodeElement codeElement) {
      if (element == null || codeElement == null)
        return false;
      if (element is Method)
        return MethodsMatch(element, codeElement);
      else
        return PropertiesMatch(element, codeElement);
    }
    
    /// <summary>
    /// The names have already been compared by the caller; kinds that cannot be overloaded match on
    /// type alone.
    /// </summary>
    private static bool ElementsMatch(LanguageElement element, EnvDTE.CodeElement codeElement) {
      if (!ElementsTypeMatch(element, codeElement))
        return false;
      if (!CanBeOverloaded(codeElement))
        return true;
      return ReturnTypeAndParamsMatch(element, codeElement);
    }
    
    /// <summary>
    /// Scans the parent's direct nodes, ignoring those that are not LanguageElements. A node counts
    /// as loaded when its name is exactly equal and ElementsMatch accepts it.
    /// </summary>
    private static bool IsElementLoaded(LanguageElement parent, EnvDTE.CodeElement codeElement) {
      if (parent == null || codeElement == null)
        return false;
      NodeList parentElements = parent.Nodes;
      for (int i = 0; i < parentElements.Count; i++) {
        if (parentElements[i] is LanguageElement) {
          LanguageElement parentElement = (LanguageElement)parentElements[i];
          if (parentElement.Name != codeElement.Name)
            continue;
          if (!ElementsMatch(parentElement, codeElement))
            continue;
          return true;
        }
      }
      return false;
    }
    
    /// <summary>
    /// Returns null when no code-model service is registered; BuildChildren treats a null
    /// collection as nothing to add.
    /// </summary>
    private static EnvDTE.CodeElements GetMembers(EnvDTE.CodeElement element) {
      if (!ParserServices.HasCodeModelService)
        return null;
      ICodeModelService codeModel = ParserServices.CodeModelService;
      return codeModel.GetMembers(element);
    } 
    
    private static LanguageElement FindElement(LanguageElementCollection elements, string name) {
      return SourceModelUtils.FindElement(elements, name);
    }
    
    private static LanguageElementCollection GetTypesOrNamespaces(LanguageElement element) {
      return SourceModelUtils.GetTypesOrNamespaces(element);
    }

    public static LanguageElement Build(EnvDTE.CodeElement element) {
      return Build(element, false);
    }
    /// <summary>
    /// Null input yields null; otherwise this is CreateFromCodeElement, with full selecting one
    /// level of members or every level.
    /// </summary>
    public static LanguageElement Build(EnvDTE.CodeElement element, bool full) {
      if (element == null)
        return null;
      return CreateFromCodeElement(element, full);
    }

    /// <summary>
    /// Both the collector and the element are required; a null for either returns null without
    /// building anything.
    /// </summary>
    public static LanguageElement Build(LanguageElementCollection collector, EnvDTE.CodeElement element) {
      if (collector == null)
        return null;
      if (element == null)
        return null;
      return CodeElementToLanguageElement(collector, element);
    }

    public static void BuildChildren(LanguageElement parent, EnvDTE.CodeElements children) {
      BuildChildren(parent, children, false);
    }
    /// <summary>
    /// With full false each child is converted alone, with no members of its own; with full true
    /// each child is built recursively. Null children and unsupported kinds are skipped.
    /// </summary>
    public static void BuildChildren(LanguageElement parent, EnvDTE.CodeElements children, bool full) {
      if (parent == null || children == null)
        return;
      for (int i = 1; i <= children.Count; i++) {
        EnvDTE.CodeElement childElt = children.Item(i);
        if (childElt == null)
          continue;
        LanguageElement langElt = null;
        if (!full)
          langElt = ToLanguageElement(childElt);
        else
          langElt = CreateFromCodeElement(childElt, true);
        if (langElt != null)
          parent.AddNode(langElt);
      }
    }
    /// <summary>
    /// Adds only children that IsElementLoaded does not find among the element's nodes. The added
    /// children get no members of their own.
    /// </summary>
    public static void CompleteElement(LanguageElement element, EnvDTE.CodeElements children) {
      if (element == null || children == null)
        return;
      for (int i = 1; i <= children.Count; i++) {
        EnvDTE.CodeElement childElt = children.Item(i);
        if (childElt == null)
          continue;
        if (IsElementLoaded(element, childElt))
          continue;
        LanguageElement langElt = ToLanguageElement(childElt);
        if (langElt != null)
          element.AddNode(langElt);
      }
    }
    public static void BuildChildren(LanguageElement parent, EnvDTE.CodeElement element) {
      BuildChildren(parent, element, false);
    }
    /// <summary>
    /// Members are fetched through the code-model service and then added as in the collection
    /// overload.
    /// </summary>
    public static void BuildChildren(LanguageElement parent, EnvDTE.CodeElement element, bool full) {
      if (parent == null || element == null)
        return;
      EnvDTE.CodeElements children = GetMembers(element);
      BuildChildren(parent, children, full);
    }
  }
}
