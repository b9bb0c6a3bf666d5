/*
 * Holds the default persistence flag, grid size and cursor colour.
 */
using System.Drawing;

namespace CR_ClipboardHistory
{
	public static class Defaults
	{
		public const bool PersistHistory = false;
		public const int RowCount = 3;
		public const int ColumnCount = 3;
		public static readonly Color CursorColor = Color.Red;
	}
}
