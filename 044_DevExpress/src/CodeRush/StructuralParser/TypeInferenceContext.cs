/*
 * Holds the working state for inferring the type arguments of one generic call, for a member's own
 * type parameters or, with no member, for one synthetic variable per argument. Each variable name
 * maps to a TypeVariableContext that holds its state, bounds and fixed element. Each argument maps
 * to its resolved type and to the parameter, or synthesized parameter type, it binds to. Callers
 * add bounds through AddToBounds while CurrentArgument is set, split unfixed variables into
 * independent and dependent sets using the delegate input/output dependence graph, then fix them.
 * GetInferenceTypes reads the results, and several private tables cache declaration, delegate and
 * type-reference lookups for the lifetime of the context.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;

using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using DevExpress.ZenmeRix.Collections;

namespace DevExpress.CodeRush.StructuralParser {
  public  class TypeInferenceContext {
    /// <summary>
    /// May be null; the Resolver property then falls back to ParserServices.SourceTreeResolver and
    /// keeps it here.
    /// </summary>
    private ISourceTreeResolver _Resolver =null;
    /// <summary>
    /// Snapshot of the variable names, built on the first TypeVariables access and never rebuilt,
    /// so it holds fixed and unfixed names alike.
    /// </summary>
    private StringCollection _TypeVariables =null;
    private Hashtable _TypeVariablesContext =null;
    private Hashtable _ArgumentTypes =null;
    /// <summary>
    /// Argument expression to IParameterElement, filled only when a member is given; unmatched
    /// arguments have no entry.
    /// </summary>
    private Hashtable _ArgumentParameterMap =null;
    /// <summary>
    /// Argument expression to a type reference named after that argument's synthetic variable,
    /// filled only in the memberless constructor.
    /// </summary>
    private Hashtable _ArgumentParameterTypeMap =null;
    private bool _InferenceStepFailed =false;
    private bool _SupportParenslessCalls =false;
    /// <summary>
    /// When true, AddToBounds fixes a variable as soon as a bound arrives while CurrentArgument is
    /// the first argument.
    /// </summary>
    private bool _IsVBExtensionMethod =false;
    /// <summary>
    /// Type reference to the delegate found by GetLambdaDelegate; null results are stored too, so a
    /// failed lookup is not repeated.
    /// </summary>
    private Hashtable _DeclarationsCache =null;
    /// <summary>
    /// Type reference to its type declaration, written by both GetDeclaration and GetTypeReference
    /// so each can reuse the other's work.
    /// </summary>
    private Hashtable _RefTypeHash =null;
    /// <summary>
    /// Element to type reference, used by GetTypeReference only when the resolver offers no
    /// resolving cache.
    /// </summary>
    private Hashtable _TypeRefHash =null;
    private IExpression _FirstArgument =null;
    private IExpression _LastArgument =null;
    private IExpression _CurrentArgument =null;

    /// <summary>
    /// Shared setup for the public constructors: creates the caches and derives the language flags
    /// from the first and last arguments.
    /// </summary>
    private TypeInferenceContext(ISourceTreeResolver resolver, IExpression firstArgument, 
				 IExpression lastArgument, IMemberElement member) {
      this._Resolver = resolver;
      _DeclarationsCache = DictionaryFactory.CreateAdaptiveHash();
      _RefTypeHash = DictionaryFactory.CreateAdaptiveHash();
      _TypeRefHash = DictionaryFactory.CreateAdaptiveHash();
      _FirstArgument = firstArgument;
      _LastArgument = lastArgument;
      _SupportParenslessCalls = ParserServices.SupportsParenslessCalls(lastArgument);
      // A null or non-method member makes IsExtensionMethod return false, so the flag needs both a
      // VB call site and an extension method.
      _IsVBExtensionMethod = (ParserServices.IsInVisualBasic(firstArgument) && IsExtensionMethod(member));
    }

    /// <summary>
    /// Variables come from the member's type parameters; a non-generic member leaves the table
    /// null, and TypeVariablesContext later replaces it with an empty one.
    /// </summary>
    public TypeInferenceContext(ISourceTreeResolver resolver, IMemberElement member, IExpressionCollection arguments)
      :this (resolver, GetFirstArgument(arguments), GetLastArgument(arguments), member) {
      ITypeParameterCollection typeParameters = GetTypeParameters(member);
      _TypeVariablesContext = GetTypeInferenceContext(typeParameters);
      _ArgumentTypes = ArgumentsHelper.ResolveArgumentTypes(Resolver, arguments, false);
      _ArgumentParameterMap = GetArgumentParameterMap(member, arguments);
    }

    /// <summary>
    /// Same as the previous constructor, but the caller supplies the argument-type table instead of
    /// having it resolved here.
    /// </summary>
    public TypeInferenceContext(ISourceTreeResolver resolver, IMemberElement member, IExpressionCollection arguments, Hashtable argumentTypes)
      :this (resolver, GetFirstArgument(arguments), GetLastArgument(arguments), member) {
      ITypeParameterCollection typeParameters = GetTypeParameters(member);
      _TypeVariablesContext = GetTypeInferenceContext(typeParameters);
      _ArgumentTypes = argumentTypes;
      _ArgumentParameterMap = GetArgumentParameterMap(member, arguments);
    }

    /// <summary>
    /// Memberless mode: each argument i gets a variable named by GetTypeVariableName(i) and a
    /// parameter type referring to it, so ArgumentParameterMap stays empty and lookups fall back to
    /// ArgumentParameterTypeMap.
    /// </summary>
    public TypeInferenceContext(ISourceTreeResolver resolver, IExpressionCollection arguments)
      :this (resolver, GetFirstArgument(arguments), GetLastArgument(arguments), null) {
      _TypeVariablesContext = GetTypeInferenceContext(arguments);
      _ArgumentTypes = ArgumentsHelper.ResolveArgumentTypes(Resolver, arguments);
      _ArgumentParameterTypeMap = GetArgumentParameterTypeMap(arguments);
    }

    private static bool IsExtensionMethod(IMemberElement member) {
      IMethodElement methodDeclaration = (member as IMethodElement);
      if(methodDeclaration == null)
        return false;
      return methodDeclaration.IsExtensionMethod();
    }

    private static IExpression GetFirstArgument(IExpressionCollection arguments) {
      if(arguments == null || arguments.Count == 0)
	return null;
      return arguments[0];
    }

    /// <summary>
    /// For three arguments this returns arguments[2]; a null or empty collection gives null.
    /// </summary>
    private static IExpression GetLastArgument(IExpressionCollection arguments) {
      if(arguments == null)
	return null;
      int count = arguments.Count;
      if(count == 0)
	return null;
      return arguments[count-1];
    }
	
    private ITypeParameterCollection GetTypeParameters(IMemberElement member) {
      IGenericElement generic = member as IGenericElement;
      if(generic == null)
	return null;
      return generic.TypeParameters;
    }

    /// <summary>
    /// For example, i = 2 gives "X2"; both memberless tables use this, so argument i's parameter
    /// type resolves by name to variable i.
    /// </summary>
    private string GetTypeVariableName(int i) {
      return "X"+i.ToString();
    }

    private Hashtable GetTypeInferenceContext(IExpressionCollection arguments) {
      if(arguments == null)
	return null;
      Hashtable typeVariables = new Hashtable();
      int count = arguments.Count;
      for (int i = 0; i < count; i++) {
	string name = GetTypeVariableName(i);
	if(!string.IsNullOrEmpty(name))
	  typeVariables.Add(name, new TypeVariableContext(name) { IsExpression = true});
      }
      return typeVariables;
    }
	
    private Hashtable GetTypeInferenceContext(ITypeParameterCollection typeParameters) {
      if(typeParameters == null)
	return null;
      Hashtable typeVariables = new Hashtable();
      foreach (ITypeParameter p in typeParameters) {
	if((p != null) && !string.IsNullOrEmpty(p.Name))
	  typeVariables.Add(p.Name, new TypeVariableContext(p));
      }
      return typeVariables;	
    }

    /// <summary>
    /// Always returns a table, empty when the member has no parameter list or there are no
    /// arguments.
    /// </summary>
    private Hashtable GetArgumentParameterMap(IMemberElement member, IExpressionCollection arguments) {
      Hashtable map = new Hashtable();
      if(member == null)
	return map;
      IWithParameters withParameters = member as IWithParameters;
      if(withParameters == null)
	return map;
      if(arguments == null)
	return map;
      int count = arguments.Count;
      for (int i = 0; i < count; i++) {
	IExpression argument = arguments[i];
	IParameterElement parameter = GetParameterForArgument(member, argument, i);
	  if(parameter != null)
	    map.Add(argument, parameter);
      }
      return map;
    }

    private Hashtable GetArgumentParameterTypeMap(IExpressionCollection arguments) {
      if(arguments == null)
	return null;
      Hashtable map = new Hashtable();
      int count = arguments.Count;
      for (int i = 0; i < count; i++) {
	IExpression argument = arguments[i];
	ITypeReferenceExpression parameterType = new TypeReferenceExpression(GetTypeVariableName(i));
	map.Add(argument, parameterType);
      }
      return map;
    }

    /// <summary>
    /// An argument in name := value form (an IAttributeVariableInitializer with a left side) is
    /// matched by name; if that name matches no parameter the result is null and position is not
    /// tried.
    /// </summary>
    private IParameterElement GetParameterForArgument(IMemberElement member, IExpression e, int i) {
      if(member == null || e == null)
	return null;
      IAttributeVariableInitializer attribute = (e as IAttributeVariableInitializer);
      if(attribute != null && attribute.LeftSide != null) {
	string name = attribute.LeftSide.Name;
	return GetNamedParameter(member, name);
      }
      return GetPositionalParameter(member, i);
    }
    
    private IParameterElement GetNamedParameter(IMemberElement member, string name) {
      if(member == null || name == null || name.Length == 0)
	return null;
      IWithParameters withParameters = member as IWithParameters;
      if(withParameters == null)
	return null;
      // String.Compare ignores case exactly when the member's language is not case sensitive; the
      // first parameter whose name matches wins.
      bool caseSensitive = ParserServices.LanguageService.IsLanguageCaseSensitive(member);
      IParameterElementCollection parameters = withParameters.Parameters;
      int count = parameters.Count;
      for (int i = 0; i < count; i++) {
	IParameterElement parameter = parameters[i];
	if(String.Compare(parameter.Name, name, !caseSensitive) == 0)
	  return parameter;
      }
      return null;
    }
    
    /// <summary>
    /// Example: with parameters (a, params rest) and four arguments, index 0 maps to a, and indexes
    /// 1 to 3 map to rest. Without a param array, indexes past the end give null.
    /// </summary>
    private IParameterElement GetPositionalParameter(IMemberElement member, int i) {
      if(member == null || i < 0)
	return null;
      IWithParameters withParameters = member as IWithParameters;
      if(withParameters == null)
	return null;
      IParameterElementCollection parameters = withParameters.Parameters;
      int count = parameters.Count;
      if(count == 0)
	return null;
      if(i >= count) {
	i = count-1;
	IParameterElement param = parameters[i];
	if(!param.IsParamArray)
	  return null;
	return param;
      }
      return parameters[i];
    }

    /// <summary>
    /// The ContainsKey check makes unknown names return null rather than relying on the indexer.
    /// </summary>
    private TypeVariableContext GetTypeVariableContext(string name) {
      if(string.IsNullOrEmpty(name))
	return null;
      if(!TypeVariablesContext.ContainsKey(name))
	return null;
      return TypeVariablesContext[name] as TypeVariableContext;
    }

    private bool IsTypeParameter(ITypeReferenceExpression x) {
      if(x == null)
	return false;
      // The reference only counts as a type parameter of the generic that encloses it, found by
      // GetParentGeneric.
      return x.IsTypeParameter(GetParentGeneric(x));
    }

    /// <summary>
    /// Starts from the element's resolve point when one exists, then takes its parent member, or
    /// its parent type if there is no member. If that single parent is not generic, the result is
    /// null and no further ancestor is tried.
    /// </summary>
    private IGenericElement GetParentGeneric(IElement element) {
      if(element == null)
	return null;
      IHasResolvePoint hasResolvePoint = (element as IHasResolvePoint);
      if(hasResolvePoint != null) {
	IElement resolvePoint = hasResolvePoint.ResolvePoint;
	if(resolvePoint != null)
	  element = resolvePoint;
      }

      IElement parent = element.ParentMember;
      if(parent == null)
	parent = element.ParentType;
      if(parent == null)
	return null;
      return parent as IGenericElement;
    }

    #region Implementation Helpers

    private StringCollection GetTypeVariables() {
      StringCollection typeVariables = new StringCollection();
      // Hashtable enumeration order is unspecified, so the order of TypeVariables is too.
      foreach (DictionaryEntry entry in TypeVariablesContext) {
	typeVariables.Add(entry.Key as string);
      }
      return typeVariables;
    }

    /// <summary>
    /// Only bounds that are type references are copied; other elements are skipped.
    /// </summary>
    private void AddBoundsToTypes(ITypeReferenceExpressionCollectionImpl result, IElementCollection bounds) {
      if(result == null || bounds == null)
	return;
      int count = bounds.Count;
      for (int i = 0; i < count; i++) {
	ITypeReferenceExpression type = (bounds[i] as ITypeReferenceExpression);
	if(type != null)
	  result.Add(type);
      }
    }

    /// <summary>
    /// Picks the element a variable is fixed to from its bounds. A candidate survives only if it
    /// passes a test against every other bound. The test depends on that other bound's direction:
    /// covariant needs HasImplicitConversion(candidate, other), contravariant needs the reverse,
    /// and bivariant needs the types to be equal. Among the survivors, the walk moves to any
    /// element that ret converts to, and gives null when two survivors convert in neither
    /// direction. A single bound skips every test and is returned as is.
    /// </summary>
    private IElement FindFixCoveringElement(List<Tuple<IElement, TypeParameterDirection>> candidates) {
      if(candidates == null)
	return null;
      IElementCollection covering = new IElementCollection();
      int count = candidates.Count;
      for (int i = 0; i < count; i++) {
	var tuple = candidates[i];
	IElement candidate = tuple.Item1;
	bool coveringFailed = false;
	for (int j = 0; j < count; j++) {
	  if(i == j)
	    continue;
	  IElement test = candidates[j].Item1;
	  IElement first, second;
	  switch (candidates[j].Item2) {
	    case TypeParameterDirection.Covariant:
	      first = candidate;
	      second = test;
	      if(!TypeComparer.HasImplicitConversion(Resolver, first, second))
		coveringFailed = true;
	      break;
	    case TypeParameterDirection.Contravariant:
	      first = candidate;
	      second = test;
	      if(!TypeComparer.HasImplicitConversion(Resolver, second, first))
		coveringFailed = true;
	      break;
	    case TypeParameterDirection.Bivariant:
	      first = candidate;
	      second = test;
	      if (!TypeComparer.TypesAreEqual(Resolver, second, first))
		coveringFailed = true;
	      break;
	  }
	  if (coveringFailed)
	    break;
	}
	if (!coveringFailed)
	  covering.Add(candidate);
      }
      // No candidate passed the tests against all other bounds, so the variable cannot be fixed.
      if(covering == null || covering.Count == 0)
	return null;
      // Example: survivors [A, B] where HasImplicitConversion(A, B) holds; ret starts at A and
      // moves to B, so B is returned.
      IElement ret = covering[0];
      foreach (IElement element in covering) {
	if(element == ret)
	  continue;
	if(TypeComparer.HasImplicitConversion(Resolver, ret, element))
	  ret = element;
	else if(!TypeComparer.HasImplicitConversion(Resolver, element, ret)) {
	  return null;
	}
      }
      return ret;
    }

    #endregion

    /// <summary>
    /// True when typeParameter depends on no name in TypeVariables. A variable that depends on
    /// itself, through one argument or a cycle, is therefore never independent.
    /// </summary>
    private bool IsIndependent(IExpressionCollection arguments, string typeParameter) {
      StringCollection unfixed = TypeVariables;
      int count = unfixed.Count;
      for (int i = 0; i < count; i++) {
	string name = unfixed[i];
	if(HasDependence(arguments, typeParameter, name))
	  return false;
      }
      return true;
    }

    /// <summary>
    /// xi depends directly on xj when, for some argument, xj appears among the parameter types of
    /// the delegate behind the argument's parameter type and xi appears in its return type. Output
    /// types exist only for lambdas, anonymous methods and method groups. Example: if a lambda's
    /// parameter type resolves to a delegate taking T and returning R, then R depends directly on
    /// T.
    /// </summary>
    private bool HasDirectDependence(IExpressionCollection arguments, string xi, string xj) {
      if(xi == null || xj == null || arguments == null)
	return false;
      int count = arguments.Count;
      for (int i = 0; i < count; i++) {
	IExpression e = arguments[i];
	ITypeReferenceExpression t = GetParameterTypeForArgument(e);
	ITypeReferenceExpressionCollection inputTypes = GetInputTypes(e, t);
	ITypeReferenceExpressionCollection outputTypes = GetOutputTypes(e, t);
	if (TypeInferenceHelper.ContainsTypeParameter(inputTypes, xj) 
	    && TypeInferenceHelper.ContainsTypeParameter(outputTypes, xi))
	  return true;
      }
      return false;
    }

    /// <summary>
    /// Dependence is transitive: xi depends on xj directly, or through some xk, where xi depends
    /// directly on xk and xk depends on xj.
    /// </summary>
    private bool HasDependence(IExpressionCollection arguments, string xi, string xj) {
      return HasDependence(arguments, xi, xj, new StringCollection());
    }

    /// <summary>
    /// The direct check runs before the visited check, so a revisited xi can still report a direct
    /// link. The shared visited set expands each xi at most once per query, which ends cycles.
    /// </summary>
    private bool HasDependence(IExpressionCollection arguments, string xi, string xj, StringCollection visited) {
      if(HasDirectDependence(arguments, xi, xj))
	return true;
      if(visited.Contains(xi))
	return false;
      visited.Add(xi);
      StringCollection unfixedTypeVariables = TypeVariables;
      int count = unfixedTypeVariables.Count;
      for (int i = 0; i < count; i++) {
	string xk = unfixedTypeVariables[i];
	if(HasDirectDependence(arguments, xi, xk) && HasDependence(arguments, xk, xj, visited))
	  return true;
      }
      return false;
    }

    /// <summary>
    /// True when any name in TypeVariables depends, directly or transitively, on typeParameter.
    /// </summary>
    private bool HasDependsOnTypeParameter(IExpressionCollection arguments, string typeParameter) {
      StringCollection unfixed = TypeVariables;
      int count = unfixed.Count;
      for (int i = 0; i < count; i++) {
	string name = unfixed[i];
	if(HasDependence(arguments, name, typeParameter))
	  return true;
      }
      return false;
    }

    private ISourceTreeResolver Resolver {
      get {
	if(this._Resolver == null)
	  this._Resolver = ParserServices.SourceTreeResolver;
	return this._Resolver;
      }
    }

    /// <summary>
    /// Lazily replaces a null table, as left by a non-generic member, with an empty one so lookups
    /// need no null checks.
    /// </summary>
    private Hashtable TypeVariablesContext {
      get {
	if(_TypeVariablesContext == null)
	  _TypeVariablesContext = DictionaryFactory.CreateAdaptiveHash();
	return _TypeVariablesContext;
      }
    }
    private Hashtable ArgumentTypes {
      get {
	if(_ArgumentTypes == null)
	  _ArgumentTypes = DictionaryFactory.CreateAdaptiveHash();
	return _ArgumentTypes;
      }
    }
    private Hashtable ArgumentParameterTypeMap {
      get {
	if(_ArgumentParameterTypeMap == null)
	  _ArgumentParameterTypeMap = DictionaryFactory.CreateAdaptiveHash();
	return _ArgumentParameterTypeMap;
      }
    }
    /// <summary>
    /// Empty in memberless mode, which makes GetParameterTypeForArgument fall back to
    /// ArgumentParameterTypeMap.
    /// </summary>
    private Hashtable ArgumentParameterMap {
      get {
	if(_ArgumentParameterMap == null)
	  _ArgumentParameterMap = DictionaryFactory.CreateAdaptiveHash();
	return _ArgumentParameterMap;
      }
    }
    public TypeVariableContext GetTypeVariableContext(ITypeParameter x) {
      if(x != null)
	return GetTypeVariableContext(x.Name);
      return null;
    }
    public TypeVariableContext GetTypeVariableContext(ITypeReferenceExpression x) {
      if(x != null)
	return GetTypeVariableContext(x.Name);
      return null;
    }
    /// <summary>
    /// Returns name to fixed element for fixed variables only; unfixed ones are left out.
    /// </summary>
    public Hashtable GetInferenceTypes() {
      Hashtable ret = new Hashtable();
      foreach(DictionaryEntry entry in TypeVariablesContext) {
	var context = entry.Value as TypeVariableContext;
	if(context.State == TypeVariableState.Fixed)
	  ret.Add(entry.Key, context.FixedElement);
      }
      return ret;
    }

    /// <summary>
    /// Substitutes childType inside type in place through IElementModifier. The type is left
    /// unchanged, with replaced false, when the child has no known substitution or the type cannot
    /// be modified.
    /// </summary>
    private ITypeReferenceExpression ReplaceChildTypeReferenceIfNeeded(ITypeReferenceExpression type, ITypeReferenceExpression childType, out  bool replaced) {
      replaced = false;
      if (type == null || childType == null)
	return type;
      bool fixedType = false;
      ITypeReferenceExpression refType = GetTypeReferenceFromVariableContext(childType, out fixedType);
      if (!fixedType)
	return type;
      var mod = type as IElementModifier;
      if (mod == null)
	return type;
      mod.ReplaceChild(childType, refType);
      replaced = true;
      return mod as ITypeReferenceExpression;
    }

    /// <summary>
    /// A reference that names a variable becomes its fixed element, or failing that its first bound
    /// even while unfixed. Any other type is cloned, and its base type and direct type arguments
    /// are substituted one level deep. Example: List&lt;T&gt; with T fixed to int yields a clone
    /// List&lt;int&gt; and fixedType true; with nothing substituted, the original is returned and
    /// the clone is discarded.
    /// </summary>
    public ITypeReferenceExpression GetTypeReferenceFromVariableContext(ITypeReferenceExpression type, out bool fixedType) {
      fixedType = false;
      if (type == null)
	return null;
      TypeVariableContext tvc = GetTypeVariableContext(type);
      if (tvc != null) {
	if (tvc.FixedElement != null) {
	  fixedType = true;
	  return tvc.FixedElement as ITypeReferenceExpression;
	}
	else if (tvc.HasNonEmptyBounds) {
	  fixedType = true;
	  return tvc.Bounds[0].Item1 as ITypeReferenceExpression;
	}
      }
      // Working on a clone keeps ReplaceChild from altering the caller's tree.
      ITypeReferenceExpression ret = type.Clone() as ITypeReferenceExpression;
      if (ret == null)
	return type;
      // Gives the clone the original's parent so it sits at the same place in the tree.
      if (ret is IElementModifier)
	(ret as IElementModifier).SetParent(type.Parent);
      bool replaced = false;
      ret = ReplaceChildTypeReferenceIfNeeded(ret, ret.BaseType, out replaced);
      if (replaced)
	fixedType = true;
      ITypeReferenceExpressionCollection typeArguments = ret.TypeArguments;
      if (typeArguments != null) {
	foreach (ITypeReferenceExpression typeArgument in typeArguments) {
	  ret = ReplaceChildTypeReferenceIfNeeded(ret, typeArgument, out replaced);
	  if (replaced)
	    fixedType = true;
	}
      }
      return fixedType ? ret : type;
    }

    /// <summary>
    /// Builds one type argument per type parameter, in declaration order, and returns null as soon
    /// as any parameter is left unresolved.
    /// </summary>
    public ITypeReferenceExpressionCollection GetInferenceTypes(IGenericElement generic) {
      if(generic == null)
	return null;
      ITypeParameterCollection typeParameters = generic.TypeParameters;
      if(typeParameters == null || typeParameters.Count == 0)
	return null;
      ITypeReferenceExpression t = null;
      IHasType hasType = generic as IHasType;
      if(hasType != null)
	t = hasType.Type;
      ITypeReferenceExpressionCollectionImpl result = new ITypeReferenceExpressionCollectionImpl();
      int count = typeParameters.Count;
      for (int i = 0; i < count; i++) {
	ITypeParameter typeParameter = typeParameters[i];
	ITypeReferenceExpression potentialType = typeParameter.ActivatedType;
	// The unresolved case is tolerated only when the activated type has the same name as the
	// generic's own declared type.
	bool inferenceRequired = (potentialType != null && t != null
				    && t.Name == potentialType.Name);
	bool fixedType;
	ITypeReferenceExpression refType = GetTypeReferenceFromVariableContext(potentialType, out fixedType);
	if (fixedType) {
	  result.Add(refType);
	  continue;
	}
	if(refType == null)
	  refType = TypeInferenceHelper.CreateTypeReference(typeParameter);
	if(refType == null)
	  return null;
	TypeVariableContext tvc = (potentialType == null) ? GetTypeVariableContext(typeParameter) : GetTypeVariableContext(potentialType);
	// refType still carries the variable's own name, so nothing was inferred for it; without the
	// exception above, the whole result is abandoned.
	if(!inferenceRequired
	   && refType != null && tvc != null && refType.Name == tvc.Name)
	  return null;
	if(refType != null)
	  result.Add(refType);
      }
      return result;
    }

    public IElement GetExpressionType(IExpression e) {
      if(e == null)
	return null;
      // The Hashtable indexer yields null for an argument with no resolved type.
      return ArgumentTypes[e] as IElement;
    }

    public ITypeReferenceExpression GetParameterTypeForArgument(IExpression e) {
      if(e == null)
	return null;
      IParameterElement parameter = (ArgumentParameterMap[e] as IParameterElement);
      if(parameter != null) {
	ITypeReferenceExpression type = parameter.Type;
	// For a params parameter declared T[], each argument is checked against the element type T.
	if(parameter.IsParamArray && type != null && type.IsArrayType)
	  return type.BaseType;
	return type;
      }
      return ArgumentParameterTypeMap[e] as ITypeReferenceExpression;
    }

    public bool IsUnfixedTypeParameter(ITypeParameter x) {
      if(x == null)
	return false;
      TypeVariableContext tvc = GetTypeVariableContext(x);
      if(tvc == null)
	return false;
      return (tvc.State == TypeVariableState.UnFixed);
    }
    /// <summary>
    /// Synthetic argument variables skip the type-parameter check. Otherwise a reference that only
    /// shares a variable's name, without being a type parameter of its enclosing generic, is not
    /// treated as unfixed.
    /// </summary>
    public bool IsUnfixedTypeParameter(ITypeReferenceExpression x) {
      TypeVariableContext tvc = GetTypeVariableContext(x);
      if(tvc == null)
	return false;
      if(tvc.IsExpression)
	return (tvc.State == TypeVariableState.UnFixed);
      if(!IsTypeParameter(x)) {
	return false;
      }
      return (tvc.State == TypeVariableState.UnFixed);
    }
    public bool IsUnfixedTypeParameter(string name) {
      if(name == null)
	return false;
      TypeVariableContext tvc = GetTypeVariableContext(name);
      if(tvc == null)
	return false;
      return (tvc.State == TypeVariableState.UnFixed);
    }
    /// <summary>
    /// A reference whose declaration cannot be found is treated as a reference type; only enums and
    /// structs count as value types.
    /// </summary>
    public bool IsReferenceType(ITypeReferenceExpression t) {
      ITypeElement declaration = GetDeclaration(t);
      if(declaration == null)
	return true;
      return !(declaration is IEnumerationElement || declaration is IStructElement);
    }
    /// <summary>
    /// Appends (u, direction) to v's bounds without removing duplicates. The call is ignored when u
    /// is null or v names no known variable. The immediate fixing below depends on the caller
    /// setting CurrentArgument first.
    /// </summary>
    public void AddToBounds(ITypeReferenceExpression v, ITypeReferenceExpression u, TypeParameterDirection direction) {

      if(u == null)
	return;
      TypeVariableContext tvc = GetTypeVariableContext(v);
      if(tvc == null)
	return;
      tvc.Bounds.Add(new Tuple<IElement, TypeParameterDirection>(u, direction));
      if(this._IsVBExtensionMethod && _FirstArgument == _CurrentArgument) {
	tvc.State = TypeVariableState.Fixed;
	tvc.FixedElement = u;
      }
    }

    /// <summary>
    /// Gives null for no bounds, but may return an empty collection when none of the bounds are
    /// type references.
    /// </summary>
    public ITypeReferenceExpressionCollection AddBounds(IElementCollection bounds) {
      if(bounds != null && bounds.Count > 0) {
	ITypeReferenceExpressionCollectionImpl upperBounds = new ITypeReferenceExpressionCollectionImpl();
	AddBoundsToTypes(upperBounds, bounds);
	return upperBounds;
      }
      return null;
    }
    public bool HasNonEmptyBounds(ITypeParameter typeParameter) {
      if(typeParameter == null)
	return false;
      TypeVariableContext tvc = GetTypeVariableContext(typeParameter);
      if(tvc == null)
	return false;
      return tvc.HasNonEmptyBounds;
    }

    public bool HasNonEmptyBounds(string typeParameter) {
      if(typeParameter == null)
	return false;
      TypeVariableContext tvc = GetTypeVariableContext(typeParameter);
      if(tvc == null)
	return false;
      return tvc.HasNonEmptyBounds;
    }


    /// <summary>
    /// Expects x to name a known variable. On failure the variable stays unfixed and its bounds are
    /// kept.
    /// </summary>
    public bool FixTypeVariable(string x) {
      TypeVariableContext tvc = GetTypeVariableContext(x);
      var candidates = new List<Tuple<IElement, TypeParameterDirection>>();
      List<Tuple<IElement, TypeParameterDirection>> bounds = tvc.Bounds;

      candidates.AddRange(bounds);
      IElement lub = FindFixCoveringElement(candidates);
      if(lub == null)
	return false;
      tvc.State = TypeVariableState.Fixed;
      tvc.FixedElement = lub;
      return true;
    }

    /// <summary>
    /// Keeps fixing the remaining names after a failure and reports false if any one failed; null
    /// or empty input also gives false.
    /// </summary>
    public bool FixTypeVariables(StringCollection typeVariables) {
      if(typeVariables == null || typeVariables.Count == 0)
	return false;
      int count = typeVariables.Count;
      bool success = true;
      for (int i = 0; i < count; i++) {
	string t = typeVariables[i];
	if(t != null && !FixTypeVariable(t))
	  success = false;
      }
      return success;
    }

    /// <summary>
    /// Filters the TypeVariables snapshot with the name-based check, which, unlike the
    /// type-reference overload, does not test whether the name is a real type parameter.
    /// </summary>
    public StringCollection GetUnfixedTypeVariables() {
      StringCollection typeVariables = TypeVariables;
      StringCollection unfixedTypeVariables = new StringCollection();
      int count = typeVariables.Count;
      for (int i = 0; i < count; i++) {
	string t = typeVariables[i];
	if(IsUnfixedTypeParameter(t))
	  unfixedTypeVariables.Add(t);
      }
      return unfixedTypeVariables;
    }

    /// <summary>
    /// Moves the independent names out of the caller's list. The backward loop keeps RemoveAt from
    /// shifting indexes not yet visited. Example: [A, B, C] with only B independent leaves [A, C]
    /// and returns [B]; results come out in reverse input order.
    /// </summary>
    public StringCollection GetIndependentTypeVariables(IExpressionCollection arguments, StringCollection unfixedTypeVariables) {
      StringCollection independents = new StringCollection();
      StringCollection typeVariables = TypeVariables;
      int count = unfixedTypeVariables.Count;
      for (int i = count-1; i >=0; i--) {
	string xi = unfixedTypeVariables[i];
	if(IsIndependent(arguments, xi)) {
	  independents.Add(xi);
	  unfixedTypeVariables.RemoveAt(i);
	}
      }
      return independents;
    }

    public StringCollection GetDependentTypeVariables(IExpressionCollection arguments, StringCollection unfixedTypeVariables) {
      StringCollection dependents = new StringCollection();
      StringCollection typeVariables = TypeVariables;
      int count = unfixedTypeVariables.Count;
      for (int i = count-1; i >=0; i--) {
	string xi = unfixedTypeVariables[i];
	// Only variables that already have bounds are taken, so an unbound dependent variable stays in
	// the caller's list.
	if(HasNonEmptyBounds(xi) && !IsIndependent(arguments, xi)) {
	  dependents.Add(xi);
	  unfixedTypeVariables.RemoveAt(i);
	}
      }
      return dependents;
    }
    private Dictionary<ITypeReferenceExpression, ITypeReferenceExpressionCollection> _InputTypesHash;
    private Dictionary<ITypeReferenceExpression, ITypeReferenceExpressionCollection> InputTypesHash {
      get {
	if(_InputTypesHash == null)
	  _InputTypesHash = new Dictionary<ITypeReferenceExpression, ITypeReferenceExpressionCollection>();
	return _InputTypesHash;
      }
    }
    /// <summary>
    /// Cached by t alone, null results included, so every argument with the same parameter-type
    /// reference shares one lookup; e plays no part in it.
    /// </summary>
    public ITypeReferenceExpressionCollection GetInputTypes(IExpression e, ITypeReferenceExpression t) {
      if(t == null)
	return null;
      if(InputTypesHash.ContainsKey(t))
	return InputTypesHash[t];
      ITypeReferenceExpressionCollection value = GetDelegateParameterTypes(t);
      InputTypesHash.Add(t, value);
      return value;
    }
    private Dictionary<ITypeReferenceExpression, ITypeReferenceExpressionCollection> _OutputTypesHash;
    private Dictionary<ITypeReferenceExpression, ITypeReferenceExpressionCollection> OutputTypesHash {
      get {
	if(_OutputTypesHash == null)
	  _OutputTypesHash = new Dictionary<ITypeReferenceExpression, ITypeReferenceExpressionCollection>();
	return _OutputTypesHash;
      }
    }
    public ITypeReferenceExpressionCollection GetOutputTypes(IExpression e, ITypeReferenceExpression t) {
      // Checked before the cache, so other argument kinds get null even when t is already cached.
      if(!TypeInferenceHelper.IsLambdaExpression(e) && !TypeInferenceHelper.IsAnonymousMethod(e) && !TypeInferenceHelper.IsMethodGroup(e, _SupportParenslessCalls))
	return null;
      if(t == null)
	return null;
      if(OutputTypesHash.ContainsKey(t))
	return OutputTypesHash[t];
      // Holds the delegate's return type, or stays empty when t resolves to no delegate.
      ITypeReferenceExpressionCollectionImpl ret = new ITypeReferenceExpressionCollectionImpl();
      ITypeReferenceExpression delegateReturnType = GetDelegateReturnType(t);
      if(delegateReturnType != null)
	ret.Add(delegateReturnType);
      OutputTypesHash.Add(t, ret);
      return ret;
    }

    public IDelegateElement GetLambdaDelegate(ITypeReferenceExpression t) {
      if(t == null)
	return null;
      if(_DeclarationsCache.ContainsKey(t))
	return _DeclarationsCache[t] as IDelegateElement;
      IDelegateElement ret = TypeInferenceHelper.GetLambdaDelegate(Resolver, t);
      _DeclarationsCache.Add(t, ret);
      return ret;
    }
    public ITypeReferenceExpressionCollection GetDelegateParameterTypes(ITypeReferenceExpression t) {
      if(t == null)
	return null;
      IDelegateElement lambdaDelegate = GetLambdaDelegate(t);
      if(lambdaDelegate == null)
	return null;
      return TypeInferenceHelper.GetParameterTypes(lambdaDelegate.Parameters);
    }
    public ITypeReferenceExpression GetDelegateReturnType(ITypeReferenceExpression t) {
      if(t == null)
	return null;
      IDelegateElement lambdaDelegate = GetLambdaDelegate(t);
      if(lambdaDelegate == null)
	return null;
      return lambdaDelegate.Type;
    }

    /// <summary>
    /// A null declaration is cached too. An entry written earlier by GetTypeReference is returned
    /// without resolving.
    /// </summary>
    public ITypeElement GetDeclaration(ITypeReferenceExpression reference) {
      if(reference == null)
	return null;
      if(_RefTypeHash.ContainsKey(reference))
	return _RefTypeHash[reference] as ITypeElement;
      ITypeElement ret = TypeInferenceHelper.GetDeclaration(Resolver, reference);
      _RefTypeHash.Add(reference, ret);
      return ret;
    }
    /// <summary>
    /// Converts an element to a type reference, preferring the resolver's shared cache over the
    /// local _TypeRefHash. It also records the element's declaration for the returned reference, so
    /// GetDeclaration on it needs no resolve.
    /// </summary>
    public ITypeReferenceExpression GetTypeReference(IElement type) {
      if(type == null)
	return null;
      ITypeReferenceExpression ret = null;
      IResolvingCache cache = Resolver.GetResolvingCache();
      if(cache != null) {
	if(cache.ContainsTypeRef(type)) {
	  ret = cache.GetTypeRef(type);
	  // Assigning through the indexer rather than Add tolerates the same cached reference being
	  // returned on repeated calls.
	  _RefTypeHash[ret] = (type is ITypeReferenceExpression) ? TypeInferenceHelper.GetDeclaration(type as ITypeReferenceExpression) : type;
	  return ret;
	}
	ret = TypeInferenceHelper.ConvertToTypeReference(type);
	cache.AddTypeRef(type, ret);
      }
      else {
	if(_TypeRefHash.ContainsKey(type))
	  return _TypeRefHash[type] as ITypeReferenceExpression;
	ret = TypeInferenceHelper.ConvertToTypeReference(type);
	_TypeRefHash.Add(type, ret);
      }
      if(type is ITypeReferenceExpression)
	_RefTypeHash[ret] =  TypeInferenceHelper.GetDeclaration(type as ITypeReferenceExpression) ;
      else
	_RefTypeHash[ret] = type;
      return ret;
    }
    public IParameterElement GetParameterForArgument(IExpression e) {
      if(e == null)
	return null;
      return ArgumentParameterMap[e] as IParameterElement;
    }

    /// <summary>
    /// Builds replacement type arguments: a fixed variable becomes its fixed element, a variable
    /// with exactly one bound becomes that bound, and anything else is kept; null arguments are
    /// dropped. Example: Func&lt;T, R&gt; with T fixed to int and R holding two bounds gives [int,
    /// R] and true.
    /// </summary>
    private bool NeedActivateType(ITypeReferenceExpression type, out IEnumerable<ITypeReferenceExpression> correctedTypeArguments) {
      correctedTypeArguments = null;
      if (type == null)
	return false;
      var typeArguments = type.TypeArguments;
      if (typeArguments == null || typeArguments.Count == 0)
	return false;
      var tempTypeArguments = new List<ITypeReferenceExpression>();
      bool typeArgumentsChanged = false;
      foreach (ITypeReferenceExpression argument in typeArguments) {
	if (argument == null)
	  continue;
	var tvc = GetTypeVariableContext(argument);
	if (tvc == null) {
	  tempTypeArguments.Add(argument);
	  continue;
	}
	var bounds = tvc.Bounds;
	if (tvc.State == TypeVariableState.Fixed) {
	  var fixedElement = tvc.FixedElement as ITypeReferenceExpression;
	  if (fixedElement != null) {
	    tempTypeArguments.Add(fixedElement);
	    typeArgumentsChanged = true;
	    continue;
	  }
	}
	if (bounds == null || bounds.Count != 1) {
	  tempTypeArguments.Add(argument);
	  continue;
	}
	var trefBound = bounds[0].Item1 as ITypeReferenceExpression;
	if (trefBound == null) {
	  tempTypeArguments.Add(argument);
	  continue;

	}
	tempTypeArguments.Add(trefBound);
	typeArgumentsChanged = true;
      }
      correctedTypeArguments = tempTypeArguments;
      return typeArgumentsChanged;
    }

    /// <summary>
    /// Resolves a method-group argument to the single method compatible with its target delegate
    /// type. When inferred type arguments apply, it first re-activates the delegate's generic
    /// template with them; zero or several candidates give null.
    /// </summary>
    public IMethodElement GetMatchingMethod(IExpression e) {
      if(e == null)
	return null;
      IExpression reference = LiteModelUtils.GetMethodGroupReference(e);
      if(reference == null)
	return null;
      ITypeReferenceExpression targetType = GetParameterTypeForArgument(e);
      if(targetType == null)
	return null;
      IDelegateElement lambdaDelegate = GetLambdaDelegate(targetType);
      if(lambdaDelegate == null)
	return null;
      IEnumerable<ITypeReferenceExpression> typeArguments;
      if(NeedActivateType(targetType, out typeArguments)) {
	IGenericElement genericTemplate = lambdaDelegate.GenericTemplate;
	if(genericTemplate == null)
	  return null;
	lambdaDelegate = GenericElementActivator.CreateElement(genericTemplate, typeArguments) as IDelegateElement;
	if(lambdaDelegate == null)
	  return null;
      }
      IElementCollection candidates = TypeInferenceHelper.GetMethodsForMethodGroupReference(_Resolver, reference, lambdaDelegate);
      if(candidates == null || candidates.Count != 1)
	return null;
      return candidates[0] as IMethodElement;
    }

    public bool IsLastArgument(IExpression argument) {
      if(argument == null)
	return false;
      // Compared by reference, so an equal but distinct expression does not match.
      return argument == _LastArgument;
    }

    /// <summary>
    /// Reads the field directly, so memberless mode gives an empty list. Order follows Hashtable
    /// enumeration, not argument order, and parameters are compared by reference.
    /// </summary>
    public IExpressionCollection GetArgumentsForParameter(IParameterElement parameter) {
      LiteExpressionCollection ret = new LiteExpressionCollection();
      if (_ArgumentParameterMap == null)
	return ret;
      foreach (IExpression argument in _ArgumentParameterMap.Keys) {
	IParameterElement param = _ArgumentParameterMap[argument] as IParameterElement;
	if (param == parameter)
	  ret.Add(argument);
      }
      return ret;
    }

    public StringCollection TypeVariables {
      get {
	if(_TypeVariables == null)
	  _TypeVariables = GetTypeVariables();
	return _TypeVariables;
      }
    }
    /// <summary>
    /// Only stored here; setting and reading it is left to callers.
    /// </summary>
    public bool InferenceStepFailed {
      get {return _InferenceStepFailed;}
      set {_InferenceStepFailed = value;}
    }
    /// <summary>
    /// Must be set before AddToBounds when the VB extension-method fixing is to apply to the first
    /// argument.
    /// </summary>
    public IExpression CurrentArgument {
      get {return _CurrentArgument;}
      set {_CurrentArgument = value;}
    }
  }
}
