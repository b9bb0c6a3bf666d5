/*
 * Draws a border around an evaluated expression's source range. It is registered under the "Debug
 * Visualizer" feature name and creates one CodeBorderViewAdornment per text view. Each view
 * adornment gets the shared tree-node state and, once registered, its view. Removal from the
 * holder unregisters every view adornment's events.
 */
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Adornments;

namespace CR_DebuggerVisualizer
{
	class CodeBorderAdornment : TextDocumentAdornment
	{
		private readonly IExpressionResult _ExpressionResult;
		private readonly ExpressionTreeNodeState _State;

		public CodeBorderAdornment(IExpressionValueLocation expressionLocation, IExpressionResult expressionResult, ExpressionTreeNodeState state)
			: base("Debug Visualizer", expressionLocation.Range)
		{
			_ExpressionResult = expressionResult;
			_State = state;
		}

		/// <summary>
		/// The painter is chosen when each view adornment is created: EvaluatedCodeBorderPainter if
		/// the result is already evaluated, otherwise UnevaluatedCodeBorderPainter.
		/// </summary>
		protected override TextViewAdornment NewAdornment(string feature, IElementFrame frame)
		{
			if (_ExpressionResult.IsEvaluated)
				return new CodeBorderViewAdornment(feature, frame, new EvaluatedCodeBorderPainter(), _State);
			else
				return new CodeBorderViewAdornment(feature, frame, new UnevaluatedCodeBorderPainter(), _State);
		}

		/// <summary>
		/// The view is assigned only after base registration has run.
		/// </summary>
		protected override void OnRegisterAdornmentForView(TextViewAdornment adornment, TextView view)
		{
			base.OnRegisterAdornmentForView(adornment, view);
			((CodeBorderViewAdornment)adornment).View = view;
		}

		/// <summary>
		/// Events are unregistered before base removal, while Adornments still lists this
		/// document's view adornments.
		/// </summary>
		protected override void OnRemovedFromHolder(DocumentAdornmentsHolder holder)
		{
			foreach (TextViewAdornment adornment in Adornments)
			{
				((CodeBorderViewAdornment)adornment).UnregisterEvents();
			}
			base.OnRemovedFromHolder(holder);
		}
	}
}
