/*
 * Implements OLE command filters that sit in a chain of command targets. Each Exec or QueryStatus
 * call is wrapped in a CommandInfo and handed to the subclass hook. It is then forwarded to the
 * Next target, or answered with S_OK when Next is null. UndoCommandFilter uses the Exec hook to
 * raise UndoExecuted when the standard Undo command passes through.
 */
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using System;

namespace DevExpress.ZenmeRix.MefComponents.CommandFilters {
	public abstract class BaseCommandFilter : IOleCommandTarget {
		WpfTextViewExtensionManager _Manager;
		/// <summary>
		/// While this is null, the filter ends the chain and reports success itself instead of
		/// forwarding.
		/// </summary>
		internal IOleCommandTarget Next;
  	  	public BaseCommandFilter(WpfTextViewExtensionManager manager) {
			if (manager == null)
				throw new ArgumentNullException("manager");
			this._Manager = manager;
		}
		protected abstract void OnExec(CommandInfo info);
		protected abstract void OnQueryStatus(CommandInfo info);
		#region IOleCommandTarget Members
		int IOleCommandTarget.Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut) {
		   CommandInfo info = new CommandInfo(pguidCmdGroup, nCmdID);
			// The hook runs before forwarding, so it sees the command before any later target
			// handles it; the return code from Next is passed back unchanged.
			OnExec(info);
			if (Next == null)
				return VSConstants.S_OK;
			return Next.Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);
		}
		int IOleCommandTarget.QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText) {
			CommandInfo info = new CommandInfo(pguidCmdGroup, cCmds);
			OnQueryStatus(info);
			if(Next == null)
				return VSConstants.S_OK;
			else
				return Next.QueryStatus(ref pguidCmdGroup, cCmds, prgCmds, pCmdText);
		}
		#endregion
		protected WpfTextViewExtensionManager Manager { get { return _Manager; } }
	}
	public class CommandInfo {
		Guid _CmdGroup;
		uint _CmdID;
		public CommandInfo(Guid cmdGroup, uint cmdId) {
			this._CmdGroup = cmdGroup;
			this._CmdID = cmdId;
		}
		public Guid CmdGroup { get { return _CmdGroup; } }
		public uint CmdID { get { return _CmdID; } }
	}
	public class UndoCommandFilter : BaseCommandFilter {
		public event EventHandler UndoExecuted;
		public UndoCommandFilter(WpfTextViewExtensionManager manager)
			: base(manager) {
		}
		protected override void OnExec(CommandInfo info) {
			// Matches the Undo ID only within the VS97 standard command group; the same numeric ID
			// in any other group is ignored.
			if (info.CmdGroup == VSConstants.GUID_VSStandardCommandSet97 && info.CmdID == (uint)VSConstants.VSStd97CmdID.Undo)
				OnUndoExecuted();
		}
		protected override void OnQueryStatus(CommandInfo info) {
		}
		protected virtual void OnUndoExecuted() {
			if (UndoExecuted != null)
				UndoExecuted(this, EventArgs.Empty);
		}
	}
}
