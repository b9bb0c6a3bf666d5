/*
 * Turns CodeRush expression trees and runtime values into code text that the Visual Studio
 * debugger can evaluate. Public entry points route to the private GenerateExpression, which calls
 * SanitizeExpression and then GenerateSanitizedExpression. Sanitizing works on a clone unless
 * rewriting is allowed. It replaces catch-filter exception variables with the debugger's name,
 * fully qualifies static member and type references with their namespaces, strips comments, and
 * substitutes a surrounding With expression. Every instance shares one static CodeBuilder.
 * Declarations are looked up through the caller's IDeclarationCache.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer {
	class PreRoslynRuntimeCodeGenerator : ICodeGenerator {
		static CodeBuilder _CodeBuilder = new CodeBuilder(CodeBuilderOptions.MachineReadable);
		private readonly IVSDebuggerEngine _VsDebugger;
		private readonly LanguageExtensionBase _Language;

		public PreRoslynRuntimeCodeGenerator(IVSDebuggerEngine vsDebugger) {
		    _VsDebugger = vsDebugger;
			// An ArgumentException is thrown when CodeRush has no extension for the debugger's
			// language.
			_Language = CodeRush.Language.GetLanguageExtension(vsDebugger.Language);
			if(_Language == null)
				throw new ArgumentException(string.Format("Unsupported language: {0}", vsDebugger.Language), "vsDebugger");
		}
		public string GenerateValue(IRuntimeValue value, IDeclarationCache declarationCache) {
			// A null result means the value cannot be expressed as code, and the caller gets null.
			// The cast to the declared CLR type is only added when an expression exists. This
			// newly built tree is passed with canRewriteExpression true, so it is sanitized in
			// place.
			Expression expression = _CodeBuilder.GenerateValueExpression(value, null, _Language);
			if(expression == null)
				return null;
			expression = _CodeBuilder.GenerateCastExpression(expression, value.DeclaredClrType, _Language);
			return GenerateExpression(expression, declarationCache, true);
		}
		public string Parenthesize(string code, IDeclarationCache cache) {
			// Null or empty input is returned unchanged rather than wrapped.
			if(string.IsNullOrEmpty(code))
				return code;
			var expression = new ParenthesizedExpression(new SnippetExpression(code));
			return GenerateExpression(expression, cache);
		}
		public string Negate(string code, IDeclarationCache cache) {
			if(string.IsNullOrEmpty(code))
				return code;
			var expression = new LogicalInversion(new SnippetExpression(code));
			return GenerateExpression(expression, cache);
		}
		public string GenerateExpression<TExpression>(TExpression expression, IDeclarationCache cache) {
			// The check is on the type argument, not the runtime object, and any type argument not
			// derived from Expression throws.
			if(!typeof(Expression).IsAssignableFrom(typeof(TExpression)))
				throw new ArgumentException(string.Format("Invalid expression type: {0}", typeof(TExpression).FullName), "expression");
			return GenerateExpression(expression as Expression, cache, false);
		}
		public string GenerateExpression(Expression expression, IDeclarationCache cache) {
			return GenerateExpression(expression, cache, false);
		}
		public Expression SanitizeExpression(Expression expression, IDeclarationCache cache) {
			return SanitizeExpression(expression, cache, false);
		}
		string GenerateExpression(Expression expression, IDeclarationCache cache, bool canRewriteExpression) {
			if(expression == null)
				return string.Empty;
			Expression result = SanitizeExpression(expression, cache, canRewriteExpression);
			return GenerateSanitizedExpression(result);
		}
		public string GenerateSanitizedExpression(Expression expression) {
			if(expression == null)
				return string.Empty;
			string language = _VsDebugger.Language;
			// Code inside an inline C# element is generated as C#, whatever the debugger's
			// language is.
			if(expression.GetParent(LanguageElementType.InlineCSharp) != null)
				language = CodeRush.Language.GetLanguageID(".cs");
			return CodeRush.Language.GenerateExpressionCode(expression, language);
		}
		Expression SanitizeExpression(Expression expression, IDeclarationCache cache, bool canRewriteExpression) {
			// An expression with no parent is returned as is, because every expansion below
			// resolves names against the surrounding tree.
			if(expression == null || expression.Parent == null)
				return expression;
			var argDir = expression as ArgumentDirectionExpression;
			if(argDir != null)
				expression = argDir.Expression;
			var attrVariableInit = expression as AttributeVariableInitializer;
			if(attrVariableInit != null)
				expression = attrVariableInit.RightSide;
			// A clone keeps the caller's tree untouched. The expansions search the original for
			// context and edit the clone.
			Expression result = canRewriteExpression ? expression : (Expression)expression.Clone();
			result = ExpandExceptionVariable(expression, result);
			result = ExpandTypeReferences(expression, result, cache);
			foreach(Comment comment in result.Comments)
				comment.RemoveFromParent();
			result = ExpandWithStatement(expression, result, cache, canRewriteExpression);
			return result;
		}
		Expression ExpandExceptionVariable(Expression expression, Expression result) {
			Catch parentCatch = expression.GetParent(LanguageElementType.Catch) as Catch;
			if(parentCatch == null || parentCatch.ExceptionVariable == null)
				return result;
			if(!_VsDebugger.SupportsExceptionVariable)
				return result;
			// Only references inside the catch's filter condition are rewritten, since that is
			// where the debugger's exception variable applies.
			if(parentCatch.Condition == null || !expression.IsParentedBy(parentCatch.Condition))
				return result;
			string exceptionName = parentCatch.ExceptionVariable.Name;
			ElementEnumerable refs = new ElementEnumerable(result,
					new PredicateElementFilter(delegate(IElement e) {
						return e.ElementType == LanguageElementType.ElementReferenceExpression && e.Name == exceptionName;
					}), true);
			refs.SkipScope = false;
			foreach(ElementReferenceExpression e in refs) {
				var newRef = new ElementReferenceExpression(_VsDebugger.ExceptionVariableName);
				// When the whole expression is the exception variable, the new reference is
				// returned. When the first match is nested and the debugger lacks nested support,
				// the result is returned before any replacement.
				if(e == result)
					return newRef;
				if(!_VsDebugger.SupportsNestedExceptionVariable)
					return result;
				LanguageElement parent = e.Parent;
				if(parent != null) {
					// Both ReplaceNode and ReplaceDetailNode are called so the node is replaced
					// whichever child list holds it.
					parent.ReplaceNode(e, newRef);
					parent.ReplaceDetailNode(e, newRef);
				}
			}
			return result;
		}
		Expression ExpandTypeReferences(Expression expression, Expression result, IDeclarationCache cache) {
			result = ExpandStaticCalls(expression, result, cache);
			return ExpandTypeReferenceExpressions(expression, result, cache);
		}
		Expression ExpandStaticCalls(Expression expression, Expression result, IDeclarationCache cache) {
			// The search widens to the parent reference, or to the grandparent call, so that the
			// qualifier of a call such as Math.Max is also visited.
			Expression qualifiedOperation = expression.Parent as ElementReferenceExpression;
			if(qualifiedOperation == null && expression.Parent != null)
				qualifiedOperation = expression.Parent.Parent as MethodCallExpression;
			if(qualifiedOperation == null)
				qualifiedOperation = expression;
			ElementEnumerable refs = new ElementEnumerable(qualifiedOperation, new PredicateElementFilter(e => IsStaticCall(e, cache, expression)), true);
			refs.SkipScope = false;
			foreach(Expression e in refs) {
				var reference = e;
				ITypeElement type = null;
				// The loop walks the qualifier chain until a qualifier resolves to a type. For
				// Math.Max(a, b), the call's qualifier Math.Max leads to Math, which is then
				// expanded.
				while(type == null && reference != null) {
					var methodCall = reference as MethodCallExpression;
					if(methodCall != null) {
						reference = methodCall.Qualifier;
					}
					var qualifiedRef = reference as IHasQualifier;
					if(qualifiedRef != null) {
						reference = qualifiedRef.Qualifier;
					} else {
						reference = null;
					}
					if(reference != null) {
						type = cache.FindDeclaration(reference) as ITypeElement;
					}
				}
				result = ExpandTypeReference(result, cache, reference, type);
			}
			return result;
		}
		bool IsStaticCall(IElement element, IDeclarationCache cache, Expression root) {
			var le = (LanguageElement)element;
			// Only elements on the same ancestor chain as the root are considered, meaning the
			// root itself, its ancestors or its descendants.
			if(!le.IsParentedBy(root) && !root.IsParentedBy(le) && le != root)
				return false;
			var reference = element as ElementReferenceExpression;
			if(reference != null) {
				// Unqualified names are never treated as static calls and stay as written.
				if(reference.Qualifier == null)
					return false;
				IElement refDecl = cache.FindDeclaration(reference);
				var field = refDecl as IFieldElement;
				if(field != null) {
					return field.IsConst || field.IsStatic;
				}
				var member = refDecl as IMemberElement;
				if(member != null) {
					return member.IsStatic;
				}
			}
			var methodCall = element as MethodCallExpression;
			if(methodCall != null) {
				var methodRef = methodCall.Qualifier as MethodReferenceExpression;
				if(methodRef == null || methodRef.Qualifier == null)
					return false;
				var method = cache.FindDeclaration(methodCall) as IMethodElement;
				if(method != null) {
					return method.IsStatic;
				}
			}
			return false;
		}
		Expression ExpandTypeReferenceExpressions(Expression expression, Expression result, IDeclarationCache cache) {
			ElementEnumerable refs = new ElementEnumerable(expression, LanguageElementType.TypeReferenceExpression, true);
			refs.SkipScope = false;
			foreach(Expression reference in refs) {
				var arrayCreateExpr = reference.Parent as ArrayCreateExpression;
				// An array creation with an unnamed element type is resolved to find the base
				// type. When Resolve returns nothing, no type is found and nothing is expanded.
				if(arrayCreateExpr != null && string.IsNullOrEmpty(reference.Name)) {
					var typeRef = arrayCreateExpr.Resolve(DebuggerVisualizerPlugIn.Resolver) as ITypeReferenceExpression;
					var typeDecl = typeRef == null ? null : cache.FindDeclaration(typeRef.BaseType) as ITypeElement;
					result = ExpandTypeReference(result, cache, reference, typeDecl);
				} else {
					var typeDecl = cache.FindDeclaration(reference) as ITypeElement;
					result = ExpandTypeReference(result, cache, reference, typeDecl);
				}
			}
			return result;
		}
		Expression ExpandTypeReference(Expression result, IDeclarationCache cache, Expression typeReference, ITypeElement typeDeclaration) {
			INamespaceElement @namespace = null;
			// This walks outward through nested-type qualifiers, so Outer.Inner moves to Outer. A
			// qualifier that resolves to a namespace stops the loop and means no expansion is
			// done. A qualifier that resolves to neither a namespace nor a type abandons the
			// expansion.
			while(@namespace == null && typeDeclaration != null && typeReference != null && ((IHasQualifier)typeReference).Qualifier != null) {
				Expression qualifier = ((IHasQualifier)typeReference).Qualifier;
				IElement qualifiedElement = cache.FindDeclaration(qualifier);
				@namespace = qualifiedElement as INamespaceElement;
				if(@namespace == null) {
					var newTypeDecl = qualifiedElement as ITypeElement;
					if(newTypeDecl != null) {
						typeReference = qualifier;
						typeDeclaration = newTypeDecl;
					} else {
						typeReference = null;
						typeDeclaration = null;
					}
				}
			}
			if(@namespace == null && typeDeclaration != null && typeReference != null) {
				@namespace = typeDeclaration.ParentNamespace;
				var elementBuilder = new ElementBuilder();
				// Nodes in the result are matched by the source range of the original reference,
				// which is how the clone's matching node is found.
				ElementEnumerable refs = new ElementEnumerable(result, new ElementRangeFilter(typeReference.Range), true);
				refs.SkipScope = false;
				foreach(ReferenceExpressionBase reference in refs) {
					// Namespaces are pushed from innermost to outermost and popped outermost
					// first, so the qualifier is built in source order, starting from the global
					// qualifier when the debugger supports it.
					var ns = new System.Collections.Generic.Stack<INamespaceElement>();
					while(@namespace != null) {
						ns.Push(@namespace);
						@namespace = @namespace.ParentNamespace;
					}
					Expression qualifier = _VsDebugger.SupportsGlobalQualifier ? _CodeBuilder.GenerateGlobalQualifier(_Language) : null;
					while(ns.Count > 0) {
						var namespaceElement = ns.Pop();
						qualifier = elementBuilder.BuildQualifiedElementReference(qualifier, namespaceElement.Name);
					}
					var newReference = elementBuilder.BuildTypeReference(qualifier, typeDeclaration.Name);
					// Generic type arguments are copied onto the rebuilt reference as clones.
					foreach(TypeReferenceExpression arg in (typeReference as IGenericExpression).TypeArguments) {
						newReference.AddTypeArgument((TypeReferenceExpression)arg.Clone());
					}
					if(reference == result)
						return newReference;
					LanguageElement parent = reference.Parent;
					parent.ReplaceNode(reference, newReference);
					parent.ReplaceDetailNode(reference, newReference);
				}
			}
			return result;
		}
		Expression ExpandWithStatement(Expression realExpression, Expression result, IDeclarationCache cache, bool canRewriteExpression) {
			if(realExpression == null || result == null)
				return result;
			Expression withExpr = ExpressionUtils.GetParentWithExpression(realExpression);
			if(withExpr == null)
				return result;
			Expression sanitizedWithExpression = SanitizeExpression(withExpr, cache, canRewriteExpression);
			ElementEnumerable refs = new ElementEnumerable(result, LanguageElementType.MemberAccessExpression, true);
			refs.SkipScope = false;
			// Matches are collected into a list first, so replacing nodes does not disturb the
			// enumeration of the tree.
			var memberAccessExpressions = new System.Collections.Generic.List<MemberAccessExpression>();
			foreach(MemberAccessExpression e in refs)
				memberAccessExpressions.Add(e);
			foreach(MemberAccessExpression expr in memberAccessExpressions) {
				// Each MemberAccessExpression node is replaced by the sanitized With expression.
				// If the result itself is one, the With expression is returned in its place.
				if(expr == result)
					return sanitizedWithExpression;
				LanguageElement parent = expr.Parent;
				parent.ReplaceNode(expr, sanitizedWithExpression);
				parent.ReplaceDetailNode(expr, sanitizedWithExpression);
			}
			return result;
		}
	}
}
