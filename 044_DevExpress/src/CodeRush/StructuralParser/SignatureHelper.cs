/*
 * Compares parameter lists, return types and whole signatures of methods, events and delegates in
 * the parsed source model. ParametersMatch requires the same count, equal types and equal const
 * flags at each position. DelegateParametersMatch applies looser rules: it checks parameter
 * direction and allows conversions, using Visual Basic rules when the start element is in Visual
 * Basic. SignaturesMatch compares the name parts first, then picks one of these two parameter
 * checks, and for events retries against the event's resolved delegate type. FindMatchingMethod
 * combines the parameter and return-type checks to pick a method for a delegate.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using DevExpress.CodeRush.Text;

namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>
	/// Stateless static helpers; every public entry point returns false or null rather than
	/// throwing when a required argument is null.
	/// </summary>
	public sealed class SignatureHelper {
		/// <summary>
		/// Missing parameters or types never count as matching; otherwise only the IsConst flags
		/// are compared, and the types themselves are compared by the caller.
		/// </summary>
		static bool CheckTypeModifiers(IParameterElement first, IParameterElement second) {
			if(first == null || second == null)
				return false;
			ITypeReferenceExpression firstType = first.Type;
			ITypeReferenceExpression secondType = second.Type;
			if(firstType == null || secondType == null)
				return false;
			return firstType.IsConst == secondType.IsConst;
		}
		/// <summary>
		/// Keeps only the text after the last dot, so "IDisposable.Dispose" becomes "Dispose"; a
		/// name without a dot is returned unchanged and null or empty yields string.Empty.
		/// </summary>
		static string IgnoreInterfaceName(string name) {
			if(StringUtils.IsNullOrEmpty(name))
				return string.Empty;
			int position = name.LastIndexOf(".");
			if(position < 0)
				return name;
			return name.Substring(position + 1);
		}
		/// <summary>
		/// A parameter with no name and either no type or a type named "void" is a placeholder, so
		/// a list holding only that one entry is treated as having no parameters.
		/// </summary>
		static bool IsParameterEmpty(IParameterElement parameter) {
			if(parameter == null)
				return true;
			return (parameter.Name == null || parameter.Name.Length == 0) && (parameter.Type == null || parameter.Type.Name == "void");
		}
		static int ParameterCount(IParameterElementCollection parameters) {
			return parameters == null ? 0 : parameters.Count;
		}
		/// <summary>
		/// Resolves each attribute's declaration and returns true on the first one that is
		/// System.Runtime.InteropServices.OptionalAttribute. If the global resolver is not a
		/// SourceTreeResolver, every attribute is skipped and the result is false.
		/// </summary>
		public static bool IsOptionalComParameter(IParameterElement param) {
			if(param == null)
				return false;
			IHasAttributes hasAttributes = param as IHasAttributes;
			if(hasAttributes == null || hasAttributes.Attributes == null || hasAttributes.Attributes.Count == 0)
				return false;
			for(int i = 0; i < hasAttributes.Attributes.Count; i++) {
				IAttributeElement attribute = hasAttributes.Attributes[i];
				if(attribute == null)
					continue;
				SourceTreeResolver resolver = ParserServices.SourceTreeResolver as SourceTreeResolver;
				if(resolver == null)
					continue;
				ITypeElement typeElement = resolver.GetDeclaration(attribute) as ITypeElement;
				if(typeElement != null && typeElement.Is("System.Runtime.InteropServices.OptionalAttribute"))
					return true;
			}
			return false;
		}
		/// <summary>
		/// With hasImplicitRefConversion set, an implicit reference conversion in either direction
		/// is enough; otherwise the two types must be equal.
		/// </summary>
		public static bool IsDelegateConversion(ISourceTreeResolver resolver, ITypeReferenceExpression firstTypeRef, ITypeReferenceExpression secondTypeRef, bool hasImplicitRefConversion) {
			if(resolver == null || firstTypeRef == null || secondTypeRef == null)
				return false;
			if(hasImplicitRefConversion)
				return TypeComparer.HasImplicitReferenceConversion(resolver, secondTypeRef, firstTypeRef) ||
					TypeComparer.HasImplicitReferenceConversion(resolver, firstTypeRef, secondTypeRef);
			else
				return TypeComparer.TypesAreEqual(resolver, secondTypeRef, firstTypeRef);
		}
		/// <summary>
		/// Iterates over firstParams.Count, so secondParams must hold at least as many entries;
		/// DelegateParametersMatch guarantees equal counts before calling. Matching directions
		/// proceed. An In target with an Out source, or an Out target with an In source, is
		/// tolerated. Any other direction mismatch fails immediately.
		/// </summary>
		static bool DelegateParameterTypesMatch(ISourceTreeResolver resolver, IElement start, IParameterElementCollection firstParams, IParameterElementCollection secondParams, TypeConversionMode mode) {
			if(firstParams == null || secondParams == null)
				return false;
			int paramCount = firstParams.Count;
			bool inVB = start != null && ParserServices.IsInVisualBasic(start);
			for(int n = 0; n < paramCount; ++n) {
				IParameterElement target = firstParams[n];
				IParameterElement source = secondParams[n];
				if(target == null || source == null)
					return false;
				// Set only for an In target paired with an Out source; it enables the extra array
				// check below.
				bool justOut = false;
				if(target.Direction != source.Direction) {
					if(target.Direction == ArgumentDirection.In && source.Direction == ArgumentDirection.Out)
						justOut = true;
					else if(target.Direction == ArgumentDirection.Out && source.Direction == ArgumentDirection.In)
						;
					else
						return false;
				}
				// Only In targets allow a reference conversion; Out and Ref targets fall back to
				// exact type equality in IsDelegateConversion.
				bool hasImplicitRefConversion = target.Direction == ArgumentDirection.In;
				ITypeReferenceExpression targetType = LiteModelUtils.GetElementType(target);
				ITypeReferenceExpression sourceType = LiteModelUtils.GetElementType(source);
				if(targetType == null || sourceType == null)
					return false;
				// Visual Basic uses the general conversion check with the caller's mode from
				// source to target instead of the C# reference-conversion rules.
				if(inVB) {
					if(TypeComparer.HasConversion(resolver, sourceType, targetType, start, mode))
						continue;
				}
				else {
					// In the justOut case, an array-typed source also passes when its BaseType
					// converts to the target type.
					if(IsDelegateConversion(resolver, targetType, sourceType, hasImplicitRefConversion) ||
						(justOut && sourceType.IsArrayType && IsDelegateConversion(resolver, targetType, sourceType.BaseType, hasImplicitRefConversion)))
						continue;
				}
				// Reached only when neither language branch accepted this position, so one failing
				// parameter rejects the whole list.
				return false;
			}
			return true;
		}
		/// <summary>
		/// Requires equal const flags and TypeComparer.TypesAreEqual at every position; the length
		/// comes from firstParams, so callers compare counts first.
		/// </summary>
		static bool ParameterTypesMatch(ISourceTreeResolver resolver, IParameterElementCollection firstParams, IParameterElementCollection secondParams) {
			if(firstParams == null || secondParams == null)
				return false;
			int paramCount = firstParams.Count;
			for(int n = 0; n < paramCount; ++n) {
				IParameterElement first = firstParams[n];
				IParameterElement second = secondParams[n];
				if(first == null || second == null)
					return false;
				if(!CheckTypeModifiers(first, second))
					return false;
				if(!TypeComparer.TypesAreEqual(resolver, first, second))
					return false;
			}
			return true;
		}
		/// <summary>
		/// Always returns a new LiteParameterElementCollection and removes from that copy, so the
		/// caller's collection is not altered; null or empty input gives an empty collection.
		/// </summary>
		internal static IParameterElementCollection RemoveFirstParameter(IParameterElementCollection parameters) {
			if(parameters == null || parameters.Count == 0)
				return new LiteParameterElementCollection();
			LiteParameterElementCollection copy = new LiteParameterElementCollection();
			copy.AddRange(parameters);
			copy.RemoveAt(0);
			return copy;
		}
		/// <summary>
		/// Null, a count of zero, or a single placeholder parameter all count as empty.
		/// </summary>
		public static bool IsParameterListEmpty(IParameterElementCollection parameters) {
			if(parameters == null || parameters.Count == 0)
				return true;
			return parameters.Count == 1 && IsParameterEmpty(parameters[0]);
		}
		/// <summary>
		/// The typeParameters argument is ignored, and the call runs with no start element.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use DelegateParametersMatch(ISourceTreeResolver resolver, IElement start, IParameterElementCollection firstParameters, IParameterElementCollection secondParameters)")]
		public static bool DelegateParametersMatch(ISourceTreeResolver resolver, IParameterElementCollection firstParameters, IParameterElementCollection secondParameters, ITypeParameterCollection typeParameters) {
			return DelegateParametersMatch(resolver, null, firstParameters, secondParameters);
		}
		[EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use DelegateParametersMatch(ISourceTreeResolver resolver, IElement start, IParameterElementCollection firstParameters, IParameterElementCollection secondParameters)")]
		public static bool DelegateParametersMatch(ISourceTreeResolver resolver, IParameterElementCollection firstParameters, IParameterElementCollection secondParameters) {
			return DelegateParametersMatch(resolver, null, firstParameters, secondParameters);
		}
		/// <summary>
		/// Uses TypeConversionMode.Default.
		/// </summary>
		public static bool DelegateParametersMatch(ISourceTreeResolver resolver, IElement start, IParameterElementCollection firstParameters, IParameterElementCollection secondParameters) {
			return DelegateParametersMatch(resolver, start, firstParameters, secondParameters, TypeConversionMode.Default);
		}
		/// <summary>
		/// An empty first list matches an empty second list. It also matches when start is a Visual
		/// Basic lambda, and otherwise only when Strict is off for start. With differing counts, an
		/// extra leading parameter on the first list is dropped when start can be an extension
		/// method call. For example, (string s, int n) against (int) gives 2 versus 1, s is
		/// removed, and int is compared with int. Any other count difference fails.
		/// </summary>
		internal static bool DelegateParametersMatch(ISourceTreeResolver resolver, IElement start, IParameterElementCollection firstParameters, IParameterElementCollection secondParameters, TypeConversionMode mode) {
			if(resolver == null)
				return false;
			if(IsParameterListEmpty(firstParameters)) {
				if(IsParameterListEmpty(secondParameters))
					return true;
				if(start is ILambdaExpression && ParserServices.IsInVisualBasic(start))
					return true;
				else
					return SourceModelUtils.IsStrictOptionOff(start);
			}
			int firstParamCount = ParameterCount(firstParameters);
			int secondParamCount = ParameterCount(secondParameters);
			if(firstParamCount != secondParamCount) {
				if(firstParamCount == secondParamCount + 1
					&& ArgumentsHelper.CanBeExtensionMethodCall(resolver, start as IExpression))
					firstParameters = RemoveFirstParameter(firstParameters);
				else
					return false;
			}
			return DelegateParameterTypesMatch(resolver, start, firstParameters, secondParameters, mode);
		}
		/// <summary>
		/// Two empty lists match even when one of them is a single placeholder and the other has no
		/// entries; differing counts fail before any type is compared.
		/// </summary>
		public static bool ParametersMatch(ISourceTreeResolver resolver, IParameterElementCollection firstParameters, IParameterElementCollection secondParameters) {
			if(resolver == null)
				return false;
			if(IsParameterListEmpty(firstParameters) && IsParameterListEmpty(secondParameters))
				return true;
			if(ParameterCount(firstParameters) != ParameterCount(secondParameters))
				return false;
			return ParameterTypesMatch(resolver, firstParameters, secondParameters);
		}
		/// <summary>
		/// The name parts from GetSignaturePart must be identical strings, trimmed after the last
		/// dot when ignoreInterfaceName is set, before any parameters are looked at. Events use the
		/// delegate rules with the second element as the start element; everything else uses exact
		/// parameter matching.
		/// </summary>
		public static bool SignaturesMatch(ISourceTreeResolver resolver, IWithParameters first, IWithParameters second, bool ignoreInterfaceName) {
			if(first == null || second == null)
				return false;
			IElement firstElement = first as IElement;
			IElement secondElement = second as IElement;
			if(firstElement == null || secondElement == null)
				return false;
			string firstSignaturePart = LiteModelUtils.GetSignaturePart(firstElement, true, false);
			string secondSignaturePart = LiteModelUtils.GetSignaturePart(secondElement, true, false);
			if(ignoreInterfaceName) {
				firstSignaturePart = IgnoreInterfaceName(firstSignaturePart);
				secondSignaturePart = IgnoreInterfaceName(secondSignaturePart);
			}
			if(firstSignaturePart != secondSignaturePart)
				return false;
			IParameterElementCollection firstParams = first.Parameters;
			IParameterElementCollection secondParams = second.Parameters;
			IEventElement firstEvent = first as IEventElement;
			bool match = firstEvent == null ?
				ParametersMatch(resolver, firstParams, secondParams) :
				DelegateParametersMatch(resolver, secondElement, firstParams, secondParams);
			if(match)
				return true;
			// If the event's own parameters did not match, the event type is resolved to its
			// delegate, and the delegate's parameters are compared with the second member's.
			if(firstEvent != null) {
				IDelegateElement resolvedEventType = resolver.ResolveExpression(firstEvent.Type) as IDelegateElement;
				if(resolvedEventType != null)
					return DelegateParametersMatch(resolver, second as IElement, resolvedEventType.Parameters, secondParams);
			}
			return false;
		}
		public static bool SignaturesMatch(ISourceTreeResolver resolver, IWithParameters first, IWithParameters second) {
			return SignaturesMatch(resolver, first, second, false);
		}
		public static bool TypesMatch(ISourceTreeResolver resolver, IElement first, IElement second) {
			return TypesMatch(resolver, null, first, second);
		}
		/// <summary>
		/// Both types absent matches. A void first type matches only an absent or void second type.
		/// A void second type matches an absent first type, or any type when start is in Visual
		/// Basic. Otherwise an implicit reference conversion from the first type to the second is
		/// required.
		/// </summary>
		internal static bool TypesMatch(ISourceTreeResolver resolver, IElement start, IElement first, IElement second) {
			if(first == null || second == null)
				return false;
			ITypeReferenceExpression firstType = LiteModelUtils.GetElementType(first);
			ITypeReferenceExpression secondType = LiteModelUtils.GetElementType(second);
			if(firstType == null && secondType == null)
				return true;
			bool firstIsVoid = ElementFilters.IsVoidTypeRef(firstType);
			bool secondIsVoid = ElementFilters.IsVoidTypeRef(secondType);
			if(firstIsVoid)
				return secondType == null || secondIsVoid;
			if(secondIsVoid)
				return firstType == null || firstIsVoid || ParserServices.IsInVisualBasic(start);
			return TypeComparer.HasImplicitReferenceConversion(resolver, firstType, secondType);
		}
		public static IMethodElement FindMatchingMethod(ISourceTreeResolver resolver, IElement start, IElementCollection methods, IDelegateElement delegateType, bool extension) {
			return FindMatchingMethod(resolver, start, methods, delegateType, TypeConversionMode.Default, extension);
		}
		/// <summary>
		/// Returns the first method in collection order that passes both checks; non-method
		/// elements are skipped. When extension is set, an extension method's first parameter is
		/// removed before matching against the delegate parameters. The method's return type must
		/// also match the delegate's by TypesMatch.
		/// </summary>
		internal static IMethodElement FindMatchingMethod(ISourceTreeResolver resolver, IElement start, IElementCollection methods, IDelegateElement delegateType, TypeConversionMode mode, bool extension) {
			if(resolver == null || methods == null || delegateType == null)
				return null;
			foreach(IElement element in methods) {
				IMethodElement method = element as IMethodElement;
				if(method == null)
					continue;
				IParameterElementCollection methodParams = method.Parameters;
				if(method.IsExtensionMethod() && extension)
					methodParams = RemoveFirstParameter(methodParams);
				if(DelegateParametersMatch(resolver, start, methodParams, delegateType.Parameters, mode) &&
					TypesMatch(resolver, start, method, delegateType))
					return method;
			}
			return null;
		}
		[EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use IsParameterListEmpty instead.")]
		public static bool IsEmptyParameterList(IParameterElementCollection firstParameters) {
			return IsParameterListEmpty(firstParameters);
		}
	}
	/// <summary>
	/// Mutable holder describing a member to be implemented in ActiveType: whether it comes from an
	/// interface, whether the implementation is explicit, and whether a name should be calculated.
	/// </summary>
	public class MemberImplementationArgs {
		TypeDeclaration _ActiveType;
		IMemberElement _Member;
		bool _IsInterfaceMember;
		bool _IsExplicitImplementation;
		bool _CalculateName;
		/// <summary>
		/// This overload leaves CalculateName at false.
		/// </summary>
		public MemberImplementationArgs(TypeDeclaration activeType, IMemberElement member, bool isInterfaceMember, bool isExplicitImplementation) {
			_ActiveType = activeType;
			_Member = member;
			_IsInterfaceMember = isInterfaceMember;
			_IsExplicitImplementation = isExplicitImplementation;
		}
		public MemberImplementationArgs(TypeDeclaration activeType, IMemberElement member, bool isInterfaceMember, bool isExplicitImplementation, bool calculateName)
			: this(activeType, member, isInterfaceMember, isExplicitImplementation) {
			_CalculateName = calculateName;
		}
		public bool CalculateName { get { return _CalculateName; } set { _CalculateName = value; } }
		public bool IsInterfaceMember { get { return _IsInterfaceMember; } set { _IsInterfaceMember = value; } }
		public IMemberElement Member { get { return _Member; } set { _Member = value; } }
		public TypeDeclaration ActiveType { get { return _ActiveType; } set { _ActiveType = value; } }
		public bool IsExplicitImplementation { get { return _IsExplicitImplementation; } set { _IsExplicitImplementation = value; } }
	}
}
