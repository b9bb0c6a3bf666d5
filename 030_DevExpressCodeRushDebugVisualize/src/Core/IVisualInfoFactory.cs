/*
 * Factory contract for visual infos. It fetches additional data and formats an evaluated value,
 * and those results feed the Create methods for variables and for expression tree nodes. Both of
 * those Create methods also take the owner the info belongs to, and a third builds the info for
 * the expression visualizer from a document and locations.
 */
using DevExpress.CodeAnalysis.Debugger;
using DevExpress.CodeRush.DebugVisualizer.ExpressionTrees;
using DevExpress.CodeRush.DebugVisualizer.Options;
using DevExpress.CodeRush.DebugVisualizer.UI;
using DevExpress.CodeRush.DebugVisualizer.Variables;
using DevExpress.CodeRush.Foundation.Debugger;
using DevExpress.CodeRush.Platform.Debugger;
using DevExpress.CodeRush.TextEditor;
using System.Threading.Tasks;

namespace DevExpress.CodeRush.DebugVisualizer.Core
{
	public interface IVisualInfoFactory
	{
		Task<object> GetAdditionalData(IEvaluationInfo evaluationInfo);
		Task<FormattableString> FormatEvaluatedValue(IExpressionEvaluator evaluator, object info, IEvaluationInfo evaluationInfo, bool isConclusiveBoolean);
		ElementVisualInfo CreateVariableVisualInfo(FormattableString formattableString, object additionalData, IVisualInfoOwner owner, VariableInfo variable, VariableLocation location, bool lockLeft, bool lockRight);
		/// <summary>
		/// Takes the node's level, whether it is a nested top node, its own and its parent's state,
		/// the node spans, and side-effect call locations each paired with a model.
		/// </summary>
		ElementVisualInfo CreateExpressionVisualInfo(IOptionsProvider optionsProvider, FormattableString formattableString, object additionalData, ITextBuffer buffer, IVisualInfoOwner owner, ExpressionInfo expression, int level, bool isNestedTopNode, ExpressionTreeNodeState state, ExpressionTreeNodeState parentState, ExpressionTreeNodeLocation spans, IElementLocationWithModel<SideEffectCallModel>[] epseCalls);
		ElementVisualInfo CreateExpressionVisualizerVisualInfo(ITextDocument document, IElementLocation treeLocation,ExpressionTreeNodeLocation topNodeLocation);
	}
}
