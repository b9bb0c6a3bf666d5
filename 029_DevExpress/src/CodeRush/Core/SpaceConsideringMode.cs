/*
 * Whether spaces count; NotConsiderSpaces is zero, the default.
 */
namespace DevExpress.CodeRush.Core {
	public enum SpaceConsideringMode {
		NotConsiderSpaces,
		ConsiderSpaces
	}
}// namespace DevExpress.CodeRush.Core
