/*
 * Infers the generic type arguments of a member call, or one common type for a set of expressions.
 * Each public entry point builds a TypeInferenceContext, which holds bounds, fixed and unfixed
 * type variables, and the failure flag. The private InferTypes then runs FirstPhase once over the
 * arguments and SecondPhase repeatedly. SecondPhase fixes variables, re-runs output inference and
 * recurses until nothing is left unfixed, with the recursion capped by _MaxIterations. Lower-bound
 * and exact inference recurse through arrays, nullables, pointers and base types, recording bounds
 * in the context or setting context.InferenceStepFailed instead of returning a value.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Specialized;

using DevExpress.CodeRush.StructuralParser.CodeAnalysis;

#endregion

namespace DevExpress.CodeRush.StructuralParser {

	// This class implements C# type inference.

	public class TypeInference {
		/// <summary>
		/// These full names are compared case-insensitively in IsArrayInterface, so an array
		/// argument can match IList&lt;T&gt;, ICollection&lt;T&gt; or IEnumerable&lt;T&gt;, whose
		/// first type argument then stands for the element type.
		/// </summary>
		const string STR_ListPath = "system.collections.generic.IList`1";
		const string STR_CollectionPath = "system.collections.generic.ICollection`1";
		const string STR_EnumerablePath = "system.collections.generic.IEnumerable`1";
		ISourceTreeResolver _Resolver;
		/// <summary>
		/// Caps SecondPhase recursion: once the iteration count passes 2000, inference reports
		/// failure instead of recursing.
		/// </summary>
		int _MaxIterations = 2000;

		public TypeInference() {
		}
		#region Helpers
		/// <summary>
		/// Starts the search with an empty visited set so a cyclic base-type graph still
		/// terminates.
		/// </summary>
		ITypeElement FindInBaseTypes(ISourceTreeResolver resolver, ITypeElement type, ITypeElement typeToFind) {
			Hashtable iteratedTypes = new Hashtable();
			return FindInBaseTypes(iteratedTypes, resolver, type, typeToFind);
		}
		/// <summary>
		/// Depth-first search that returns type itself when its full name equals typeToFind's, else
		/// the first match found among its base types. A dynamic type matches anything. A type
		/// already visited yields null, so a cycle such as A : B, B : A ends. Passing null for
		/// iteratedTypes turns the cycle check off.
		/// </summary>
		ITypeElement FindInBaseTypes(Hashtable iteratedTypes, ISourceTreeResolver resolver, ITypeElement type, ITypeElement typeToFind) {
			if((type == null) || (typeToFind == null))
				return null;
			if(type is IDynamicTypeElement)
				return type;
			if(type.FullName == typeToFind.FullName)
				return type;
			if(iteratedTypes != null) {
				if(iteratedTypes.Contains(type))
					return null;
				iteratedTypes.Add(type, type);
			}
			ITypeElement[] baseTypes = type.GetBaseTypes(resolver);
			if(baseTypes == null)
				return null;
			for(int i = 0, count = baseTypes.Length; i < count; i++) {
				ITypeElement inheritedType = FindInBaseTypes(iteratedTypes, resolver, baseTypes[i], typeToFind);
				if(inheritedType != null)
					return inheritedType;
			}
			return null;
		}
		/// <summary>
		/// Checks that ud, the argument's matching base type, is the same generic type as vd, the
		/// parameter's declaration. It also infers through non-generic type arguments by each
		/// parameter's direction: Input calls lower-bound inference with the arguments swapped,
		/// Output calls it in order, and any other direction recurses. A dynamic ud skips the name
		/// and count checks and supplies dynamic arguments.
		/// </summary>
		bool CanApplyExactInference(TypeInferenceContext context, ITypeElement vd, ITypeElement ud) {
			bool isDynamic = ud is IDynamicTypeElement;
			if(!LiteModelUtils.NamesMatch(vd, ud) && !isDynamic)
				return false;
			ITypeParameterCollection vdParameters = vd.TypeParameters;
			ITypeParameterCollection udParameters = ud.TypeParameters;
			// Both non-generic and the names already match, so nothing further needs checking.
			if((vdParameters == null) && (udParameters == null))
				return true;
			if((vdParameters == null) || (udParameters == null))
				return false;
			if(vdParameters.Count != udParameters.Count && !isDynamic)
				return false;
			for(int i = 0, count = vdParameters.Count; i < count; i++) {
				ITypeReferenceExpression v = vdParameters[i].ActivatedType;
				ITypeReferenceExpression u = isDynamic ? new LiteDynamicTypeReferenceExpression() : udParameters[i].ActivatedType;
				// Pairs involving an unfixed type parameter, a null, or an array/array-interface
				// shape are skipped here; ExactInferenceConstructedTypes, called after this check
				// succeeds, still infers through them.
				if((!context.IsUnfixedTypeParameter(v)) && (!context.IsUnfixedTypeParameter(u)) && (v != null) && (u != null)
					&& (!CanApplyArrayInference(context, u, v))) {
					ITypeElement vec = context.GetDeclaration(v);
					ITypeElement uec = context.GetDeclaration(u);
					if((vec == null) || (uec == null))
						return false;
					// Only non-generic argument declarations are inferred through; generic ones
					// must simply have identical full names.
					if((vec.TypeParameters == null) || (vec.TypeParameters.Count == 0)) {
						switch(vdParameters[i].Direction) {
							case TypeParameterDirection.Input:
								LowerBoundInference(context, v, u);
								if(context.InferenceStepFailed)
									return false;
								break;
							case TypeParameterDirection.Output:
								LowerBoundInference(context, u, v);
								if(context.InferenceStepFailed)
									return false;
								break;
							default:
								if(!CanApplyExactInference(context, vec, uec))
									return false;
								break;
						}
					}
					else if(vec.FullName != uec.FullName) {
						return false;
					}
				}
			}
			return true;
		}
		/// <summary>
		/// Wraps a clone of source in one array layer per entry of ranks, the first entry
		/// innermost, and reparents it to source's parent so it resolves in the same scope. Empty
		/// or null ranks return source itself.
		/// </summary>
		ITypeReferenceExpression CreateArrayReference(ITypeReferenceExpression source, ArrayList ranks) {
			if((source == null) || (ranks == null) || (ranks.Count == 0))
				return source;
			ITypeReferenceExpression retVal = source.Clone() as ITypeReferenceExpression;
			for(int i = 0, count = ranks.Count; i < count; i++)
				retVal = retVal.CreateArrayReference((int)ranks[i]);
			((IElementModifier)retVal).SetParent(source.Parent);
			return retVal;
		}
		/// <summary>
		/// True only when the reference resolves to IList&lt;T&gt;, ICollection&lt;T&gt; or
		/// IEnumerable&lt;T&gt;; an unresolved reference is false.
		/// </summary>
		bool IsArrayInterface(TypeInferenceContext context, ITypeReferenceExpression reference) {
			IElement element = context.GetDeclaration(reference);
			if(element == null)
				return false;
			string path = element.FullName;
			return string.Compare(path, STR_ListPath, true) == 0
				|| string.Compare(path, STR_CollectionPath, true) == 0
				|| string.Compare(path, STR_EnumerablePath, true) == 0;
		}
		bool IsPointer(ITypeReferenceExpression reference) {
			return reference.TypeReferenceType == TypeReferenceType.Pointer;
		}
		bool ArePointers(ITypeReferenceExpression first, ITypeReferenceExpression second) {
			if((first == null) || (second == null))
				return false;
			return IsPointer(first) && IsPointer(second);
		}
		/// <summary>
		/// True when both are non-arrays, or both arrays of equal rank; a null on either side is
		/// false.
		/// </summary>
		bool ArrayRanksAreSame(ITypeReferenceExpression first, ITypeReferenceExpression second) {
			if((first == null) || (second == null))
				return false;
			if((!first.IsArrayType) && (!second.IsArrayType))
				return true;
			if((!first.IsArrayType) || (!second.IsArrayType))
				return false;
			if(first.Rank != second.Rank)
				return false;
			return true;
		}
		/// <summary>
		/// Reverses the layer order of a nested array reference. Ranks are collected from the
		/// outermost layer inward, then reapplied with the first collected innermost, so a chain
		/// rank1 → rank2 → int becomes rank2 → rank1 → int. Non-arrays and single-layer arrays come
		/// back unchanged.
		/// </summary>
		ITypeReferenceExpression InvertArray(ITypeReferenceExpression reference) {
			if((reference == null) || (reference.BaseType == null) || (!reference.BaseType.IsArrayType))
				return reference;
			ArrayList ranks = new ArrayList();
			ITypeReferenceExpression innerType = reference;
			while((innerType != null) && (innerType.IsArrayType)) {
				ranks.Add(innerType.Rank);
				innerType = innerType.BaseType;
			}
			return CreateArrayReference(innerType, ranks);
		}
		/// <summary>
		/// Strips array layers off both references together until source is no longer an array,
		/// leaving the element types in the refs. Callers pass the parameter side as source and the
		/// argument side as type. For example, with IEnumerable&lt;T&gt; and string[], the ranks
		/// differ but source is an array interface, so type becomes string and source becomes T,
		/// giving true.
		/// </summary>
		bool ReduceArrays(TypeInferenceContext context, ref ITypeReferenceExpression source, ref ITypeReferenceExpression type) {
			if((source == null) || (type == null))
				return false;
			// Neither side is an array: succeed with both refs untouched.
			if((!source.IsArrayType) && (!type.IsArrayType))
				return true;
			source = InvertArray(source);
			type = InvertArray(type);
			if((source == null) || (type == null))
				return false;
			while((type != null) && (source != null) && ((source.IsArrayType) || (type.IsArrayType))) {
				if(ArrayRanksAreSame(source, type)) {
					source = source.BaseType;
					type = type.BaseType;
				}
				else if((type.IsArrayType) && (IsArrayInterface(context, source))) {
					type = type.BaseType;
					if((source.TypeArguments == null) || (source.TypeArguments.Count == 0))
						return false;
					source = source.TypeArguments[0];
				}
				else
					break;
			}
			// Fails when type ran out of layers first or a source layer found no match.
			return (source != null) && (!source.IsArrayType);
		}
		#endregion
		#region Inference
		/// <summary>
		/// For each argument in order, infers from its matched parameter type. Explicitly typed
		/// lambdas and anonymous methods go through ExplicitTypeInference, and all other arguments
		/// through OutputTypeInference. The loop stops at an argument with neither parameter nor
		/// parameter type, at a failed step, or after the first params-array argument. The flag is
		/// cleared around every argument, so no failure here reaches SecondPhase.
		/// </summary>
		void FirstPhase(TypeInferenceContext context, IExpressionCollection arguments) {
			if((context == null) || (arguments == null))
				return;
			for(int i = 0, count = arguments.Count; i < count; i++) {
				context.InferenceStepFailed = false;
				try {
					IExpression expression = arguments[i];
					context.CurrentArgument = expression;
					IParameterElement p = context.GetParameterForArgument(expression);
					ITypeReferenceExpression t = context.GetParameterTypeForArgument(expression);
					if((p == null) && (t == null))
						break;
					if((TypeInferenceHelper.IsExplicitlyTypedLambdaExpression(expression)) || (TypeInferenceHelper.IsExplicitlyTypedAnonymousMethod(expression)))
						ExplicitTypeInference(context, expression, t);
					else
						OutputTypeInference(context, expression, t);
					if(context.InferenceStepFailed)
						break;
					if((p != null) && p.IsParamArray)
						break;
				}
				finally {
					context.InferenceStepFailed = false;
				}
			}
		}
		/// <summary>
		/// Fixes the independent unfixed variables if there are any, else the dependent ones. Fails
		/// if neither kind exists while variables remain unfixed. The unfixed list is read before
		/// fixing, so true comes from the pass that starts with nothing unfixed; every other pass
		/// re-runs output inference and recurses with the count raised.
		/// </summary>
		bool SecondPhase(TypeInferenceContext context, IExpressionCollection arguments, int iteration) {
			if(iteration > _MaxIterations)
				return false;
			iteration++;
			StringCollection unfixedTypes = context.GetUnfixedTypeVariables();
			StringCollection independentTypes = context.GetIndependentTypeVariables(arguments, unfixedTypes);
			if((independentTypes != null) && (independentTypes.Count > 0)) {
				if(!context.FixTypeVariables(independentTypes))
					return false;
			}
			else {
				StringCollection dependentTypes = context.GetDependentTypeVariables(arguments, unfixedTypes);
				if((dependentTypes != null) && (dependentTypes.Count > 0)) {
					if(!context.FixTypeVariables(dependentTypes))
						return false;
				}
				else if(unfixedTypes.Count > 0)
					return false;
			}
			if(unfixedTypes.Count == 0)
				return true;
			SecondPhaseOutputInference(context, arguments);
			return SecondPhase(context, arguments, iteration);
		}
		/// <summary>
		/// For each argument, re-runs OutputTypeInference when an output type is an unfixed type
		/// parameter absent from its input types. It runs once per such output type, so an argument
		/// can be inferred more than once in a pass.
		/// </summary>
		void SecondPhaseOutputInference(TypeInferenceContext context, IExpressionCollection arguments) {
			for(int i = 0, count = arguments.Count; i < count; i++) {
				IExpression e = arguments[i];
				ITypeReferenceExpression type = context.GetParameterTypeForArgument(e);
				ITypeReferenceExpressionCollection inputTypes = context.GetInputTypes(e, type);
				ITypeReferenceExpressionCollection outputTypes = context.GetOutputTypes(e, type);
				if((outputTypes != null) && (outputTypes.Count > 0)) {
					for(int j = 0, outputCount = outputTypes.Count; j < outputCount; j++) {
						if((context.IsUnfixedTypeParameter(outputTypes[j]))
							&& (!TypeInferenceHelper.ContainsTypeParameter(inputTypes, outputTypes[j]))) {
							OutputTypeInference(context, e, type);
						}
					}
				}
			}
		}
		/// <summary>
		/// The lambda's declared parameter types are matched exactly against the delegate parameter
		/// types of t; nothing is inferred if either list is empty or the counts differ. The
		/// lambda's inferred return type then becomes a lower bound for the delegate's return type.
		/// </summary>
		void ExplicitTypeInference(TypeInferenceContext context, IExpression e, ITypeReferenceExpression t) {
			ITypeReferenceExpressionCollection vjs = TypeInferenceHelper.GetLambdaOrAnonymousMethodArgumentTypes(e);
			ITypeReferenceExpressionCollection uis = context.GetDelegateParameterTypes(t);
			ExactInference(context, vjs, uis);
			ITypeReferenceExpression ute = context.GetDelegateReturnType(t);
			IElement ye = InferReturnType(context, e, t);
			if(ye != null)
				LowerBoundInference(context, context.GetTypeReference(ye), ute);
		}
		/// <summary>
		/// Only anonymous method expressions qualify, and then only when every parameter has a
		/// declared type; an empty or missing parameter list also qualifies.
		/// </summary>
		bool CanInferReturnTypeForOutputInference(IExpression e) {
			IAnonymousMethodExpression method = e as IAnonymousMethodExpression;
			if(method == null)
				return false;
			IParameterElementCollection parameters = method.Parameters;
			if((parameters == null) || (parameters.Count == 0))
				return true;
			for(int i = 0, count = parameters.Count; i < count; i++) {
				IParameterElement p = parameters[i];
				if((p == null) || (p.Type == null))
					return false;
			}
			return true;
		}
		/// <summary>
		/// Resolves every argument bound to the params parameter and picks their dominant type;
		/// null when there are no such arguments.
		/// </summary>
		IElement GetTypeForParamArray(TypeInferenceContext context, IParameterElement parameter) {
			if((context == null) || (parameter == null))
				return null;
			IExpressionCollection paramArguments = context.GetArgumentsForParameter(parameter);
			if((paramArguments == null) || (paramArguments.Count == 0))
				return null;
			IElementCollection types = new IElementCollection();
			foreach(IExpression argument in paramArguments) {
				IElement type = Resolver.ResolveExpression(argument);
				types.Add(type);
			}
			return TypeInferenceHelper.GetDominantType(Resolver, types);
		}
		/// <summary>
		/// Lambdas and anonymous methods are first activated against t's delegate with the types
		/// inferred so far. The return type found, cached on the activated info, bounds the
		/// delegate return type. A method group contributes its matching method's return type. Any
		/// other expression's type bounds t directly.
		/// </summary>
		void OutputTypeInference(TypeInferenceContext context, IExpression e, ITypeReferenceExpression t) {
			if((TypeInferenceHelper.IsLambdaExpression(e)) || (TypeInferenceHelper.IsAnonymousMethod(e))) {
				IElement ux = null;
				LambdaExpressionInfo activatedLambda = ActivateLambdaExpression(context, e, t);
				if(activatedLambda != null) {
					if(activatedLambda.ReturnType != null)
						ux = activatedLambda.ReturnType;
					else if(CanInferReturnTypeForOutputInference(activatedLambda.ActivatedExpression)) {
						ux = InferReturnType(context, activatedLambda.ActivatedExpression, t);
						activatedLambda.ReturnType = ux;
					}
				}
				// Attempt to infer the type. If there are unfixed type variables
				// on either of the inferences, the type may be refreshed later
				ITypeReferenceExpression ve = context.GetTypeReference(ux);
				if(ve != null) {
					ITypeReferenceExpression ute = context.GetDelegateReturnType(t);
					LowerBoundInference(context, ve, ute);
				}
			}
			else {
				if(TypeInferenceHelper.IsMethodGroup(e)) {
					IMethodElement s = context.GetMatchingMethod(e);
					if(s != null) {
						ITypeReferenceExpression ai = s.Type;
						if(ai != null)
							LowerBoundInference(context, ai, context.GetDelegateReturnType(t));
						// Returns even when the method has no type, so a resolved method group
						// never falls through to plain expression inference.
						return;
					}
				}
				IElement bi = InferReturnType(context, e, t);
				// A void result contributes no bound.
				if((bi != null) && (!LiteModelUtils.IsSystemVoid(bi))) {
					IParameterElement parameter = context.GetParameterForArgument(e);
					if((parameter != null) && (parameter.IsParamArray)) {
						// Special case for param array
						if(context.IsLastArgument(e)) {
							// this is the last argument - place the element type
							ITypeReferenceExpression arrayRef = bi as ITypeReferenceExpression;
							if((arrayRef != null) && (arrayRef.IsArrayType))
								bi = arrayRef.BaseType;
						}
						else {
							// This is not the last argument, T should be inferred from
							// all the param array params (look at the primary type)
							bi = GetTypeForParamArray(context, parameter);
						}
					}
					LowerBoundInference(context, context.GetTypeReference(bi), t);
				}
			}
		}
		/// <summary>
		/// An unfixed v takes u as an invariant bound. Two arrays are reduced to their element
		/// types and inferred exactly. Otherwise the type arguments of the two declarations are
		/// paired up.
		/// </summary>
		void ExactInference(TypeInferenceContext context, ITypeReferenceExpression u, ITypeReferenceExpression v) {
			if(context.IsUnfixedTypeParameter(v))
				context.AddToBounds(v, u, TypeParameterDirection.Invariant);
			else {
				ITypeReferenceExpression innerU = u;
				ITypeReferenceExpression innerV = v;
				if(u.IsArrayType && v.IsArrayType) {
					// Failure here covers mismatched shapes such as int[] against T[,].
					if(ReduceArrays(context, ref innerV, ref innerU))
						ExactInference(context, innerU, innerV);
					else
						context.InferenceStepFailed = true;
				}
				else {
					ITypeElement ve = context.GetDeclaration(u);
					ITypeElement ue = context.GetDeclaration(v);
					ExactInferenceConstructedTypes(context, ve, ue);
				}
			}
		}
		/// <summary>
		/// Pairs the lists by position, and silently does nothing when either is null or empty or
		/// their counts differ.
		/// </summary>
		void ExactInference(TypeInferenceContext context, ITypeReferenceExpressionCollection u, ITypeReferenceExpressionCollection v) {
			if((u == null) || (u.Count == 0) || (v == null) || (v.Count == 0)
				|| (u.Count != v.Count))
				return;
			for(int i = 0, count = u.Count; i < count; i++) {
				ExactInference(context, u[i], v[i]);
			}
		}
		/// <summary>
		/// Pairs the type arguments of two generic declarations by position and lower-bound infers
		/// each pair, using the direction of u's parameter. The list read from u is held in
		/// vParameters. A dynamic u supplies dynamic arguments with the Invariant direction, and
		/// the loop count always comes from v.
		/// </summary>
		void ExactInferenceConstructedTypes(TypeInferenceContext context, IGenericElement u, IGenericElement v) {
			if((u == null) || (v == null))
				return;
			bool isDynamic = u is IDynamicTypeElement;
			if(!(u.IsGeneric || isDynamic) || !v.IsGeneric)
				return;
			ITypeParameterCollection vParameters = u.TypeParameters;
			ITypeParameterCollection uParameters = v.TypeParameters;
			if(vParameters.Count != uParameters.Count && !isDynamic)
				return;
			for(int i = 0, count = uParameters.Count; i < count; i++) {
				ITypeParameter vParameter = isDynamic ? null : vParameters[i];
				ITypeParameter uParameter = uParameters[i];
				if(uParameter != null) {
					ITypeReferenceExpression vType = vParameter != null ? vParameter.ActivatedType : new LiteDynamicTypeReferenceExpression();
					ITypeReferenceExpression uType = uParameter.ActivatedType;
					if((vType != null) && (uType != null))
						LowerBoundInference(context, vType, uType, vParameter == null ? TypeParameterDirection.Invariant : vParameter.Direction);
				}
			}
		}
		/// <summary>
		/// True for array to array, or for an array to IList&lt;T&gt;, ICollection&lt;T&gt; or
		/// IEnumerable&lt;T&gt;.
		/// </summary>
		bool CanApplyArrayInference(TypeInferenceContext context, ITypeReferenceExpression u, ITypeReferenceExpression v) {
			if((context == null) || (u == null) || (v == null))
				return false;
			return ((u.IsArrayType) && (v.IsArrayType))
				|| ((u.IsArrayType) && (IsArrayInterface(context, v)));
		}
		/// <summary>
		/// Tries the reference itself, then its resolved declaration; null when neither is a
		/// nullable type.
		/// </summary>
		ITypeReferenceExpression GetNullableElementType(TypeInferenceContext context, ITypeReferenceExpression type) {
			if((context == null) || (type == null))
				return null;
			ITypeReferenceExpression nullableType
				= LiteModelUtils.GetNullableElementType(Resolver, type) as ITypeReferenceExpression;
			if(nullableType != null)
				return nullableType;

			ITypeElement typeElement = context.GetDeclaration(type);
			if(typeElement == null)
				return null;
			return LiteModelUtils.GetNullableElementType(Resolver, typeElement) as ITypeReferenceExpression;
		}
		/// <summary>
		/// If either side is nullable, that side is replaced in place by its underlying type and
		/// true is returned, so int against T? becomes int against T.
		/// </summary>
		bool CanApplyNullableInference(TypeInferenceContext context, ref ITypeReferenceExpression u, ref ITypeReferenceExpression v) {
			ITypeReferenceExpression un = GetNullableElementType(context, u);
			ITypeReferenceExpression vn = GetNullableElementType(context, v);
			if((un == null) && (vn == null))
				return false;
			if(un != null)
				u = un;
			if(vn != null)
				v = vn;
			return true;
		}
		/// <summary>
		/// The default direction is Output.
		/// </summary>
		void LowerBoundInference(TypeInferenceContext context, ITypeReferenceExpression u, ITypeReferenceExpression v) {
			LowerBoundInference(context, u, v, TypeParameterDirection.Output);
		}
		/// <summary>
		/// Cases are tried in order: unfixed v takes u as a bound, then arrays, nullables,
		/// pointers, and finally inheritance. Every recursive call here uses the Output direction
		/// regardless of the incoming one. Failure is reported only through InferenceStepFailed.
		/// </summary>
		void LowerBoundInference(TypeInferenceContext context, ITypeReferenceExpression u, ITypeReferenceExpression v, TypeParameterDirection direction) {
			if(context.IsUnfixedTypeParameter(v)) {
				context.AddToBounds(v, u, direction);
				return;
			}
			if(CanApplyArrayInference(context, u, v)) {
				ITypeReferenceExpression src = u;
				ITypeReferenceExpression tgt = v;
				if(ReduceArrays(context, ref tgt, ref src)) {
					// Reference-type elements allow a lower bound, while value-type elements must
					// match exactly; so string[] against IEnumerable<T> bounds T by string, but
					// int[] infers exactly int.
					if(context.IsReferenceType(src))
						LowerBoundInference(context, src, tgt);
					else
						ExactInference(context, src, tgt);
				}
				else
					context.InferenceStepFailed = true;
				return;
			}
			if(CanApplyNullableInference(context, ref u, ref v)) {
				// special case for lifted conversions - reduce optional types to base types
				LowerBoundInference(context, u, v);
				return;
			}
			if(ArePointers(u, v)) {
				LowerBoundInference(context, u.BaseType, v.BaseType);
				return;
			}
			ITypeElement ue = context.GetDeclaration(u);
			ITypeElement ve = context.GetDeclaration(v);
			// Finds the declaration named like v on u's base chain, so a List<int> argument
			// against IEnumerable<T> yields its IEnumerable<int> base.
			ITypeElement ui = FindInBaseTypes(Resolver, ue, ve);
			if(ui == null) {
				// Without an inheritance match, an implicit conversion is accepted without adding
				// bounds; anything else is a failure.
				if(TypeComparer.HasImplicitConversion(_Resolver, ue, ve))
					return;
				context.InferenceStepFailed = true;
				return;
			}
			else
				ue = ui;
			if(!CanApplyExactInference(context, ve, ue)) {
				context.InferenceStepFailed = true;
				return;
			}
			ExactInferenceConstructedTypes(context, ue, ve);
		}
		/// <summary>
		/// For a lambda or anonymous method, resolves the type of its return expression; null when
		/// that expression is itself another lambda or anonymous method. Other expressions take
		/// their type from the context.
		/// </summary>
		IElement InferReturnType(TypeInferenceContext context, IExpression e, ITypeReferenceExpression t) {
			if((TypeInferenceHelper.IsLambdaExpression(e)) || (TypeInferenceHelper.IsAnonymousMethod(e))) {
				IExpression lambdaCore = TypeInferenceHelper.InferLambdaOrAnonymousMethodReturnTypeExpression(e);
				if((TypeInferenceHelper.IsLambdaExpression(lambdaCore)) || (TypeInferenceHelper.IsAnonymousMethod(lambdaCore)))
					return null;
				return TypeInferenceHelper.GetLambdaReturnType(Resolver, lambdaCore, e as IAnonymousMethodExpression, true);
			}
			return context.GetExpressionType(e);
		}
		/// <summary>
		/// Returns the lambda typed against t's delegate with the currently inferred type arguments
		/// substituted. An already activated delegate is reduced to its generic template first, so
		/// the arguments apply to the definition. Null if the delegate, the inference types or the
		/// activation is missing.
		/// </summary>
		LambdaExpressionInfo ActivateLambdaExpression(TypeInferenceContext context, IExpression e, ITypeReferenceExpression t) {
			IDelegateElement de = context.GetLambdaDelegate(t);
			if(de == null)
				return null;
			ITypeReferenceExpressionCollection typeArguments = context.GetInferenceTypes(de);
			if(typeArguments == null)
				return null;
			if(de.IsActivatedGeneric)
				de = de.GenericTemplate as IDelegateElement;
			IDelegateElement activatedDe = GenericElementActivator.ActivateGenericElementIfNeeded(de, typeArguments)
				as IDelegateElement;
			if(activatedDe == null)
				return null;
			return TypeInferenceHelper.GetActivatedLambda(Resolver, e as IAnonymousMethodExpression, activatedDe);
		}
		/// <summary>
		/// Runs both phases only when the context has type variables; otherwise the result is true
		/// with whatever types the context reports.
		/// </summary>
		TypeInferenceResult InferTypes(TypeInferenceContext context, IExpressionCollection expressions) {
			if(context == null)
				return null;
			StringCollection tgs = context.TypeVariables;
			bool result = true;
			if((tgs != null) && (tgs.Count > 0)) {
				FirstPhase(context, expressions);
				result = SecondPhase(context, expressions, 0);
			}
			TypeInferenceResult r = new TypeInferenceResult();
			r.InferenceResult = result;
			r.Types = context.GetInferenceTypes();
			return r;
		}
		#endregion
		/// <summary>
		/// Lazily takes the global resolver on first use. Overloads that accept a resolver
		/// overwrite it, and the value persists for later calls on this instance.
		/// </summary>
		ISourceTreeResolver Resolver {
			get {
				if(_Resolver == null)
					_Resolver = ParserServices.SourceTreeResolver;
				return _Resolver;
			}
		}
		public TypeInferenceResult InferTypes(IMemberElement member, IExpressionCollection arguments) {
			if(member == null)
				return null;
			TypeInferenceContext context = new TypeInferenceContext(Resolver, member, arguments);
			return InferTypes(context, arguments);
		}
		/// <summary>
		/// Replaces the instance's resolver, which then also serves later calls that take no
		/// resolver.
		/// </summary>
		public TypeInferenceResult InferTypes(ISourceTreeResolver resolver, IMemberElement member, IExpressionCollection arguments, Hashtable argumentTypes) {
			if(member == null)
				return null;
			_Resolver = resolver;
			TypeInferenceContext context = new TypeInferenceContext(Resolver, member, arguments, argumentTypes);
			return InferTypes(context, arguments);
		}
		public ITypeReferenceExpression InferBestCommonType(ISourceTreeResolver resolver, IExpressionCollection expressions) {
			_Resolver = resolver;
			return InferBestCommonType(expressions);
		}
		/// <summary>
		/// Builds a context from the expressions alone and returns the first inferred type
		/// reference, or null when there is none or the input is empty.
		/// </summary>
		public ITypeReferenceExpression InferBestCommonType(IExpressionCollection expressions) {
			if((expressions == null) || (expressions.Count == 0))
				return null;
			TypeInferenceContext context = new TypeInferenceContext(Resolver, expressions);
			TypeInferenceResult result = InferTypes(context, expressions);
			ITypeReferenceExpressionCollection typeRefs = result.GetTypeReferences();
			return (typeRefs != null) && (typeRefs.Count > 0) ? typeRefs[0] : null;
		}
	}
}
