/*
 * A quick fix, with a name to show and Invoke to run it.
 */
namespace DevExpress.CodeRush.SmartTags {
	public interface IVBQuickFixInfo {
		string DisplayName { get; }
		void Invoke();
	}
}
