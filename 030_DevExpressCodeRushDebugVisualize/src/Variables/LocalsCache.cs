using DevExpress.CodeAnalysis.Debugger;
using DevExpress.CodeRush.DebugVisualizer.Core;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DevExpress.CodeRush.DebugVisualizer.Variables {
	/// <summary>
	/// The locals of each scope, read once from the member that holds the active statement; the active ones are those
	/// whose name lies in the current statement.
	/// </summary>
	internal class LocalsCache :
		VariablesCacheBase<Local, VariableInfo>, ILocalsCache {

		protected override Task FillFromActiveScope(HashSet<Local> result, IDebuggerContext context) {
			foreach(VariableInfo info in context.CurrentStatementAnalyzer.GetLocals(context.ActiveNode, context.GetSymbolCache())) {
				// A local already read for the scope keeps its entry (and its value).
				if(result.Any(local => local.NameSpan == info.NameSpan))
					continue;
				Local local = Local.Create(context.TextDocument.TextBuffer, info);
				if(local != null)
					result.Add(local);
			}
			return Task.CompletedTask;
		}

		protected override bool AcceptsVariable(Local info, IDebuggerContext context) {
			return context.CurrentStatementSpan.Contains(info.NameSpan);
		}
	}
}
