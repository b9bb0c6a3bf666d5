using DevExpress.CodeRush.StructuralParser;

#pragma warning disable 1591
namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// Success must stay the first member, so the default value of the enum is Success.
	/// </summary>
	public enum GetWordResult {
		Success,
		Failure
	}
}
#pragma warning restore 1591
