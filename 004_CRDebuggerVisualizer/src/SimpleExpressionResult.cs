/*
 * Picks which expression-result object represents a parsed expression.
 * SimpleExpressionResultFactory is one shared instance that tests ExpressionInfo flags in a fixed
 * order. XamlBindingPathExpressionResultFactory evaluates the binding's final source once, in its
 * constructor, and keeps that value's type name. It then wraps every expression as a
 * XamlBindingPathExpressionResult for that type, or returns null for every expression if that
 * evaluation failed.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer
{
	[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Descr", Justification = "Internal.")]
	[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Internal.")]
	internal class SimpleExpressionResultFactory : IExpressionResultFactory
	{
		/// <summary>
		/// The constructor is private, so this field is the only instance and callers share it.
		/// </summary>
		public static readonly SimpleExpressionResultFactory Instance = new SimpleExpressionResultFactory();

		private SimpleExpressionResultFactory()
		{
		}

		/// <summary>
		/// The flags are tested in order and the first match wins; for example, an expression
		/// flagged as both out/ref argument and variable reference becomes an
		/// OutRefArgumentExpressionResult. Null input gives null, and an expression matching no
		/// flag falls through to the general ExpressionResult.
		/// </summary>
		public IExpressionResult CreateResult(ExpressionInfo expressionInfo, bool canAutomaticallyEvaluateWithDebugger)
		{
			if (expressionInfo == null)
				return null;
			if (expressionInfo.IsOutOrRefArgument)
				return new OutRefArgumentExpressionResult(expressionInfo, canAutomaticallyEvaluateWithDebugger);
			if (expressionInfo.IsVariableReference)
				return new VariableReferenceResult(expressionInfo, canAutomaticallyEvaluateWithDebugger);
			if (expressionInfo.IsPrimitiveLiteral)
				return new PrimitiveLiteralResult(expressionInfo, canAutomaticallyEvaluateWithDebugger);
			if (expressionInfo.IsFieldReference || expressionInfo.IsPropertyReference)
				return new ElementReferenceResult(expressionInfo, canAutomaticallyEvaluateWithDebugger);
			return new ExpressionResult(expressionInfo, canAutomaticallyEvaluateWithDebugger);
		}
	}

	[SuppressMessage("Microsoft.Design", "CA1067:OverrideObjectEqualsCorrectlyOnIEquatableTypes")]
	[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Descr", Justification = "Internal.")]
	[SuppressMessage("Microsoft.Naming", "CA1715:IdentifiersShouldHaveCorrectPrefix", MessageId = "Binding", Justification = "Internal.")]
	internal class XamlBindingPathExpressionResultFactory : IExpressionResultFactory
	{
		/// <summary>
		/// Stays null when the constructor's evaluation did not succeed, which makes CreateResult
		/// return null for every expression.
		/// </summary>
		private readonly string _FinalSourceType;
		private readonly IExpressionResult _BindingErrorResult;

		public XamlBindingPathExpressionResultFactory(IExpressionEvaluator evaluator, IVSDebuggerEngine vsDebugger, IDeclarationCache cache, IExpressionResult bindingErrorResult)
		{
			// The evaluation runs during construction with side effects allowed. If it is not
			// evaluated or it threw, the constructor returns early, leaving both fields null.
			IExpressionResult finalSourceResult = new XamlBindingFinalSourceExpressionResult();
			finalSourceResult.Evaluate(evaluator, vsDebugger, cache, EvaluateExpressionReason.CurrentStatementEnter, EvaluationOptions.AllowSideEffects);
			if (!finalSourceResult.IsEvaluated || finalSourceResult.EvaluationThrewException)
				return;
			_FinalSourceType = this.GetFinalSourceType(finalSourceResult.Type);
			_BindingErrorResult = bindingErrorResult;
		}

		public IExpressionResult CreateResult(ExpressionInfo expressionInfo, bool canAutomaticallyEvaluateWithDebugger)
		{
			// Callers must handle null here; it means the final source type could not be
			// determined.
			if (string.IsNullOrEmpty(_FinalSourceType))
				return null;
			// canAutomaticallyEvaluateWithDebugger is not passed on, and expressionInfo is not
			// checked for null in this factory.
			return new XamlBindingPathExpressionResult(expressionInfo, _FinalSourceType, _BindingErrorResult);
		}

		/// <summary>
		/// Returns the text between the first "{" and the last character, which is dropped. For
		/// example, "Foo {Bar.Baz}" has length 13 and "{" at index 4, so Substring(5, 7) gives
		/// "Bar.Baz". A name without "{" is returned whole.
		/// </summary>
		private string GetFinalSourceType(string typeName)
		{
			int startIndex = typeName.IndexOf("{");
			if (startIndex == -1)
				return typeName;
			return typeName.Substring(startIndex + 1, typeName.Length - startIndex - 2);
		}
	}
}
