namespace DevExpress.CodeRush.Core
{
	/// <summary>
	/// What an append rule decides on while an identifier is split into parts: the part built so far
	/// and the next character.
	/// </summary>
	public class AppendContext
	{
		public AppendContext(string currentPart, char charToAppend)
		{
			CurrentPart = currentPart;
			CharToAppend = charToAppend;
		}

		public string CurrentPart { get; private set; }
		public char CharToAppend { get; private set; }
	}
}
