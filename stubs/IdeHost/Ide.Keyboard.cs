// Stand-in for the IDE (it can't run here): the user's keys in the active view. Each key goes where the IDE sends
// it: its message to the thread's keyboard hooks (the core's hook monitor), then, unless a hook took it, the
// character it types, or the editor's command it stands for, to the view's command filter chain.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;

namespace IdeHost
{
	public partial class Ide
	{
		readonly Keyboard _Keyboard = new Keyboard();
		TextViewStandIn _ActiveView;

		/// <summary>The keyboard, in place before the core installs its hooks.</summary>
		void AddKeyboard()
		{
			_Keyboard.Install();
		}

		/// <summary>
		/// Presses keys in the active view: shortcuts ("Ctrl+Shift+I", "F12", a chord "Ctrl+K, Ctrl+C"), each
		/// modifier held while its key goes down and up; any other text is typed, a key for each character.
		/// </summary>
		public void PressKeys(string keys)
		{
			WaitForParse();
			List<int[]> shortcuts = ParseShortcuts(keys);
			if (shortcuts == null)
			{
				foreach (char ch in keys)
				{
					int key = Keyboard.KeyOfCharacter(ch);
					if (key < 0)
						throw new ArgumentException(string.Format("No key types '{0}'.", ch));
					Press((key & 0x100) != 0 ? new[] { Keyboard.VK_SHIFT, key & 0xFF } : new[] { key });
				}
			}
			else
				foreach (int[] shortcut in shortcuts)
					Press(shortcut);
			_Out.WriteLine("Pressed {0}.", keys);
		}

		/// <summary>The keys of each shortcut, modifiers first; null when the text is no shortcut (it is typed).</summary>
		static List<int[]> ParseShortcuts(string keys)
		{
			List<int[]> shortcuts = new List<int[]>();
			foreach (string shortcut in keys.Split(new[] { ", " }, StringSplitOptions.None))
			{
				string[] names = shortcut.Length > 1 ? shortcut.Split('+') : new[] { shortcut };
				List<int> codes = new List<int>();
				foreach (string name in names)
				{
					int key = name.Length == 1 && names.Length == 1 ? -1 : Keyboard.KeyOfName(name);
					if (key < 0)
						return null;
					codes.Add(key);
				}
				shortcuts.Add(codes.ToArray());
			}
			return shortcuts;
		}

		/// <summary>
		/// The keys go down in order and up in reverse; each key down that no hook took reaches the view. A modal
		/// dialog a key opens is reported and closed, as for a command.
		/// </summary>
		void Press(int[] keys)
		{
			foreach (int key in keys)
			{
				CloseDialogsWhile(() =>
				{
					if (!_Keyboard.Send(key, true))
						ToView(key);
					return 0;
				});
				_Thread.RunPosted();
			}
			for (int i = keys.Length - 1; i >= 0; i--)
			{
				_Keyboard.Send(keys[i], false);
				_Thread.RunPosted();
			}
		}

		/// <summary>As the editor takes a key: Enter, Tab, Backspace, Delete and End as its commands, else the character the key types.</summary>
		void ToView(int key)
		{
			if (_ActiveView == null || _ActiveView.InsertionUIKey(key))
				return;
			IOleCommandTarget chain = _ActiveView.CommandChain;
			Guid group = VSConstants.VSStd2K;
			switch (key)
			{
				case 0x0D: chain.Exec(ref group, (uint)VSConstants.VSStd2KCmdID.RETURN, 0, IntPtr.Zero, IntPtr.Zero); return;
				case 0x09: chain.Exec(ref group, (uint)VSConstants.VSStd2KCmdID.TAB, 0, IntPtr.Zero, IntPtr.Zero); return;
				case 0x08: chain.Exec(ref group, (uint)VSConstants.VSStd2KCmdID.BACKSPACE, 0, IntPtr.Zero, IntPtr.Zero); return;
				case 0x2E: chain.Exec(ref group, (uint)VSConstants.VSStd2KCmdID.DELETE, 0, IntPtr.Zero, IntPtr.Zero); return;
				case 0x23: chain.Exec(ref group, (uint)VSConstants.VSStd2KCmdID.END, 0, IntPtr.Zero, IntPtr.Zero); return;
			}
			// The IDE's bindings of Ctrl+C, Ctrl+X and Ctrl+V run the editor's Copy, Cut and Paste by their names.
			int clipboardKey = "CXV".IndexOf((char)key);
			if (clipboardKey >= 0 && System.Windows.Forms.Control.ModifierKeys == System.Windows.Forms.Keys.Control)
			{
				RunCommand(new[] { "Edit.Copy", "Edit.Cut", "Edit.Paste" }[clipboardKey]);
				return;
			}
			char ch = Keyboard.Character(key, _Keyboard.ShiftDown);
			if (ch < ' ' || _Keyboard.ControlOrAltDown)
				return;
			IntPtr variant = Marshal.AllocCoTaskMem(24);
			try
			{
				Marshal.GetNativeVariantForObject((ushort)ch, variant);
				chain.Exec(ref group, (uint)VSConstants.VSStd2KCmdID.TYPECHAR, 0, variant, IntPtr.Zero);
			}
			finally
			{
				Marshal.FreeCoTaskMem(variant);
			}
		}
	}
}
