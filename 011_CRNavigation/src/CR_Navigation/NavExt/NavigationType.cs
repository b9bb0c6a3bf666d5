namespace CR_Navigation.NavExt {
	/// <summary>Which of a helper's targets a jump goes to, relative to its start element.</summary>
	public enum NavigationType {
		NavigateFirst,
		NavigateLast,
		NavigateNext,
		NavigatePrev
	}
}
