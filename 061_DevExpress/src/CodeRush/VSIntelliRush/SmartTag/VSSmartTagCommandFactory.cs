/*
 * Turns keystrokes and Visual Studio editor commands into smart-tag keyboard commands, which are
 * raised through the ExecuteKeyboardCommand event. Two paths feed it. ehKeyPressed listens to the
 * IVSEvents key-pressed event between Start and Stop; it maps each raw key, eats the key when a
 * subscriber marks the command handled, and otherwise passes the key to RedirectKeyPressedHandler.
 * Execute maps OLE command IDs in the same way and returns whether the command was handled.
 * Neither path does anything while ExecuteKeyboardCommand has no subscribers.
 */
using System;
using System.ComponentModel.Composition;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using DevExpress.CodeRush.Win32;
using System.Windows;
using DevExpress.CodeRush.VisualStudio;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.Foundation.Clipboard;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Foundation.Intellisense;
using DevExpress.CodeRush.Foundation.Intellisense.SmartTag;

namespace DevExpress.CodeRush.VSIntelliRush.SmartTag {
	/// <summary>
	/// Each check requires an unshifted key and compares it with fixed key codes. Page up and page
	/// down each accept two codes.
	/// </summary>
	static class KeyPressedEventArgsExtensions {
		public static bool IsDown(this KeyPressedEventArgs ea) {
			return ea.KeyCodeIsUnshiftedAndEquals(40);
		}
		public static bool IsUp(this KeyPressedEventArgs ea) {
			return ea.KeyCodeIsUnshiftedAndEquals(38);
		}
		public static bool IsPageUp(this KeyPressedEventArgs ea) {
			return ea.KeyCodeIsUnshiftedAndEquals(33) || ea.KeyCodeIsUnshiftedAndEquals(105);
		}
		public static bool IsPageDown(this KeyPressedEventArgs ea) {
			return ea.KeyCodeIsUnshiftedAndEquals(34) || ea.KeyCodeIsUnshiftedAndEquals(99);
		}
		public static bool IsRight(this KeyPressedEventArgs ea) {
			return ea.KeyCodeIsUnshiftedAndEquals(39);
		}
		public static bool IsLeft(this KeyPressedEventArgs ea) {
			return ea.KeyCodeIsUnshiftedAndEquals(37);
		}
		public static bool IsCtrlV(this KeyPressedEventArgs ea) {
			// Ctrl+V counts only when Alt and Shift are both up.
			return ea.CtrlKeyDown && !ea.AltKeyDown && !ea.ShiftKeyDown && ea.KeyCode == 'V';
		}
	}
}

namespace DevExpress.CodeRush.VSIntelliRush.SmartTag {
	[Export(typeof(ISmartTagCommandFactory)), Export(typeof(IStartable)), Export(typeof(IOleCommandListener))]
	class VSSmartTagCommandFactory : ISmartTagCommandFactory, ICommandFactory, IStartable, IOleCommandListener, IHasOrder {
		public event EventHandler<KeyboardCommandEventArgs> ExecuteKeyboardCommand;
		public event EventHandler<KeyPressedEventArgs> RedirectKeyPressedHandler = null;

		[Import]
		internal IClipboardService ClipboardService { get; set; }
		[Import]
		internal IVSEvents VSEvents { get; set; }

		void ehKeyPressed(object sender, KeyPressedEventArgs ea) {
			try {
				// Without subscribers the key is neither eaten nor redirected.
				if (ExecuteKeyboardCommand == null)
					return;
				// Escape is left to other handlers: it returns before the finally block, so it is
				// neither eaten nor redirected.
				if (ea.IsEscape)
					return;
				bool handled = false;
				try {
					if (ea.IsBackspace)
						handled = CommandExecuted(KeyboardCommand.DeleteBackChar);
					else if (ea.IsEnter)
						handled = CommandExecuted(KeyboardCommand.InsertSelection);
					else if (ea.IsDown())
						handled = CommandExecuted(KeyboardCommand.SelectNextSmartTagItem);
					else if (ea.IsPageDown())
						handled = CommandExecuted(KeyboardCommand.SelectNextPageSmartTagItem);
					else if (ea.IsUp())
						handled = CommandExecuted(KeyboardCommand.SelectPreviousSmartTagItem);
					else if (ea.IsPageUp())
						handled = CommandExecuted(KeyboardCommand.SelectPreviousPageSmartTagItem);
					else if (ea.IsRight())
						handled = CommandExecuted(KeyboardCommand.ExpandSmartTag);
					else if (ea.IsLeft())
						handled = CommandExecuted(KeyboardCommand.CollapseSmartTag);
					else if (ea.IsCtrlV())
						handled = ClipboardService != null && CommandExecuted(KeyboardCommand.SmartTagPaste, ClipboardService.GetText());
					else {
						// Any other key is converted to text from its virtual key and scan code.
						// It is sent only if the text is a single printable character.
						string typedString = KeyboardUtils.CodeToString(ea.VirtualKey, (uint)ea.ScanCode);
						if (IsValidTypedString(typedString))
							handled = CommandExecuted(KeyboardCommand.SmartTagType, typedString);
					}
				}
				finally {
					// The finally block makes sure every mapped key is either eaten or offered for
					// redirection, even when converting the key throws.
					if (handled)
						ea.EatKey();
					else
						TryRedirectKeyPressedHandler(ea);
				}
			}
			catch (Exception ex) {
				Log.SendException(ex);
			}
		}
		internal bool TryRedirectKeyPressedHandler(KeyPressedEventArgs ea) {
			if (RedirectKeyPressedHandler == null)
				return false;
			RedirectKeyPressedHandler(null, ea);
			return ea.AlreadyHandled();
		}
		/// <summary>
		/// Accepts exactly one non-control character. For example, "a" passes, while "ab", "\t" and
		/// null all fail.
		/// </summary>
		internal bool IsValidTypedString(string typedString) {
			if (String.IsNullOrEmpty(typedString))
				return false;
			int typedStringLength = typedString.Length;
			if (typedStringLength > 1 || typedStringLength == 0 || Char.IsControl(typedString[0]))
				return false;
			return true;
		}
		/// <summary>
		/// Returns the Handled flag that subscribers set on the event arguments. If any subscriber
		/// throws, the result is false.
		/// </summary>
		private bool CommandExecuted(KeyboardCommand command, string typedString = null) {
			KeyboardCommandEventArgs ea = new KeyboardCommandEventArgs(command, typedString);
			try {
				if (ExecuteKeyboardCommand != null)
					ExecuteKeyboardCommand(this, ea);
				return ea.Handled;
			}
			catch {
				return false;
			}
		}
		public bool Execute(Guid cmdGroup, uint cmdID, uint cmdexecopt, ref object varIn, ref object varOut) {
			if (ExecuteKeyboardCommand == null)
				return false;
			char keyPressed;
			// Claims only VSStd2K commands and command 26 of the VSStd97 group, which is treated
			// as paste. For command 26 the result is true when there is no clipboard service;
			// otherwise it is the result of the paste command.
			if (cmdGroup == VSConstants.VSStd2K) {
				switch (cmdID) {
					case (uint)VSConstants.VSStd2KCmdID.RETURN:
						return CommandExecuted(KeyboardCommand.InsertSelection);
					case (uint)VSConstants.VSStd2KCmdID.LEFT:
						return CommandExecuted(KeyboardCommand.CollapseSmartTag);
					case (uint)VSConstants.VSStd2KCmdID.RIGHT:
						return CommandExecuted(KeyboardCommand.ExpandSmartTag);
					case (uint)VSConstants.VSStd2KCmdID.UP:
						return CommandExecuted(KeyboardCommand.SelectPreviousSmartTagItem);
					case (uint)VSConstants.VSStd2KCmdID.DOWN:
						return CommandExecuted(KeyboardCommand.SelectNextSmartTagItem);
					case (uint)VSConstants.VSStd2KCmdID.PAGEUP:
						return CommandExecuted(KeyboardCommand.SelectPreviousPageSmartTagItem);
					case (uint)VSConstants.VSStd2KCmdID.PAGEDN:
						return CommandExecuted(KeyboardCommand.SelectNextPageSmartTagItem);
					case (uint)VSConstants.VSStd2KCmdID.BOL:
						return CommandExecuted(KeyboardCommand.ScrollToFirst);
					case (uint)VSConstants.VSStd2KCmdID.EOL:
						return CommandExecuted(KeyboardCommand.ScrollToLast);
					case (uint)VSConstants.VSStd2KCmdID.TAB:
						return CommandExecuted(KeyboardCommand.InsertSelection);
					case (uint)VSConstants.VSStd2KCmdID.CANCEL:
						return CommandExecuted(KeyboardCommand.Cancel);
					case (uint)VSConstants.VSStd2KCmdID.TYPECHAR:
						// varIn carries the typed character as a ushort. A zero character is sent
						// as null text.
						keyPressed = (char)(ushort)varIn;
						return CommandExecuted(KeyboardCommand.SmartTagType, keyPressed == 0 ? null : keyPressed.ToString());
				}
			}
			else if (cmdGroup == VSStd97CmndGuid &&
				cmdID == 26 &&
				(ClipboardService == null || CommandExecuted(KeyboardCommand.SmartTagPaste, ClipboardService.GetText())))
				return true;
			return false;
		}

		/// <summary>
		/// Claims every command group, whatever the GUID, as long as the event has subscribers.
		/// </summary>
		public bool IsKnownCmdGroup(Guid cmdGroupGuid) {
			return ExecuteKeyboardCommand != null;
		}

		/// <summary>
		/// Reports no command status and never claims the query.
		/// </summary>
		public bool QueryStatus(Guid cmdGroup, uint cmdsCount, OLECMD[] prgCmds, IntPtr pCmdText, out int result) {
			result = 0;
			return false;
		}
		/// <summary>
		/// Start and Stop add and remove the same handler, so each Stop must follow a Start to
		/// detach it.
		/// </summary>
		public void Start() {
			VSEvents.KeyPressed += ehKeyPressed;
		}
		public void Stop() {
			VSEvents.KeyPressed -= ehKeyPressed;
		}
		public int Order { get { return 230; } }
		private Guid VSStd97CmndGuid = new Guid("{5EFC7975-14BC-11CF-9B2B-00AA00573819}");
	}
}
