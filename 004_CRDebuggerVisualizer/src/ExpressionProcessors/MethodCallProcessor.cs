/*
 * Expands a method call into child nodes for its qualifier and each argument, then regenerates the
 * call from a sanitized copy in which each child is replaced by a template code. What the called
 * name resolves to decides which part of the callee becomes the qualifier child. Both checks
 * reject awaited calls, base calls and calls resolved to void methods.
 */
using DevExpress.CodeRush.StructuralParser;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CR_DebuggerVisualizer.ExpressionProcessors
{
	class MethodCallProcessor : BasePreRoslynExpressionProcessor<MethodCallExpression>
	{
		/// <summary>
		/// A call with no qualifier and no arguments, such as Foo(), adds no children and leaves
		/// info.TemplatedCode unset.
		/// </summary>
		protected override void ExpandCore(ExpressionInfo info, MethodCallExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
		{
			Expression qualifier = null;
			Expression sanitizedQualifier = null;
			IElement declaration = null;
			var language = vsDebugger.Language;
			PreRoslynRuntimeCodeGenerator runtimeCodeGenerator = (PreRoslynRuntimeCodeGenerator)vsDebugger.CodeGenerator;
			MethodCallExpression sanitizedMethodCall = null;
			if (expression.Qualifier != null)
			{
				if (sanitizedMethodCall == null)
					sanitizedMethodCall = (MethodCallExpression)runtimeCodeGenerator.SanitizeExpression(expression, cache);
				MethodReferenceExpression methodRef = expression.Qualifier as MethodReferenceExpression;
				MethodReferenceExpression sanitizedMethodRef = sanitizedMethodCall.Qualifier as MethodReferenceExpression;
				if (methodRef != null)
				{
					declaration = cache.FindDeclaration(methodRef);
					// For an unresolved or dynamic callee, only the part before the name becomes a
					// child, such as obj in obj.Foo(x).
					if (declaration == null || declaration is IDynamicTypeElement)
					{
						qualifier = methodRef.Qualifier;
						sanitizedQualifier = sanitizedMethodRef.Qualifier;
					}
					else if (declaration is IMethodElement)
					{
						var withParams = declaration as IWithParameters;
						// Arguments given to a method that declares no parameters are applied to
						// what it returns, so the whole reference, name included, becomes the
						// child.
						if (expression.ArgumentsCount > 0 && withParams.Parameters.Count == 0)
						{
							qualifier = methodRef;
							sanitizedQualifier = sanitizedMethodRef;
						}
						else
						{
							qualifier = methodRef.Qualifier;
							sanitizedQualifier = sanitizedMethodRef.Qualifier;
						}
					}
					else
					{
						// The name resolved to a member that is not a method and is itself
						// invoked, so the whole reference becomes the child.
						qualifier = methodRef;
						sanitizedQualifier = sanitizedMethodRef;
					}
				}
				else
				{
					// The callee is some other kind of expression, so it becomes the child as it
					// stands.
					qualifier = expression.Qualifier;
					sanitizedQualifier = sanitizedMethodCall.Qualifier;
				}
			}
			List<SourceRange> argumentRanges = new List<SourceRange>();
			if (qualifier != null)
			{
				string templatedCode = info.CreateTemplateCode();
				info.Add(new PreRoslynExpressionTreeNodeData(qualifier, templatedCode));
				// The matching part of the sanitized copy gets the same template code, which ties
				// the child's value into the regenerated call.
				ReplaceWithTemplate(sanitizedQualifier, templatedCode);
				argumentRanges.Add(qualifier.Range);
			}

			// Index j reaches both the original and the sanitized argument lists, so both must
			// keep the same order and count.
			for (int j = 0; j < expression.ArgumentsCount; j++)
			{
				if (sanitizedMethodCall == null)
					sanitizedMethodCall = (MethodCallExpression)runtimeCodeGenerator.SanitizeExpression(expression, cache);
				Expression argument = expression.Arguments[j];
				string templatedCode = info.CreateTemplateCode();
				info.Add(new PreRoslynExpressionTreeNodeData(argument, templatedCode));
				ReplaceWithTemplate(sanitizedMethodCall.Arguments[j], templatedCode);
				argumentRanges.Add(argument.Range);
			}

			if (sanitizedMethodCall != null && argumentRanges.Count > 0)
			{
				info.TemplatedCode = runtimeCodeGenerator.GenerateSanitizedExpression(sanitizedMethodCall);
				// The qualifier range, when present, comes first, then each argument range in
				// order.
				FillRepeatedCode(info, expression, argumentRanges.ToArray());
			}
		}

		protected override bool IsValidTopExpressionCore(MethodCallExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
		{
			if (IsAwaited(expression) || ReferencesBaseCall(expression))
				return false;
				
			var declaration = cache.FindDeclaration(expression);
			if (ReferencesVoidMethodCall(expression, declaration))
				return false;

			return true;
		}

		protected override bool CanBeVisualizedCore(MethodCallExpression expression, IDeclarationCache cache)
		{
			if (IsAwaited(expression) || ReferencesBaseCall(expression))
				return false;
				
			var declaration = cache.FindDeclaration(expression);
			if (ReferencesVoidMethodCall(expression, declaration))
				return false;

			return true;
		}

		protected override void FillExpressionInfo(ExpressionInfo info, MethodCallExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
		{
		}

		static bool IsAwaited(MethodCallExpression expression)
		{
			return expression != null && expression.Parent is IAwaitExpression;
		}

		/// <summary>
		/// Unresolved calls and declarations that are not methods count as non-void, so this check
		/// does not reject them.
		/// </summary>
		static bool ReferencesVoidMethodCall(IMethodCallExpression expression, IElement declaration)
		{
			if (expression == null || declaration == null)
				return false;
			IMethodElement method = declaration as IMethodElement;
			if (method == null)
				return false;
			return (method.MethodType == MethodTypeEnum.Void);
		}
	}
}
