using System.Collections.Generic;

namespace DevExpress.CodeRush.Platform.Breakpoints {
	/// <summary>
	/// The IDE's breakpoints: inserted at a line (zero-based, in the active document when no file is named) or a
	/// function, toggled, tagged to be deleted together, and all disabled for a step and enabled again.
	/// </summary>
	public interface IBreakpointServices {
		void InsertTracepoint(string message, int line, int column, string fileName = "", string filter = "", string condition = "",
			ConditionType conditionType = ConditionType.ConditionIsTrue, int hitCount = 0, HitCountType hitCountType = HitCountType.None, string tag = "");
		void InsertBreakpoint(int line, int column, string fileName = "", string filter = "", string condition = "",
			ConditionType conditionType = ConditionType.ConditionIsTrue, int hitCount = 0, HitCountType hitCountType = HitCountType.None, string tag = "");
		void InsertTracepoint(string message, string functionName, string filter = "", string condition = "",
			ConditionType conditionType = ConditionType.ConditionIsTrue, int hitCount = 0, HitCountType hitCountType = HitCountType.None, string tag = "");
		void InsertBreakpoint(string functionName, string filter = "", string condition = "",
			ConditionType conditionType = ConditionType.ConditionIsTrue, int hitCount = 0, HitCountType hitCountType = HitCountType.None, string tag = "");
		void DeleteAllTagged(string tag);
		void Toggle(int lineNumber, int column = 0, string fileName = "", string filter = "", string condition = "",
			ConditionType conditionType = ConditionType.ConditionIsTrue, int hitCount = 0, HitCountType hitCountType = HitCountType.None,
			bool breakWhenHit = true, string message = "", string tag = "");
		IEnumerable<BreakpointLocation> DisableAllBreakpoints();
		void EnableBreakpoints(IEnumerable<BreakpointLocation> breakpointLocations);
	}
}
