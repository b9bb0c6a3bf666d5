namespace DevExpress.CodeRush.Platform.Breakpoints {
	/// <summary>When a breakpoint's condition stops the program (the IDE's values).</summary>
	public enum ConditionType {
		ConditionIsTrue = 1,
		ConditionTrue = ConditionIsTrue,
		IfConditionTrue = ConditionIsTrue,
		WhenChanged = 2,
	}

	/// <summary>How a breakpoint's hit count stops the program (the IDE's values); None breaks at every hit.</summary>
	public enum HitCountType {
		None = 1,
		BreakAlways = None,
		Equal = 2,
		GreaterOrEqual = 3,
		Multiple = 4,
	}

	/// <summary>Where a breakpoint is set (the IDE's values).</summary>
	public enum BreakpointLocationType {
		None = 1,
		Function = 2,
		File = 3,
		Data = 4,
		Address = 5,
	}
}
