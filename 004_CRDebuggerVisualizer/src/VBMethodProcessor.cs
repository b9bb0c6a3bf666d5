/*
 * Shows a Visual Basic function's value when the debugger reaches its current statement. It acts
 * only when the context changed at the current-statement stage and the active member is a Function
 * in a Basic language. It then evaluates a method expression result in the stack frame, with
 * ToString calls and CLR type names allowed, and returns one visual info placed at the method.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer
{
	class VBMethodProcessor : DebuggerContextProcessorBase
	{
		public override string Name
		{
			get { return "VB Method"; }
		}

		public override DebugContextProcessorResult ProcessContext(
			ProcessingStage stage, IDebuggerContext context, bool contextChanged, bool scopeChanged)
		{
			if (!contextChanged || (stage != ProcessingStage.CurrentStatement))
				return null;

			Method activeMethod = context.ActiveMember as Method;
			if ((activeMethod == null || activeMethod.MethodType != MethodTypeEnum.Function))
				return null;
			string language = CodeRush.Language.GetLanguageID(activeMethod);
			if (!CodeRush.Language.IsBasicLanguage(language))
				return null;
			DebugContextProcessorResult result = new DebugContextProcessorResult();
			MethodExpressionResult methodResult = new MethodExpressionResult(activeMethod.Name, true);
			methodResult.Evaluate(context.StackFrame, context.VSDebugger, context.GetDeclarationCache(),
				EvaluateExpressionReason.CurrentStatementEnter,
				EvaluationOptions.CanCallToString | EvaluationOptions.UseClrTypeNames);

			ElementVisualInfo methodInfo = VisualInfoFactory.CreateMethodExpressionVisualInfo(methodResult,
				methodResult.Format(Options.ColorOptions.Current), new MethodLocation(activeMethod));
			result.AddElementVisualInfo(methodInfo);
			return result;
		}
	}
}
