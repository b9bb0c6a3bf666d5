/*
 * Puts CodeRush command handling in front of each Visual Studio text view's command chain. One
 * CommandTargetChain is stored per created view and registers itself as a command filter. Exec
 * offers each command to the imported targets that accept its group and otherwise passes it on,
 * while QueryStatus always passes through. TemplateCommandTarget hands typed characters, read from
 * the native VARIANT by CommandHandlerHelper, to the template command handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Runtime.InteropServices;
using DevExpress.CodeRush.Platform.Composition;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.Foundation.Templates;
using DevExpress.CodeRush.Foundation.CommandHandler;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Text.Editor;

namespace DevExpress.CodeRush.VisualStudio.CommandTargets {
	[Export(typeof(IVsTextViewCreatedHandler))]
	[Name(nameof(CommandTargetVsTextViewCreatedHandler))]
	class CommandTargetVsTextViewCreatedHandler : IVsTextViewCreatedHandler {
		[ImportMany] internal List<ICRCommandTarget> Targets { get; set; }
		public void Handle(IVsTextView textViewAdapter, IWpfTextView wpfView) {
			Func<CommandTargetChain> creator = () => new CommandTargetChain(textViewAdapter, Targets);
			// The creator runs only when the view has no chain yet, so a repeated Handle for the
			// same view adds no second filter.
			wpfView.Properties.GetOrCreateSingletonProperty(creator);
		}
	}
	public class CommandTargetChain : IOleCommandTarget {
		IOleCommandTarget nextCommandHandler;
		List<ICRCommandTarget> targets;
		public CommandTargetChain(IVsTextView textViewAdapter, List<ICRCommandTarget> targets) {
			// AddCommandFilter places this object ahead of the view's existing filters and returns
			// the previous one, which receives every command this chain does not handle.
			textViewAdapter.AddCommandFilter(this, out nextCommandHandler);
			this.targets = targets;
		}
		public int QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText) {
			return nextCommandHandler.QueryStatus(ref pguidCmdGroup, cCmds, prgCmds, pCmdText);
		}
		public int Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut) {
			// A ref parameter cannot be used inside a query, so the group is copied first.
			Guid cmdGroup = pguidCmdGroup;
			var processedTargets = from x in targets where x.IsKnownCmdGroup(cmdGroup) select x;
			// Targets are tried in list order. The first one to return true ends the command with
			// S_OK, and a target that throws is logged and skipped.
			foreach (ICRCommandTarget commandTarget in processedTargets.ToList()) {
				try {
					if (commandTarget.Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut))
						return VSConstants.S_OK;
				}
				catch (Exception ex) {
					Log.SendException(ex);
				}
			}
			return nextCommandHandler.Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);
		}
	}
	[Export(typeof(ICommandHandlerHelper))]
	public class CommandHandlerHelper : ICommandHandlerHelper {
		public object GetObjectForNativeVariant(IntPtr pSrcNativeVariant) {
			// A zero pointer means no argument was passed, so null is returned without reading
			// memory.
			if (pSrcNativeVariant == IntPtr.Zero)
				return null;
			else
				return Marshal.GetObjectForNativeVariant(pSrcNativeVariant);
		}
	}
	[Export(typeof(ICRCommandTarget))]
	public class TemplateCommandTarget : ICRCommandTarget {
		[Import] internal ITemplateCommandHandler CommandHandler { get; set; }
		[Import] internal ICommandHandlerHelper CommandTargetHelper { get; set; }
		public bool IsKnownCmdGroup(Guid cmdGroupGuid) {
			return cmdGroupGuid == VSConstants.VSStd2K;
		}
		public bool Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut) {
			if (pguidCmdGroup != VSConstants.VSStd2K)
				return false;	
			if (nCmdID != (uint)Microsoft.VisualStudio.VSConstants.VSStd2KCmdID.TYPECHAR)
				return false;
			char typedChar = '\0';
			object oTypedChar = CommandTargetHelper.GetObjectForNativeVariant(pvaIn);
			if (oTypedChar == null)
				return false;
			// Unboxing requires the boxed value to be exactly a ushort; anything else throws, and
			// CommandTargetChain.Exec logs that before trying the next target.
			typedChar = (char)(ushort)oTypedChar;
			if (CommandHandler.Execute(typedChar))
				return true;
			return false;
		}
	}
}
