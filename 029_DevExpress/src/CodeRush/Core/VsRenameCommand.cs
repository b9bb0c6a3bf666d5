/*
 * Triggers the environment's own rename command for the active language. GetCommandID maps Basic
 * and CSharp to their command IDs and uses 0 for everything else. Execute and IsAvailable both
 * depend on that result.
 */
using System;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.General;

namespace DevExpress.CodeRush.Core
{
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public sealed class VsRenameCommand
	{
		/// <summary>
		/// The Guid form of RenameCommandGUID.
		/// </summary>
		public static readonly Guid RenameGuid = new Guid("{1496A755-94DE-11D0-8C3F-00C04FC2AAE2}");

		public const string RenameCommandGUID = "{1496A755-94DE-11D0-8C3F-00C04FC2AAE2}";
		public const int VBRenameCommandID = 452;
		public const int CSRenameCommandID = 1550;

		private VsRenameCommand() { }

		internal static int GetCommandID()
		{
			int iCmdId = 0;
			string lang = CodeRush.Language.Active;
			switch (lang)
			{
				case "Basic":
					iCmdId = VBRenameCommandID;
					break;
				case "CSharp":
					iCmdId = CSRenameCommandID;
					break;
				// An unsupported language is logged and returns 0, which both callers treat as
				// "cannot rename".
				default:
					LogBase<Log>.SendError("Could not execute Rename command for language '{0}'", lang);
					break;
			}
			return iCmdId;
		}

		public static bool Execute()
		{
			// The smart tag is hidden before the command runs.
			if (CodeRush.Refactoring.IsSmartTagActive)
				CodeRush.Refactoring.HideSmartTag();

			int iCmdId = GetCommandID();
			if (iCmdId == 0)
				return false;

			try
			{
			    // Action hints are suppressed only when Execute returns without throwing, whether
			    // or not it succeeded.
			    bool success = CodeRush.Command.Execute(RenameCommandGUID, iCmdId);
			    CodeRush.Refactoring.SuppressActionHints = true;
			    return success;
			}
			catch (Exception exc)
			{
				LogBase<Log>.SendException(String.Format("Execute RenameCommand failed. GUID: {0}, ID: {1}", RenameCommandGUID, iCmdId), exc);
			}
			return false;
		}

		public static bool IsLanguageSupported(string languageID)
		{
			// Only "Basic" gives true here, independent of the IDs GetCommandID knows.
			if (languageID == "Basic")
				return true;

			return false;
		}

		public static bool IsAvailable
		{
			get
			{
				// This version check runs first, and IsAvailable returns false before any command
				// lookup when it fails.
				if (!CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VS2005))
					return false;

				int iCmdId = GetCommandID();
				if (iCmdId == 0)
					return false;
				EnvDTE.DTE appObj = CodeRush.ApplicationObject;
				// Exceptions from the lookup are not caught here and reach the caller.
				EnvDTE.Command command = appObj.Commands.Item(RenameCommandGUID, iCmdId);
				return command.IsAvailable;
			}
		}
	}
}
