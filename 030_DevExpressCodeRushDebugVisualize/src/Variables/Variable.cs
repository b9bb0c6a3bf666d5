/*
 * Holds one debugger variable's info with editor tracking spans for its name, its whole extent and
 * a combined safe span, and manages the visual shown for it. EvaluateAsync has the info evaluate
 * itself, then has the factory format the value and fetch additional data, and rebuilds the visual
 * from those. The visual stays null until CreateVisualInfo runs. RemoveVisualInfo swaps in a
 * visual built only from the ranges, and Dispose drops it. Evaluating a hidden variable still
 * stores the formatted value and data, so a later CreateVisualInfo uses them.
 */
using DevExpress.CodeAnalysis.Debugger;
using DevExpress.CodeRush.DebugVisualizer.Core;
using DevExpress.CodeRush.DebugVisualizer.Options;
using DevExpress.CodeRush.Foundation.Debugger;
using DevExpress.CodeRush.Platform.Debugger;
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using FormattableString = DevExpress.CodeRush.Foundation.Debugger.FormattableString;

namespace DevExpress.CodeRush.DebugVisualizer.Variables {
	[DebuggerDisplay("{" + nameof(Name) + "}")]
	public abstract class Variable<TVariableInfo> : IDisposable, IVisualInfoOwner
		where TVariableInfo : VariableInfo {

		/// <summary>
		/// All span properties below read from these tracking spans rather than from Info.
		/// </summary>
		private readonly VariableLocation ranges;
		private ElementVisualInfo visualInfo;
		/// <summary>
		/// Set by the last EvaluateAsync and reused each time the visual is created or rebuilt;
		/// both are null before the first evaluation.
		/// </summary>
		private FormattableString formattableValue;
		private object additionalData;

		protected Variable(ITextBuffer buffer, TVariableInfo info) {
			if(info == null)
				throw new ArgumentNullException(nameof(info));
			this.Info = info;
			// The safe span is computed from the original info spans before any tracking spans
			// exist.
			TextSpan safeSpan = GetSafeSpan(info.NameSpan, info.NameLineSpan, info.Span, info.LineSpan);
			this.ranges = new VariableLocation(buffer.CreateTrackingSpan(info.NameSpan, true),
											   buffer.CreateTrackingSpan(info.Span, true),
											   buffer.CreateTrackingSpan(safeSpan, true),
											   info.Symbol);
		}

		public TVariableInfo Info { get; }

		public string Name => Info.Name;

		public bool IsNested => Info.IsNested;

		public TextSpan Span => ranges.Span;
		public TextSpan NameSpan => ranges.NameSpan;
		public LinePositionSpan LineSpan => ranges.LineSpan;
		public LinePositionSpan NameLineSpan => ranges.NameLineSpan;
		public bool IsInReadOnlyCode => Info.AdheresToReadOnlyCode;
		public ElementVisualInfo VisualInfo => visualInfo;

		public abstract bool LockLeft { get; }
		public abstract bool LockRight { get; }
		public bool IsVisible => visualInfo != null && !visualInfo.IsEmpty;

		public void Dispose() {
			visualInfo = null;
		}
		public async Task EvaluateAsync(IExpressionEvaluator evaluator, IVisualInfoFactory visualInfoFactory, IOptionsProvider optionsProvider, ICodeGenerator codeGenerator, ISymbolCache cache, EvaluateExpressionReason reason) {
			// The evaluator is asked for a value representation formatted as text.
			const EvaluationOptions defaultOptions = EvaluationOptions.RequestRepresentation | EvaluationOptions.FormatTextRepresentation;
			await Info.EvaluateAsync(evaluator, codeGenerator, cache, defaultOptions).ConfigureAwait(false);
			// Formatted value and additional data follow each evaluation, so the rebuilt visual
			// shows the current value.
			formattableValue = await visualInfoFactory.FormatEvaluatedValue(evaluator, this, Info, false).ConfigureAwait(false);
			additionalData = await visualInfoFactory.GetAdditionalData(Info).ConfigureAwait(false);
			UpdateVisualInfo(visualInfoFactory, optionsProvider);
		}
		/// <summary>
		/// Carries over an earlier evaluation only when the other variable covers exactly the same
		/// span, so a value from another location is never copied.
		/// </summary>
		public void CopyValueFrom(Variable<TVariableInfo> info) {
			if(info == null || info.Span != this.Span)
				return;

			Info.Evaluation.Initialize(info.Info);
		}

		/// <summary>
		/// Does nothing while a visible visual exists, so repeated calls keep the current one.
		/// </summary>
		public void CreateVisualInfo(IVisualInfoFactory visualInfoFactory) {
			if(IsVisible)
				return;
			CreateVisualInfoCore(visualInfoFactory);
		}
		public void RemoveVisualInfo() {
			if(!IsVisible)
				return;
			RemoveVisualInfoCore();
		}
		/// <summary>
		/// Only a visible visual is rebuilt; a hidden or never-created one is left alone until
		/// CreateVisualInfo.
		/// </summary>
		public void UpdateVisualInfo(IVisualInfoFactory visualInfoFactory, IOptionsProvider optionsProvider) {
			if(!IsVisible)
				return;
			// The field is cleared first so that no visual from before the update remains if
			// creation fails.
			this.visualInfo = null;
			CreateVisualInfoCore(visualInfoFactory);
		}
		private void CreateVisualInfoCore(IVisualInfoFactory visualInfoFactory) {
			this.visualInfo = visualInfoFactory.CreateVariableVisualInfo(formattableValue, additionalData, this, Info, ranges, this.LockLeft, this.LockRight);
		}
		private void RemoveVisualInfoCore() {
			this.visualInfo = new ElementVisualInfo(ranges);
		}
		/// <summary>
		/// Starts from the name span and widens a side to the variable's edge only when that edge
		/// is on the same line as the name's edge and lies beyond it. For example, name at
		/// characters 8 to 11 and variable at 4 to 15 on one line gives 4 to 15. If the variable
		/// starts on an earlier line, the start stays at the name.
		/// </summary>
		private static TextSpan GetSafeSpan(TextSpan nameSpan, LinePositionSpan nameLineSpan, TextSpan variableSpan, LinePositionSpan variableLineSpan) {
			int start = nameSpan.Start;
			if(variableLineSpan.Start.Line == nameLineSpan.Start.Line) {
				if(variableLineSpan.Start.Character < nameLineSpan.Start.Character)
					start = variableSpan.Start;
			}
			int end = nameSpan.End;
			if(variableLineSpan.End.Line == nameLineSpan.End.Line) {
				if(variableLineSpan.End.Character > nameLineSpan.End.Character)
					end = variableSpan.End;
			}
			return new TextSpan(start, end - start);
		}
	}
}
