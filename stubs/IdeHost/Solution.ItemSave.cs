// Stand-in for the IDE's saving of a project item (EnvDTE.ProjectItem.Save; the IDE can't run here): the text of the
// item's running document, opened in a view or without one, is written to the file named, as the IDE saves its buffer
// (so a custom tool run next reads what the core wrote into it), and the buffer is no longer modified.
using System;
using System.IO;
using Microsoft.VisualStudio.TextManager.Interop;

namespace IdeHost
{
	public partial class DteProjectItem
	{
		/// <summary>Saves the item's running document to the file named (the item's own file when none is).</summary>
		public void Save(string FileName)
		{
			_Project.Dte.RunningDocuments.Save(_FullName, string.IsNullOrEmpty(FileName) ? _FullName : FileName);
		}
	}

	public partial class Dte
	{
		/// <summary>The IDE's running documents, whose buffers the automation model saves.</summary>
		public RunningDocumentTable RunningDocuments;
	}

	public partial class RunningDocumentTable
	{
		/// <summary>The running document of the file, or null.</summary>
		Entry Find(string moniker) { return _Entries.Find(e => string.Equals(e.Moniker, moniker, StringComparison.OrdinalIgnoreCase)); }

		/// <summary>Writes the text of the file's running document to the file named; a file not running is on disk as it is.</summary>
		public void Save(string moniker, string fileName)
		{
			Entry entry = Find(moniker);
			if (entry == null)
				return;
			IVsTextLines text = (IVsTextLines)entry.DocData;
			int line, index;
			string buffer;
			text.GetLastLineIndex(out line, out index);
			text.GetLineText(0, 0, line, index, out buffer);
			File.WriteAllText(fileName, buffer);
			uint flags;
			text.GetStateFlags(out flags);
			text.SetStateFlags(flags & ~(uint)BUFFERSTATEFLAGS.BSF_MODIFIED);
		}

		/// <summary>Whether the file's running document has changes not yet saved (a file not running has none).</summary>
		public bool IsModified(string moniker)
		{
			Entry entry = Find(moniker);
			uint flags = 0;
			if (entry != null)
				((IVsTextLines)entry.DocData).GetStateFlags(out flags);
			return (flags & (uint)BUFFERSTATEFLAGS.BSF_MODIFIED) != 0;
		}
	}
}
