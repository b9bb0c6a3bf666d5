/*
 * Expands a type cast by letting its target expand into the same info, then templating the type
 * reference as a child and regenerating the cast from a sanitized copy. Casts can be visualized
 * but are never valid at the top level.
 */
using DevExpress.CodeRush.StructuralParser;
using System;

namespace CR_DebuggerVisualizer.ExpressionProcessors
{
	class TypeCastProcessor : BasePreRoslynExpressionProcessor<TypeCastExpression>
	{
		protected override void ExpandCore(ExpressionInfo info, TypeCastExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
		{
			PreRoslynRuntimeCodeGenerator runtimeCodeGenerator = (PreRoslynRuntimeCodeGenerator)vsDebugger.CodeGenerator;
			TypeCastExpression sanitizedTypeCast = (TypeCastExpression) runtimeCodeGenerator.SanitizeExpression(expression, cache);
		
			ExpressionUtils.Expand(expression.Target, info, cache, vsDebugger);
			// The target's templated code must be read here, before the assignment below
			// overwrites it. When the target produced none, its plain generated code is used
			// instead.
			ReplaceWithTemplate(sanitizedTypeCast.Target, info.TemplatedCode ?? runtimeCodeGenerator.GenerateExpression(expression.Target, cache));

			String templatedCode = info.CreateTemplateCode();
			info.Add(new PreRoslynExpressionTreeNodeData(expression.TypeReference, templatedCode));
			ReplaceWithTemplate(sanitizedTypeCast.TypeReference, templatedCode);

			info.TemplatedCode = runtimeCodeGenerator.GenerateSanitizedExpression(sanitizedTypeCast);
			// The target and type reference ranges are passed in source order.
			FillRepeatedCode(info, expression, new SourceRange[]{ expression.Target.Range, expression.TypeReference.Range});
		}

		protected override bool CanBeVisualizedCore(TypeCastExpression expression, IDeclarationCache cache)
		{
			return true;
		}

		protected override bool IsValidTopExpressionCore(TypeCastExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
		{
			return false;
		}

		protected override void FillExpressionInfo(ExpressionInfo info, TypeCastExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
		{
		}
	}
}
