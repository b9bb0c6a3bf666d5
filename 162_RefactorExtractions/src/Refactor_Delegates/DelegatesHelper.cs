/*
 * Builds a lambda expression element equivalent to an anonymous method. ConvertToLambdaExpression
 * copies the async flag, then adds parameters and a body. Parameters come from the method itself.
 * When the method declares none, they come from the delegate type resolved from where the method
 * is used: a variable, assignment, object creation, call argument, event or member initializer.
 * Those parameter names are made unique in the enclosing member. The body is either
 * caller-supplied code or clones of the method's nodes, with a lone return unwrapped to its
 * expression.
 */
using System;
using DevExpress.CodeRush.StructuralParser;
using CR = DevExpress.CodeRush.Core.CodeRush;

namespace Refactor_Delegates
{
	internal class DelegatesHelper
	{
		/// <summary>
		/// A single node is reduced where possible. A return with a value becomes its expression,
		/// so a body of return x; yields the expression body x. An expression, statement or comment
		/// is added as it is, and any other single node is dropped. With several nodes, each is
		/// cloned into the lambda in order.
		/// </summary>
		static void AddLambdaExprNodes(LambdaExpression lambdaExpr, AnonymousMethodExpression method)
		{
			if (method.NodeCount == 1)
			{
				LanguageElement node = ((LanguageElement)method.Nodes[0]).Clone() as LanguageElement;
				if (node is Return && ((Return)node).Expression != null)
				{
					lambdaExpr.AddNode(((Return)node).Expression);
				}
				else if (node is Expression)
				{
					lambdaExpr.AddNode((node as Expression));
				}
				else if (node is Statement)
				{
					lambdaExpr.AddStatement(node as Statement);
				}
				else if (node is Comment)
				{
					lambdaExpr.AddNode(node);
				}
			}
			else
			{
				for (int i = 0; i < method.NodeCount; i++)
				{
					lambdaExpr.AddNode(((LanguageElement)method.Nodes[i]).Clone() as LanguageElement);
				}
			}
		}

		/// <summary>
		/// Explicit parameters stay as typed clones when any is out or ref, or when the
		/// type-inference helper's check returns true. Otherwise only their names are kept, as
		/// implicitly typed parameters.
		/// </summary>
		static void AddLambdaExprParams(LambdaExpression lambdaExpr, AnonymousMethodExpression method)
		{
			if (lambdaExpr == null || method == null)
			{
				return;
			}

			if (method.ParameterCount > 0)
			{
				bool hasOutOrRefParams = HasOutOrRefParams(method) || TypeInferenceHelper.ImplicitlyTypedLambdaExpressionIsNecessary(method);
				foreach (Param p in method.Parameters)
				{
					if (hasOutOrRefParams)
					{
						lambdaExpr.AddParameter(p.Clone() as Param);
					}
					else
					{
						lambdaExpr.AddParameter(new LambdaImplicitlyTypedParam(p.Name));
					}
				}
			}
			else
			{
				// When the method declares no parameters, they are taken from the resolved
				// delegate type; if that type cannot be resolved, the lambda gets no parameters.
				IDelegateElement delegateDeclaration = GetDelegateDeclaration(method);
				if (delegateDeclaration != null)
				{
					bool hasOutOrRefParams = HasOutOrRefParams(delegateDeclaration);
					LanguageElement parent = method.GetParentMethodOrAccessor();
					foreach (IParameterElement param in delegateDeclaration.Parameters)
					{
						// Each name is made unique within the enclosing method or accessor so it
						// cannot clash with names already in that scope.
						string uniqueParamName = NameCollision.GetUniqueNameInsideScope(parent, param.Name);
						if (hasOutOrRefParams)
						{
							Param p = param.ToLanguageElement() as Param;
							if (p != null)
							{
								Param clonedParam = p.Clone() as Param;
								clonedParam.Name = uniqueParamName;
								lambdaExpr.AddParameter(clonedParam);
							}
						}
						else
						{
							lambdaExpr.AddParameter(new LambdaImplicitlyTypedParam(uniqueParamName));
						}
					}
				}
			}
		}

		/// <summary>
		/// Chooses which expression to resolve from the kind of the parent element, or delegates to
		/// ResolveFromMethodCall for calls; any other parent, or an unresolvable type, yields null.
		/// </summary>
		private static IDelegateElement GetDelegateDeclaration(LanguageElement active)
		{
			if (active == null)
			{
				return null;
			}

			Expression expr = null;
			LanguageElement parent = active.Parent;
			if (parent is Variable)
			{
				expr = (parent as Variable).MemberTypeReference;
			}
			else if (parent is Assignment)
			{
				expr = (parent as Assignment).LeftSide;
			}
			else if (parent is ObjectCreationExpression)
			{
				expr = (parent as ObjectCreationExpression).ObjectType;
			}
			else if (parent is MethodCall)
			{
				return ResolveFromMethodCall(parent as MethodCall, active);
			}
			else if (parent is MethodCallExpression)
			{
				return ResolveFromMethodCall(parent as MethodCallExpression, active);
			}
			else if (parent is Event)
			{
				expr = (parent as Event).MemberTypeReference;
			}
			else if (parent is MemberInitializerExpression)
			{
				// For a member initializer the initializer expression itself is resolved.
				expr = parent as MemberInitializerExpression;
			}
			if (expr == null)
			{
				return null;
			}
			return expr.Resolve(ParserServices.SourceTreeResolver) as IDelegateElement;
		}

		private static bool HasOutOrRefParams(IWithParameters hasParameters)
		{
			if (hasParameters == null)
			{
				return false;
			}
			IParameterElementCollection parameters = hasParameters.Parameters;
			if (parameters == null)
			{
				return false;
			}

			foreach (IParameterElement param in parameters)
			{
				ArgumentDirection argDir = param.Direction;
				if (argDir == ArgumentDirection.Out || argDir == ArgumentDirection.Ref)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Maps the argument's position in the call to the parameter at the same index of the
		/// resolved method declaration. For example, the second argument resolves through the type
		/// of the declaration's second parameter. Returns null when the declaration is missing, the
		/// element is not among the arguments, or the declaration has too few parameters.
		/// </summary>
		private static IDelegateElement ResolveFromMethodCall(LanguageElement methodCall, LanguageElement active)
		{
			if (methodCall == null)
			{
				return null;
			}

			IMethodElement method = methodCall.GetDeclaration() as IMethodElement;
			if (method == null)
			{
				return null;
			}

			int activeIndex = (methodCall as IHasArguments).Arguments.IndexOf(active);
			if (activeIndex < 0)
			{
				return null;
			}

			if (method.Parameters.Count <= activeIndex)
			{
				return null;
			}

			IHasType hasType = method.Parameters[activeIndex];
			Expression expr = hasType.Type.ToLanguageElement() as Expression;
			return expr.Resolve(ParserServices.SourceTreeResolver) as IDelegateElement;
		}

		public static LambdaExpression ConvertToLambdaExpression(AnonymousMethodExpression method)
		{
			return ConvertToLambdaExpression(method, null);
		}

		/// <summary>
		/// A non-empty nodesCode becomes the whole body as one snippet statement block, used
		/// instead of the method's own nodes; null or empty nodesCode falls back to cloning them.
		/// </summary>
		public static LambdaExpression ConvertToLambdaExpression(AnonymousMethodExpression method, string nodesCode)
		{
			if (method == null)
			{
				return null;
			}

			LambdaExpression lambdaExpr = new LambdaExpression();
			lambdaExpr.IsAsynchronous = method.IsAsynchronous;

			AddLambdaExprParams(lambdaExpr, method);
			if (!string.IsNullOrEmpty(nodesCode))
			{
				lambdaExpr.AddNode(new SnippetCodeStatementBlock(nodesCode, false, true));
			}
			else
			{
				AddLambdaExprNodes(lambdaExpr, method);
			}

			return lambdaExpr;
		}
	}
}
