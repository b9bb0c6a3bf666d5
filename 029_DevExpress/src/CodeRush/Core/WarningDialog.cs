using System;
using System.Windows.Forms;

namespace DevExpress.CodeRush.Core
{
	/// <summary>
	/// Tells the user that a settings file could not be read and was moved aside, so the installed
	/// settings are used in its place.
	/// </summary>
	static class WarningDialog
	{
		public static void ShowDialog(string fileName, string backupFileName)
		{
			string text = String.Format("The settings file '{0}' is corrupted and was backed up to '{1}'. The installed settings are loaded instead.", fileName, backupFileName);
			MessageBox.Show(text, "Settings", MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}
	}
}
