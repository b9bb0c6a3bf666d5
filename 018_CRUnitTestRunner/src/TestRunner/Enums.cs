namespace CR_UnitTestRunner
{
	/// <summary>Whether a run collects coverage, and where its communication with the profiler stands.</summary>
	public enum CoverageState
	{
		NotCoverage,
		CommunicationStarted,
		CommunicationEnded
	}
	/// <summary>How the test runner window groups its tests.</summary>
	public enum TreeGroupingType
	{
		Project,
		Namespace,
		Category,
		Flat
	}
	/// <summary>The IDE's status-bar animations (as its automation model numbers them).</summary>
	public enum AnimationConstants : short
	{
		Standard = 0,
		Print = 1,
		Save = 2,
		Deploy = 3,
		Synch = 4,
		Build = 5,
		Find = 6
	}
	/// <summary>The groups of the test runner window's colours on its options page.</summary>
	public enum ColorGroup
	{
		Results,
		Code,
		Window
	}
	/// <summary>The colours of the test runner window and its details report.</summary>
	public enum ColorElement
	{
		Passed,
		Error,
		Ignore,
		Comparison,
		Type,
		Member,
		Namespace,
		Dot,
		Comma,
		Parens,
		In,
		ParameterName,
		Background,
		Text,
		Link,
		Separator
	}
}
