/*
 * Infers the delegate type, return type and parameter types of a lambda or anonymous method from
 * the syntax around it. Resolve asks GetTypeFromExpressionContext for a target type, which tries a
 * fixed sequence of contexts: event add/remove handler, initialization or assignment, return or
 * yield, cast, call argument, then binary operator. The first non-null type is turned into a
 * delegate through TypeInferenceHelper, and its parameter and return types are bound to the
 * lambda's parameter names in a LambdaInferenceResult. If that gives no delegate, a System.Func
 * type built from the lambda's explicit parameter types and inferred return type is tried instead.
 * All lookups go through a lazily obtained ISourceTreeResolver, and GetReturnContext calls back
 * into Resolve for nested lambdas.
 */
using System;
using System.Collections;
using DevExpress.ZenmeRix.Collections;

namespace DevExpress.CodeRush.StructuralParser
{
	public class LambdaExpressionInference
	{
		/// <summary>
		/// Full names in backtick-arity form; a yield return is typed only when the enclosing
		/// member's type resolves to one of these two.
		/// </summary>
		private const string STR_SystemCollectionsGenericIEnumerable = "System.Collections.Generic.IEnumerable`1";
		private const string STR_SystemCollectionsGenericIEnumerator = "System.Collections.Generic.IEnumerator`1";

		/// <summary>
		/// May stay null after construction; always read it through the Resolver property, which
		/// fills it in on first use.
		/// </summary>
		private ISourceTreeResolver _Resolver;
		
		/// <summary>
		/// Leaves the resolver unset so that ParserServices.SourceTreeResolver is picked up on
		/// first use.
		/// </summary>
		public LambdaExpressionInference() : this(null)
		{ }

		public LambdaExpressionInference(ISourceTreeResolver resolver)
		{
			_Resolver = resolver;
		}

		/// <summary>
		/// Climbs past wrappers that pass their operand's type through (parentheses, attribute
		/// variable initializers, ?? and ?:) and returns the first other ancestor, with child set
		/// to the node just below it. Callers compare child, not the original expression, against
		/// slots such as Expression or RightSide. Example: for x = (a ?? (y =&gt; y)) with the
		/// lambda as input, the chain goes through the parentheses, the ?? and the outer
		/// parentheses, so the assignment is returned and child is the outer parenthesized
		/// expression. A null input gives null for both.
		/// </summary>
		private IElement GetExpressionTopParent(IExpression expression, out IElement child)
		{
			child = null;
			if (expression == null)
				return null;

			child = expression;            
			IElement parent = expression.Parent;
			while (parent is IParenthesizedExpression || parent is IAttributeVariableInitializer || parent is INullCoalescingExpression || parent is IConditionalExpression)
			{
				child = parent;
				parent = parent.Parent;
			}
				
			return parent;
		}
	
		/// <summary>
		/// Returns the nearest ancestor whose type passes the filter, or null. The hashtable
		/// records visited nodes, so a cyclic Parent chain ends the search instead of looping
		/// forever.
		/// </summary>
		private IElement GetParent(IElement element, params System.Type[] types)
		{
			if (element == null)
				return null;

			ElementTypeFilter filter = new ElementTypeFilter(types);
			Hashtable visitor = new Hashtable();
			for (IElement parent = element.Parent; parent != null; parent = parent.Parent)
			{
				if (visitor.ContainsKey(parent))
					break;

				if (filter.Apply(parent))
					return parent;

				visitor.Add(parent, parent);
			}

			return null;
		}

		private IElement GetDeclaration(IElement element)
		{
			if (element == null)
				return null;

			ISourceTreeResolver resolver = Resolver;
			return resolver.FindFirstElementDeclaration(element);
		}

		/// <summary>
		/// Takes the type of the declaration that the element refers to. An event whose Type is
		/// null falls back to the type derived by LiteModelUtils.GetEventType.
		/// </summary>
		private ITypeReferenceExpression GetContextTypeFromElement(IElement element)
		{
			IHasType hasType = GetDeclaration(element) as IHasType;
			if (hasType == null)
				return null;

			ITypeReferenceExpression type = hasType.Type;
			if (type != null)
				return type;

			IEventElement eventElement = hasType as IEventElement;
			if (eventElement != null)
				return LiteModelUtils.GetEventType(eventElement);

			return null;
		}

		/// <summary>
		/// Treats the expression as an argument to an Add method on the created type, as in a
		/// collection initializer. If the initializer is nested in another one, all its items
		/// become the Add arguments and the creation expression is the grandparent. Otherwise the
		/// creation is the direct parent, and the arguments are either the items of
		/// arrayInitializer or just the expression. The Add overloads found by the resolver are
		/// tried in order, and the first parameter type inferred for the expression is returned.
		/// </summary>
		private ITypeReferenceExpression GetObjectInitializerContext(IObjectInitializerExpression objectInitializer, IExpression expression, IArrayInitializerExpression arrayInitializer)
		{
			if (objectInitializer == null || expression == null)
				return null;

			LiteExpressionCollection expressions = new LiteExpressionCollection();
			IObjectCreationExpression creation = null;
			if (objectInitializer.Parent is IObjectInitializerExpression)
			{
				IObjectInitializerExpression parent = (IObjectInitializerExpression)objectInitializer.Parent;
				if (parent == null)
					return null;

				expressions.AddRange(objectInitializer.Initializers);
				creation = parent.Parent as IObjectCreationExpression;
			}
			else
			{
				creation = objectInitializer.Parent as IObjectCreationExpression;
				if (arrayInitializer != null)
				{
					IExpressionCollection initializers = arrayInitializer.Initializers;
					if (initializers != null)
					{
						expressions.AddRange(arrayInitializer.Initializers);
						// Replaces the expression with the item that is or contains it, so it can
						// be matched by position among the Add arguments; if several items match,
						// the last one wins.
						foreach (IExpression e in initializers)
							if (e == expression || expression.IsParentedBy(e))
								expression = e;
					}
				}
				else
					expressions.Add(expression);
			}

			if (creation == null || creation.ObjectType == null)
				return null;

			LiteTypeReferenceExpressionWrapper wrapper = new LiteTypeReferenceExpressionWrapper(creation.ObjectType);
			LiteMethodReferenceExpression methodReference = new LiteMethodReferenceExpression(wrapper, "Add");
			LiteMethodCallExpression methodCall = new LiteMethodCallExpression(methodReference);
			IElementCollection declarations = Resolver.FindMethodDeclarations(methodReference, expressions, false, true);
			if (declarations == null || declarations.Count == 0)
				return null;
 
			foreach (IElement declaration in declarations)
			{
				IMemberElement memberDeclaration = declaration as IMemberElement;
				if (memberDeclaration != null)
				{
					ITypeReferenceExpression results = GetTypeFromArguments(methodReference, memberDeclaration, expressions, expression);
					if (results != null)
						return results;
				}
			}

			return null;
		}

		/// <summary>
		/// Gets the declared type of an array initializer: the array creation's BaseType, or the
		/// type of a variable whose initializer is exactly this array initializer; any other parent
		/// gives null.
		/// </summary>
		private ITypeReferenceExpression GetArrayInitializerType(IArrayInitializerExpression arrayInitializer)
		{
			if (arrayInitializer == null)
				return null;

			IElement parent = arrayInitializer.Parent;
			if (parent == null)
				return null;

			IArrayCreateExpression creation = parent as IArrayCreateExpression;
			if (creation != null)
				return creation.BaseType;
			
			IVariableDeclarationStatement variableDeclaration = parent as IVariableDeclarationStatement;
			if (variableDeclaration != null && variableDeclaration.Expression == arrayInitializer)
				return variableDeclaration.Type;

			return null;
		}

		/// <summary>
		/// Types an expression from the slot it initializes or is assigned to. The checks against
		/// the top parent run in this order: field, event and local initializers, the right side of
		/// an assignment, a member initializer, a constructor initializer argument, an object
		/// initializer, then an array initializer.
		/// </summary>
		private ITypeReferenceExpression GetInitializationContext(IExpression expression)
		{
			if (expression == null)
				return null;

			IElement child;
			IElement parent = GetExpressionTopParent(expression, out child);

			IFieldElement field = parent as IFieldElement;
			if (field != null && field.Expression == child)
				return field.Type;

			IEventElement eventElement = parent as IEventElement;
			if (eventElement != null && eventElement.Initializer == child)
				return eventElement.Type;

			IVariableDeclarationStatement variableDeclaration = parent as IVariableDeclarationStatement;
			if (variableDeclaration != null && variableDeclaration.Expression == child)
				return variableDeclaration.Type;

			IExpression parentExpression = null;
			IExpression parentLeftSide = null;

			// Assignment statements and assignment expressions are both reduced to a right side
			// and left side, so the check below treats them the same way.
			IAssignmentStatement statement = parent as IAssignmentStatement;

			if (statement == null)
			{
				IAssignmentExpression expr = parent as IAssignmentExpression;
				if (expr != null)
				{
					parentExpression = expr.RightSide;
					parentLeftSide = expr.LeftSide;
				}
			}
			else
			{
				parentExpression = statement.Expression;
				parentLeftSide = statement.LeftSide;
			}

			// Only the right side gets a type, taken from the declaration of the left side; an
			// expression on the left side falls through to the later checks.
			if (parentExpression == child)
			{
				ITypeReferenceExpression type = GetContextTypeFromElement(parentLeftSide);
				if (type != null)
					return type;
			}

			IMemberInitializerExpression memberInitializer = parent as IMemberInitializerExpression;
			if (memberInitializer != null)
			{
				ITypeReferenceExpression type = GetContextTypeFromElement(memberInitializer);
				if (type != null)
					return type;
			}

			// For this(...) or base(...) calls, the matching constructors are searched and the
			// first one that yields a parameter type for the child's position wins. A
			// non-expression child, no arguments or no constructors returns null from the whole
			// method instead of trying the later cases.
			IConstructorInitializerElement constructorInitializer = parent as IConstructorInitializerElement;
			if (constructorInitializer != null)
			{
				IExpression childExpression = child as IExpression;
				if (childExpression == null)
					return null;

				IExpressionCollection constructorArgs = constructorInitializer.Arguments;
				if (constructorArgs == null || constructorArgs.Count == 0)
					return null;

				IElementCollection constructors = Resolver.FindConstructors(constructorInitializer, constructorArgs);
				if (constructors == null || constructors.Count == 0)
					return null;

				foreach (IElement element in constructors)
				{
					// Cast to IMethodElement, so a found constructor that is not a method element
					// is skipped.
					IMemberElement methodDeclaration = element as IMethodElement;
					if (methodDeclaration != null)
					{
						ITypeReferenceExpression results = GetTypeFromArguments(constructorInitializer, methodDeclaration, constructorArgs, childExpression);
						if (results != null)
							return results;
					}
				}
			}

			IObjectInitializerExpression objectInitializer = parent as IObjectInitializerExpression;
			if (objectInitializer != null)
				return GetObjectInitializerContext(objectInitializer, child as IExpression, null);

			// Braces whose declared type is missing or not an array are handed to the collection
			// initializer logic when they sit in an object initializer. Otherwise the element type
			// is the BaseType of the declared type.
			IArrayInitializerExpression arrayInitializer = parent as IArrayInitializerExpression;
			if (arrayInitializer != null)
			{
				ITypeReferenceExpression type = GetArrayInitializerType(arrayInitializer);
				if (type == null || !type.IsArrayType)
				{
					objectInitializer = arrayInitializer.Parent as IObjectInitializerExpression;
					if (objectInitializer != null)
						return GetObjectInitializerContext(objectInitializer, child as IExpression, arrayInitializer);
				}
				
				if (type == null)
					return null;

				return type.BaseType;
			}
			
			return null;
		}

		/// <summary>
		/// Expects a non-null expression, which GetTypeFromExpressionContext checks before calling.
		/// For a return statement, the nearest enclosing anonymous method, at any depth, is
		/// resolved recursively and its return type is used; without one, the type of the enclosing
		/// member is used. For a yield return, T is taken from an activated IEnumerable&lt;T&gt; or
		/// IEnumerator&lt;T&gt; that has exactly one type parameter.
		/// </summary>
		private ITypeReferenceExpression GetReturnContext(IExpression expression)
		{
			IElement child;
			IElement parent = GetExpressionTopParent(expression, out child);
			
			IReturnStatement returnStatement = parent as IReturnStatement;
			if (returnStatement != null && returnStatement.Expression == child)
			{
				IAnonymousMethodExpression anonymousMethod = GetParent(returnStatement,  typeof(IAnonymousMethodExpression)) as IAnonymousMethodExpression;
				if (anonymousMethod != null)
				{
					LambdaInferenceResult results = Resolve(anonymousMethod);
					if (results == null)
						return null;

					return results.LambdaReturnType;
				}
				
				IHasType hasType = returnStatement.ParentMember as IHasType;
				if (hasType == null)
					return null;

				return hasType.Type;
			}

			IYieldReturnStatement yieldStatement = parent as IYieldReturnStatement;
			if (yieldStatement != null && yieldStatement.Expression == child)
			{
				IHasType hasType = yieldStatement.ParentMember as IHasType;
				if (hasType == null)
					return null;
				
				ITypeReferenceExpression parentType = hasType.Type;
				if (parentType == null)
					return null;

				ITypeElement parentTypeElement = Resolver.ResolveType(parentType) as ITypeElement;
				if (parentTypeElement == null || (parentTypeElement.FullName != STR_SystemCollectionsGenericIEnumerable && parentTypeElement.FullName != STR_SystemCollectionsGenericIEnumerator))
					return null;
				
				IGenericElement generic = parentTypeElement as IGenericElement;
				if (generic == null || !generic.IsActivatedGeneric)
					return null;

				ITypeParameterCollection typeParameters = generic.TypeParameters;
				if (typeParameters == null || typeParameters.Count != 1)
					return null;

				ITypeParameter typeParameter = typeParameters[0];
				if (typeParameter == null)
					return null;

				return typeParameter.ActivatedType;
			}

			// Handles an expression-bodied lambda. It checks the immediate parent rather than the
			// top parent from GetExpressionTopParent, and the body's type is the resolved return
			// type of that lambda.
			IAnonymousMethodExpression expressionAnonymousMethod = expression.Parent as IAnonymousMethodExpression;
			if (expressionAnonymousMethod != null)
			{
				LambdaInferenceResult results = Resolve(expressionAnonymousMethod);
				if (results == null)
					return null;

				return results.LambdaReturnType;
			}

			return null;
		}

		/// <summary>
		/// Uses the cast's type only when the expression, after parentheses and similar wrappers
		/// are skipped, is the cast's operand.
		/// </summary>
		private ITypeReferenceExpression GetTypeCastContext(IExpression expression)
		{
			if (expression == null)
				return null;

			IElement child;
			IElement parent = GetExpressionTopParent(expression, out child);

			ITypeCastExpression typeCast = parent as ITypeCastExpression;
			if (typeCast == null)
				return null;

			if (typeCast.Target != child)
				return null;

			return typeCast.TypeReference;
		}
        
		/// <summary>
		/// Only fields, locals and parameters count as variables here. Their resolved type, when it
		/// is a type element, stands in for the declaration so that a call through the variable is
		/// matched against that type's members.
		/// </summary>
		private ITypeElement GetDelegateTypeFromVariable(IElement declaration)
		{
			if (declaration == null)
				return null;

			if (!(declaration is IFieldElement) && !(declaration is IVariableDeclarationStatement) && !(declaration is IParameterElement))
				return null;

			return Resolver.ResolveElementType(declaration) as ITypeElement;
		}

		/// <summary>
		/// Accepts either a method reference or an element whose Source is one.
		/// </summary>
		private IMethodReferenceExpression GetMethodReference(IElement element)
		{
			IMethodReferenceExpression methodReference = element as IMethodReferenceExpression;
			if (methodReference != null)
				return methodReference;

			IWithSource withSource = element as IWithSource;
			if (withSource == null)
				return null;

			return withSource.Source as IMethodReferenceExpression;
		}

		/// <summary>
		/// For an extension method, puts the receiver in front of the arguments so they line up
		/// with the declared parameters, including the this parameter. The receiver is the explicit
		/// qualifier, or an implied this reference when there is none. A qualifier that resolves to
		/// a static type means the call names the declaring class, as in Enumerable.Select(src, f),
		/// so the arguments already include the source and are returned unchanged.
		/// </summary>
		private IExpressionCollection GetContextArguments(IElement element, IElement context, IExpressionCollection arguments)
		{
			IMethodElement methodDeclaration = context as IMethodElement;
			if (methodDeclaration == null || !methodDeclaration.IsExtensionMethod())
				return arguments;

			IMethodReferenceExpression methodReference = GetMethodReference(element);
			if (methodReference == null)
				return arguments;

			IExpression thisArg = methodReference.Source;
			if (thisArg == null)
				thisArg = ArgumentsHelper.GetBasicThisReferenceForExtensionMethod(methodReference);
			else
			{
				ITypeElement typeElement = Resolver.ResolveExpression(thisArg) as ITypeElement;
				if (typeElement != null && typeElement.IsStatic)
					thisArg = null;
			}

			if (thisArg == null)
				return arguments;

			return ArgumentsHelper.GetExtensionMethodArguments(thisArg, arguments);
		}

		/// <summary>
		/// Walks the Source chain to the first method reference and returns that reference's
		/// qualifier, or null if there is none.
		/// </summary>
		private IExpression GetMethodCallQualifier(IElement element)
		{
			for (IWithSource withSource = element as IWithSource; withSource != null; withSource = withSource.Source as IWithSource)
			{
				IMethodReferenceExpression methodReference = withSource as IMethodReferenceExpression;
				if (methodReference != null)
					return methodReference.Source;
			}

			return null;
		}

		/// <summary>
		/// Returns null when there are no arguments. Otherwise it builds a TypeInferenceContext
		/// over the declaration and the aligned arguments, which maps the expression's argument
		/// position to the parameter type.
		/// </summary>
		private ITypeReferenceExpression GetTypeFromArguments(IElement element, IMemberElement declaration, IExpressionCollection arguments, IExpression expression)
		{
			if (element == null || declaration == null || arguments == null || arguments.Count == 0)
				return null;

			IExpressionCollection parsedArguments = GetContextArguments(element, declaration, arguments);
			if (parsedArguments == null)
				return null;

			TypeInferenceContext context = new TypeInferenceContext(Resolver, declaration, parsedArguments);
			return context.GetParameterTypeForArgument(expression);
		}

		/// <summary>
		/// Resolves the declaration of the call target. For new D(...) where D is a delegate, the
		/// created type itself is the context. When the target is a variable holding a type
		/// element, that element is used as the declaration. A declaration that is neither a member
		/// nor such a variable yields null.
		/// </summary>
		private ITypeReferenceExpression GetTypeFromCallContext(IElement element, IExpressionCollection arguments, IExpression expression)
		{
			if (element == null || expression == null || arguments == null)
				return null;

			IElement declaration = GetDeclaration(element);
			if (declaration == null)
				return null;

			IMemberElement memberDeclaration = declaration as IMemberElement;

			if (memberDeclaration is IDelegateElement)
			{
				IObjectCreationExpression objectCreation = element as IObjectCreationExpression;
				if (objectCreation != null)
					return objectCreation.ObjectType;
			}

			ITypeElement delegateType = GetDelegateTypeFromVariable(declaration);
			if (delegateType != null)
				memberDeclaration = delegateType;

			return GetTypeFromArguments(element, memberDeclaration, arguments, expression);
		}

		/// <summary>
		/// Handles four call shapes: method call expressions, method call statements, object
		/// creations and indexers. The unwrapped child replaces the expression, so a lambda inside
		/// parentheses is matched at the position of the parenthesized argument.
		/// </summary>
		private ITypeReferenceExpression GetExpressionCallContext(IExpression expression)
		{
			if (expression == null)
				return null;

			IElement child;
			IElement parent = GetExpressionTopParent(expression, out child);
			if (parent == null)
				return null;

			if (child is IExpression)
				expression = (IExpression)child;

			IMethodCallExpression methodCall = parent as IMethodCallExpression;
			if (methodCall != null)
				return GetTypeFromCallContext(methodCall, methodCall.Arguments, expression);

			IMethodCallStatement methodCallStatement = parent as IMethodCallStatement;
			if (methodCallStatement != null)
				return GetTypeFromCallContext(methodCallStatement, methodCallStatement.Arguments, expression);

			IObjectCreationExpression objectCreation = parent as IObjectCreationExpression;
			if (objectCreation != null)
				return GetTypeFromCallContext(objectCreation, objectCreation.Arguments, expression);

			IIndexerExpression indexer = parent as IIndexerExpression;
			if (indexer != null)
				return GetTypeFromCallContext(indexer, indexer.Arguments, expression);

			return null;
		}

		/// <summary>
		/// Uses the declared type of the other operand, when that operand is a field or local. If
		/// the other operand is itself a binary operator, the method recurses into it. There, the
		/// operator is its own input, so its left side is taken. Example: in f == (a + b), the
		/// other side is a + b, and the recursion returns the declared type of a.
		/// </summary>
		private ITypeReferenceExpression GetBinaryOperatorContext(IExpression expression)
		{
			IBinaryOperatorExpression binaryOperator = expression is IBinaryOperatorExpression ? (IBinaryOperatorExpression)expression : expression.Parent as IBinaryOperatorExpression;
			if (binaryOperator == null)
			{
				IElement child;
				binaryOperator = GetExpressionTopParent(expression, out child) as IBinaryOperatorExpression;
				expression = child as IExpression;
			}
			
			if (binaryOperator == null || expression == null)
				return null;

			IExpression other = binaryOperator.LeftSide != expression ? binaryOperator.LeftSide : binaryOperator.RightSide;
			if (other == null)
				return null;

			if (other is IBinaryOperatorExpression)
				return GetBinaryOperatorContext(other);

			IElement declaration = GetDeclaration(other);
			
			IFieldElement field = declaration as IFieldElement;
			if (field != null)
				return field.Type;

			IVariableDeclarationStatement variableDeclaration = declaration as IVariableDeclarationStatement;
			if (variableDeclaration != null)
				return variableDeclaration.Type;

			return null;
		}

		/// <summary>
		/// Copies the return type and delegate type, then maps each lambda parameter name to the
		/// delegate parameter type at the same index. Lambda parameters beyond the delegate's count
		/// map to null, extra delegate types are ignored, and for a repeated name the first entry
		/// is kept. The lambda is cast to IWithParameters.
		/// </summary>
		private LambdaInferenceResult GetLambdaTypeBindingResult(ITypeReferenceExpression lambdaType, ITypeReferenceExpression returnType, ITypeReferenceExpressionCollection parameterTypes, IAnonymousMethodExpression lambda)
		{
			LambdaInferenceResult results = new LambdaInferenceResult();

			if (returnType != null)
				results.LambdaReturnType = returnType;

			if (lambdaType != null)
				results.LambdaType = lambdaType;

			if (parameterTypes == null)
				return results;

			IParameterElementCollection parameters = ((IWithParameters)lambda).Parameters;
			if (parameters == null)
				return results;

			Hashtable lambdaParameters = results.LambdaParameters;

			int parameterTypesCount = parameterTypes.Count;
			int parametersCount = parameters.Count;
			for (int i = 0; i < parametersCount; i++)
			{
				ITypeReferenceExpression typeReference = null;
				IParameterElement parameter = parameters[i];
				if (i < parameterTypesCount)
					typeReference = parameterTypes[i];

				if (lambdaParameters != null && !lambdaParameters.ContainsKey(parameter.Name))
					lambdaParameters.Add(parameter.Name, typeReference);
			}

			return results;
		}

		/// <summary>
		/// When the context does not resolve to a delegate, an empty result with LambdaType null is
		/// returned, which Resolve treats as a miss.
		/// </summary>
		private LambdaInferenceResult GetLambdaTypeBindingResult(ITypeReferenceExpression context, IAnonymousMethodExpression lambda)
		{
			IDelegateElement lambdaDelegate = TypeInferenceHelper.GetLambdaDelegate(Resolver, context);
			if (lambdaDelegate == null)
				return new LambdaInferenceResult();

			ITypeReferenceExpressionCollection parameterTypes = TypeInferenceHelper.GetParameterTypes(lambdaDelegate.Parameters);
			ITypeReferenceExpression returnType = lambdaDelegate.Type;

			return GetLambdaTypeBindingResult(context, returnType, parameterTypes, lambda);
		}

		/// <summary>
		/// Fallback for explicitly typed lambdas or anonymous methods with one to four parameters.
		/// It builds System.Func&lt;P1..Pn, R&gt; from the parameter types and the inferred return
		/// type, each reduced with ReduceToCommonType. Example: parameters int and string with an
		/// inferred return of bool give Func&lt;int, string, bool&gt;. Any failed step returns
		/// null.
		/// </summary>
		private ITypeReferenceExpression GetTypeFromAnonymousMethod(IAnonymousMethodExpression lambda)
		{
			if (lambda == null || TypeInferenceHelper.IsImplicitlyTypedAnonymousMethod(lambda) || TypeInferenceHelper.IsImplicitlyTypedLambdaExpression(lambda))
				return null;

			ITypeReferenceExpressionCollection parameterTypes = TypeInferenceHelper.GetLambdaOrAnonymousMethodArgumentTypes(lambda);
			if (parameterTypes == null || parameterTypes.Count == 0 || parameterTypes.Count > 4)
				return null;

			IElement returnType = TypeInferenceHelper.InferLambdaOrAnonymousMethodReturnType(lambda);
			if (returnType == null)
				return null;

			ITypeReferenceExpression returnTypeReference = LiteModelUtils.CreateTypeReferenceExpression(returnType);
			if (returnTypeReference == null)
				return null;

			LiteSimpleGenericTypeReferenceExpression results = new LiteSimpleGenericTypeReferenceExpression("System.Func");
			
			// Gives the synthesized type the lambda's parent, so it is placed where the lambda is
			// in the tree.
			results.SetParent(lambda.Parent);
			foreach (ITypeReferenceExpression parameterType in parameterTypes)
			{
				ITypeReferenceExpression reducedType = LiteModelUtils.ReduceToCommonType(parameterType) as ITypeReferenceExpression;
				if (reducedType == null)
					return null;
				
				results.AddTypeArgument(reducedType);
			}

			ITypeReferenceExpression reducedReturnType = LiteModelUtils.ReduceToCommonType(returnTypeReference) as ITypeReferenceExpression;
			if (reducedReturnType == null)
				return null;
			
			results.AddTypeArgument(reducedReturnType);
			
			return results;
		}

		/// <summary>
		/// Inside an enclosing add/remove handler statement, uses the event type of the declaration
		/// that the statement's target expression refers to.
		/// </summary>
		private ITypeReferenceExpression GetAddRemoveHandlerContext(IExpression expression)
		{
			IHandlerStatement handlerStatement = LiteModelUtils.GetParentAddRemoveHandler(expression);
			if (handlerStatement == null)
				return null;

			return LiteModelUtils.GetEventType(Resolver.FindFirstElementDeclaration(handlerStatement.Expression) as IEventElement);
		}

		/// <summary>
		/// Never returns null, because both binding paths create a result object. The Func fallback
		/// runs only when the context type did not resolve to a delegate.
		/// </summary>
		public LambdaInferenceResult Resolve(IAnonymousMethodExpression lambda)
		{
			ITypeReferenceExpression context = GetTypeFromExpressionContext(lambda);
			LambdaInferenceResult results = GetLambdaTypeBindingResult(context, lambda);

			if (results.LambdaType == null)
			{
				context = GetTypeFromAnonymousMethod(lambda);
				if (context != null)
					results = GetLambdaTypeBindingResult(context, lambda);
			}

			return results;
		}

		/// <summary>
		/// Tries the contexts in priority order and returns the first non-null type, or null when
		/// none applies.
		/// </summary>
		public ITypeReferenceExpression GetTypeFromExpressionContext(IExpression expression)
		{
			if (expression == null)
				return null;

			ITypeReferenceExpression type = GetAddRemoveHandlerContext(expression);
			if (type != null)
				return type;

			type = GetInitializationContext(expression);
			if (type != null)
				return type;

			type = GetReturnContext(expression);
			if (type != null)
				return type;
			
			type = GetTypeCastContext(expression);
			if (type != null)
				return type;

			type = GetExpressionCallContext(expression);
			if (type != null)
				return type;

			return GetBinaryOperatorContext(expression);
		}

		/// <summary>
		/// Wraps the single-type lookup in a collection with zero or one element.
		/// </summary>
		[Obsolete("Use GetTypeFromExpressionContext")]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public ITypeReferenceExpressionCollection GetAllTypesFromExpressionContext(IExpression expression)
		{
			LiteTypeReferenceExpressionCollection results = new LiteTypeReferenceExpressionCollection();
			ITypeReferenceExpression type = GetTypeFromExpressionContext(expression);
			if (type != null)
				results.Add(type);

			return results;
		}

		/// <summary>
		/// Caches ParserServices.SourceTreeResolver on first access, so a later change to that
		/// service is not seen by this instance.
		/// </summary>
		private ISourceTreeResolver Resolver
		{
			get
			{
				if (_Resolver == null)
					_Resolver = ParserServices.SourceTreeResolver;
				return _Resolver;
			}
		}
	}

	/// <summary>
	/// Holds the outcome of Resolve: the delegate type used as context, its return type, and a map
	/// from lambda parameter name to parameter type, where a value may be null.
	/// </summary>
	public class LambdaInferenceResult
	{
		private Hashtable _LambdaParameters;

		private ITypeReferenceExpression _LambdaReturnType;
		private ITypeReferenceExpression _LambdaType;

		public LambdaInferenceResult()
		{
			// Created in the constructor, so LambdaParameters is never null for a result built
			// through this constructor.
			_LambdaParameters = DictionaryFactory.CreateAdaptiveHash();
		}

		public ITypeReferenceExpression LambdaType
		{
			get
			{
				return _LambdaType;
			}
			set
			{
				_LambdaType = value;
			}
		}

		public ITypeReferenceExpression LambdaReturnType
		{
			get
			{
				return _LambdaReturnType;
			}
			set
			{
				_LambdaReturnType = value;
			}
		}

		public Hashtable LambdaParameters
		{
			get
			{
				return _LambdaParameters;
			}
		}
	}
}
