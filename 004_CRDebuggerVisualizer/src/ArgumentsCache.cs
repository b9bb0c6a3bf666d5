/*
 * Supplies parameter entries to the variables cache: AcceptsInfo keeps only parameters named
 * inside the context's arguments range, and FillFromActiveScope adds the parameters of the active
 * anonymous method, or else the active member.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.StructuralParser;
using Microsoft.VisualStudio.Debugger.Interop;

namespace CR_DebuggerVisualizer {
	class ArgumentsCache: VariablesCacheBase {
		protected override bool AcceptsInfo(DebugLocalInfo info, IDebuggerContext context) {
			if (info.IsParam)
				return context.ArgumentsRange.Contains(info.NameRange);
			return false;
		}
		protected override void FillFromActiveScope(HashSet<DebugLocalInfo> result, IDebuggerContext context) {
			IHasParameters scope = context.ActiveAnonymousMethod as IHasParameters ?? context.ActiveMember as IHasParameters;
			if (scope == null) return;

			foreach (Param item in scope.Parameters) {
				// Matching on Range skips parameters already present in result.
				if (item == null || result.Any(x => x.Range == item.Range)) continue;
				var newInfo = DebugLocalInfo.FromVariable(item, context);
				if (newInfo != null) result.Add(newInfo);
			}
		}
	}
}
