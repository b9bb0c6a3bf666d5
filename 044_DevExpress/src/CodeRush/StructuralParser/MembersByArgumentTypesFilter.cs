/*
 * Filters elements that have parameters, keeping only those whose parameter list can accept a
 * given argument list. Argument types are resolved once, in the constructor or by the caller, into
 * a table keyed by argument expression. Apply walks every parameter through
 * HasParameterConversion, which binds an argument by position or name and then tests lambdas,
 * method groups, implicit variables holding lambdas, arglist calls and plain type conversion in
 * that order. Properties set after construction change later results: Mode and
 * CheckExtensionMethod pick the conversion rules, ArgumentCanBeUnresolved relaxes them, and
 * MinMatchTable plus Members must both be set before CanUseMinMatch can return true.
 */
using System;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using System.Collections;
using DevExpress.CodeRush.Common;
using System.Xml.Serialization;
using EnvDTE;

namespace DevExpress.CodeRush.StructuralParser {
	public class MembersByArgumentTypesFilter : ElementFilterBase {
		#region MinMatch Helpers
		ISourceTreeResolver _Resolver;
		IExpressionCollection _Arguments;
		Hashtable _ArgumentTypes;
		TypeConversionMode _Mode;
		#endregion MinMatch Helpers
		/// <summary>
		/// Caches CanUseMinMatch results per argument; while it is null, CanUseMinMatch returns
		/// false without scanning.
		/// </summary>
		Hashtable _MinMatchTable;
		/// <summary>
		/// Candidate members scanned by CanUseMinMatch; it must be set whenever MinMatchTable is.
		/// </summary>
		IElementCollection _Members;
		bool _IsCaseSensitive;
		bool _CheckExtensionMethod;
		bool _ArgumentCanBeUnresolved;
		/// <summary>
		/// Uses implicit conversion as the default mode.
		/// </summary>
		public MembersByArgumentTypesFilter(ISourceTreeResolver resolver, IExpressionCollection arguments) : this(resolver, arguments, TypeConversionMode.ImplicitConversion) {
		}
		public MembersByArgumentTypesFilter(ISourceTreeResolver resolver, IExpressionCollection arguments, TypeConversionMode mode) : this(resolver, arguments, ArgumentsHelper.ResolveArgumentTypes(resolver, arguments), mode) {
		}
		/// <summary>
		/// Arguments may be null; a null argumentTypes table makes Apply accept any element whose
		/// parameter collection is non-null. Case sensitivity for named-argument matching comes
		/// from the first argument, so a null or empty list matches names case-insensitively.
		/// </summary>
		public MembersByArgumentTypesFilter(ISourceTreeResolver resolver, IExpressionCollection arguments, Hashtable argumentTypes, TypeConversionMode mode) {
			if (resolver == null)
				throw new ArgumentNullException("resolver");
			_Resolver = resolver;
			_Arguments = arguments;
			_IsCaseSensitive = arguments == null || arguments.Count == 0 ? false : LiteModelUtils.IsCaseSensitive(arguments[0]);
			_ArgumentTypes = argumentTypes;
			_Mode = mode;
		}
		bool HasLambdaConversion(ISourceTreeResolver resolver, IParameterElement parameter, IAnonymousMethodExpression lambda, TypeConversionMode mode) {
			return HasLambdaConversion(parameter, lambda, mode);
		}
		bool HasMethodGroupConversion(ISourceTreeResolver resolver, IParameterElement parameter, IExpression methodGroupReference, TypeConversionMode mode) {
			if (resolver == null || parameter == null || methodGroupReference == null)
				return false;
			ITypeReferenceExpression type = GetParameterType(parameter);
			if (type == null)
				return false;
			return ArgumentsHelper.HasMethodGroupConversion(resolver, TypeInferenceHelper.GetLambdaDelegate(resolver, type), methodGroupReference, mode);
		}
		/// <summary>
		/// A null expression counts as usable; otherwise only assignments, increments, decrements,
		/// method calls and method references qualify.
		/// </summary>
		bool CanBeUsedForVoidType(IExpression expr) {
			if (expr == null)
				return true;
			return expr is IAssignmentExpression || expr is IUnaryIncrementExpression || expr is IUnaryDecrementExpression || expr is IMethodCallExpression || expr is IMethodReferenceExpression;
		}
		IExpression GetInnerExpression(IExpression expr) {
			if (expr == null)
				return null;
			Hashtable expressions = new Hashtable();
			return GetInnerExpression(expressions, expr);
		}
		/// <summary>
		/// Unwraps nested parentheses, for example ((x)) gives x. Empty parentheses return the
		/// parenthesized node itself. Visited nodes are recorded so that a node met twice is
		/// returned instead of recursing without end.
		/// </summary>
		IExpression GetInnerExpression(Hashtable expressions, IExpression expr) {
			if (expr == null)
				return null;
			if (expressions.ContainsKey(expr))
				return expr;
			IParenthesizedExpression parenthesized = expr as IParenthesizedExpression;
			if (parenthesized != null) {
				IExpression innerExpression = parenthesized.Expression;
				if (innerExpression == null)
					return parenthesized;
				expressions.Add(parenthesized, null);
				return GetInnerExpression(expressions, innerExpression);
			}
			return expr;
		}
		/// <summary>
		/// Returns true only when no member has a parameter, bound to this argument by position or
		/// name, whose type equals the argument's resolved type exactly.
		/// </summary>
		bool CanUseMinMatch(IExpression argument, int argumentIndex, bool isCaseSensitive) {
			if (argument == null || _MinMatchTable == null)
				return false;
			object cachedResult = _MinMatchTable[argument];
			// The cache stores boxed booleans, so a stored false is non-null and still counts as a
			// hit.
			if (cachedResult != null)
				return (bool)cachedResult;
			bool canUseThisZero = true;
			foreach (IElement member in _Members) {
				IWithParameters withParams = member as IWithParameters;
				if (withParams != null) {
					IParameterElementCollection parameters = withParams.Parameters;
					if (parameters != null && parameters.Count > 0) {
						int count = parameters.Count;
						for (int i = 0; i < count; i++) {
							IParameterElement parameter = parameters[i];
							IExpression argumentForParameter = ArgumentsHelper.GetArgument(_Arguments, i, parameter.Name, true, isCaseSensitive);
							if (argument == argumentForParameter) {
								IElement argumentType = _ArgumentTypes[argument] as IElement;
								if (TypeComparer.TypesAreEqual(_Resolver, argumentType, parameter.Type)) {
									canUseThisZero = false;
									break;
								}
							}
						}
					}
				}
			}
			// Only the outcome is stored; changing Members later does not refresh entries already
			// cached.
			_MinMatchTable.Add(argument, canUseThisZero);
			return canUseThisZero;
		}
		/// <summary>
		/// Tries the argument as a method group first. Failing that, if the argument names an
		/// implicit local whose initializer is a lambda, possibly parenthesized, it tests that
		/// lambda under typeConvertionMode.
		/// </summary>
		bool HasMethodGroupOrImplicitLambdaVariableConversion(IExpression argumentExpression, IParameterElement parameter, IExpression methodGroup, TypeConversionMode mode, TypeConversionMode typeConvertionMode) {
			if (HasMethodGroupConversion(_Resolver, parameter, methodGroup, mode)) {
				return true;
			}
			IImplicitVariable variable = _Resolver.FindLocalDeclaration(argumentExpression) as IImplicitVariable;
			if (variable == null)
				return false;
			IAnonymousMethodExpression lambda = GetInnerExpression(variable.Expression) as IAnonymousMethodExpression;
			if (lambda == null)
				return false;
			return HasLambdaConversion(_Resolver, parameter, lambda, typeConvertionMode);
		}
		/// <summary>
		/// Null parameters reject the element, and missing argument types accept it. The loop is
		/// driven only by parameters and stops at the first failure, so arguments without a
		/// matching parameter are not examined here.
		/// </summary>
		bool CompareParamTypes(IParameterElementCollection parameters, IExpressionCollection arguments, Hashtable argumentTypes, TypeConversionMode mode) {
			if (parameters == null)
				return false;
			if (argumentTypes == null)
				return true;
			if (SignatureHelper.IsParameterListEmpty(parameters)) {
				if (arguments == null || arguments.Count == 0)
					return true;
			}
			for (int i = 0; i < parameters.Count; i++) {
				IParameterElement parameter = parameters[i];
				if (!HasParameterConversion(parameter, arguments, i, mode, argumentTypes))
					return false;
			}
			return true;
		}
		bool IsExtensionMethod(IElement element) {
			IMethodElement method = element as IMethodElement;
			if (method == null)
				return false;
			return method.IsExtensionMethod();
		}
		/// <summary>
		/// Binds the argument by index or by the parameter's signature name.
		/// </summary>
		bool HasParameterConversion(IParameterElement parameter, IExpressionCollection arguments, int index, TypeConversionMode mode, Hashtable argumentTypes) {
			if (parameter == null)
				return false;
			string parameterName = LiteModelUtils.GetSignaturePart(parameter);
			IExpression argument = ArgumentsHelper.GetArgument(arguments, index, parameterName, false, _IsCaseSensitive);
			// A parameter with no argument passes only if it is a params array, optional, or an
			// optional COM parameter.
			if (argument == null)
				return parameter.IsParamArray || parameter.IsOptional || SignatureHelper.IsOptionalComParameter(parameter);
			TypeConversionMode convMode = mode;
			// With CheckExtensionMethod set, the receiver parameter of an extension method always
			// uses implicit conversion, whatever mode was requested.
			if (index == 0 && (CheckExtensionMethod) && IsExtensionMethod(parameter.Parent))
				convMode = TypeConversionMode.ImplicitConversion;
			IExpression argumentExpression = GetInnerExpression(argument);
			IAnonymousMethodExpression lambdaArgument = ArgumentsHelper.GetLambdaExpressionFromArgument(argumentExpression);
			// Lambda arguments are decided only by lambda conversion, unless unresolved arguments
			// are allowed.
			if (lambdaArgument != null) {
				return HasLambdaConversion(_Resolver, parameter, lambdaArgument, convMode) || _ArgumentCanBeUnresolved;
			}
			// The lookup uses the original argument, not the unwrapped one, because the type table
			// is keyed by the argument expressions themselves.
			IElement argumentType = argumentTypes[argument] as IElement;
			IExpression methodGroupReference = LiteModelUtils.GetMethodGroupReference(argument);
			// An unresolved type can still pass as an arglist call, a method group or a
			// lambda-holding variable. Otherwise ArgumentCanBeUnresolved decides, and if it is
			// off, the null type goes on to the general check.
			if (argumentType == null) {
				if (parameter.IsArgList && SourceModelUtils.IsArglistExpression(argument) && argument is IWithArguments) {
					return true;
				}
				if (HasMethodGroupOrImplicitLambdaVariableConversion(argument, parameter, methodGroupReference, mode, convMode)) {
					return true;
				}
				if (_ArgumentCanBeUnresolved)
					return true;
			}
			if (ArgumentsHelper.HasParamConversion(_Resolver, parameter, argumentType, argument, true, convMode)) {
				return true;
			}
			// The fallback runs again for resolved types that failed the direct conversion.
			return HasMethodGroupOrImplicitLambdaVariableConversion(argument, parameter, methodGroupReference, mode, convMode);
		}
		/// <summary>
		/// For a params parameter this returns the element type, for example int for params int[].
		/// </summary>
		ITypeReferenceExpression GetParameterType(IParameterElement parameter) {
			if (parameter == null)
				return null;
			ITypeReferenceExpression type = parameter.Type;
			if (type == null)
				return null;
			if (parameter.IsParamArray)
				return type.BaseType;
			return type;
		}
		/// <summary>
		/// Returns null when no argument binds to the parameter or its type was not resolved.
		/// </summary>
		internal IElement GetArgumentTypeForParameter(IParameterElement parameter, int index) {
			if (parameter == null)
				return null;
			IExpression argument = ArgumentsHelper.GetArgument(_Arguments, index, LiteModelUtils.GetSignaturePart(parameter), false, _IsCaseSensitive);
			if (argument == null)
				return null;
			return _ArgumentTypes[argument] as IElement;
		}
		/// <summary>
		/// Checks one parameter against the filter's own arguments, mode and type table.
		/// </summary>
		internal bool HasParameterConversion(IParameterElement parameter, int index) {
			return HasParameterConversion(parameter, _Arguments, index, _Mode, _ArgumentTypes);
		}
		#region ElementFilterBase
		/// <summary>
		/// Elements without parameters never pass.
		/// </summary>
		public override bool Apply(IElement element) {
			IWithParameters withParams = element as IWithParameters;
			if (withParams == null)
				return false;
			return CompareParamTypes(withParams.Parameters, _Arguments, _ArgumentTypes, _Mode);
		}
		#endregion ElementFilterBase
		/// <summary>
		/// Converts the parameter's type, or its element type for params, to a delegate and checks
		/// the lambda against it.
		/// </summary>
		public bool HasLambdaConversion(IParameterElement parameter, IAnonymousMethodExpression lambda, TypeConversionMode mode) {
			if (_Resolver == null || parameter == null || lambda == null)
				return false;
			ITypeReferenceExpression paramType = GetParameterType(parameter);
			if (paramType == null)
				return false;
			IDelegateElement lambdaDelegate = TypeInferenceHelper.GetLambdaDelegate(_Resolver, paramType);
			// No delegate was found, so only a Visual Basic lambda passed to a parameter of type
			// System.Delegate is accepted.
			if (lambdaDelegate == null) {
				// we are in VB
				if (!ParserServices.IsInVisualBasic(lambda))
					return false;
				IElement parameterDeclaration = _Resolver.GetDeclaration(paramType);
				if (parameterDeclaration != _Resolver.ResolveSystemDelegateType(lambda))
					return false;
				// we are using VB and argument is LambdaExpression and type of parameter is System.Delegate; this is valid conversion
				return true;
			}
			return ArgumentsHelper.HasLambdaConversion(_Resolver, lambdaDelegate, lambda, mode);
		}
		public Hashtable MinMatchTable {
			get { return _MinMatchTable; }
			set { _MinMatchTable = value; }
		}
		public IElementCollection Members {
			get { return _Members; }
			set { _Members = value; }
		}
		/// <summary>
		/// Only affects the first parameter of extension methods.
		/// </summary>
		public bool CheckExtensionMethod {
			get { return _CheckExtensionMethod; }
			set { _CheckExtensionMethod = value; }
		}
		public TypeConversionMode Mode {
			get { return _Mode; }
			set { _Mode = value; }
		}
		/// <summary>
		/// When set, arguments whose type is unresolved, and every lambda argument, pass their
		/// parameter check.
		/// </summary>
		public bool ArgumentCanBeUnresolved {
			get { return _ArgumentCanBeUnresolved; }
			set { _ArgumentCanBeUnresolved = value; }
		}
	}
}
