/*
 * Service contract exposing the options, output and visual info factory. Its operations start and
 * stop the service, show data tips, toggle or show overlapping values, and evaluate the active
 * expression or one at a given location. Two GetFormattedValue overloads turn a runtime value plus
 * its evaluation flags into a formattable string; the longer overload also takes a fallback value.
 */
using DevExpress.CodeRush.DebugVisualizer.Options;
using Microsoft.CodeAnalysis.Text;
using System.Threading.Tasks;
using DevExpress.CodeRush.Foundation.Debugger;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Debugger;

namespace DevExpress.CodeRush.DebugVisualizer.Core
{
	public interface IDebugVisualizerService : IService
	{
		IOptionsProvider OptionsProvider { get; }
		IDebugVisualizerOutput Output { get; }
		IVisualInfoFactory VisualInfoFactory { get; }
		void Start(bool debuggerStarted);
		void Stop(bool debuggerStopped);
		Task ShowDataTipAsync();
		void ToggleExpressionValues();
		void ShowOverlappingValues();
		void HideOverlappingValues();
		Task EvaluateActiveExpressionAsync();
		Task EvaluateExpressionAsync(IElementLocation location, EvaluateExpressionReason reason);
		bool IsUpdatingValues { get; }
		/// <summary>
		/// The flags cover modification, a conclusive boolean, side effects, an exception, an
		/// engine error and the left side of an assignment. They are all positional booleans, so
		/// swapping two still compiles.
		/// </summary>
		Task<FormattableString> GetFormattedValue(IExpressionEvaluator evaluator, object info, IRuntimeValue currentValue, bool isModified, bool isConclusiveBoolean, bool evaluationHasSideEffects, bool evaluationThrewException, bool evaluationIsEngineError, bool isLeftSideOfAssignment);
		Task<FormattableString> GetFormattedValue(IExpressionEvaluator evaluator, object info, IRuntimeValue currentValue, bool isModified, bool isConclusiveBoolean, bool evaluationHasSideEffects, bool evaluationThrewException, bool evaluationIsEngineError, bool isLeftSideOfAssignment, FormattableString fallbackValue);
		/// <summary>
		/// Returns raw image bytes for a runtime value.
		/// </summary>
		byte[] GetImageData(IRuntimeValue runtimeValue);
	}
}
