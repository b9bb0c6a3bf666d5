/*
 * Contract for an engine that navigates the expression trees of the current statement. Callers
 * register the current scope, evaluator, statement spans and trees, check CanActivate, and
 * activate it in a text view. The Move, Toggle and Focus methods change the focused expression,
 * and AdornmentsChanged reports adornment updates.
 */
using DevExpress.CodeRush.DebugVisualizer.Core;
using DevExpress.CodeRush.Platform.Debugger;
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis.Text;
using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.DebugVisualizer.ExpressionTrees
{
	public interface IExpressionVisualizerEngine
	{
		event EventHandler<ExpressionVisualizerEventArgs> AdornmentsChanged;
		bool IsActive { get; }
		bool IsActiveInCurrentView { get; }
		/// <summary>
		/// The three flags say whether the scope changed and whether visual info and the caret are
		/// updated.
		/// </summary>
		void Deactivate(bool scopeChanged, bool updateVisualInfo, bool updateCaret);
		ExpressionTree ExpressionTree { get; }
		void RegisterCurrentContext(IDebugScope scope, IExpressionEvaluator evaluator, TextSpan statementSpan, LinePositionSpan statementLineSpan, IEnumerable<ExpressionTree> expressionTrees);
		bool CanActivate();
		void Activate(ITextView textView);
		ExpressionTreeNode FocusedExpression { get; }
		void MoveTop();
		void MoveUp();
		void MoveDown();
		void MoveLeft();
		void MoveRight();
		void Toggle();
		void FocusNextExpression();
		void FocusPreviousExpression();
	}
}
