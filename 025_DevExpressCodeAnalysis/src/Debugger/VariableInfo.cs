using System;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.CodeRush.Platform.Debugger;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeAnalysis.Debugger {
	/// <summary>
	/// A local variable of the scope the debugger stopped in, whose value the debug visualizer shows at its name: its
	/// symbol, its name's and its declaration's spans, and its evaluation in the frame (by its name).
	/// </summary>
	public partial class VariableInfo : IEvaluationInfo {
		readonly EvaluationInfo evaluation = new EvaluationInfo();

		public VariableInfo(ISymbol symbol, bool isNested, Func<SyntaxNode, bool> isFromQueryClause = null) {
			Symbol = symbol ?? throw new ArgumentNullException(nameof(symbol));
			IsNested = isNested;
			Location name = symbol.Locations.First(location => location.IsInSource);
			SyntaxNode declaration = symbol.DeclaringSyntaxReferences.First().GetSyntax();
			NameSpan = name.SourceSpan;
			NameLineSpan = name.GetLineSpan().Span;
			Span = declaration.Span;
			LineSpan = declaration.SyntaxTree.GetLineSpan(declaration.Span).Span;
			IsFromQueryClauseIdentifier = IsQueryIdentifier && isFromQueryClause?.Invoke(declaration) == true;
		}

		public ISymbol Symbol { get; }
		public string Name => Symbol.Name;
		/// <summary>Declared in a function inside the member (a lambda, a local function).</summary>
		public bool IsNested { get; }
		/// <summary>The variable of a foreach loop.</summary>
		public bool IsForeachIterator => (Symbol as ILocalSymbol)?.IsForEach == true;
		/// <summary>A query's range variable.</summary>
		public bool IsQueryIdentifier => Symbol is IRangeVariableSymbol;
		/// <summary>A range variable that a query's from clause introduces.</summary>
		public bool IsFromQueryClauseIdentifier { get; }
		public TextSpan NameSpan { get; }
		public LinePositionSpan NameLineSpan { get; }
		public TextSpan Span { get; }
		public LinePositionSpan LineSpan { get; }
		/// <summary>Declared in code that isn't the document's own (the member's source lies in another tree).</summary>
		public bool AdheresToReadOnlyCode => Symbol.ContainingSymbol?.Locations.All(location => !location.IsInSource) == true;
		public EvaluationInfo Evaluation => evaluation;

		public bool HasValue => evaluation.HasValue;
		public string Value => evaluation.Value;
		public bool IsError => evaluation.IsError;
		public bool HasSideEffects => evaluation.HasSideEffects;
		public bool ThrewException => evaluation.ThrewException;
		public bool IsEvaluationEngineError => evaluation.IsEvaluationEngineError;
		public IRuntimeValue GetRuntimeValue() => evaluation.GetRuntimeValue();

		/// <summary>The variable's value in the evaluator's frame, read by its name (a variable has no side effects).</summary>
		public async Task EvaluateAsync(IExpressionEvaluator evaluator, ICodeGenerator codeGenerator, ISymbolCache cache, EvaluationOptions options) {
			if(evaluator == null)
				throw new ArgumentNullException(nameof(evaluator));
			evaluation.SetResult(await evaluator.EvaluateVariableAsync(Name, options & ~EvaluationOptions.HandleSideEffects).ConfigureAwait(false));
		}
	}

	/// <summary>An argument of the member the debugger stopped in (a parameter), passed by value, by reference or out.</summary>
	public class ArgumentInfo : VariableInfo {
		public ArgumentInfo(IParameterSymbol parameter, bool isNested) : base(parameter, isNested) { }

		public bool IsOutArgument => ((IParameterSymbol)Symbol).RefKind == RefKind.Out;
		public bool IsRefArgument => ((IParameterSymbol)Symbol).RefKind == RefKind.Ref;
	}
}
