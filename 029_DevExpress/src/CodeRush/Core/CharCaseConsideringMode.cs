/*
 * Lists two case modes; NotConsiderCharCase is zero, so an unset field reads as that mode.
 */
namespace DevExpress.CodeRush.Core {
	#region CharCaseConsideringMode Enumeration
	public enum CharCaseConsideringMode { NotConsiderCharCase, ConsiderCharCase }
	#endregion
}
