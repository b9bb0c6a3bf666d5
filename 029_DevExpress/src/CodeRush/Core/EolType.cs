/*
 * Unknown is -1, so CRLF is zero and is the value of an unset field.
 */
namespace DevExpress.CodeRush.Core {
	#region EolType Enumeration
	public enum EolType {
		Unknown = -1,
		CRLF,
		CR,
		LF,
		UniLineSep,
		UniParaSep,
		EOF,
		None
	}
	#endregion
}
