/*
 * Expands an object creation into child nodes: each constructor argument and each entry of its
 * object initializer. A sanitized copy is made on first need, and each child's counterpart in it
 * is replaced with a template code. The copy's generated text becomes the templated code. These
 * expressions can be visualized as nodes but are never valid at the top level.
 */
using DevExpress.CodeRush.StructuralParser;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CR_DebuggerVisualizer.ExpressionProcessors
{
	class ObjectCreationProcessor : BasePreRoslynExpressionProcessor<ObjectCreationExpression>
	{
		protected override void ExpandCore(ExpressionInfo info, ObjectCreationExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
		{
			PreRoslynRuntimeCodeGenerator runtimeCodeGenerator = (PreRoslynRuntimeCodeGenerator)vsDebugger.CodeGenerator;
			ObjectCreationExpression sanitizedObjCreation = null;
			List<SourceRange> valueRanges = new List<SourceRange>();
			
			// The same index reaches the original and the sanitized arguments, so the sanitized
			// copy must keep the argument list aligned.
			for (int i = 0; i < expression.ArgumentsCount; i++)
			{
				if (sanitizedObjCreation == null)
					sanitizedObjCreation = (ObjectCreationExpression)runtimeCodeGenerator.SanitizeExpression(expression, cache);
				Expression argument = expression.Arguments[i];
				String templatedCode = info.CreateTemplateCode();
				ReplaceWithTemplate(sanitizedObjCreation.Arguments[i], templatedCode);
				info.Add(new PreRoslynExpressionTreeNodeData(argument, templatedCode));
				valueRanges.Add(argument.Range);
			}

			ObjectInitializerExpression initializer = expression.ObjectInitializer;
			// An initializer with no entries is handled as if there were no initializer.
			if (initializer != null && initializer.Initializers != null && initializer.Initializers.Count > 0)
			{
				if (sanitizedObjCreation == null)
					sanitizedObjCreation = (ObjectCreationExpression)runtimeCodeGenerator.SanitizeExpression(expression, cache);
				for (int i = 0; i < initializer.Initializers.Count; i++)
				{
					String templatedCode = info.CreateTemplateCode();
					Expression originalExpression = initializer.Initializers[i];
					// For a member assignment such as X = a + b, only the value is templated and
					// the member name stays in the generated code. Other entries are templated
					// whole.
					MemberInitializerExpression assignment = originalExpression as MemberInitializerExpression;
					if (assignment != null)
					{
						ReplaceWithTemplate(((MemberInitializerExpression)sanitizedObjCreation.ObjectInitializer.Initializers[i]).Value, templatedCode);
						info.Add(new PreRoslynExpressionTreeNodeData(assignment.Value, templatedCode));
						valueRanges.Add(assignment.Value.Range);
					}
					else
					{
						ReplaceWithTemplate(sanitizedObjCreation.ObjectInitializer.Initializers[i], templatedCode);
						info.Add(new PreRoslynExpressionTreeNodeData(originalExpression, templatedCode));
						valueRanges.Add(originalExpression.Range);
					}
				}
			}

			// For new Foo() with no arguments and no initializer entries, nothing is added and the
			// templated code stays unset.
			if (sanitizedObjCreation != null && valueRanges.Count > 0)
			{
				info.TemplatedCode = runtimeCodeGenerator.GenerateSanitizedExpression(sanitizedObjCreation);
				FillRepeatedCode(info, expression, valueRanges.ToArray());
			}
		}

		protected override bool IsValidTopExpressionCore(ObjectCreationExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
		{
			return false;
		}

		protected override bool CanBeVisualizedCore(ObjectCreationExpression expression, IDeclarationCache cache)
		{
			return true;
		}

		protected override void FillExpressionInfo(ExpressionInfo info, ObjectCreationExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
		{
		}
	}
}
