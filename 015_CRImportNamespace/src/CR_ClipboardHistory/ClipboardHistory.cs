/*
 * Keeps a most-recent-first history of clipboard texts and their languages in a fixed array of
 * RowCount by ColumnCount slots, and can save it to and load it from CodeRush options storage.
 * AddEntry puts each copy in slot 0 and pushes older ones back. LastIndex must equal the array
 * length minus one, so BuildEntries has to run after the grid size changes. Save and Load do
 * nothing unless PersistHistory is set.
 */
using System;
using DevExpress.CodeRush.Core;

namespace CR_ClipboardHistory
{
	public static class ClipboardHistory
	{
		public static bool PersistHistory = false;
		public static int RowCount = 3;
		public static int ColumnCount = 3;
		/// <summary>
		/// The array is sized once from the starting grid, so later changes to RowCount or
		/// ColumnCount take effect only through BuildEntries.
		/// </summary>
		public static ClipboardHistoryEntry[] Entries = new ClipboardHistoryEntry[RowCount * ColumnCount];
		public static int LastIndex = (RowCount * ColumnCount) - 1;

		/// <summary>
		/// Reallocates Entries for the current grid and keeps the newest entries that still fit;
		/// for example, shrinking from 9 slots to 4 keeps slots 0 to 3.
		/// </summary>
		public static void BuildEntries()
		{
			int size = RowCount * ColumnCount;
			ClipboardHistoryEntry[] temp = new ClipboardHistoryEntry[size];
			int copyLength = Math.Min(size, Entries.Length);
			for (int i = 0; i < copyLength; i++)
				temp[i] = Entries[i];
			Entries = temp;
			LastIndex = size - 1;
		}

		public static void Save()
		{

			if (!PersistHistory)
				return;

			using (DecoupledStorage storage = CodeRush.Options.GetStorage("Editor\\Clipboard", "History"))
			{
				storage.WriteInt32("Summary", "LastIndex", LastIndex);
				storage.WriteInt32("Summary", "Cursor", FrmClipHistory.CursorIndex);
				for (int i = 0; i <= LastIndex; i++)
				{
					string index = i.ToString();
					ClipboardHistoryEntry entry = Entries[i];
					if (entry == null)
						continue;
					storage.WriteString("Entries", "Text" + index, entry.Text, true);
					storage.WriteString("Entries", "Language" + index, entry.Language);
				}
			}

		}

		public static void Load()
		{

			if (!PersistHistory)
				return;

			using (DecoupledStorage storage = CodeRush.Options.GetStorage("Editor\\Clipboard", "History"))
			{
				int lastEntryIndex = storage.ReadInt32("Summary", "LastIndex", -1);
				FrmClipHistory.CursorIndex = storage.ReadInt32("Summary", "Cursor", 0);

				// Clamping stops a history saved with a larger grid from writing past the end of
				// Entries, and a missing LastIndex reads as -1, which loads nothing.
				if (lastEntryIndex > ClipboardHistory.LastIndex)
					lastEntryIndex = ClipboardHistory.LastIndex;
				for (int i = 0; i <= lastEntryIndex; i++)
				{
					string entryIndex = i.ToString();
					string text = storage.ReadString("Entries", "Text" + entryIndex, string.Empty, true);
					string language = storage.ReadString("Entries", "Language" + entryIndex, string.Empty);
					ClipboardHistoryEntry entry = new ClipboardHistoryEntry();
					entry.Text = text;
					entry.Language = language;
					Entries[i] = entry;
				}
			}

		}

		private static void ShiftEntriesBack(int lastIndex)
		{
			for (int i = lastIndex; i > 0; i--)
				Entries[i] = Entries[i - 1];
		}

		private static int IndexOf(string text)
		{
			for (int i = 0; i <= LastIndex; i++)
			{
				if (Entries[i] == null)
					continue;
				if (Entries[i].Text == text)
					return i;
			}
			return -1;
		}

		public static void AddEntry(ClipboardEntry details)
		{
			if (details == null)
				return;
			// A repeated text is moved, not duplicated: with [A, B, C], adding B finds index 1,
			// the shift gives [A, A, C] and slot 0 then gives [B, A, C]. A new text shifts from
			// LastIndex, which drops the oldest entry.
			int index = IndexOf(details.Text);
			if (index == -1)
				index = LastIndex;
			ShiftEntriesBack(index);
			ClipboardHistoryEntry entry = new ClipboardHistoryEntry();
			entry.Text = details.Text;
			entry.Language = details.LanguageID;
			Entries[0] = entry;
		}

		public static bool IndexIsValid(int index)
		{
			return ((index >= 0) && (index <= LastIndex));
		}

		public static ClipboardHistoryEntry GetEntry(int index)
		{
			if (!IndexIsValid(index))
				return null;
			ClipboardHistoryEntry entry = Entries[index];
			if (entry != null)
				return entry;
			return null;
		}

		public static string GetText(int index)
		{
			ClipboardHistoryEntry entry = GetEntry(index);
			if (entry != null)
				return entry.Text;
			return string.Empty;
		}


	}
}
