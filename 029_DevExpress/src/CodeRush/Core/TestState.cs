/*
 * Four test states; Pending is zero, the default value.
 */
namespace DevExpress.CodeRush.Core {
	public enum TestState {
		Pending,
		Running,
		Failed,
		Succeeded
	}
}
