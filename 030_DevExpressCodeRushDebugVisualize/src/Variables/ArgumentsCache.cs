using DevExpress.CodeAnalysis.Debugger;
using DevExpress.CodeRush.DebugVisualizer.Core;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DevExpress.CodeRush.DebugVisualizer.Variables {
	/// <summary>
	/// The arguments of the member that holds the active statement, per scope; the active ones are those in the
	/// arguments' span (the member's parameter list, when the debugger stands at the member's start).
	/// </summary>
	internal class ArgumentsCache :
		VariablesCacheBase<Argument, ArgumentInfo>, IArgumentsCache {

		protected override Task FillFromActiveScope(HashSet<Argument> result, IDebuggerContext context) {
			foreach(ArgumentInfo info in context.CurrentStatementAnalyzer.GetArguments(context.ActiveNode, context.GetSymbolCache())) {
				if(result.Any(argument => argument.NameSpan == info.NameSpan))
					continue;
				Argument argument = Argument.Create(context.TextDocument.TextBuffer, info);
				if(argument != null)
					result.Add(argument);
			}
			return Task.CompletedTask;
		}

		protected override bool AcceptsVariable(Argument info, IDebuggerContext context) {
			return context.ArgumentsSpan.Contains(info.NameSpan);
		}
	}
}
