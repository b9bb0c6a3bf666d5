// Stand-in for the IDE (it can't run here): the text of each file that the core opened with no view (through the
// invisible editors, Editor.W134.cs) and changed is printed after the active file's, as the IDE would show it.
using System.Collections.Generic;

namespace IdeHost
{
	public partial class Ide
	{
		/// <summary>Prints the text of each file opened with no view whose text is changed, as "Text of &lt;path&gt;:" and its text.</summary>
		public void WriteChangedUnshownTexts()
		{
			foreach (KeyValuePair<string, string> changed in _RunningDocuments.ChangedUnseenTexts())
			{
				_Out.WriteLine("Text of {0}:", changed.Key);
				_Out.WriteLine(changed.Value);
			}
		}
	}
}
