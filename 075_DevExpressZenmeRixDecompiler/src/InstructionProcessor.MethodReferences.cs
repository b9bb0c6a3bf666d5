/*
 * Turns method-related IL instructions into source expressions kept on the shared _DataFlowStack.
 * Argument loads become this or parameter references, and method pointers become method references
 * or inlined lambdas. Helpers pop a call's target and its arguments, the arguments from the last
 * parameter to the first. Each new expression is recorded in _Cache against its metadata (type,
 * parameter, method or variable) so later steps can look up what it denotes. Property setters and
 * string concatenation also look back at the last statement in _Result and may merge it away.
 * Keywords and forms follow _LanguageID.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CSharp;
using DevExpress.CodeRush.StructuralParser.VB;
using DevExpress.ZenmeRix.MetaData;
using DevExpress.ZenmeRix.MetaData.Signatures;
namespace DevExpress.ZenmeRix.Decompiler {
	public partial class InstructionProcessor {
		/// <summary>
		/// Returns the base-class keyword for the current language; any language other than Visual
		/// Basic, including unlisted ones, gets the C# form.
		/// </summary>
		string GetBaseExpressionName() {

			switch (_LanguageID) {
				case ParserLanguageID.CSharp:
					return "base";
				case ParserLanguageID.VisualBasic:
					return "MyBase";

			}
			return "base";
		}
		/// <summary>
		/// An index of -1 from GetParameterIndex gives a this reference typed as the current
		/// method's declaring type; any other index selects a declared parameter. Type info and the
		/// cache entry are set on the inner reference, so an AddressOfExpression wrapper added
		/// below does not carry them itself.
		/// </summary>
		Expression GetParameterReference(Instruction instruction) {
			int parameterIndex = GetParameterIndex(instruction);
			Expression expression = null;
			if (parameterIndex == -1) {
				expression = new ThisReferenceExpression(GetThisExpressionName());
				AddExpressionTypeInfo(expression, _MethodInfo.ParentType);
				_Cache.Add(expression, _MethodInfo.ParentType);
			}
			else {
				IParameterInfo parameterInfo = _MethodInfo.Parameters[parameterIndex];
				expression = new ElementReferenceExpression(parameterInfo.Name);
				AddExpressionTypeInfo(expression, parameterInfo.Type);
				_Cache.Add(expression, parameterInfo);
				// For ldarga, only parameters whose type is known and is not a value type get an
				// address-of wrapper; value-type parameters stay plain references.
				if (instruction.InstructionType == InstructionType.Ldarga_S || instruction.InstructionType == InstructionType.Ldarga) {
					ITypeInfo typeInfo = _MethodInfo.Parameters[parameterIndex].Type;
					if(typeInfo != null && !IsValueType(typeInfo))
						expression = new AddressOfExpression(expression);
				}
			}
			return expression;
		}
		/// <summary>
		/// Loading an argument pushes its reference so the instruction that consumes it can pop it.
		/// </summary>
		void ProcessParameterReference(Instruction instruction) {
			Expression expression = GetParameterReference(instruction);
			if (expression == null)
				return;
			_DataFlowStack.Push(expression);
		}
		/// <summary>
		/// The comparison is built from the stack first, so the boolean branch step, called second,
		/// can work with its result.
		/// </summary>
		void ProcessConditionalBreak(Instruction instruction) {
			ProcessRelationalOperation(instruction);
			ProcessBrBoolean(instruction);
		}
		/// <summary>
		/// An accessor maps to its property through Properties and the first entry supplies the
		/// name; a null method or one with no property gives an empty string.
		/// </summary>
		string GetPropertyName(IMethodInfo method) {
			if (method == null)
				return string.Empty;
			IPropertyInfo[] properties = method.Properties;
			if (properties == null || properties.Length == 0)
				return string.Empty;
			return properties[0].Name;
		}
		/// <summary>
		/// Only a parent that is a type is accepted and other parent kinds yield null; an
		/// unresolved type is replaced by the result of Resolve.
		/// </summary>
		public ITypeInfo GetMemberRefParentType(IMemberRefInfo memberRef) {
			if (memberRef == null)
				return null;
			ITypeInfo typeInfo = memberRef.Parent as ITypeInfo;
			if (typeInfo == null)
				return null;
			if (typeInfo.IsUnresolved)
				typeInfo = typeInfo.Resolve();
			return typeInfo;
		}
		/// <summary>
		/// Resolves the parent type, then matches the reference against that type's members; the as
		/// cast yields null when the match is not a method.
		/// </summary>
		IMethodInfo GetMethodByMethodRef(IMemberRefInfo methodRef) {
			ITypeInfo parent = GetMemberRefParentType(methodRef);
			if (parent == null)
				return null;
			return MemberRefHelper.GetMemberByMemberRef(methodRef, parent) as IMethodInfo;
		}
		/// <summary>
		/// An instruction argument is either a method definition, used as is, or a member reference
		/// that must be resolved; any other argument yields null.
		/// </summary>
		IMethodInfo GetMethodInfo(object argument) {
			IMethodInfo methodInfo = argument as IMethodInfo;
			if (methodInfo != null)
				return methodInfo;
			IMemberRefInfo memberRef = argument as IMemberRefInfo;
			if (memberRef == null)
				return null;
			return GetMethodByMethodRef(memberRef);
		}
		/// <summary>
		/// Signature-only variant: pops one expression expected to have the parameter type, and
		/// returns null without popping when that type is unknown.
		/// </summary>
		Expression PopArgument(IParameterSignature parameter) {
			ITypeInfo parameterType = parameter.Type;
			if (parameterType == null)
				return null;
			Expression expression = PopExpression(parameterType);
			return expression;
		}
		/// <summary>
		/// A by-ref parameter receives an address, so any address-of wrapper is stripped and the
		/// argument is marked out when the parameter is out but not in, otherwise ref; e.g. &amp;x
		/// passed to an out parameter becomes out x.
		/// </summary>
		Expression PopArgument(IParameterInfo parameter) {
			ITypeInfo parameterType = parameter.Type;
			if (parameterType == null)
				return null;
			Expression expression = PopExpression(parameterType);
			if (parameterType.IsByRef && parameterType.HasElementType) {
				AddressOfExpression addressOfExpression = expression as AddressOfExpression;
				if (addressOfExpression != null)
					expression = addressOfExpression.Expression;
				return new ArgumentDirectionExpression(parameter.IsIn == false && parameter.IsOut == true ? ArgumentDirection.Out : ArgumentDirection.Ref, expression);
			}
			return expression;
		}
		/// <summary>
		/// A delegate is created through its constructor, so a constructor whose declaring type is
		/// a delegate marks delegate creation.
		/// </summary>
		bool IsMethodReferenceCreation(IMethodInfo info) {
			if (info == null || info.IsConstructor == false)
				return false;
			ITypeInfo typeInfo = info.ParentType;
			if (typeInfo == null)
				return false;
			return typeInfo.IsDelegate;
		}
		/// <summary>
		/// Matches instance and static constructors by their metadata names.
		/// </summary>
		bool IsConstructorCall(IMethodInfo info) {
			return info != null && (info.Name == ".ctor" || info.Name == ".cctor");
		}
		/// <summary>
		/// Maps the name through CSharpOperatorHelper with 2 as the second argument; the method
		/// counts only when that gives something other than None, which is also the out value for a
		/// null method.
		/// </summary>
		bool IsOverloadedBinaryOperatorCall(IMethodInfo info, out OperatorType operatorType) {
			operatorType = info != null ? CSharpOperatorHelper.GetOperatorTypeByMethodName(info.Name, 2) : OperatorType.None;
			return info != null && operatorType != OperatorType.None;
		}
		/// <summary>
		/// True for an address-of whose target has a known value type, the form an instance call on
		/// a struct receives; GetSource strips such wrappers so the struct itself shows as the
		/// target.
		/// </summary>
		bool IsAddressOfValueTypeExpression(Expression expression) {
			AddressOfExpression addressOfExpression = expression as AddressOfExpression;
			if (addressOfExpression == null || addressOfExpression.Expression == null)
				return false;
			ITypeInfo typeInfo = GetExpressionTypeInfo(addressOfExpression.Expression);
			return typeInfo != null && typeInfo.IsValueType;
		}
		/// <summary>
		/// Finds the position with IndexOf, a linear search; false when the instruction is not in
		/// the list or is the last one.
		/// </summary>
		bool NextInstructionIsStObj(Instruction instruction) {
			int nPos = _Instructions.IndexOf(instruction);
			if (nPos == -1 || nPos == (_Instructions.Count - 1))
				return false;
			return _Instructions[nPos + 1].InstructionType == InstructionType.Stobj;
		}
		/// <summary>
		/// With no arguments the getter becomes source.Property, otherwise an indexer
		/// source[arguments] in collection order; the result is pushed with the getter's return
		/// type.
		/// </summary>
		void ProcessPropertyGetter(IMethodInfo method, Expression source, ExpressionCollection arguments) {
			Expression expression = null;
			if (arguments.Count == 0)
				expression = new QualifiedElementReference(source, GetPropertyName(method), SourceRange.Empty);
			else {
				IndexerExpression indexerExpression = new IndexerExpression(source);
				indexerExpression.AddArguments(arguments);
				expression = indexerExpression;
			}
			_Cache.Add(expression, method);
			PushExpression(expression, method.ReturnType);
		}
		/// <summary>
		/// The value to assign is arguments[0] and any further entries become indexer arguments in
		/// collection order, so zero or one argument means a plain property reference.
		/// </summary>
		void ProcessPropertySetter(IMethodInfo method, Expression source, ExpressionCollection arguments) {
			Expression leftSide = null;
			if (arguments.Count <= 1)
				leftSide = new QualifiedElementReference(source, GetPropertyName(method), SourceRange.Empty);
			else {
				IndexerExpression indexerExpression = new IndexerExpression(source);
				for (int i = 1; i < arguments.Count; ++i)
					indexerExpression.AddArgument(arguments[i]);
				leftSide = indexerExpression;
			}
			// If the previous statement assigned a new object to the same declaration as the
			// setter's target, the set is folded into that object's initializer instead: x = new
			// T(); x.P = 5 becomes x = new T { P = 5 }.
			Assignment assigment = _Result.Count == 0 ? null : _Result[_Result.Count - 1] as Assignment;
			if (assigment != null && _Cache.GetDeclaration(source) == _Cache.GetDeclaration(assigment.LeftSide)) {
				ObjectCreationExpression objectCreationExpression = assigment.Expression as ObjectCreationExpression;
				if (objectCreationExpression != null) {
					if (objectCreationExpression.ObjectInitializer == null)
						objectCreationExpression.ObjectInitializer = new ObjectInitializerExpression();
					MemberInitializerExpression memberInitializerExpression = new MemberInitializerExpression(GetPropertyName(method), arguments[0]);
					objectCreationExpression.ObjectInitializer.AddInitializer(memberInitializerExpression);
					return;
				}
			}
			AddExpressionTypeInfo(leftSide, method.ReturnType);
			_Cache.Add(leftSide, method);
			// With a value the setter becomes an assignment statement; without one the target
			// reference is pushed for a later instruction.
			if (arguments.Count > 0) {
				AddStatement(CreateAssigment(leftSide, arguments[0]));
				return;
			}
			_DataFlowStack.Push(leftSide);
		}
		/// <summary>
		/// Pops one argument per signature parameter in declaration order; parameters of unknown
		/// type are skipped without popping, so the result may be shorter than the signature, and
		/// it is null when there is no method signature.
		/// </summary>
		ExpressionCollection GetArgumentsFromMethodRef(IMemberRefInfo methodRef) {
			if(methodRef == null)
				return null;
			IMethodSignature methodSignature = methodRef.Signature as IMethodSignature;
			if (methodSignature == null || methodSignature.Parameters == null)
				return null;
			ExpressionCollection arguments = new ExpressionCollection();
			foreach(IParameterSignature parameter in methodSignature.Parameters) {
				Expression argument = PopArgument(parameter);
				if (argument != null)
					arguments.Add(argument);
			}
			return arguments;
		}
		/// <summary>
		/// Pops from the last parameter to the first, because the last argument is on top of the
		/// stack, so the collection is in reverse parameter order. A popped variable reference is
		/// replaced by a ParameterReferenceExpression carrying the parameter name and cached
		/// against the same variable. A null method gives null and missing parameters give an empty
		/// collection.
		/// </summary>
		ExpressionCollection GetArguments(IMethodInfo method, bool isMethodReferenceCreation) {
			if (method == null)
				return null;
			ExpressionCollection arguments = new ExpressionCollection();
			IParameterInfo[] parameters = method.Parameters;
			if (parameters == null)
				return arguments;
			for (int i = parameters.Length - 1; i >= 0; --i) {
				IParameterInfo parameter = GetParameterForArgument(i, parameters);
				Expression expression = PopArgument(parameter);
				if (expression != null) {
					if (expression.ElementType == LanguageElementType.VariableReference) {
						Variable variable = GetVariable(expression.Name);
						if (variable != null) {
							ParameterReferenceExpression parameterReferenceExpression = new ParameterReferenceExpression(expression.Name, parameters[i].Name);
							_Cache.Add(parameterReferenceExpression, variable);
							expression = parameterReferenceExpression;
						}
					}
					arguments.Add(expression);
				}
			}
			return arguments;
		}
		/// <summary>
		/// Copies each element-to-declaration pair into Cache so expressions taken from another
		/// processor's result still resolve to their metadata.
		/// </summary>
		void AddDataFormCache(DeclarationCache cache) {
			if (cache == null)
				return;
			foreach (LanguageElement element in cache.Keys) {
				Cache.Add(element, cache.GetDeclaration(element));
			}
		}
		/// <summary>
		/// Same merge for a plain dictionary, adding each pair through Cache.Add.
		/// </summary>
		void AddDataFormCache(Dictionary<LanguageElement, IMetaDataInfo> cache) {
			if (cache == null)
				return;
			foreach (var pair in cache) {
				Cache.Add(pair.Key, pair.Value);
			}
		}
		/// <summary>
		/// Exact, case-sensitive name match; the array must not be null, which the overload below
		/// checks.
		/// </summary>
		bool IsAttributeDefined(ICustomAttributeInfo[] attributes, string attributeName) {
			foreach (ICustomAttributeInfo attribute in attributes) {
				if (attribute.Name == attributeName)
					return true;
			}
			return false;
		}
		/// <summary>
		/// Returns false for a null element or a null attribute list before matching by name.
		/// </summary>
		bool IsAttributeDefined(IAttributeSupporter element, string attributeName) {
			if (element == null)
				return false;
			ICustomAttributeInfo[] customAttributes = element.GetCustomAttributes(false);
			if (customAttributes == null)
				return false;
			return IsAttributeDefined(customAttributes, attributeName);
		}
		/// <summary>
		/// Inlines the referenced method as a lambda when it carries the attribute named by
		/// STR_SystemRuntimeCompilerServicesCompilerGenerated and belongs to the source's type, or
		/// when its declaring type carries that attribute and the source is a variable; otherwise
		/// it returns false and a plain method reference is built. The body comes from a fresh
		/// InstructionProcessor with the same anonymous-method setting. Its parameters and nodes
		/// move into the lambda, and its cache is merged so the inlined nodes keep their metadata.
		/// </summary>
		bool TryProcessAnonymousDelegate(Expression source, IMethodInfo methodInfo) {
			if (methodInfo == null)
				return false;
			object expressionType = _Cache.GetDeclaration(source);
			// A this reference takes its type from the current method's declaring type rather than
			// from the cache.
			if(source is ThisReferenceExpression)
				expressionType = _MethodInfo.ParentType;
			if (IsAttributeDefined(methodInfo, STR_SystemRuntimeCompilerServicesCompilerGenerated)) {
				if (methodInfo.ParentType != expressionType) {
					return false;
				}
			}else if(IsAttributeDefined(methodInfo.ParentType, STR_SystemRuntimeCompilerServicesCompilerGenerated)) {
				if(!(expressionType is Variable))
					return false;
			}
			else
				return false;
			InstructionProcessor ip = new InstructionProcessor();
			ip.DecompileAnonymousMethods = this.DecompileAnonymousMethods;
			LanguageElement element = ip.GetMethod(methodInfo, _LanguageID, _AssemblyPath);
			if (element == null)
				return false;
			LambdaFunctionExpression lambdaFunctionExpression = new LambdaFunctionExpression();
			IHasParameters hasParameters = element as IHasParameters;
			if (hasParameters != null) {
				foreach (Param param in hasParameters.Parameters)
					lambdaFunctionExpression.AddParameter(param);
			}
			foreach (LanguageElement langElem in element.Nodes)
				lambdaFunctionExpression.AddNode(langElem);
			AddDataFormCache(ip.Cache);
			_DataFlowStack.Push(lambdaFunctionExpression);
			_Cache.Add(lambdaFunctionExpression, methodInfo);
			return true;
		}
		/// <summary>
		/// Gives the type behind a cached declaration: the field or parameter type, a method's
		/// return type or a constructor's declaring type, or the type cached for a variable's type
		/// reference; any other kind yields null.
		/// </summary>
		ITypeInfo GetTypeFromSourceDeclaration(object sourceDeclaration) {
			IFieldInfo fLangElem = sourceDeclaration as IFieldInfo;
			if (fLangElem != null) {
				return fLangElem.Type;
			}
			IParameterInfo paramLangElem = sourceDeclaration as IParameterInfo;
			if (paramLangElem != null) {
				return paramLangElem.Type;
			}
			IMethodInfo methodLangElem = sourceDeclaration as IMethodInfo;
			if (methodLangElem != null) {
				if (!methodLangElem.IsConstructor)
					return methodLangElem.ReturnType;
				return methodLangElem.ParentType;
			}
			BaseVariable variableLangElem = sourceDeclaration as BaseVariable;
			if (variableLangElem != null) {
				return _Cache.GetDeclaration(variableLangElem.MemberTypeReference) as ITypeInfo;
			}
			return null;
		}
		/// <summary>
		/// For ldftn the source is a type reference for a static method, or this when the method
		/// belongs to the current type. Otherwise it is a clone of the peeked stack top, provided
		/// that entry's declared type matches the method's type by identity or full name; the top
		/// stays on the stack. For ldvirtftn the object is taken through GetSource, which pops it.
		/// Null means no source was found.
		/// </summary>
		Expression GetSourceForMethodRef(IMethodInfo methodInfo, Instruction instruction) {
			switch (instruction.InstructionType) {
				case InstructionType.Ldftn:
					if (methodInfo.IsStatic)
						return GetTypeReference(methodInfo.ParentType);
					if (_MethodInfo.ParentType == methodInfo.ParentType)
						return new ThisReferenceExpression(GetThisExpressionName());
					Expression exprSource = _DataFlowStack.Peek();
					object sourceDeclaration = _Cache.GetDeclaration(exprSource);
					ITypeInfo typeInfo = GetTypeFromSourceDeclaration(sourceDeclaration);
					if (typeInfo == null)
						return null;
					if (typeInfo == methodInfo.ParentType || typeInfo.FullyQualifiedName == methodInfo.ParentType.FullyQualifiedName)
						return SmartClone(exprSource) as Expression;
					return null;
				case InstructionType.Ldvirtftn:
					Expression virtualSource = GetSource(methodInfo, true, false);
					if (virtualSource == null)
						return null;
					return virtualSource;
			}
			return null;
		}
		/// <summary>
		/// A loaded method pointer becomes source.Method, wrapped in AddressOf for Visual Basic,
		/// and is pushed for the delegate constructor that consumes it. When anonymous methods are
		/// enabled and TryProcessAnonymousDelegate succeeds, the lambda it pushed is used instead.
		/// </summary>
		void ProcessMethodReference(Instruction instruction) {
			IMethodInfo methodInfo = GetMethodInfo(instruction.Argument);
			if (methodInfo == null)
				return;
			Expression source = GetSourceForMethodRef(methodInfo, instruction);
			if (source == null)
				throw new Exception();
			if (DecompileAnonymousMethods && TryProcessAnonymousDelegate(source, methodInfo))
				return;
			Expression reference = new QualifiedElementReference(source, methodInfo.Name, SourceRange.Empty);
			_Cache.Add(reference, methodInfo);
			if (_LanguageID == ParserLanguageID.VisualBasic)
				reference = new AddressOfExpression(reference);
			_DataFlowStack.Push(reference);
		}
		Expression ParenthesizeExpressionIfNeeded(Expression expression) {
			return ParenthesizeExpressionIfNeeded(expression, false);
		}
		/// <summary>
		/// The wrapper receives the inner expression's type info so type lookups on the result keep
		/// working.
		/// </summary>
		Expression ParenthesizeExpression(Expression expression) {
			ParenthesizedExpression parenthesizedExpression = new ParenthesizedExpression(expression);
			AddExpressionTypeInfo(parenthesizedExpression, GetExpressionTypeInfo(expression));
			return parenthesizedExpression;
		}
		/// <summary>
		/// Only binary operator expressions are wrapped, so that (a + b).M() keeps its grouping;
		/// with skipConditionalTypeCast set, binary forms that are conditional type casts stay
		/// bare.
		/// </summary>
		Expression ParenthesizeExpressionIfNeeded(Expression expression, bool skipConditionalTypeCast) {
			if (!(expression is BinaryOperatorExpression) || (skipConditionalTypeCast && expression is IConditionalTypeCast))
				return expression;
			return ParenthesizeExpression(expression);
		}
		/// <summary>
		/// A generic method instantiation defers to the method it instantiates, and counts as
		/// instance when that method is missing.
		/// </summary>
		bool MethodIsStatic(IMethodInfo methodInfo) {
			IMethodSpecInfo methodSpecInfo = methodInfo as IMethodSpecInfo;
			if (methodSpecInfo == null) {
				return methodInfo.IsStatic;
			}
			return methodSpecInfo.Method != null && methodSpecInfo.Method.IsStatic;
		}
		/// <summary>
		/// Fallback for an unresolved reference: returns the first method on the parent type whose
		/// name and display text both match, or null.
		/// </summary>
		IMethodInfo SearchMethodLessStrict(IMemberRefInfo memberRef) {
			if (memberRef == null)
				return null;
			ITypeInfo type = memberRef.Parent as ITypeInfo;
			if (type == null || type.Methods == null)
				return null;
			foreach (IMethodInfo info in type.Methods) {
				if (info.Name == memberRef.Name && info.GetDisplayText() == memberRef.GetDisplayText())
					return info;
			}
			return null;
		}
		/// <summary>
		/// A static method yields a reference to its declaring type and pops one entry only when
		/// needPopExpression is set; an instance method always pops the object. If the method
		/// cannot be found, a non-null stack top is popped as is. The popped object is
		/// parenthesized when it is a binary expression and loses an address-of over a value type,
		/// so &amp;s becomes s.
		/// </summary>
		Expression GetSource(IMetaDataInfo info, bool needPopExpression, bool nonVirtualCall) {
			IMemberRefInfo memberRef = info as IMemberRefInfo;
			IMethodInfo methodInfo = (memberRef != null ? memberRef.GetMemberInfo() as IMethodInfo : info as IMethodInfo) ?? SearchMethodLessStrict(memberRef);
			if (methodInfo == null) {
				if (_DataFlowStack.Peek() != null)
					return _DataFlowStack.Pop();
				return null;
			}
			if (MethodIsStatic(methodInfo)) {
				ITypeInfo parentType = methodInfo.ParentType;
				if (parentType == null)
					return null;
				if (needPopExpression)
					_DataFlowStack.Pop();
				return GetTypeReference(parentType);
			}
			Expression result = _DataFlowStack.Pop();
			if (result is IThisReferenceExpression) {
				// A non-virtual call on this to a virtual method declared in another type is shown as
				// a base call, because such a call only arises from base access.
				if (nonVirtualCall && (methodInfo.IsVirtual || methodInfo.IsAbstract)) {
					// The declaring-type check keeps a non-virtual call to the current type's own
					// virtual method as a this call.
					if (_MethodInfo.ParentType != methodInfo.ParentType) {
						result = new BaseReferenceExpression(GetBaseExpressionName(), SourceRange.Empty);
						AddExpressionTypeInfo(result, methodInfo.ParentType);
					}
				}
			}
			result = ParenthesizeExpressionIfNeeded(result);
			if (IsAddressOfValueTypeExpression(result)) {
				result = ((AddressOfExpression)result).Expression;
			}
			return result;
		}
		/// <summary>
		/// Appends the generic arguments in order, skipping any that GetTypeReference cannot
		/// produce.
		/// </summary>
		void AddTypeArguments(MethodReferenceExpression methodReference, IMethodInfo method) {
			if (methodReference == null || method == null)
				return;
			ITypeInfo[] typeArguments = method.GenericArguments;
			if (typeArguments == null || typeArguments.Length == 0)
				return;
			foreach (ITypeInfo typeArgument in typeArguments) {
				TypeReferenceExpression typeReference = GetTypeReference(typeArgument);
				if (typeReference != null)
					methodReference.AddTypeArgument(typeReference);
			}
		}
		/// <summary>
		/// True only for exactly one parameter marked as a param array, the packed argument shape
		/// TryProcessStringConcatenation unpacks.
		/// </summary>
		bool IsMethodWithSingleParamArrayParameter(IMethodInfo methodInfo) {
			if (methodInfo == null)
				return false;
			IParameterInfo[] parameters = methodInfo.Parameters;
			if (parameters == null || parameters.Length != 1)
				return false;
			IParameterInfo parameter = parameters[0];
			return parameter != null && parameter.IsParamArray;
		}
		/// <summary>
		/// Name, assembly name and declaring type full name must all equal their constants, so a
		/// same-named method elsewhere does not match.
		/// </summary>
		static bool IsStringConcatMethodCall(IMethodInfo methodInfo) {
			if (methodInfo == null || methodInfo.Name != STR_Concat)
				return false;
			IAssemblyInfo assembly = methodInfo.Assembly;
			if (assembly == null || assembly.Name != STR_Mscorlib)
				return false;
			ITypeInfo parentType = methodInfo.ParentType;
			if (parentType == null)
				return false;
			return parentType.FullName == STR_SystemString;
		}
		/// <summary>
		/// Rebuilds the call as a chain of + starting from the end of the collection, because the
		/// arguments arrive last first: [c, b, a] gives a + b, then (a + b) + c. A lone param-array
		/// argument must name the array assigned by the previous statement. That array needs at
		/// least two initializers, which are reversed into the same last-first order, and the
		/// assignment is removed. Fewer than two parts give null.
		/// </summary>
		BinaryOperatorExpression TryProcessStringConcatenation(IMethodInfo methodInfo, ExpressionCollection arguments) {
			ExpressionCollection concatenationArguments;
			if (IsMethodWithSingleParamArrayParameter(methodInfo) && arguments.Count == 1 && arguments[0] is ElementReferenceExpression) {
				concatenationArguments = new ExpressionCollection();
				Assignment assignment = _Result.Count == 0 ? null : _Result[_Result.Count - 1] as Assignment;
				if (assignment == null || assignment.LeftSide == null || assignment.LeftSide.Name != arguments[0].Name)
					return null;
				if (assignment != null) {
					ArrayCreateExpression arrayCreateExpression = assignment.Expression as ArrayCreateExpression;
					if (arrayCreateExpression == null)
						return null;
					ArrayInitializerExpression arrayInitializerExpression = arrayCreateExpression.Initializer;
					if (arrayInitializerExpression == null || arrayInitializerExpression.Initializers.Count <= 1)
						return null;
					for (int i = arrayInitializerExpression.Initializers.Count - 1; i >= 0; --i)
						concatenationArguments.Add(arrayInitializerExpression.Initializers[i]);
				}
				_Result.Remove(assignment);
			}
			else
				concatenationArguments = arguments;
			if (concatenationArguments.Count <= 1)
				return null;
			BinaryOperatorExpression binaryOperator;
			binaryOperator = CSharpOperatorHelper.GetBinaryOperator(concatenationArguments[concatenationArguments.Count - 1], OperatorType.Add, concatenationArguments[concatenationArguments.Count - 2]);
			for (int i = concatenationArguments.Count - 3; i >= 0; --i) {
				binaryOperator = CSharpOperatorHelper.GetBinaryOperator(binaryOperator, OperatorType.Add, concatenationArguments[i]);
			}
			return binaryOperator;
		}
		/// <summary>
		/// A constructor call without newobj whose stack top is this is a constructor initializer
		/// such as base(...) or this(...).
		/// </summary>
		bool IsConstructorInitializer(Instruction instruction, bool isConstructorCall) {
			return isConstructorCall && instruction.InstructionType != InstructionType.Newobj && _DataFlowStack.Count > 0 && _DataFlowStack.Peek() is IThisReferenceExpression;
		}
	}
}
