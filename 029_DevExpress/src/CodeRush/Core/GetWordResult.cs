using DevExpress.CodeRush.StructuralParser;

#pragma warning disable 1591
namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// Success must stay the first member, so the default value of the enum is Success.
	/// </summary>
	public enum GetWordResult {
		Success,
		Failure,
		// The name the code fix hint's manager (019) gives it.
		Failed = Failure
	}
}
#pragma warning restore 1591
