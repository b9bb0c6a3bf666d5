using System.Threading.Tasks;

namespace DevExpress.CodeRush.Platform.Debugger {
	/// <summary>Evaluates expressions and variables in a frame of the program being debugged.</summary>
	public interface IExpressionEvaluator {
		/// <summary>The language of the frame's code, as the engine names it ("C#", "Visual Basic").</summary>
		string Language { get; }
		Task<IEvaluationResult> EvaluateExpressionAsync(string codeToEvaluate, string sourceCode, EvaluationOptions options);
		Task<IEvaluationResult> EvaluateVariableAsync(string variable, EvaluationOptions options);
	}
}
