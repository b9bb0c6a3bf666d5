/*
 * Why a call stack search runs: to navigate or to analyze.
 */
namespace DevExpress.CodeRush.Core.CallStack {
	public enum SearchReason {
		Navigation,
		Analysis
	}
}
