/*
 * Infers generic type-parameter bindings by matching a declared type reference against an actual
 * type, recording each type-parameter name and its bound type in a shared Hashtable. The public
 * MakeInferring overloads turn the actual type into a reference and call the recursive
 * CollectInferredTypes. That method strips matching pointer levels and reduces array levels, where
 * an array may also match IList`1, ICollection`1 or IEnumerable`1. It then binds a type parameter
 * directly, or finds the declared type among the actual type's bases and recurses pairwise over
 * their type parameters. A name that is already bound must meet a type with the same full name, or
 * inference fails and the table is emptied.
 */
using System;
using System.Collections;

namespace DevExpress.CodeRush.StructuralParser {
  public class TypeInferringHelper {
    /// <summary>
    /// Full names of the interfaces an array may match; IsArrayInterface compares them ignoring
    /// case, and the `1 suffix marks a single type parameter.
    /// </summary>
    const string STR_ListPath = "system.collections.generic.IList`1";
    const string STR_CollectionPath = "system.collections.generic.ICollection`1";
    const string STR_EnumerablePath = "system.collections.generic.IEnumerable`1";
    /// <summary>
    /// Pairs the type parameters of two generic declarations by position and recurses on each
    /// pair's ActivatedType; fails at once if either side is null or not generic, if the counts
    /// differ, or if any pair fails.
    /// </summary>
    static bool CollectInferredTypes(ISourceTreeResolver resolver, IGenericElement source, IGenericElement type, Hashtable inferredTypes) {
      if (source == null || type == null) return false;
      if (!source.IsGeneric || !type.IsGeneric) return false;
      if (source.TypeParameters.Count != type.TypeParameters.Count) return false;
      int count = source.TypeParameters.Count;
      for (int i = 0; i < count; i++) {
        ITypeParameter typeParameter1 = source.TypeParameters[i];
        ITypeParameter typeParameter2 = type.TypeParameters[i];
        ITypeReferenceExpression reference1 = typeParameter1.ActivatedType;
        ITypeReferenceExpression reference2 = typeParameter2.ActivatedType;
        if (!CollectInferredTypes(resolver, reference1, reference2, inferredTypes))
          return false;
      }
      return true;
    }
    static bool IsArrayInterface(ISourceTreeResolver resolver, ITypeReferenceExpression reference) {
      IElement element = reference.GetDeclaration();
      if (element == null) return false;
      string name = element.FullName;
      return string.Compare(name, STR_ListPath, true) == 0 || string.Compare(name, STR_CollectionPath, true) == 0 || string.Compare(name, STR_EnumerablePath, true) == 0;
    }
    /// <summary>
    /// True only when both are arrays of the same rank; a rank-1 array never equals a rank-2 array
    /// here.
    /// </summary>
    static bool IsEqualArrays(ITypeReferenceExpression first, ITypeReferenceExpression second) {
      if (first == null || second == null) return false;
      if (!first.IsArrayType || !second.IsArrayType) return false;
      return first.Rank == second.Rank;
    }
    /// <summary>
    /// True when at least one side is an array and either only one side is an array or the ranks
    /// differ.
    /// </summary>
    static bool IsDifferentArrays(ITypeReferenceExpression first, ITypeReferenceExpression second) {
      if (first == null || second == null) return false;
      if (!first.IsArrayType && !second.IsArrayType) return false;
      if (first.IsArrayType != second.IsArrayType) return true;
      return first.Rank != second.Rank;
    }
    static bool IsPointer(ITypeReferenceExpression reference) {
      return reference.TypeReferenceType == TypeReferenceType.Pointer;
    }
    static bool IsPointers(ITypeReferenceExpression first, ITypeReferenceExpression second) {
      if (first == null || second == null) return false;
      return IsPointer(first) && IsPointer(second);
    }
    /// <summary>
    /// True exactly when one side is a pointer and the other is not; two non-pointers give false.
    /// </summary>
    static bool UnEqualPointers(ITypeReferenceExpression first, ITypeReferenceExpression second) {
      if (first == null || second == null) return false;
      bool firstIsPointer = IsPointer(first);
      bool secondIsPointer = IsPointer(second);
      if (!firstIsPointer && !secondIsPointer) return false;
      return firstIsPointer != secondIsPointer;
    }
    /// <summary>
    /// The ResolvePoint, when present, replaces the element before the lookup. The scope is then
    /// the enclosing member, or the enclosing type when there is no member; it is null if that
    /// scope is not generic.
    /// </summary>
    static IGenericElement GetParentGeneric(IElement element) {
      if (element == null) return null;
      IHasResolvePoint resolve = element as IHasResolvePoint;
      if (resolve != null) {
        IElement nativeElement = resolve.ResolvePoint;
        if (nativeElement != null)
          element = nativeElement;
      }
      IElement parent = element.ParentMember;
      if (parent == null) parent = element.ParentType;
      if (parent == null) return null;
      return parent as IGenericElement;
    }
    static bool IsTypeParameter(ITypeReferenceExpression reference) {
      return reference.IsTypeParameter(GetParentGeneric(reference));
    }
    static bool ContainsTypeParameters(ITypeReferenceExpression reference) {
      return ContainsTypeParameters(GetParentGeneric(reference), reference);
    }
    static bool ContainsTypeParameters(IGenericElement generic, ITypeReferenceExpression reference) {
      return reference.UsesTypeParameters(generic);
    }
    /// <summary>
    /// Depth-first search through the base types, matching by FullName; the type itself counts as a
    /// match, and the first hit along the base list order is returned.
    /// </summary>
    static ITypeElement FindInBaseTypes(ISourceTreeResolver resolver, ITypeElement type, ITypeElement typeToFind) {
      if (type == null || typeToFind == null) return null;
      if (type.FullName == typeToFind.FullName) return type;
      ITypeElement[] baseTypes = type.GetBaseTypes(resolver);
      if (baseTypes == null) return null;
      int count = baseTypes.Length;
      for (int i = 0; i < count; i++) {
        ITypeElement foundType = FindInBaseTypes(resolver, baseTypes[i], typeToFind);
        if (foundType != null) return foundType;
      }
      return null;
    }
    static ITypeElement GetDeclaration(ISourceTreeResolver resolver, ITypeReferenceExpression reference) {
      IElement element = resolver.ResolveType(reference);
      return element as ITypeElement;
    }
    /// <summary>
    /// Wraps a clone of source in one array level per rank, in list order, so the last rank becomes
    /// the outermost level. The result is re-parented to source.Parent. With no ranks, source
    /// itself is returned without a clone.
    /// </summary>
    static ITypeReferenceExpression CreateArrayReference(ITypeReferenceExpression source, ArrayList ranks) {
      if (source == null || ranks == null || ranks.Count == 0) return source;
      ITypeReferenceExpression result = source.Clone() as ITypeReferenceExpression;
      int count = ranks.Count;
      for (int i = 0; i < count; i++ )
        result = result.CreateArrayReference((int)ranks[i]);
      IElementModifier modifier = (IElementModifier)result;
      modifier.SetParent(source.Parent);
      return result;
    }
    /// <summary>
    /// Reverses the nesting of jagged arrays: ranks are collected from the outermost level inward,
    /// then rebuilt outward in that same order. Example: outer rank 1 over inner rank 2 over E
    /// gives ranks [1, 2], and the result has rank 2 outermost. A reference whose BaseType is not
    /// an array comes back unchanged.
    /// </summary>
    static ITypeReferenceExpression InvertArray(ITypeReferenceExpression reference) {
      if (reference == null) return reference;
      if (reference.BaseType == null) return reference;
      if (!reference.BaseType.IsArrayType) return reference;
      ArrayList baseRanks = new ArrayList();
      ITypeReferenceExpression baseReference = reference;
      while (baseReference != null && baseReference.IsArrayType) {
        baseRanks.Add(baseReference.Rank);
        baseReference = baseReference.BaseType;
      }
      return CreateArrayReference(baseReference, baseRanks);
    }
    /// <summary>
    /// Strips array levels that both sides share, in place through the ref parameters. Where type
    /// has an array level and source is one of the three interfaces, the type's level is dropped
    /// and source becomes its first type argument, so IEnumerable&lt;T&gt; against int[] leaves T
    /// against int. It succeeds only if source ends as a non-array. type may stay an array, so T
    /// against int[] binds T to int[].
    /// </summary>
    static bool ReduceArrays(ISourceTreeResolver resolver, ref ITypeReferenceExpression source, ref ITypeReferenceExpression type) {
      if (source == null || type == null) return false;
      if (!source.IsArrayType && !type.IsArrayType) return true;
      source = InvertArray(source);
      type = InvertArray(type);
      if (source == null || type == null) return false;
      while (type != null && source != null) {
        if (!source.IsArrayType && !type.IsArrayType) break;
        if (IsEqualArrays(source, type)) {
          source = source.BaseType;
          type = type.BaseType;
        } else if (type.IsArrayType && IsArrayInterface(resolver, source)) {
          type = type.BaseType;
          if (source.TypeArguments == null || source.TypeArguments.Count == 0)
            return false;
          source = source.TypeArguments[0];
        } else break;
      }
      return source != null && !source.IsArrayType;
    }
    /// <summary>
    /// Main recursion. Pointer pairs are peeled one level at a time, and a pointer matched with a
    /// non-pointer fails.
    /// </summary>
    static bool CollectInferredTypes(ISourceTreeResolver resolver, ITypeReferenceExpression source, ITypeReferenceExpression type, Hashtable inferredTypes) {
      if (source == null || type == null) return false;
      if (IsPointers(source, type))
        return CollectInferredTypes(resolver, source.BaseType, type.BaseType, inferredTypes);
      if (UnEqualPointers(source, type)) return false;
      if (!ReduceArrays(resolver, ref source, ref type)) return false;
      // The first occurrence binds the name to type. A later occurrence must have the same
      // FullName, so T,T against int,string fails on the second T.
      if (IsTypeParameter(source)) {
        string name = source.Name;
        if (inferredTypes.Contains(name)) {
          ITypeReferenceExpression inferredType = inferredTypes[name] as ITypeReferenceExpression;
          return inferredType != null && inferredType.FullName == type.FullName;
        } else {
          inferredTypes.Add(name, type);
          return true;
        }
      }
      // When source is not a type parameter, both sides are resolved to declarations. The source's
      // declaration is then searched for among the actual type's bases, so a class can match an
      // interface it implements.
      ITypeElement sourceType = GetDeclaration(resolver, source);
      ITypeElement type1 = GetDeclaration(resolver, type);
      if (sourceType == null || type1 == null) return false;
      type1 = FindInBaseTypes(resolver, type1, sourceType);
      if (type1 == null) return false;
      // A source that uses no type parameters only needs to equal the found base type; otherwise
      // the generic overload pairs their type parameters.
      if (!ContainsTypeParameters(source))
        return CodeAnalysis.TypeComparer.TypesAreEqual(resolver, sourceType, type1);
      return CollectInferredTypes(resolver, sourceType, type1, inferredTypes);
    }
    /// <summary>
    /// Type references pass through unchanged. A type element becomes a reference that is parented
    /// to its source file before LiteConverter converts it, then moved to the element's parent. Any
    /// other element yields null, which makes CollectInferredTypes fail.
    /// </summary>
    static ITypeReferenceExpression ConvertToTypeReference(IElement element) {
      if (element is ITypeReferenceExpression) 
        return element as ITypeReferenceExpression;
      if (element is ITypeElement) {
        TypeReferenceExpression sourceReference = SourceModelUtils.CreateTypeReference(element as ITypeElement);
        SourceFile file = element.GetParent(LanguageElementType.SourceFile) as SourceFile;
        if (file != null) sourceReference.SetParent(file);
        LiteConverter converter = new LiteConverter();
        LiteTypeReferenceExpression result = converter.ConvertElement((TypeReferenceExpression)sourceReference) as LiteTypeReferenceExpression;
        if (result == null) return result;
        IElementModifier modifier = result;
        modifier.SetParent(element.Parent);
        return result;
      }
      return null;
    }
    /// <summary>
    /// Reads the type parameters from the parent member of the first parameter, so an empty or null
    /// collection gives null.
    /// </summary>
    ITypeParameterCollection GetTypeParameters(IParameterElementCollection parameters) {
      if (parameters == null || parameters.Count == 0) return null;
      IParameterElement parameter = parameters[0];
      IGenericElement genericType = parameter.ParentMember as IGenericElement;
      if (genericType == null || !genericType.IsGeneric) return null;
      return genericType.TypeParameters;
    }
    /// <summary>
    /// Maps each type-parameter name to the explicit type argument at the same position; a count
    /// mismatch or missing input yields an empty table, not null.
    /// </summary>
    Hashtable GetDefaultTypeParametersTypes(IParameterElementCollection parameters, IExpressionCollection typeArguments) {
      Hashtable result = new Hashtable();
      ITypeParameterCollection typeParameters = GetTypeParameters(parameters);
      if (typeParameters == null || typeArguments == null) return result;
      if (typeParameters.Count != typeArguments.Count) return result;
      int count = typeParameters.Count;
      for (int i = 0; i < count; i++)
        result.Add(typeParameters[i].Name, typeArguments[i]);
      return result;
    }
    /// <summary>
    /// Clearing on failure means callers never see a partial set of bindings.
    /// </summary>
    public static bool MakeInferring(ISourceTreeResolver resolver, ITypeReferenceExpression source, IElement type, out Hashtable inferredTypes) {
      inferredTypes = new Hashtable();
      ITypeReferenceExpression typeReference = ConvertToTypeReference(type);
      bool result = CollectInferredTypes(resolver, source, typeReference, inferredTypes);
      if (!result) inferredTypes.Clear();
      return result;
    }
    /// <summary>
    /// Infers one parameter at a time and merges the results into inferredTypes.
    /// </summary>
    public static bool MakeInferring(ISourceTreeResolver resolver, IMemberElement member, IExpressionCollection arguments, Hashtable argumentTypes, out Hashtable inferredTypes) {
      inferredTypes = new Hashtable();
      if (resolver == null || member == null) return false;
      IWithParameters withParameters = member as IWithParameters;
      if (withParameters == null) return false;
      int count = withParameters.Parameters.Count;
      for (int i = 0; i < count; i++) {
        IParameterElement parameter = withParameters.Parameters[i];
        // Reaching a params array or an optional parameter ends inference successfully, keeping
        // whatever was bound for the earlier parameters.
        if (parameter.IsParamArray || parameter.IsOptional) return true;
        string signaturePart = LiteModelUtils.GetSignaturePart(parameter);
        // Finds the argument for this parameter by position or by the parameter's signature part;
        // a missing argument also ends with success.
        IExpression expression = ArgumentsHelper.GetArgument(arguments, i, signaturePart, false);
        if (expression == null) return true;
        IElement valueType = null;
        // A supplied argumentTypes table, keyed by the argument expression, replaces resolving. An
        // expression absent from that table gives null and makes inference fail instead of falling
        // back to ResolveExpression.
        if (argumentTypes != null) valueType = argumentTypes[expression] as IElement;
        else valueType = ArgumentsHelper.ResolveExpression(resolver, expression);
        if (valueType == null) return false;
        Hashtable types;
        if (MakeInferring(resolver, parameter.Type, valueType, out types)) {
          // When several parameters bind the same name, the first binding is kept and later ones
          // are not checked against it.
          foreach (DictionaryEntry dEntry in types) {
            string name = (string)dEntry.Key;
            if (!inferredTypes.Contains(name))
              inferredTypes.Add(dEntry.Key, dEntry.Value);
          }
        } else {
          // One parameter that cannot be matched discards every binding gathered so far.
          inferredTypes.Clear();
          return false;
        }
      }
      return true;
    }
  }
}
