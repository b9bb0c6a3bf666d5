/*
 * Produces type-substituted copies of generic code elements, such as a method or type with its
 * type parameters bound to real types. The public entry points take explicit type arguments, read
 * them from a reference expression, or infer them from call arguments through TypeInference, and
 * most paths end in CreateElement. CreateElement clones the generic template and maps each cloned
 * type parameter by position to a supplied type, recording it as that parameter's activated type.
 * It then walks the clone's children, collects unqualified type references whose names match a
 * mapped parameter, and swaps each for a fresh clone through its parent's ReplaceChild. Nested
 * generic elements that redeclare a parameter name hide the outer mapping inside them, while
 * delegate members have their parameter types substituted in place from the delegate's activated
 * types.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>
	/// Static-only helper; the private constructor keeps it from being instantiated, and every
	/// member works on the element tree passed in, with no shared state.
	/// </summary>
	public sealed class GenericElementActivator {
		private GenericElementActivator() {
		}
		/// <summary>
		/// Linear scan over the map's keys that returns the first ITypeParameter whose name matches
		/// by LiteModelUtils.NamesMatch with the flag set to true; the values are not consulted
		/// here. A null map, or a null or empty name, gives null.
		/// </summary>
		private static ITypeParameter FindTypeParameter(Hashtable typesMap, string name) {
			if (typesMap == null || name == null || name.Length == 0)
				return null;
			IDictionaryEnumerator enumerator = typesMap.GetEnumerator();
			while (enumerator.MoveNext()) {
				ITypeParameter typeParameter = enumerator.Key as ITypeParameter;
				if (typeParameter != null && LiteModelUtils.NamesMatch(name, typeParameter.Name, true))
					return typeParameter;
			}
			return null;
		}
		/// <summary>
		/// Builds a table from each original type-reference node to the node that will replace it.
		/// Scanning starts at the target's Children and, for a delegate, also covers
		/// DelegateMethods. Null input gives null, which the caller treats the same as an empty
		/// table.
		/// </summary>
		private static Hashtable GetTypeReferencesToReplace(IElement target, Hashtable typesMap) {
			if (target == null || typesMap == null)
				return null;
			Hashtable table = new Hashtable();
			GetTypeReferencesToReplaceFromNodeList(table, target.Children, typesMap);
			if (target is IDelegateElement)
				GetTypeReferencesToReplaceFromNodeList(table, ((IDelegateElement)target).DelegateMethods, typesMap);
			return table;
		}
		/// <summary>
		/// Only type references with no Source qualify, so a bare "T" is a candidate but a
		/// qualified reference is not. Each match gets its own Clone, so every replaced position
		/// receives a distinct node rather than sharing the one held in the map.
		/// </summary>
		private static void GetTypeReferencesToReplaceFromNode(Hashtable table, IElement node, Hashtable typesMap) {
			if (!(node is ITypeReferenceExpression))
				return;
			ITypeReferenceExpression typeReference = (ITypeReferenceExpression)node;
			if (typeReference.Source != null)
				return;
			ITypeParameter typeParameter = FindTypeParameter(typesMap, typeReference.Name);
			if (typeParameter == null)
				return;
			ITypeReferenceExpression realType = typesMap[typeParameter] as ITypeReferenceExpression;
			if (realType == null)
				return;
			realType = realType.Clone() as ITypeReferenceExpression;
			if (realType == null)
				return;
			// Keyed by the node instance itself, so a node reached twice just overwrites its own
			// entry.
			table[typeReference] = realType;
		}
		private static void GetTypeReferencesToReplaceFromNodeList(Hashtable table, IElementCollection nodes, Hashtable typesMap) {
			if (nodes == null)
				return;
			int childrenCount = nodes.Count;
			// Each child is first tested as a candidate itself and is then descended into through
			// GetTypeReferencesToReplace with a possibly narrowed map. Descent stops at a null
			// child collection or when the narrowed map becomes empty.
			for (int i = 0; i < childrenCount; i++) {
				IElement child = nodes[i];
				GetTypeReferencesToReplaceFromNode(table, child, typesMap);
				GetTypeReferencesToReplace(table, child, typesMap);
			}
		}
		/// <summary>
		/// Recursion step: if the child declares its own type parameters the map shrinks to the
		/// outer parameters it does not redeclare, and an empty map ends the descent for this
		/// branch.
		/// </summary>
		private static void GetTypeReferencesToReplace(Hashtable table, IElement target, Hashtable typesMap) {
			Hashtable genericParams = GetGenericTypeParameters(target, typesMap);
			if (genericParams == null || genericParams.Count == 0)
				return;
			GetTypeReferencesToReplaceFromNodeList(table, target.Children, genericParams);
		}
		/// <summary>
		/// All replacements are collected before any is applied, so the child collections being
		/// walked are not changed mid-walk by ReplaceChild.
		/// </summary>
		private static void ReplaceTypeParameters(IElement target, Hashtable typesMap) {
			Hashtable replaces = GetTypeReferencesToReplace(target, typesMap);
			if (replaces == null || replaces.Count == 0)
				return;
			IDictionaryEnumerator enumerator = replaces.GetEnumerator();
			while (enumerator.MoveNext()) {
				ITypeReferenceExpression oldNode = enumerator.Key as ITypeReferenceExpression;
				ITypeReferenceExpression newNode = enumerator.Value as ITypeReferenceExpression;
				if (oldNode != null && newNode != null)
					ReplaceNodeOrDetailNode(oldNode, newNode);
			}
		}
		/// <summary>
		/// Returns null both for elements that are not IGenericElement and for ones whose IsGeneric
		/// is false, so callers treat "not generic" and "no parameters" alike.
		/// </summary>
		private static ITypeParameterCollection GetGenericTypeParameters(IElement type) {
			IGenericElement generic = type as IGenericElement;
			if (generic == null)
				return null;
			if (!generic.IsGeneric)
				return null;
			return generic.TypeParameters;
		}
		/// <summary>
		/// If the element declares no type parameters, the incoming map is returned as is.
		/// Otherwise, entries whose name the element redeclares are left out. For example, with
		/// {T→int, U→string} and a nested method declaring &lt;T&gt;, the result is {U→string}, so
		/// references to T inside that method keep the method's own T. Each kept outer parameter
		/// also receives a fresh clone of its real type as its activated type.
		/// </summary>
		private static Hashtable GetGenericTypeParameters(IElement type, Hashtable typesMap) {
			ITypeParameterCollection params1 = GetGenericTypeParameters(type);
			if (params1 == null || params1.Count == 0)
				return typesMap;
			Hashtable result = new Hashtable();
			IDictionaryEnumerator enumerator = typesMap.GetEnumerator();
			while (enumerator.MoveNext()) {
				ITypeParameter typeParameter = enumerator.Key as ITypeParameter;
				if (typeParameter != null && params1.Find(typeParameter.Name) == null) {
					ITypeReferenceExpression realType = typesMap[typeParameter] as ITypeReferenceExpression;
					if (realType != null) {
						result.Add(typeParameter, realType);
						SetActivatedType(typeParameter, realType.Clone() as ITypeReferenceExpression);
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Builds a name-keyed map from each parameter's ActivatedType, skipping parameters with an
		/// empty name or no activated type. Two parameters with the same name would make
		/// Dictionary.Add throw ArgumentException.
		/// </summary>
		private static Dictionary<string, ITypeReferenceExpression> GetTypesMap(ITypeParameterCollection typeParameters) {
			if (typeParameters == null)
				return null;
			Dictionary<string, ITypeReferenceExpression> result = new Dictionary<string, ITypeReferenceExpression>();
			foreach (ITypeParameter typeParam in typeParameters) {
				string paramName = typeParam.Name;
				if (!string.IsNullOrEmpty(paramName)) {
					ITypeReferenceExpression typeReference = typeParam.ActivatedType;
					if (typeReference != null)
						result.Add(paramName, typeReference);
				}
			}
			return result;
		}
		/// <summary>
		/// Positional mapping: each non-null real type binds to the parameter at the current index,
		/// and a null entry only advances the index, leaving that parameter unmapped. For
		/// &lt;K,V&gt; with [int, string], the map is K→int, V→string and the index ends at 2, so
		/// the map is returned. With [int], the index ends at 1, not 2, so the result is null. With
		/// [null, string], only V is mapped.
		/// </summary>
		private static Hashtable GetTypesMap(ITypeParameterCollection typeParameters, IEnumerable<ITypeReferenceExpression> realTypes) {
			if (typeParameters == null || realTypes == null)
				return null;
			Hashtable result = new Hashtable();
			int paramsCount = typeParameters.Count;
			int index = 0;
			foreach (ITypeReferenceExpression type in realTypes) {
				if (type == null)
					index++;
				else {
					// More non-null types than declared parameters means the arguments cannot
					// belong to this element, so no map is produced.
					if (index >= paramsCount)
						return null;
					ITypeParameter param = typeParameters[index];
					// The stored type is the resolve point built from the supplied reference, not
					// the reference itself. That node is recorded as the parameter's activated
					// type and parented to the parameter's parent.
					ITypeReferenceExpression typeReference = CreateResolvePoint(type);
					result.Add(param, typeReference);
					SetActivatedType(param, typeReference);
					((IElementModifier)typeReference).SetParent(param.Parent);
					index++;
				}
			}
			if (index == paramsCount)
				return result;
			return null;
		}
		/// <summary>
		/// Asks the element's assembly model to complete the element, with the flag set to true; an
		/// element without a model is left as is.
		/// </summary>
		private static void CompleteElement(IElement element) {
			if (element == null)
				return;
			IAssemblyModel model = element.AssemblyModel;
			if (model == null)
				return;
			model.CompleteElement(element, true);
		}
		/// <summary>
		/// Quietly does nothing when the parameter does not expose ITypeParameterModifier or when
		/// no real type is given.
		/// </summary>
		private static void SetActivatedType(ITypeParameter param, ITypeReferenceExpression realType) {
			ITypeParameterModifier paramModifier = param as ITypeParameterModifier;
			if (paramModifier == null || realType == null)
				return;
			paramModifier.SetActivatedType(realType);
		}
		/// <summary>
		/// Returns null when the reference does not expose ITypeReferenceExpressionModifier.
		/// </summary>
		private static ITypeReferenceExpression CreateResolvePoint(ITypeReferenceExpression typeReference) {
			ITypeReferenceExpressionModifier modifier = typeReference as ITypeReferenceExpressionModifier;
			if (modifier == null)
				return null;
			return modifier.CreateResolvePoint();
		}
		/// <summary>
		/// The swap goes through the old node's parent, so a node with no parent, or whose parent
		/// cannot modify its children, stays where it is.
		/// </summary>
		private static void ReplaceNodeOrDetailNode(IElement oldNode, IElement newNode) {
			if (oldNode == null || newNode == null)
				return;
			IElementModifier parentModifier = oldNode.Parent as IElementModifier;
			if (parentModifier == null)
				return;
			parentModifier.ReplaceChild(oldNode, newNode);
		}
		private static void SetParent(IElement element, IElement parent) {
			IElementModifier elementModifier = element as IElementModifier;
			if (elementModifier == null || parent == null)
				return;
			elementModifier.SetParent(parent);
		}
		/// <summary>
		/// Both the element and each supplied type go through LiteModelUtils.ReduceToCommonType.
		/// The `as` cast can leave null entries in the list, and GetTypesMap treats those as
		/// skipped positions.
		/// </summary>
		private static void ReduceToCommonType(ref IElement element, ref IEnumerable<ITypeReferenceExpression> types) {
			element = LiteModelUtils.ReduceToCommonType(element);
			if (types == null)
				return;
			List<ITypeReferenceExpression> results = new List<ITypeReferenceExpression>();
			foreach (ITypeReferenceExpression typeRef in types)
				results.Add(LiteModelUtils.ReduceToCommonType(typeRef) as ITypeReferenceExpression);
			types = results;
		}
		/// <summary>
		/// Type arguments are read only from IReferenceExpression instances, which are then cast to
		/// IGenericExpression; any other expression gives null.
		/// </summary>
		private static ITypeReferenceExpressionCollection GetTypeArguments(IExpression expr) {
			if (expr == null || !(expr is IReferenceExpression))
				return null;
			return ((IGenericExpression)(IReferenceExpression)expr).TypeArguments;
		}
		/// <summary>
		/// Argument lists come from method calls, method references (through ArgumentsHelper) or
		/// constructor initializers; other expression kinds give null.
		/// </summary>
		private static IExpressionCollection GetArguments(IExpression expr) {
			if (expr == null)
				return null;
			if (expr is IMethodCallExpression)
				return ((IMethodCallExpression)expr).Arguments;
			if (expr is IMethodReferenceExpression)
				return ArgumentsHelper.GetArguments((IMethodReferenceExpression)expr);
			if (expr is IConstructorInitializerElement)
				return ((IConstructorInitializerElement)expr).Arguments;
			return null;
		}
		/// <summary>
		/// Puts inferred types into the element's declared parameter order by looking up the
		/// inferred table by parameter name. A name missing from the table adds a null entry, which
		/// GetTypesMap then skips, and a null table gives an empty list.
		/// </summary>
		private static List<ITypeReferenceExpression> GetTypeReferences(IGenericElement generic, Hashtable typeParameters) {
			if (generic == null)
				return null;
			List<ITypeReferenceExpression> result = new List<ITypeReferenceExpression>();
			ITypeParameterCollection typeParams = generic.TypeParameters;
			if (typeParameters == null)
				return result;
			foreach (ITypeParameter typeParam in typeParams)
				result.Add(typeParameters[typeParam.Name] as ITypeReferenceExpression);
			return result;
		}
		/// <summary>
		/// Formats the types as "&lt;a, b&gt;", where each item is GetElementInfo's text; no types
		/// gives an empty string with no brackets.
		/// </summary>
		private static string GetActivationTypesInfo(ITypeReferenceExpressionCollection types) {
			if (types == null || types.Count == 0)
				return string.Empty;
			string typesInfo = "";
			foreach (ITypeReferenceExpression typeReference in types) {
				if (!string.IsNullOrEmpty(typesInfo))
					typesInfo += ", ";
				typesInfo += GetElementInfo(typeReference);
			}
			return "<" + typesInfo + ">";
		}
		/// <summary>
		/// Hash code, name and element type, separated by single spaces; a null element gives an
		/// empty string.
		/// </summary>
		private static string GetElementInfo(IElement element) {
			if (element == null)
				return string.Empty;
			return string.Format("{0} {1} {2}", element.GetHashCode(), element.Name, element.ElementType);
		}
		private static string GetActivationInfo(IElement element, ITypeReferenceExpressionCollection types) {
			string elementInfo = GetElementInfo(element);
			string typesInfo = GetActivationTypesInfo(types);
			return string.Format("{0} {1}\r\n", elementInfo, typesInfo);
		}
		/// <summary>
		/// Appends one line to a fixed log file; File.AppendAllText creates the file if it does not
		/// exist.
		/// </summary>
		private static void LogActivatedElement(IElement element, ITypeReferenceExpressionCollection types) {
			if (element == null)
				return;
			string info = GetActivationInfo(element, types);
			File.AppendAllText(@"C:\ActivatorLog.log", string.Format("Already Activated: {0}", info));
		}
		private static void LogElementActivation(IElement element, ITypeReferenceExpressionCollection types) {
			if (element == null)
				return;
			string info = GetActivationInfo(element, types);
			File.AppendAllText(@"C:\ActivatorLog.log", string.Format("Activating: {0}", info));
		}
		/// <summary>
		/// Copies into a new list; a null or empty collection gives an empty list, never null.
		/// </summary>
		private static List<ITypeReferenceExpression> ConvertToList(ITypeReferenceExpressionCollection types) {
			List<ITypeReferenceExpression> result = new List<ITypeReferenceExpression>();
			if (types == null || types.Count == 0)
				return result;
			foreach (ITypeReferenceExpression type in types)
				result.Add(type);
			return result;
		}
		/// <summary>
		/// No types, or an already activated element, returns the input unchanged, as does an
		/// element that is not generic. Only elements with IsGeneric true are cloned, and that
		/// clone can come back null when the types do not fit the parameters.
		/// </summary>
		private static IElement ActivateGenericElementIfNeeded(IElement element, List<ITypeReferenceExpression> realTypes) {
			if (element == null || realTypes == null || realTypes.Count == 0)
				return element;
			IGenericElement generic = element as IGenericElement;
			if (generic != null) {
				if (generic.IsActivatedGeneric)
					return generic;
				if (generic.IsGeneric)
					return CreateElement(generic, realTypes);
			}
			return element;
		}
		/// <summary>
		/// Returns the input for null arguments and null whenever activation cannot proceed. The
		/// IsActivatedGeneric check is repeated after ReduceToCommonType because the reduced
		/// element can differ from the input. An activated element is then swapped for its
		/// GenericTemplate so binding always starts from the unbound form.
		/// </summary>
		internal static IElement CreateElement(IElement element, IEnumerable<ITypeReferenceExpression> types) {
			if (element == null || types == null)
				return element;
			IGenericElement generic = element as IGenericElement;
			if (generic != null && generic.IsActivatedGeneric)
				return generic;
			ReduceToCommonType(ref element, ref types);
			generic = element as IGenericElement;
			if (generic == null)
				return null;
			if (generic.IsActivatedGeneric)
				generic = generic.GenericTemplate;
			ITypeParameterCollection templateParams = GetGenericTypeParameters((IElement)generic);
			if (templateParams == null || templateParams.Count == 0)
				return null;
			// The clone is made with CloneUpToMembers and KeepAccessSpecifierTemplate set to true.
			ElementCloneOptions cloneOptions = new ElementCloneOptions();
			cloneOptions.CloneUpToMembers = true;
			cloneOptions.KeepAccessSpecifierTemplate = true;
			IElement result = generic.Clone(cloneOptions);
			if (result == null)
				return null;
			// Parameters are read again from the clone because the map must be keyed by the
			// clone's own parameters; SetActivatedType then marks the copy and not the template.
			templateParams = GetGenericTypeParameters(result);
			if (templateParams == null || templateParams.Count == 0)
				return null;
			// The clone is given the template's parent before mapping, so the resolve points
			// parented in GetTypesMap and the replaced references sit under the same parent.
			SetParent(result, generic.Parent);
			IGenericElement activatedTemplate = result as IGenericElement;
			Hashtable map = GetTypesMap(templateParams, types);
			if (map == null)
				return null;
			ReplaceTypeParameters(result, map);
			return result;
		}
		/// <summary>
		/// Wraps the collection as a list and takes the list overload.
		/// </summary>
		public static IElement ActivateGenericElementIfNeeded(IElement element, ITypeReferenceExpressionCollection realTypes) {
			return ActivateGenericElementIfNeeded(element, ConvertToList(realTypes));
		}
		/// <summary>
		/// Uses only the expression's explicit type arguments; none means the element comes back
		/// unchanged.
		/// </summary>
		public static IElement ActivateGenericElementIfNeeded(IElement element, IExpression expr) {
			if (element == null || expr == null)
				return element;
			return ActivateGenericElementIfNeeded(element, GetTypeArguments(expr));
		}
		/// <summary>
		/// Only member elements go further. Call arguments are resolved to types with
		/// ArgumentsHelper, and ActivateMemberIfNeeded prefers explicit type arguments over
		/// inference.
		/// </summary>
		public static IElement ActivateGenericElementIfNeeded(ISourceTreeResolver resolver, IElement element, IExpression expr) {
			if (element == null || expr == null)
				return element;
			if (!(element is IMemberElement))
				return element;
			IGenericElement generic = element as IGenericElement;
			if (generic != null && generic.IsActivatedGeneric)
				return generic;
			IExpressionCollection args = GetArguments(expr);
			Hashtable argsTypes = ArgumentsHelper.ResolveArgumentTypes(resolver, args, false);
			return ActivateMemberIfNeeded(resolver, element as IMemberElement, args, GetTypeArguments(expr), argsTypes);
		}
		/// <summary>
		/// Every element is activated with the same types. Null results are dropped, so an element
		/// whose parameter count does not fit the types disappears and the output can be shorter
		/// than the input.
		/// </summary>
		public static IElementCollection ActivateGenericElements(IElementCollection elements, ITypeReferenceExpressionCollection realTypes) {
			if (elements == null || elements.Count == 0 || realTypes == null || realTypes.Count == 0)
				return elements;
			int count = elements.Count;
			IElementCollection result = new IElementCollection();
			for (int i = 0; i < count; i++) {
				IElement child = elements[i];
				child = ActivateGenericElementIfNeeded(child, realTypes);
				if (child != null)
					result.Add(child);
			}
			return result;
		}
		public static IElementCollection ActivateGenericElements(IElementCollection elements, IExpression expr) {
			if (elements == null || elements.Count == 0 || expr == null)
				return elements;
			return ActivateGenericElements(elements, GetTypeArguments(expr));
		}
		/// <summary>
		/// Substitutes in place, using the delegate's parameters' ActivatedType values keyed by
		/// name. The same collection is returned, and a delegate with no type parameters leaves it
		/// untouched.
		/// </summary>
		public static IElementCollection ActivateDelegateMembersIfNeeded(IDelegateElement delegateElement, IElementCollection members) {
			if (delegateElement == null || members == null || members.Count == 0)
				return members;
			ITypeParameterCollection typeParams = delegateElement.TypeParameters;
			if (typeParams == null || typeParams.Count == 0)
				return members;
			Dictionary<string, ITypeReferenceExpression> parameterTypes = GetTypesMap(typeParams);
			if (parameterTypes == null)
				return members;
			int delegateMemberCount = members.Count;
			for (int delegateMemberIndex = 0; delegateMemberIndex < delegateMemberCount; delegateMemberIndex++) {
				IWithParameters delegateMember = members[delegateMemberIndex] as IWithParameters;
				if (delegateMember != null)
					delegateMember = ActivateDelegateMember(delegateMember, parameterTypes);
			}
			return members;
		}
		/// <summary>
		/// A parameter's type is replaced only when its Name exactly equals a key, so "T" matches
		/// "T" but a constructed type that merely contains T is not substituted. Parameters that do
		/// not expose IParameterElementModifier are skipped.
		/// </summary>
		public static IWithParameters ActivateDelegateMember(IWithParameters delegateMember, Dictionary<string, ITypeReferenceExpression> parameterTypes) {
			if (delegateMember == null || parameterTypes == null)
				return delegateMember;
			IParameterElementCollection memberParams = delegateMember.Parameters;
			foreach (IParameterElement param in memberParams) {
				if (param != null && param.Type != null) {
					IParameterElementModifier paramModifier = param as IParameterElementModifier;
					if (paramModifier != null) {
						string sourceTypeName = param.Type.Name;
						ITypeReferenceExpression substitutionType = FindActivatedType(sourceTypeName, parameterTypes);
						if (substitutionType != null)
							paramModifier.SetType(substitutionType);
					}
				}
			}
			return delegateMember;
		}
		/// <summary>
		/// Linear scan comparing keys with string ==, an ordinal and case-sensitive match, unlike
		/// the NamesMatch call used in FindTypeParameter.
		/// </summary>
		public static ITypeReferenceExpression FindActivatedType(string typeName, Dictionary<string, ITypeReferenceExpression> parameterTypes) {
			IDictionaryEnumerator childrenEnum = (IDictionaryEnumerator)(parameterTypes.GetEnumerator());
			if (childrenEnum == null)
				return null;
			while (childrenEnum.MoveNext()) {
				if ((string)childrenEnum.Key == typeName)
					return childrenEnum.Value as ITypeReferenceExpression;
			}
			return null;
		}
		/// <summary>
		/// Arguments and type arguments both come from the same expression.
		/// </summary>
		public static IElementCollection ActivateGenericElements(ISourceTreeResolver resolver, IElementCollection elements, IExpression expr) {
			if (elements == null || elements.Count == 0 || expr == null)
				return elements;
			IExpressionCollection args = GetArguments(expr);
			Hashtable argsTypes = ArgumentsHelper.ResolveArgumentTypes(resolver, args, false);
			return ActivateMembersIfNeeded(resolver, elements, args, GetTypeArguments(expr), argsTypes);
		}
		/// <summary>
		/// Uses the caller's argument list instead of one taken from the expression, while type
		/// arguments still come from the expression.
		/// </summary>
		public static IElementCollection ActivateGenericElements(ISourceTreeResolver resolver, IElementCollection elements, IExpression expr, IExpressionCollection arguments) {
			if (elements == null || elements.Count == 0 || expr == null)
				return elements;
			Hashtable argsTypes = ArgumentsHelper.ResolveArgumentTypes(resolver, arguments, false);
			return ActivateMembersIfNeeded(resolver, elements, arguments, GetTypeArguments(expr), argsTypes);
		}
		/// <summary>
		/// Lets a member that failed the count and direction filter proceed to inference when there
		/// is exactly one argument and the resolver reports the member as an extension method.
		/// </summary>
		private static bool CanBeExtensionMethodGroupReference(ISourceTreeResolver resolver, IMemberElement member, IExpressionCollection arguments) {
			if (arguments == null || arguments.Count != 1)
				return false;
			IMethodElement method = member as IMethodElement;
			return method != null && method.IsExtensionMethod(resolver);
		}
		/// <summary>
		/// Checks run in this order: already activated, then explicit type arguments, then no type
		/// parameters, then the filter, then inference. Inference must yield exactly one type per
		/// parameter. For Foo&lt;T,U&gt;(T a, U b) called as Foo(1, "x"), two types are inferred
		/// and the member is activated; if only T were inferred, 1 ≠ 2 and the generic member is
		/// returned as is.
		/// </summary>
		public static IMemberElement ActivateMemberIfNeeded(ISourceTreeResolver resolver, IMemberElement member, IExpressionCollection arguments, ITypeReferenceExpressionCollection typeArguments, Hashtable argumentTypes) {
			if (member == null)
				return null;
			IGenericElement generic = member as IGenericElement;
			if (generic != null && generic.IsActivatedGeneric)
				return member;
			if (typeArguments != null && typeArguments.Count > 0)
				return ActivateGenericElementIfNeeded((IElement)member, typeArguments) as IMemberElement;
			ITypeParameterCollection typeParameters = GetGenericTypeParameters((IElement)member);
			if (typeParameters == null || typeParameters.Count == 0)
				return member;
			ParamsCountAndDirectionFilter filter = new ParamsCountAndDirectionFilter(arguments);
			if (!filter.Apply(member) && !CanBeExtensionMethodGroupReference(resolver, member, arguments))
				return member;
			TypeInference inference = new TypeInference();
			TypeInferenceResult inferenceResult = inference.InferTypes(resolver, member, arguments, argumentTypes);
			Hashtable inferredTypes = inferenceResult.Types;
			if (inferredTypes == null || inferredTypes.Count != typeParameters.Count)
				return member;
			List<ITypeReferenceExpression> realTypes = GetTypeReferences((object)member as IGenericElement, inferredTypes);
			return ActivateGenericElementIfNeeded((IElement)member, realTypes) as IMemberElement;
		}
		/// <summary>
		/// Items that are not IMemberElement become null through the cast and are dropped, as are
		/// failed activations, so the result can be shorter than the input.
		/// </summary>
		public static IElementCollection ActivateMembersIfNeeded(ISourceTreeResolver resolver, IElementCollection members, IExpressionCollection arguments, ITypeReferenceExpressionCollection typeArguments, Hashtable argumentTypes) {
			if (members == null || members.Count == 0)
				return members;
			IElementCollection results = new IElementCollection();
			int count = members.Count;
			for (int i = 0; i < count; i++) {
				IElement member = ActivateMemberIfNeeded(resolver, members[i] as IMemberElement, arguments, typeArguments, argumentTypes);
				if (member != null)
					results.Add(member);
			}
			return results;
		}
		/// <summary>
		/// Public entry that converts the collection to a list and delegates to the internal
		/// CreateElement.
		/// </summary>
		public static IElement CreateElement(IElement element, ITypeReferenceExpressionCollection types) {
			return CreateElement(element, ConvertToList(types));
		}
	}
}
