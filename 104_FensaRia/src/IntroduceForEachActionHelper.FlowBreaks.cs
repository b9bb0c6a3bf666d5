using DevExpress.CodeRush.StructuralParser;

namespace FensaRia {
	partial class IntroduceForEachActionHelper {
		/// <summary>
		/// True when the loop's body leaves the iteration other than by running to its end: a
		/// return, goto, yield or Exit, or a break or continue of this loop (not of a loop or switch
		/// inside it). Code in a lambda or anonymous method of the body doesn't count.
		/// </summary>
		bool AreFlowBreakStatementsExist(IForEachStatement forEach) {
			foreach(IElement child in SourceModelUtils.GetElementEnumerator(forEach, null)) {
				bool breaks = child is IBreakStatement;
				bool continues = child is IContinueStatement;
				if(!(child is IFlowBreakStatement) && !(child is IYieldReturnStatement) && !(child is IYieldBreakStatement))
					continue;
				if(IsInFunctionWithin(child, forEach))
					continue;
				if(!breaks && !continues)
					return true;
				if(GetTarget(child, forEach, breaks) == forEach)
					return true;
			}
			return false;
		}
		static bool IsInFunctionWithin(IElement element, IElement loop) {
			for(IElement parent = element.Parent; parent != null && parent != loop; parent = parent.Parent)
				if(parent is IAnonymousMethodExpression)
					return true;
			return false;
		}
		/// <summary>The statement a break (loop or switch) or continue (loop) ends.</summary>
		static IElement GetTarget(IElement statement, IElement loop, bool isBreak) {
			for(IElement parent = statement.Parent; parent != null && parent != loop; parent = parent.Parent)
				if(parent is IForStatement || parent is IForEachStatement || parent is IWhileStatement || parent is IDoStatement || isBreak && parent is ISwitchStatement)
					return parent;
			return loop;
		}
	}
}
