/*
 * Decides, from parsed source and resolved declarations, whether the debugger can evaluate an
 * expression without side effects, and returns a Purity flag value. The public IsPure extension
 * dispatches on expression kind, resolves references through the declaration cache and hands
 * methods and properties to private overloads. Those overloads accept members of referenced
 * assemblies only through fixed lists of type and member names. For source methods they accept
 * only an empty body or a single return statement, whose expression is checked again through
 * ExpressionTreeBuilder. Negative results mostly go through NotPure, so they reflect whether the
 * debugger engine supports the side-effects evaluation flag.
 */
using System;
using System.Linq;
using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer
{
	internal static class PurityChecker
	{
		/// <summary>
		/// Full names compared with FullName of resolved types; Nullable`1 is the metadata name of
		/// the open generic Nullable type.
		/// </summary>
		private const string STR_SystemGuid = "System.Guid";
		private const string STR_SystemDateTime = "System.DateTime";
		private const string STR_SystemDateTimeOffset = "System.DateTimeOffset";
		private const string STR_SystemArray = "System.Array";
		private const string STR_SystemIOPath = "System.IO.Path";
		private const string STR_SystemNullable1 = "System.Nullable`1";
		private const string STR_SystemWebMvcViewPage = "System.Web.Mvc.ViewPage";
		private const string STR_SystemWebMvcWebViewPage = "System.Web.Mvc.WebViewPage";
		private const string STR_SystemWebMvcDynamicViewDataDictionary = "System.Web.Mvc.DynamicViewDataDictionary";

		/// <summary>
		/// Members of these types from referenced assemblies are all accepted, and so are their
		/// constructors in object creation; matching is by exact full name.
		/// </summary>
		private static string[] knownPureTypes = {"System.String", "System.Char", "System.Int16", "System.Int32", "System.Int64", "System.UInt16", "System.UInt32", "System.UInt64",
									   "System.Byte", "System.SByte", "System.Boolean", "System.Single", "System.Double", "System.Decimal", "System.TimeSpan", "System.Version", "System.Uri", 
                                       "System.Math", "System.Enum", "System.Convert", "System.Numerics.Complex", "System.Numerics.BigInteger"};

		/// <summary>
		/// Checks run in a fixed order and the first match wins. For example, an assignment
		/// directly under an address-of expression returns PureTree before the assignment test is
		/// reached. analyzedExpressions is not read here; it is passed on to the method and
		/// property overloads.
		/// </summary>
		public static Purity IsPure(this IExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger, System.Collections.Generic.Dictionary<IExpression, ExpressionPurity> analyzedExpressions)
		{
			if (expression == null)
				return NotPure(vsDebugger);

			// Anything directly under an address-of expression is accepted as a whole subtree
			// without being examined.
			IExpression parent = expression.Parent as IExpression;
			if (parent != null && parent is IAddressOfExpression)
				return Purity.PureTree;

			if (expression is IUnaryIncrementExpression || expression is IUnaryDecrementExpression || expression is IAssignmentExpression)
				return NotPure(vsDebugger);

			if (expression is IAttributeVariableInitializer)
				return Purity.Pure;

			// Ref and out arguments can be written by the callee, so they are not pure; other
			// directions are accepted without looking at the argument.
			ArgumentDirectionExpression argumentDirection = expression as ArgumentDirectionExpression;
			if (argumentDirection != null)
			{
				if (argumentDirection.Direction == ArgumentDirection.Ref || argumentDirection.Direction == ArgumentDirection.Out)
					return NotPure(vsDebugger);

				return Purity.Pure;
			}

			IMethodReferenceExpression methodReferenceExpression = expression as IMethodReferenceExpression;
			if (methodReferenceExpression != null)
			{
				// A reference resolving to something other than a method is not pure. As a call
				// target, it also carries CannotBeClearedPerSideEffectSettings; an unresolved
				// reference falls through.
				IElement element = cache.FindDeclaration(methodReferenceExpression);
				IMethodElement method = element as IMethodElement;
				if (element != null && method == null)
					return NotPure(vsDebugger, (expression.Parent is IMethodCallExpression));

				// When the reference is the callee, analysis continues with the whole call, so the
				// call branch below handles it.
				if (methodReferenceExpression.Parent is IMethodCallExpression)
					expression = (IExpression)methodReferenceExpression.Parent;
			}

			IMethodCallExpression methodCallExpression = expression as IMethodCallExpression;
			if (methodCallExpression != null)
			{
				// In ASP markup the call is first mapped to its counterpart in the code layer; no
				// counterpart means not pure.
				IAspCodeEmbedding embedding = methodCallExpression.GetParent(LanguageElementType.AspCodeEmbedding) as IAspCodeEmbedding;
				if (embedding != null)
				{
					methodCallExpression = GetCodeLayerExpression(embedding, methodCallExpression);
					if (methodCallExpression == null)
						return NotPure(vsDebugger);
				}

				// An unresolved or non-method target is not pure; otherwise the called method's
				// verdict is returned.
				IMethodElement method = cache.FindDeclaration(methodCallExpression) as IMethodElement;
				if (method == null)
					return NotPure(vsDebugger);

				return method.IsPure(cache, vsDebugger, analyzedExpressions);
			}

			// Global references are accepted before the element-reference branch resolves
			// anything.
			if (SourceModelUtils.IsGlobalReferenceExpression(expression as IReferenceExpression))
				return Purity.Pure;

			IElementReferenceExpression referenceExpression = expression as IElementReferenceExpression;
			if (referenceExpression != null)
			{
				IAspCodeEmbedding embedding = referenceExpression.GetParent(LanguageElementType.AspCodeEmbedding) as IAspCodeEmbedding;
				if (embedding != null)
				{
					referenceExpression = GetCodeLayerExpression(embedding, referenceExpression);
					if (referenceExpression == null)
						return NotPure(vsDebugger);
				}

				// The name on the left of an attribute argument, as Name in [Attr(Name = 1)], is
				// accepted without resolving it.
				var attributeInitializer = referenceExpression.Parent as IAttributeVariableInitializer;
				if (attributeInitializer != null && attributeInitializer.LeftSide == referenceExpression)
					return Purity.Pure;

				IElement element = cache.FindDeclaration(referenceExpression);
				if (element == null)
					return NotPure(vsDebugger);

				IMethodElement methodElement = element as IMethodElement;
				if (methodElement != null)
				{
					// A method named by a call or call statement is judged as a call; otherwise it
					// is a method group and the subtree is PureTree.
					if (expression.Parent != null && (expression.Parent is IMethodCallExpression || expression.Parent is IMethodCallStatement))
						return methodElement.IsPure(cache, vsDebugger, analyzedExpressions);

					return Purity.PureTree;
				}

				IPropertyElement property = element as IPropertyElement;
				if (property != null)
					return property.IsPure(cache, vsDebugger, analyzedExpressions);

				if (element is IDynamicTypeElement)
					return referenceExpression.IsPureDynamic(cache, vsDebugger);

				// Variables and events give Pure; constants, types, enums and namespaces give
				// PureTree; any other resolved element kind is not pure.
				if (element is IBaseVariable || element is IEventElement)
					return Purity.Pure;

				if (element is IConstElement || element is ITypeElement || element is IEnumElement || element is INamespaceElement)
					return Purity.PureTree;

				return NotPure(vsDebugger);
			}

			IObjectCreationExpression objectCreationExpression = expression as IObjectCreationExpression;
			if (objectCreationExpression != null)
			{
				// Creating a Guid, DateTime, DateTimeOffset or one of knownPureTypes is Pure and
				// any other creation is not; constructor arguments are not examined here.
				ITypeReferenceExpression objectType = objectCreationExpression.ObjectType;
				if (objectType.FullName == STR_SystemGuid || objectType.FullName == STR_SystemDateTime || objectType.FullName == STR_SystemDateTimeOffset)
					return Purity.Pure;
					
				if (knownPureTypes.Contains(objectType.FullName))
					return Purity.Pure;

				return NotPure(vsDebugger);
			}

			// Any expression kind not matched above is accepted as Pure.
			return Purity.Pure;
		}

		/// <summary>
		/// Maps an expression inside an ASP code embedding to the element of type T found in the
		/// code layer at the start of the expression's name range. Returns null when the embedding
		/// has no language element or the element found is not a T.
		/// </summary>
		private static T GetCodeLayerExpression<T>(IAspCodeEmbedding embedding, T expression) where T : class, IExpression
		{
			LanguageElement script = embedding.ToLanguageElement();
			LanguageElement expressionElement = expression.ToLanguageElement();
			if (script != null)
				return SourceModelUtils.GetCodeElementFromEmbeddingCaret(script, expressionElement.NameRange.Start) as T;
			else
				return null;
		}

		/// <summary>
		/// The base is CannotBeClearedPerSideEffectSettings when cannotBeCleared is set, else Pure.
		/// It is then combined with CannotEvaluateWithDebugger if the engine lacks the side-effects
		/// flag, or with NotPure if it has it. For example, cannotBeCleared true without the flag
		/// gives CannotBeClearedPerSideEffectSettings | CannotEvaluateWithDebugger.
		/// </summary>
		private static Purity NotPure(IVSDebuggerEngine vsDebugger, bool cannotBeCleared = false)
		{
			Purity purity = cannotBeCleared ? Purity.CannotBeClearedPerSideEffectSettings : Purity.Pure;
			if (!vsDebugger.SupportsSideEffectsEvaluationFlag)
				return purity | Purity.CannotEvaluateWithDebugger;
			return purity | Purity.NotPure;
		}

		/// <summary>
		/// Methods of referenced-assembly types are judged by the name lists below; source methods
		/// are judged by their body. A null method, as a missing property getter, is not pure.
		/// </summary>
		private static Purity IsPure(this IMethodElement method, IDeclarationCache cache, IVSDebuggerEngine vsDebugger, System.Collections.Generic.Dictionary<IExpression, ExpressionPurity> analyzedExpressions)
		{
			if (method == null)
				return NotPure(vsDebugger);

			if (method.IsStatic && method.Name == "MemberwiseClone")
				return NotPure(vsDebugger);

			if (method.IsAsynchronous)
				return NotPure(vsDebugger);

			// Any ref or out parameter makes the method not pure before its type or body is looked
			// at.
			foreach (IParameterElement parameter in method.Parameters)
			{
				if (parameter.Direction == ArgumentDirection.Ref || parameter.Direction == ArgumentDirection.Out)
					return NotPure(vsDebugger);
			}

			ITypeElement parentType = method.ParentType;
			if (parentType != null)
			{
				if (parentType.InReferencedAssembly)
				{
					// Every method of an enumeration or a known pure type is accepted.
					if (IsPure(parentType))
						return Purity.Pure;

					if (parentType.FullName == STR_SystemArray)
					{
						// Only these listed Array methods are accepted; any other Array method is
						// not pure.
						if (method.Name == "GetLength" || method.Name == "GetLongLength" || method.Name == "GetValue" || method.Name == "IndexOf" || method.Name == "LastIndexOf"
							|| method.Name == "GetLowerBound" || method.Name == "GetUpperBound")
						{
							return Purity.Pure;
						}
						else
							return NotPure(vsDebugger);
					}

					if (parentType.FullName == STR_SystemDateTime || parentType.FullName == STR_SystemDateTimeOffset)
					{
						return Purity.Pure;
					}

					if (parentType.FullName == STR_SystemGuid)
					{
						// Every Guid method but NewGuid is accepted; NewGuid yields a different
						// value on each call.
						if (method.Name != "NewGuid")
							return Purity.Pure;
						else
							return NotPure(vsDebugger);
					}

					if (parentType.FullName == STR_SystemIOPath)
					{
						// GetRandomFileName and GetTempFileName return a different name on each
						// call, so only they are excluded on Path.
						if (method.Name != "GetRandomFileName" && method.Name != "GetTempFileName")
							return Purity.Pure;
						else
							return NotPure(vsDebugger);
					}

					if (parentType.FullName == STR_SystemNullable1)
					{
						// GetValueOrDefault is accepted directly. Other Nullable<T> methods are
						// accepted only when T, resolved from the first type parameter, is an
						// enumeration, a known pure type, Guid, DateTime or DateTimeOffset. For
						// Nullable<int>, T resolves to System.Int32, which is listed, so the
						// result is Pure.
						if (method.Name == "GetValueOrDefault")
							return Purity.Pure;

						IGenericElement parentGeneric = parentType as IGenericElement;
						ITypeReferenceExpression genericTypeArgument = parentGeneric.TypeParameters[0].ActivatedType;
						ITypeElement type = DebuggerVisualizerPlugIn.Resolver.ResolveExpression(genericTypeArgument) as ITypeElement;
						if (type == null)
							return NotPure(vsDebugger);
							
						if (type.IsPure() || type.FullName == STR_SystemGuid || type.FullName == STR_SystemDateTime || type.FullName == STR_SystemDateTimeOffset)
							return Purity.Pure;

						return NotPure(vsDebugger);
					}

					if (parentType.FullName == STR_SystemWebMvcWebViewPage && method.Name == "ViewData")
					{
						return Purity.Pure;
					}
				}

				// Past the name lists, a method declared on an interface is not pure and one on an
				// anonymous type is Pure.
				if (parentType is IInterfaceElement)
					return NotPure(vsDebugger);

				if (parentType is IAnonymousTypeElement)
					return Purity.Pure;

				// On an unsealed type, an unsealed virtual, override, new or abstract method is
				// not pure, because the call may reach another implementation.
				if (!parentType.IsSealed && !method.IsSealed)
				{
					if (method.IsVirtual || method.IsOverride || method.IsNew || method.IsAbstract)
						return NotPure(vsDebugger);
				}
			}

			if (method.IsExtern)
				return NotPure(vsDebugger);

			// Anonymous delegates and methods, operators and standard routines are not pure. So is
			// a referenced-assembly method not accepted above, or one without a source file.
			if (method.MethodType == MethodTypeEnum.AnonymousDelegate || method.MethodType == MethodTypeEnum.AnonymousMethod
				|| method.MethodType == MethodTypeEnum.Operator || method.MethodType == MethodTypeEnum.StandardRoutine)
			{
				return NotPure(vsDebugger);
			}

			if (method.InReferencedAssembly || method.FirstFile == null)
				return NotPure(vsDebugger);

			// A method with no code children is Pure, but a constructor with a body is not.
			if (method.CodeChildren.Count == 0)
				return Purity.Pure;

			if (method.MethodType == MethodTypeEnum.Constructor)
				return NotPure(vsDebugger);

			// Only a body of exactly one return statement with an expression goes further. For
			// example, int Twice() { return x * 2; } reaches the tree check, while a two-statement
			// body is not pure.
			if (method.CodeChildren.Count > 1)
				return NotPure(vsDebugger);

			IReturnStatement returnStatement = method.CodeChildren[0] as IReturnStatement;
			if (returnStatement == null || returnStatement.Expression == null)
				return NotPure(vsDebugger);

			// The return expression is built into a tree of its top node only, sharing
			// analyzedExpressions, and the method is Pure only if that node is pure. If no
			// Expression element is available, the returned IExpression is checked directly.
			DevExpress.CodeRush.StructuralParser.Expression expression = (DevExpress.CodeRush.StructuralParser.Expression)returnStatement.Expression.ToLanguageElement();
			if (expression == null)
				return returnStatement.Expression.IsPure(cache, vsDebugger, analyzedExpressions);

			ExpressionTree tree = ExpressionTreeBuilder.BuildExpressionTree(null, expression, SourceRange.Empty, SourceRange.Empty, cache,
													SimpleExpressionResultFactory.Instance, TreeBuilderOptions.TopNodeOnly, analyzedExpressions);
			if (tree.TopNode.IsPure)
				return Purity.Pure;

			return NotPure(vsDebugger);
		}

		/// <summary>
		/// Applies name lists and the virtual-dispatch rule as for methods, then accepts
		/// auto-implemented and anonymous-type properties; any other property is judged by its
		/// getter.
		/// </summary>
		private static Purity IsPure(this IPropertyElement property, IDeclarationCache cache, IVSDebuggerEngine vsDebugger, System.Collections.Generic.Dictionary<IExpression, ExpressionPurity> analyzedExpressions)
		{
			if (property == null)
				return NotPure(vsDebugger);

			ITypeElement parentType = property.ParentType;
			if (parentType != null)
			{
				if (parentType.InReferencedAssembly)
				{
					if (IsPure(parentType))
						return Purity.Pure;

					if (parentType.FullName == STR_SystemDateTime || parentType.FullName == STR_SystemDateTimeOffset)
					{
						// Other DateTime and DateTimeOffset properties are Pure. Today goes
						// through NotPure, while Now and UtcNow return CannotEvaluateWithDebugger
						// alone, without the NotPure flag.
						if (property.Name != "Now" && property.Name != "UtcNow" && property.Name != "Today")
							return Purity.Pure;
						else
						{
							if (property.Name == "Today")
								return NotPure(vsDebugger);
							else
								return Purity.CannotEvaluateWithDebugger;
						}
					}

					// Every property of Array and of Nullable<T> is accepted.
					if (parentType.FullName == STR_SystemArray)
					{
						return Purity.Pure;
					}

					if (parentType.FullName == STR_SystemNullable1)
					{
						return Purity.Pure;
					}

					// On MVC view pages only ViewBag and ViewData are accepted, while every
					// DynamicViewDataDictionary property is.
					if (parentType.FullName == STR_SystemWebMvcWebViewPage || parentType.FullName == STR_SystemWebMvcViewPage)
					{
						if (property.Name == "ViewBag" || property.Name == "ViewData")
						{
							return Purity.Pure;
						}
						else
							return NotPure(vsDebugger);
					}

					if (parentType.FullName == STR_SystemWebMvcDynamicViewDataDictionary)
					{
						return Purity.Pure;
					}
				}
			
				if (!parentType.IsSealed && !property.IsSealed)
				{
					if (property.IsVirtual || property.IsOverride || property.IsNew || property.IsAbstract)
						return NotPure(vsDebugger);
				}
			}

			if (property.IsAutoImplemented)
				return Purity.Pure;

			if (parentType is IAnonymousTypeElement)
				return Purity.Pure;

			// A null GetMethod reaches the method overload's null check and gives the not-pure
			// result.
			return property.GetMethod.IsPure(cache, vsDebugger, analyzedExpressions);
		}

		/// <summary>
		/// Accepts a member access on a dynamic value only when its qualifier references ViewBag or
		/// ViewData on an MVC view page, or a DynamicViewDataDictionary property. For ViewBag.Title
		/// the qualifier resolves to a WebViewPage property, giving Pure; unqualified references
		/// and other qualifiers are not pure.
		/// </summary>
		private static Purity IsPureDynamic(this IElementReferenceExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
		{
			if (expression == null)
				return NotPure(vsDebugger);

			IHasQualifier hasQualifierExpression = expression as IHasQualifier;
			if (hasQualifierExpression != null && hasQualifierExpression.Qualifier != null)
			{
				IElementReferenceExpression qualifierAsReferenceExpression = hasQualifierExpression.Qualifier as IElementReferenceExpression;
				if (qualifierAsReferenceExpression != null)
				{
					IElement element = cache.FindDeclaration(qualifierAsReferenceExpression);
					if (element == null)
						return NotPure(vsDebugger);

					IPropertyElement property = element as IPropertyElement;
					if (property == null)
						return NotPure(vsDebugger);

					ITypeElement parentType = property.ParentType;
					if (parentType == null)
						return NotPure(vsDebugger);

					if (parentType.FullName == STR_SystemWebMvcWebViewPage || parentType.FullName == STR_SystemWebMvcViewPage)
					{
						if (property.Name == "ViewBag" || property.Name == "ViewData")
						{
							return Purity.Pure;
						}
						else
							return NotPure(vsDebugger);
					}

					if (parentType.FullName == STR_SystemWebMvcDynamicViewDataDictionary)
					{
						return Purity.Pure;
					}
				}
			}

			return NotPure(vsDebugger);
		}

		/// <summary>
		/// True only for enumerations and for types whose full name is in knownPureTypes; null
		/// gives false.
		/// </summary>
		private static bool IsPure(this ITypeElement type)
		{
			if (type == null)
				return false;

			if (type is IEnumerationElement)
				return true;

			if (knownPureTypes.Contains(type.FullName))
				return true;

			return false;
		}
	}
}
