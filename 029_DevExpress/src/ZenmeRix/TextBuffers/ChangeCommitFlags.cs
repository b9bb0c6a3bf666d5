/*
 * Bit flags for committed text changes; values combine by bitwise OR, so Save with MultilineChange
 * gives 0x3.
 */
namespace DevExpress.ZenmeRix.TextBuffers {
	[System.Flags]
	public enum ChangeCommitFlags {
		Save = 0x00000001,
		MultilineChange = 0x00000002,
		CaretOnNewLine = 0x00000010,
		MassReplace = 0x00000008,
		EnterCommand = 0x00000010,
		FindStarting = 0x00000020,
		LostFocus = 0x00000040,
		DestructiveAction = 0x00000080,
		ProgrammaticChange = 0x00001000,
	}
}
