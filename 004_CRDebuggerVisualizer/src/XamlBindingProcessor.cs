/*
 * Annotates a XAML binding with debugger values when the context changes at the current-statement
 * stage. It first evaluates a binding-error result with side effects allowed. It then builds and
 * evaluates an expression tree for the binding path, and adds one visual info each for the
 * Converter, StringFormat, FallbackValue and TargetNullValue settings that are present, in that
 * order. The error result is shared: the path factory receives it, and Converter, StringFormat and
 * TargetNullValue are shown only when it evaluates to null.
 */
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;

namespace CR_DebuggerVisualizer
{
	class XamlBindingProcessor : DebuggerContextProcessorBase
	{
		public override string Name
		{
			get { return "Xaml binding"; }
		}

		public override DebugContextProcessorResult ProcessContext(ProcessingStage stage, IDebuggerContext context, bool contextChanged, bool scopeChanged)
		{
			if (!contextChanged || (stage != ProcessingStage.CurrentStatement))
				return null;
			MarkupExtensionExpression binding = context.ActiveXamlBinding;
			if (binding == null)
				return null;

			DebugContextProcessorResult result = new DebugContextProcessorResult();
			IExpressionEvaluator evaluator = context.StackFrame;
			IExpressionResult bindingErrorResult = new XamlBindingErrorExpressionResult();
			IVSDebuggerEngine vsDebugger = context.VSDebugger;
			IDeclarationCache cache = context.GetDeclarationCache();
			// Evaluated before everything else because every later step reads it: the path tree's
			// result factory receives it, and three of the four setting handlers check IsNullValue
			// on it.
			bindingErrorResult.Evaluate(evaluator, vsDebugger, cache, EvaluateExpressionReason.CurrentStatementEnter, EvaluationOptions.AllowSideEffects);
			// The statement range bounds the path tree; a null tree means the binding has no path.
			ExpressionTree pathTree = ProcessBindingPath(context, binding, evaluator, bindingErrorResult, context.StatementRange);
			if (pathTree != null)
			{
				result.AddExpressionTree(pathTree);
				foreach (ElementVisualInfo info in pathTree.ExpressionVisuals)
					result.AddElementVisualInfo(info);
			}
			ElementVisualInfo additionalInfo = ProcessBindingConverter(binding, evaluator, vsDebugger, cache, bindingErrorResult);
			if (additionalInfo != null)
				result.AddElementVisualInfo(additionalInfo);
			additionalInfo = ProcessBindingFormat(binding, evaluator, vsDebugger, cache, bindingErrorResult);
			if (additionalInfo != null)
				result.AddElementVisualInfo(additionalInfo);
			additionalInfo = ProcessBindingFallback(binding, evaluator, vsDebugger, cache);
			if (additionalInfo != null)
				result.AddElementVisualInfo(additionalInfo);
			additionalInfo = ProcessBindingTargetNull(binding, evaluator, vsDebugger, cache, bindingErrorResult);
			if (additionalInfo != null)
				result.AddElementVisualInfo(additionalInfo);
			return result;
		}

		/// <summary>
		/// Builds the full tree for the path with a factory that carries the evaluator, debugger,
		/// cache and error result, evaluates it, and then creates visual info from the top node, so
		/// the caller can collect the tree's visuals.
		/// </summary>
		private ExpressionTree ProcessBindingPath(IDebuggerContext context, MarkupExtensionExpression binding,
			IExpressionEvaluator evaluator, IExpressionResult bindingErrorResult, SourceRange statementRange)
		{
			Expression path = FindPathExpression(binding);
			if (path == null)
				return null;
			IVSDebuggerEngine vsDebugger = context.VSDebugger;
			IDeclarationCache cache = context.GetDeclarationCache();
			ExpressionTree pathTree = ExpressionTreeBuilder.BuildExpressionTree(context, path, statementRange,
				SourceRange.Empty, cache, new XamlBindingPathExpressionResultFactory(evaluator, vsDebugger, cache, bindingErrorResult),
				TreeBuilderOptions.FullTree);
			pathTree.Evaluate(evaluator, vsDebugger, cache, EvaluateExpressionReason.CurrentStatementEnter);
			pathTree.TopNode.CreateVisualInfo();
			return pathTree;
		}

		/// <summary>
		/// The converter, format, fallback and target-null handlers differ only in the setting they
		/// look up, the stage string passed to the pipeline result, and whether the error result
		/// gates them and is passed in.
		/// </summary>
		private ElementVisualInfo ProcessBindingConverter(MarkupExtensionExpression binding,
			IExpressionEvaluator evaluator, IVSDebuggerEngine vsDebugger, IDeclarationCache cache, IExpressionResult bindingErrorResult)
		{
			// A non-null binding error result suppresses this annotation.
			if (!bindingErrorResult.IsNullValue)
				return null;
			Expression converter = FindExpression(binding, "Converter");
			if (converter == null)
				return null;
			XamlBindingPipelineExpressionResult result = new XamlBindingPipelineExpressionResult(
				"AfterValueConversion", bindingErrorResult);
			result.Evaluate(evaluator, vsDebugger, cache,
				EvaluateExpressionReason.CurrentStatementEnter, EvaluationOptions.CanCallToString);
			// Line ranges cover the whole Name=value initializer returned by FindExpression, so
			// the annotation spans the setting name as well as its value.
			ExpressionLineLocation[] ranges = ExpressionUtils.CalculateLineRanges(converter, SourceRange.Empty);
			ExpressionTreeNodeLocation location = new ExpressionTreeNodeLocation(converter.Range, ranges);
			return VisualInfoFactory.CreateAttributeInitializerVisualInfo(result, result.Format(Options.ColorOptions.Current), location);
		}

		private ElementVisualInfo ProcessBindingFormat(MarkupExtensionExpression binding,
			IExpressionEvaluator evaluator, IVSDebuggerEngine vsDebugger, IDeclarationCache cache, IExpressionResult bindingErrorResult)
		{
			if (!bindingErrorResult.IsNullValue)
				return null;
			Expression format = FindExpression(binding, "StringFormat");
			if (format == null)
				return null;
			XamlBindingPipelineExpressionResult result = new XamlBindingPipelineExpressionResult(
				"AfterStringFormat", bindingErrorResult);
			result.Evaluate(evaluator, vsDebugger, cache,
				EvaluateExpressionReason.CurrentStatementEnter, EvaluationOptions.CanCallToString);
			ExpressionLineLocation[] ranges = ExpressionUtils.CalculateLineRanges(format, SourceRange.Empty);
			ExpressionTreeNodeLocation location = new ExpressionTreeNodeLocation(format.Range, ranges);
			return VisualInfoFactory.CreateAttributeInitializerVisualInfo(result, result.Format(Options.ColorOptions.Current), location);
		}

		private ElementVisualInfo ProcessBindingFallback(MarkupExtensionExpression binding,
			IExpressionEvaluator evaluator, IVSDebuggerEngine vsDebugger, IDeclarationCache cache)
		{
			Expression fallback = FindExpression(binding, "FallbackValue");
			if (fallback == null)
				return null;
			// Unlike the other three handlers, the fallback is never gated by the error result and
			// receives null in its place.
			XamlBindingPipelineExpressionResult result = new XamlBindingPipelineExpressionResult(
				"AfterFallbackValue", null);
			result.Evaluate(evaluator, vsDebugger, cache,
				EvaluateExpressionReason.CurrentStatementEnter, EvaluationOptions.CanCallToString);
			ExpressionLineLocation[] ranges = ExpressionUtils.CalculateLineRanges(fallback, SourceRange.Empty);
			ExpressionTreeNodeLocation location = new ExpressionTreeNodeLocation(fallback.Range, ranges);
			return VisualInfoFactory.CreateAttributeInitializerVisualInfo(result, result.Format(Options.ColorOptions.Current), location);
		}

		private ElementVisualInfo ProcessBindingTargetNull(MarkupExtensionExpression binding,
			IExpressionEvaluator evaluator, IVSDebuggerEngine vsDebugger, IDeclarationCache cache, IExpressionResult bindingErrorResult)
		{
			if (!bindingErrorResult.IsNullValue)
				return null;
			Expression targetNull = FindExpression(binding, "TargetNullValue");
			if (targetNull == null)
				return null;
			XamlBindingPipelineExpressionResult result = new XamlBindingPipelineExpressionResult(
				"AfterTypeConversion", bindingErrorResult);
			result.Evaluate(evaluator, vsDebugger, cache,
				EvaluateExpressionReason.CurrentStatementEnter, EvaluationOptions.CanCallToString);
			ExpressionLineLocation[] ranges = ExpressionUtils.CalculateLineRanges(targetNull, SourceRange.Empty);
			ExpressionTreeNodeLocation location = new ExpressionTreeNodeLocation(targetNull.Range, ranges);
			return VisualInfoFactory.CreateAttributeInitializerVisualInfo(result, result.Format(Options.ColorOptions.Current), location);
		}

		/// <summary>
		/// Finds the path from an explicit Path setting or, failing that, from a positional element
		/// reference; returns null for a missing binding or one without detail nodes.
		/// </summary>
		private Expression FindPathExpression(MarkupExtensionExpression binding)
		{
			if (binding == null)
				return null;
			if (binding.DetailNodeCount == 0)
				return null;

			ElementReferenceExpression path = null;
			foreach (LanguageElement item in binding.DetailNodes)
			{
				AttributeVariableInitializer init = item as AttributeVariableInitializer;
				if (init != null && init.LeftSide != null)
				{
					// An initializer for any other setting is skipped outright, so it is never
					// taken as a positional path.
					if (init.LeftSide.Name != "Path")
						continue;
						
					// An explicit Path setting wins at once, even over a positional reference seen
					// earlier, and only its right side is returned.
					return init.RightSide;
				}

				ElementReferenceExpression expr = item as ElementReferenceExpression;
				if (expr != null)
				{
					// Choose it only if there are no other expressions in this binding or
					// if the previous one is before this one.
					if (path != null && !path.Range.EndsBefore(expr.Range))
						continue;
					// A later reference replaces the kept one when the kept one ends before it, so
					// of several references in sequence the last in source order is kept.
					path = expr;
				}
			}
			return path;
		}

		/// <summary>
		/// Returns the first initializer whose left-side name matches exactly, using a
		/// case-sensitive comparison, and returns the whole initializer rather than its right side.
		/// </summary>
		private Expression FindExpression(MarkupExtensionExpression binding, string name)
		{
			if (binding == null)
				return null;
			if (binding.DetailNodeCount == 0)
				return null;

			foreach (LanguageElement item in binding.DetailNodes)
			{
				AttributeVariableInitializer init = item as AttributeVariableInitializer;
				if (init != null
					&& init.LeftSide != null
					&& init.LeftSide.Name == name)
					return init;
			}
			return null;
		}
	}
}
