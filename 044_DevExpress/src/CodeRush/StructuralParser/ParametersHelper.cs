/*
 * Works out which parameters a selected range inside a method, accessor, property or anonymous
 * method would need if it became a method of its own, and builds the matching call with ref/out
 * markers. The public CalculateRequiredParameters overloads check the target and range, gather
 * locals and a name table of locals used in the range, and build a NodesSelection. The private
 * overload then resolves each local between BeginResolve and EndResolve, computes its
 * VariableUsageInfo and picks a direction through GetParamFromOutsideLocal, then
 * GetParamFromInsideLocal. Other helpers test whether a range touches locals declared before it,
 * handle pin_ptr and interior_ptr type names, and list optional parameters.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;

using DevExpress.ZenmeRix.Common;

namespace DevExpress.CodeRush.StructuralParser {
  public class ParametersHelper {
    const string STR_PINPTR = "pin_ptr";
    const string STR_INTERIORPTR = "interior_ptr";
    #region Private Constructor
    /// <summary>
    /// The private constructor stops instances from being created, since every member is static.
    /// </summary>
    private ParametersHelper() {
    }
    #endregion Private Constructor

    #region Private Methods
    /// <summary>
    /// These variable kinds have no written type, so their parameter type must come from the
    /// resolved type.
    /// </summary>
    static bool IsImplicitlyTyped(BaseVariable variable) {
      return variable is ImplicitVariable || variable is LambdaImplicitlyTypedParam || variable is QueryIdent;
    }
    /// <summary>
    /// Only type elements and type references produce a result; any other element, including null,
    /// gives null. The clone is parented under start, and start's file is then used to simplify it,
    /// so the original resolved node is not changed.
    /// </summary>
    static TypeReferenceExpression GetSimpleTypeRef(LanguageElement start, IElement element) {
      TypeReferenceExpression typeRef = null;
      if (element is ITypeElement)
        typeRef = SourceModelUtils.CreateTypeReferenceExpression(element);
      if (element is ITypeReferenceExpression)
        typeRef = SourceModelUtils.CreateTypeReferenceExpression(element);
      if (typeRef == null)
        return null;
      TypeReferenceExpression cloneTypeRef = typeRef.Clone() as TypeReferenceExpression;
      cloneTypeRef.SetParent(start);
      SourceFile cloneFileNode = start.FileNode;
      return GetSimpleTypeRef(cloneFileNode, cloneTypeRef);
    }
    static TypeReferenceExpression GetSimpleTypeRef(SourceFile fileNode, TypeReferenceExpression typeRef) {
      if (typeRef == null)
        return null;
      return SourceModelUtils.SimplifyTypeReference(fileNode, typeRef);
    }
    /// <summary>
    /// Implicitly typed variables use their simplified resolved type. Other variables clone their
    /// declared type so the new Param does not share a node with the original declaration, and fall
    /// back to a reference built from TypeName when none is declared.
    /// </summary>
    static TypeReferenceExpression GetParameterTypeFromVariable(VariableUsageInfo info) {
      if (info == null)
        return null;
      TypeReferenceExpression paramTypeRef = null;
      BaseVariable variable = info.Variable;
      if (IsImplicitlyTyped(variable))
        return GetSimpleTypeRef(variable, info.ResolvedType);

      if (variable.MemberTypeReference != null)
        paramTypeRef = variable.MemberTypeReference.Clone() as TypeReferenceExpression;
      else
        paramTypeRef = new TypeReferenceExpression(info.TypeName);

      return paramTypeRef;
    }
    /// <summary>
    /// Only variables declared outside the range, in languages without implicit pointers, get
    /// changed here. A value type that is not a pointer, not an array and not built in is wrapped
    /// by CreateReferenceType. For example, a struct local declared before the range becomes a
    /// reference type, while an int local stays as it is.
    /// </summary>
    static TypeReferenceExpression GetParameterType(VariableUsageInfo info) {
      TypeReferenceExpression result = GetParameterTypeFromVariable(info);
      if (result == null)
        return null;
      if (!info.IsDeclaredInsideRange) {
        BaseVariable var = info.Variable;
        if (!ParserServices.SupportsImplicitPointers(var)) {
          string languageId = ParserServices.LanguageService.GetLanguageID(var);
          if (info.IsValueType && !result.IsPointerType && !result.IsArrayType && !ParserServices.IsBuiltInType(result.FullSignature, languageId))
            result = SourceModelUtils.CreateReferenceType(result);
        }
      }
      return result;
    }
    /// <summary>
    /// Returns null when there is no variable. The type is set both as MemberTypeReference and as a
    /// detail node, and the direction is given by the caller.
    /// </summary>
    static Param CreateParameter(VariableUsageInfo info, ArgumentDirection direction) {
      if (info.Variable == null)
        return null;
      TypeReferenceExpression actualType = GetParameterType(info);
      Param param = new Param(info.Name);
      SetParameterFlags(param, info.Variable);
      param.MemberTypeReference = actualType;
      param.AddDetailNode(actualType);
      param.Direction = direction;
      return param;
    }
    static void SetParameterFlags(Param parameter, BaseVariable variable) {
      if (parameter == null || variable == null)
        return;
      parameter.IsConst = variable.IsConst;
      parameter.IsConstVolatile = variable.IsConstVolatile;
      parameter.IsAuto = variable.IsAuto;
      parameter.IsRegister = variable.IsRegister;
      parameter.IsVolatile = variable.IsVolatile;
      parameter.IsStatic = variable.IsStatic;
      parameter.IsMutable = variable.IsMutable;
      parameter.IsInline = variable.IsInline;
      parameter.IsVirtual = variable.IsVirtual;
      parameter.IsExplicit = variable.IsExplicit;
      parameter.IsFriend = variable.IsFriend;
      parameter.IsTypeDef = variable.IsTypeDef;
    }
    /// <summary>
    /// Handles locals declared before the range and used inside it; for any other local it returns
    /// null, so that GetParamFromInsideLocal can try instead. The direction starts as none and is
    /// refined step by step from the usage facts.
    /// </summary>
    private static Param GetParamFromOutsideLocal(VariableUsageInfo info, ParametersHelperContext context, NodesSelection selection) {
      if (info == null)
        return null;
      if (!info.IsDeclaredBeforeRange)
        return null;
      if (!info.IsUsedInsideRange)
        return null;
      Param param = CreateParameter(info, ArgumentDirection.none);
      Param varParameter = info.Variable as Param;
      // A local that is itself a ref or out parameter keeps that direction. When the range has
      // return-flow breaks, the decision ends here: a Ref whose first earlier reference was a
      // reassignment becomes RefClearValue, or none if the range never modifies it.
      if (varParameter != null) {
        if (varParameter.IsReferenceParam || varParameter.IsOutParam) {
          param.Direction = varParameter.Direction;
          if (info.HasReturnFlowBreaks) {
            if (info.FirstReferenceBeforeIsReassignment && param.Direction == ArgumentDirection.Ref) {
              param.Direction = ArgumentDirection.RefClearValue;
              if (!info.IsModifiedInsideRange)
                param.Direction = ArgumentDirection.none;
            }
            return param;
          }
        }
      }

      // If the range only reads the value, a Ref after an earlier reassignment and any
      // RefClearValue both fall back to none. An inherited Out or other Ref is kept.
      if (!info.IsModifiedInsideRange) {
        if (info.FirstReferenceBeforeIsReassignment && param.Direction == ArgumentDirection.Ref)
          param.Direction = ArgumentDirection.none;
        else if (param.Direction == ArgumentDirection.RefClearValue)
          param.Direction = ArgumentDirection.none;
        return param;
      }

      // The value written in the range matters when it is read after the range, or again on the
      // next pass of an enclosing loop. A range that assigns first gets Ref, except when it is a
      // single loop node. When code after the range overwrites the value before reading it, and
      // there is no enclosing loop, the write is lost anyway, so none is used unless the context
      // turns this check off.
      if (info.IsUsedAfterRange || info.IsRangeEnclosedInLoop) {
        param.Direction = ArgumentDirection.RefClearValue;
        if (info.FirstReferenceInsideIsReassignment) {
          param.Direction = ArgumentDirection.Ref;
          if (selection.RootNodes.Count == 1 && selection.RootNodes[0].IsLoop)
            param.Direction = ArgumentDirection.RefClearValue;
        }
        if (!info.IsRangeEnclosedInLoop && info.FirstReferenceAfterIsReassignment) {
          if (context == null || context.CheckFirstReferenceAfterIsReassignment)
            param.Direction = ArgumentDirection.none;
        }
      }

      // For a local that is a parameter, a by-value result whose first use inside the range is an
      // assignment yields no parameter at all, unless the context turns this check off.
      if (varParameter != null) {
        if (info.FirstReferenceInsideIsReassignment && param.Direction == ArgumentDirection.none) {
          if (context == null || context.CheckFirstReferenceInsideIsReassignment)
            return null;
        }
        return param;
      }

      // Implicit variables are always passed by reference: Ref when the range assigns them first,
      // otherwise RefClearValue.
      if (info.Variable.IsImplicit) {
        if (info.FirstReferenceInsideIsReassignment)
          param.Direction = ArgumentDirection.Ref;
        else
          param.Direction = ArgumentDirection.RefClearValue;
        return param;
      }

      // An uninitialized local not assigned before the range carries no value in. With none it is
      // dropped, and RefClearValue becomes Ref.
      if (!info.IsInitialized && !info.IsModifiedBeforeRange) {
        if (param.Direction == ArgumentDirection.none)
          return null;
        else if (param.Direction == ArgumentDirection.RefClearValue)
          param.Direction = ArgumentDirection.Ref;
      }

      // An uninitialized local with no earlier reassignment is forced to Ref. It becomes
      // RefClearValue when the range does not assign it first and the language has no out
      // parameters.
      if (!info.IsInitialized && !info.FirstReferenceBeforeIsReassignment) {
        param.Direction = ArgumentDirection.Ref;
        if (!info.FirstReferenceInsideIsReassignment && !ParserServices.SupportsOutParameters(info.Variable))
          param.Direction = ArgumentDirection.RefClearValue;
      }

      return param;
    }
    /// <summary>
    /// Handles locals declared inside the range and read after it, which become Out parameters. For
    /// example, a local declared and set in the range and then printed after it gives Out. It gives
    /// null if the code after the range assigns it before any read.
    /// </summary>
    private static Param GetParamFromInsideLocal(VariableUsageInfo info) {
      if (info == null)
        return null;
      if (!info.IsDeclaredInsideRange)
        return null;
      if (!info.IsUsedAfterRange)
        return null;
      if (info.IsInitialized || info.IsModifiedInsideRange || info.IsUsedInsideRange) {
        if (!info.FirstReferenceAfterIsReassignment)
          return CreateParameter(info, ArgumentDirection.Out);
      }
      return null;
    }
    /// <summary>
    /// True only for a typedef field whose type is a function pointer.
    /// </summary>
    private static bool IsFunctionPointerTypeDef(IElement declaration) {
      if (declaration == null)
        return false;

      IFieldElement fd = declaration as IFieldElement;
      if (fd == null)
        return false;

      if (!fd.IsTypeDef)
        return false;

      ITypeReferenceExpression type = fd.Type;
      if (type == null)
        return false;

      return type.ElementType == LanguageElementType.TypeFunctionPointer;
    }
    /// <summary>
    /// Returns true only when the element's declared type resolves to a function-pointer typedef.
    /// Otherwise the found declaration is passed back through type, or null if none was found.
    /// </summary>
    private static bool HasFunctionPointerType(ISourceTreeResolver resolver, IElement element, out IElement type) {
      type = null;
      if (resolver == null || element == null)
        return false;

      ITypeReferenceExpression typeRef = null;
      IHasType hasType = element as IHasType;
      if (hasType != null)
        typeRef = hasType.Type;

      IElement decl = resolver.FindFirstDeclaration(typeRef);
      if (decl == null)
        return false;

      if (IsFunctionPointerTypeDef(decl))
        return true;

      type = decl;

      return false;
    }
    /// <summary>
    /// Function-pointer types count as not being value types. In every other case type receives the
    /// resolved element type, which the caller stores as ResolvedType.
    /// </summary>
    private static bool ElementHasValueType(ISourceTreeResolver resolver, IElement element, out IElement type) {
      type = null;
      if (resolver == null || element == null)
        return false;

      if (HasFunctionPointerType(resolver, element, out type))
        return false; //they are always implicit pointers

      type = resolver.ResolveElementType(element);

      return IsValueType(type);
    }

    /// <summary>
    /// In languages without implicit pointers, everything except pointer and array types counts as
    /// a value type, including an unresolved null type. In languages with implicit pointers, only
    /// structs do, and null counts as not being one.
    /// </summary>
    static bool IsValueType(IElement type) {
      bool supportsImplicitPointers = ParserServices.SupportsImplicitPointers(type);
      if (type == null)
        return !supportsImplicitPointers;
      if (type is ITypeReferenceExpression) {
        ITypeReferenceExpression trex = (ITypeReferenceExpression)type;
        if (trex.IsPointerType || trex.IsArrayType)
          return false;
      }
      if (!supportsImplicitPointers)
        return true;
      return type is IStructElement;
    }
    /// <summary>
    /// The outside check runs first. It requires a declaration before the range, and the inside
    /// check requires one inside it, so at most one of them can produce a parameter.
    /// </summary>
    private static Param GetRequiredParameter(ISourceTreeResolver resolver, BaseVariable local, LanguageElementCollection references, NodesSelection selection, ParametersHelperContext context) {
      if (local == null || selection == null)
        return null;
      IElement type;
      bool hasValueType = ElementHasValueType(resolver, local, out type);
      VariableUsageInfo info = VariableUsageInfo.Calculate(resolver, local, references, selection, hasValueType);
      info.ResolvedType = type;
      Param param = GetParamFromOutsideLocal(info, context, selection);
      if (param != null)
        return param;

      param = GetParamFromInsideLocal(info);

      return param;
    }
    /// <summary>
    /// True when the local is the iteration variable of its parent foreach.
    /// </summary>
    static bool IsForeachInitalizerDeclaration(BaseVariable local) {
      ForEach parentForeach = local.Parent as ForEach;
      if (parentForeach == null)
        return false;

      return parentForeach.LoopVariable == local;
    }
    /// <summary>
    /// Locals are skipped when their name is missing from usedLocals. When referencesHash is given,
    /// locals absent from it or with no references are also skipped; without it, null references
    /// are passed on. A parameter whose name is already in list is dropped, so the first local with
    /// that name wins. Each kept parameter adds one argument to callingSide, in the order of
    /// locals.
    /// </summary>
    private static void CalculateRequiredParameters(LanguageElementCollection list, LanguageElementCollection locals, Hashtable referencesHash, NodesSelection selection, Hashtable usedLocals, IDictionary<IElement, IElement> paramToDeclarationMap, ParametersHelperContext context, out LanguageElement callingSide) {
      callingSide = null;
      if (list == null || locals == null || selection == null)
        return;
      ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
      // EndResolve sits in the finally block, so the resolve session is closed even when a step
      // throws.
      resolver.BeginResolve();
      try {
        callingSide = new MethodCallExpression((Expression)null);
        for (int i = 0; i < locals.Count; i++) {
          BaseVariable local = locals[i] as BaseVariable;
          if (local == null)
            continue;
          if (usedLocals != null)
            if (!usedLocals.ContainsKey(local.Name))
              continue;
          LanguageElementCollection references = null;
          if (referencesHash != null && referencesHash.ContainsKey(local))
            references = referencesHash[local] as LanguageElementCollection;
          if (referencesHash != null && (references == null || references.Count <= 0))
            continue;
          Param arg = GetRequiredParameter(resolver, local, references, selection, context);
          if ((arg != null) && (SourceModelUtils.FindElement(list, arg.Name) == null)) {
            // A foreach iteration variable is always passed by value.
            if (IsForeachInitalizerDeclaration(local))
              arg.Direction = ArgumentDirection.none;
            list.Add(arg);
            if (paramToDeclarationMap != null)
              paramToDeclarationMap.Add(arg, local);
            Expression argExpr = new ElementReferenceExpression(local.Name);
            // Only arguments with a direction are wrapped, so by-value arguments stay plain
            // references.
            if (arg.Direction != ArgumentDirection.none) {
              argExpr = new ArgumentDirectionExpression(arg.Direction, argExpr);
            }
            (callingSide as MethodCallExpression).AddArgument(argExpr);
          }
        }
      }
      finally {
        resolver.EndResolve();
      }
    }

    /// <summary>
    /// Stops at the first variable that is declared before the range and is used or modified inside
    /// it.
    /// </summary>
    static bool ContainsLocalReferences(IEnumerable<BaseVariable> variables, NodesSelection selection) {
      if (variables == null || selection == null)
        return false;

      foreach (BaseVariable variable in variables) {
        if (variable == null)
          continue;
        VariableUsageInfo info = VariableUsageInfo.Calculate(variable, selection);
        if (info.IsDeclaredBeforeRange) {
          if (info.IsUsedInsideRange || info.IsModifiedInsideRange)
            return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Collects the names of local references found within the range, keyed with the language's
    /// case sensitivity. Only the first element per name is kept, since the table serves purely as
    /// a name filter.
    /// </summary>
    static Hashtable GetPossibleUsedLocalsHash(LanguageElement target, SourceRange range) {
      bool caseSensitive = ParserServices.LanguageService.IsLanguageCaseSensitive(target);
      Hashtable result = HashtableUtils.CreateHashtable(caseSensitive);
      LocalNameFilter filter = new LocalNameFilter(range);
      ElementEnumerable locals = new ElementEnumerable(target, filter, true);
      foreach (LanguageElement local in locals) {
        if (!result.ContainsKey(local.Name))
          result.Add(local.Name, local);
      }
      return result;
    }
    #endregion
    #region Public Methods
    /// <summary>
    /// These overloads fill the omitted arguments with null and all end in the full overload.
    /// </summary>
    public static LanguageElementCollection CalculateRequiredParameters(LanguageElement target, SourceRange range) {
      LanguageElement callingSide;
      return CalculateRequiredParameters(target, range, out callingSide);
    }
    public static LanguageElementCollection CalculateRequiredParameters(LanguageElement target, SourceRange range, ParametersHelperContext context) {
      LanguageElement callingSide;
      return CalculateRequiredParameters(target, range, null, null, null, context, out callingSide);
    }
    public static LanguageElementCollection CalculateRequiredParameters(LanguageElement target, SourceRange range, out LanguageElement callingSide) {
      return CalculateRequiredParameters(target, range, null, null, null, out callingSide);
    }
    public static LanguageElementCollection CalculateRequiredParameters(LanguageElement target, SourceRange range, LanguageElementCollection locals, Hashtable referencesHash) {
      LanguageElement callingSide;
      return CalculateRequiredParameters(target, range, locals, referencesHash, null, out callingSide);
    }
    public static LanguageElementCollection CalculateRequiredParameters(LanguageElement target, SourceRange range, LanguageElementCollection locals, Hashtable referencesHash, IDictionary<IElement, IElement> paramToDeclarationMap, out LanguageElement callingSide) {
      return CalculateRequiredParameters(target, range, locals, referencesHash, paramToDeclarationMap, null, out callingSide);
    }
    /// <summary>
    /// Always returns a collection, which is empty and leaves callingSide null when the target is
    /// null, the range is empty, the target is not one of the four allowed kinds, or the range lies
    /// outside it.
    /// </summary>
    public static LanguageElementCollection CalculateRequiredParameters(LanguageElement target, SourceRange range, LanguageElementCollection locals, Hashtable referencesHash, IDictionary<IElement, IElement> paramToDeclarationMap, ParametersHelperContext context, out LanguageElement callingSide) { 
      callingSide = null;
      LanguageElementCollection result = new LanguageElementCollection();
      if (target == null || range == SourceRange.Empty)
        return result;

      if (!(target is Method) && !(target is Accessor) && !(target is Property)
        && !(target is AnonymousMethodExpression))
        return result;

      if (!target.Range.Contains(range))
        return result;

      // Locals supplied by the caller are used as given; otherwise every local declaration of the
      // target is collected.
      LanguageElementCollection localsList = locals;
      if (localsList == null) {
        ArrayList localNodes = SourceModelUtils.CollectLocalDeclarations(target);
        localsList = new LanguageElementCollection();
        localsList.AddRange(localNodes);
      }
      Hashtable usedLocalsHash = GetPossibleUsedLocalsHash(target, range);
      NodesSelection selection = NodesSelection.Get(target, range);
      CalculateRequiredParameters(result, localsList, referencesHash, selection, usedLocalsHash, paramToDeclarationMap, context, out callingSide);
      return result;
    }
    /// <summary>
    /// Any scope is accepted here, unlike the overload below, which limits the target kind.
    /// </summary>
    public static bool ContainsLocalReferences(LanguageElement scope, SourceRange range, IEnumerable<BaseVariable> variables) {
      if (scope == null || range == SourceRange.Empty)
        return false;

      if (!scope.Range.Contains(range))
        return false;

      NodesSelection selection = NodesSelection.Get(scope, range);
      return ContainsLocalReferences(variables, selection);
    }
    public static bool ContainsLocalReferences(LanguageElement target, SourceRange range) {
      if (target == null || range == SourceRange.Empty)
        return false;

      // Anonymous methods are not accepted here, although CalculateRequiredParameters accepts
      // them.
      if (!(target is Method) && !(target is Accessor) && !(target is Property))
        return false;

      if (!target.Range.Contains(range))
        return false;

      ArrayList localNodes = SourceModelUtils.CollectLocalDeclarations(target);
      IEnumerable<BaseVariable> locals = null;
      if (localNodes != null)
        locals = ArrayEx.Convert<object, BaseVariable>(localNodes.ToArray());
      NodesSelection selection = NodesSelection.Get(target, range);
      return ContainsLocalReferences(locals, selection);
    }
    /// <summary>
    /// A non-pin type is returned unchanged, as the same instance. Otherwise a new interior_ptr
    /// reference is built with deep-cloned type arguments and an empty range. For example,
    /// pin_ptr&lt;int&gt; becomes interior_ptr&lt;int&gt;.
    /// </summary>
    public static TypeReferenceExpression ConvertPinToInteriorPtr(TypeReferenceExpression type) {
      if (type == null)
        return null;
      if (!IsPinPtrPointer(type))
        return type;
      TypeReferenceExpressionCollection typeArgs = type.TypeArguments;
      if (typeArgs != null)
        typeArgs = typeArgs.DeepClone() as TypeReferenceExpressionCollection;
      TypeReferenceExpression newType = new TypeReferenceExpression(STR_INTERIORPTR, typeArgs, SourceRange.Empty);
      return newType;
    }
    /// <summary>
    /// Matches a name that starts with "pin_ptr&lt;", or a generic type whose name is exactly
    /// "pin_ptr". A plain non-generic "pin_ptr" gives false, and the comparison is case-sensitive.
    /// </summary>
    public static bool IsPinPtrPointer(TypeReferenceExpression type) {
      if (type == null)
        return false;
      string name = type.Name;
      if ((name == null) || (name.Length == 0))
        return false;
      if (name.StartsWith(STR_PINPTR + "<"))
        return true;
      if (!type.IsGeneric)
        return false;
      return String.Compare(name, STR_PINPTR, false) == 0;
    }
    /// <summary>
    /// Uses the same rules as IsPinPtrPointer, but for interior_ptr.
    /// </summary>
    public static bool IsInteriorPtrPointer(TypeReferenceExpression type) {
      if (type == null)
        return false;
      string name = type.Name;
      if ((name == null) || (name.Length == 0))
        return false;
      if (name.StartsWith(STR_INTERIORPTR + "<"))
        return true;
      if (!type.IsGeneric)
        return false;
      return String.Compare(name, STR_INTERIORPTR, false) == 0;
    }
    public static bool HasPinPtrPointers(MemberWithParameters member) {
      if (member == null)
        return false;
      return HasPinPtrPointers(member.MemberTypeReference, member.Parameters);
    }
    /// <summary>
    /// Checks the return type first, then each parameter. Every element of parameters is cast to
    /// Param.
    /// </summary>
    public static bool HasPinPtrPointers(TypeReferenceExpression type, LanguageElementCollection parameters) {
      if (type == null && parameters == null)
        return false;
      if (IsPinPtrPointer(type))
        return true;
      if (parameters == null)
        return false;
      foreach (Param parameter in parameters) {
        if (IsPinPtrPointer(parameter.MemberTypeReference))
          return true;
      }
      return false;
    }
    /// <summary>
    /// Returns null when there is no element or no parameter list. Otherwise it returns the
    /// optional parameters in declaration order, which may be an empty collection.
    /// </summary>
    public static IElementCollection GetOptionalParameters(IWithParameters element) {
      if (element == null || element.Parameters == null)
        return null;
      IElementCollection result = new IElementCollection();
      IParameterElementCollection parameters = element.Parameters;
      foreach (IParameterElement parameter in parameters) {
        if (parameter.IsOptional)
          result.Add(parameter);
      }
      return result;
    }
    #endregion Public Methods
  }
  /// <summary>
  /// When no context is passed, both checks in GetParamFromOutsideLocal apply. A new context has
  /// both flags false, so it turns both checks off until they are set.
  /// </summary>
  public class ParametersHelperContext {
    public bool CheckFirstReferenceAfterIsReassignment { get; set; }
    public bool CheckFirstReferenceInsideIsReassignment { get; set; }
  }
}
