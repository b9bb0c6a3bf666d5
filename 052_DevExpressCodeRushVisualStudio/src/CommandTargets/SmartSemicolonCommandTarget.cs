/*
 * Lets the smart-semicolon service take over when a semicolon is typed. Only VSStd2K TYPECHAR
 * commands whose character is ';' reach Service.Execute, and a false result or any exception
 * returns false, so the command continues down the chain.
 */
using System;
using System.ComponentModel.Composition;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.Foundation.SmartSemicolon;
using DevExpress.CodeRush.Foundation.CommandHandler;
using Microsoft.VisualStudio;

namespace DevExpress.CodeRush.VisualStudio.CommandTargets {
	[Export(typeof(ICRCommandTarget))]
	public class SmartSemicolonCommandTarget : ICRCommandTarget {
		[Import] internal ISmartSemicolonService Service { get; set; }
		[Import]internal  ICommandHandlerHelper Helper { get; set; }
		public bool IsKnownCmdGroup(Guid cmdGroupGuid) {
			return cmdGroupGuid == VSConstants.VSStd2K;
		}
		public bool Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut) {
			try {
				if (pguidCmdGroup != VSConstants.VSStd2K)
					return false;
				if (nCmdID != (uint)Microsoft.VisualStudio.VSConstants.VSStd2KCmdID.TYPECHAR)
					return false;
				object oTypedChar = Helper.GetObjectForNativeVariant( pvaIn);
				if (oTypedChar == null)
					return false;
				ushort typedChar = (ushort)oTypedChar;
				if (typedChar != ';')
					return false;
				if (Service.Execute())
					return true;
				return false;
			}
			catch (Exception ex) {
				Log.SendException(ex);
				// Returning false hands the command to the next target or to the view's next
				// handler.
				return false;
			}
		}
	}
}
