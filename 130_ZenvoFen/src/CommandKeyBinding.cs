using System;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;

namespace ZenvoFen
{
	/// <summary>
	/// One shortcut of the shortcuts options (IDE\Shortcuts): a command with its parameters, bound
	/// to one or two key combinations or to a mouse action, in the contexts it selects and
	/// excludes. It is read from one "Command&lt;n&gt;" section of its folder's settings page.
	/// </summary>
	public class CommandKeyBinding : ICommandKeyBinding
	{
		const string STR_Context = "Context";
		string _Command = string.Empty;
		string _Parameters = string.Empty;
		string _Comments = string.Empty;
		bool _Enabled = true;
		bool _SendKeyToIDEAfterHandling;
		BindingType _Binding = BindingType.Keyboard;
		Shortcut _Key1 = new Shortcut();
		Shortcut _Key2 = new Shortcut();
		MouseShortcut _Mouse = new MouseShortcut();
		ContextPickerData _Context = new ContextPickerData();
		ContextNode _ContextRoot;
		CommandKeyFolder _ParentFolder;

		public CommandKeyBinding(CommandKeyFolder parentFolder)
		{
			_ParentFolder = parentFolder;
		}

		static void LoadKey(DecoupledStorage storage, string section, string prefix, Shortcut key)
		{
			key.KeyCode = storage.ReadInt32(section, prefix + "KeyCode", 0);
			key.KeyState = storage.ReadInt32(section, prefix + "KeyState", 0);
			key.Ctrl = storage.ReadBoolean(section, prefix + "Ctrl", false);
			key.Shift = storage.ReadBoolean(section, prefix + "Shift", false);
			key.Alt = storage.ReadBoolean(section, prefix + "Alt", false);
			key.Extended = storage.ReadBoolean(section, prefix + "Extended", false);
			key.RightSide = storage.ReadBoolean(section, prefix + "RightSide", false);
		}
		/// <summary>
		/// Reads the binding from its section: the command, its keys (Key1.*, Key2.*) or its
		/// mouse action with the modifiers held, and its contexts (Context*).
		/// </summary>
		public void Load(DecoupledStorage storage, string section)
		{
			_Command = storage.ReadString(section, "Command", string.Empty);
			_Parameters = storage.ReadString(section, "Parameters", string.Empty);
			_Comments = storage.ReadString(section, "Comments", string.Empty);
			_Enabled = storage.ReadBoolean(section, "Enabled", true);
			_SendKeyToIDEAfterHandling = storage.ReadBoolean(section, "SendKeyToIDEAfterHandling", false);
			_Binding = storage.ReadEnum<BindingType>(section, "Binding", BindingType.Keyboard);
			LoadKey(storage, section, "Key1.", _Key1);
			LoadKey(storage, section, "Key2.", _Key2);
			_Mouse.MouseAction = storage.ReadEnum<MouseAction>(section, "MouseAction", MouseAction.LeftClick);
			_Mouse.CtrlKeyDown = storage.ReadBoolean(section, "Ctrl", false);
			_Mouse.ShiftKeyDown = storage.ReadBoolean(section, "Shift", false);
			_Mouse.AltKeyDown = storage.ReadBoolean(section, "Alt", false);
			_Context.Load(storage, section, STR_Context);
			_ContextRoot = _Context.Selected.Count > 0 ? new ContextNode(_Context.Selected) : null;
		}

		/// <summary>
		/// The action of the command, when the command is one (else an IDE command).
		/// </summary>
		public DevExpress.CodeRush.Core.Action GetAction()
		{
			if (string.IsNullOrEmpty(_Command))
				return null;
			DevExpress.CodeRush.Core.Action action = CodeRush.Actions[_Command];
			if (action == null && _Command.StartsWith("CodeRush."))
				action = CodeRush.Actions[_Command.Substring("CodeRush.".Length)];
			return action;
		}
		/// <summary>
		/// The selected contexts must all hold (as grouped by their paths) and no excluded one.
		/// </summary>
		public bool ContextMatches()
		{
			bool selectedContextMatches = _ContextRoot == null || _ContextRoot.IsSatisfied(KeyboardServices.LogShortcutChecks);
			return selectedContextMatches && CodeRush.Context.Satisfied(_Context.Excluded, false);
		}
		public string GetReadableContext(ContextNameDecorator decorator)
		{
			if (_ContextRoot != null)
				return _ContextRoot.GetReadableContext(_Context, decorator);
			return string.Empty;
		}
		/// <summary>
		/// The action runs with the binding's parameters, as the engine found it available (IsAvailable: an action's check
		/// may take what it offers, as Intelligent Paste's suggestions do); an IDE command runs through the core's commands.
		/// </summary>
		public bool Execute()
		{
			DevExpress.CodeRush.Core.Action action = GetAction();
			if (action == null)
				return CodeRush.Command.Execute(_Command, _Parameters);
			action.DoExecute(_Parameters);
			return true;
		}
		/// <summary>
		/// Whether the pressed mouse action with the modifiers held is this binding's.
		/// </summary>
		public bool Matches(MouseAction action, Keys modifiers)
		{
			return _Binding == BindingType.Mouse && _Mouse.MouseAction == action
				&& _Mouse.CtrlKeyDown == ((modifiers & Keys.Control) == Keys.Control)
				&& _Mouse.ShiftKeyDown == ((modifiers & Keys.Shift) == Keys.Shift)
				&& _Mouse.AltKeyDown == ((modifiers & Keys.Alt) == Keys.Alt);
		}

		public string Command { get { return _Command; } }
		public string Parameters { get { return _Parameters; } }
		public string Comments { get { return _Comments; } }
		public bool Enabled { get { return _Enabled; } }
		/// <summary>
		/// Enabled, in a folder that is enabled all the way up.
		/// </summary>
		public bool IsCompletelyEnabled
		{
			get { return _Enabled && (_ParentFolder == null || _ParentFolder.IsCompletelyEnabled); }
		}
		/// <summary>
		/// An action answers whether it is available with the binding's parameters; an IDE command
		/// is left to the IDE.
		/// </summary>
		public bool IsAvailable
		{
			get
			{
				DevExpress.CodeRush.Core.Action action = GetAction();
				return action == null || action.GetAvailability(_Parameters);
			}
		}
		public bool SendKeyToIDEAfterHandling { get { return _SendKeyToIDEAfterHandling; } }
		public BindingType Binding { get { return _Binding; } }
		public Shortcut Key1 { get { return _Key1; } }
		public Shortcut Key2 { get { return _Key2; } }
		IShortcut ICommandKeyBinding.Key1 { get { return _Key1; } }
		IShortcut ICommandKeyBinding.Key2 { get { return _Key2; } }
		public MouseAction MouseAction { get { return _Mouse.MouseAction; } }
		public bool CtrlKeyDown { get { return _Mouse.CtrlKeyDown; } }
		public bool ShiftKeyDown { get { return _Mouse.ShiftKeyDown; } }
		public bool AltKeyDown { get { return _Mouse.AltKeyDown; } }
		public string MouseBindingName { get { return _Binding == BindingType.Mouse ? _Mouse.DisplayName : string.Empty; } }
		public CommandKeyFolder ParentFolder { get { return _ParentFolder; } }
		/// <summary>
		/// The command as the user calls it: with its parameters in parentheses, when it has any.
		/// </summary>
		public string DisplayCommand
		{
			get { return string.IsNullOrEmpty(_Parameters) ? _Command : _Command + "(" + _Parameters + ")"; }
		}
		/// <summary>
		/// The keys ("Ctrl+K, Ctrl+C" for a chord) or the mouse action.
		/// </summary>
		public string DisplayShortcut
		{
			get
			{
				if (_Binding == BindingType.Mouse)
					return MouseBindingName;
				if (_Key2.Assigned)
					return _Key1.DisplayName + ", " + _Key2.DisplayName;
				return _Key1.DisplayName;
			}
		}
		public string KeyName { get { return DisplayShortcut; } }
		public string VisualStudioBindingName
		{
			get
			{
				if (_Binding == BindingType.Mouse)
					return string.Empty;
				if (_Key2.Assigned)
					return _Key1.VisualStudioBindingName + ", " + _Key2.VisualStudioBindingName;
				return _Key1.VisualStudioBindingName;
			}
		}
		public string ReadableContext
		{
			get { return GetReadableContext(delegate(string name, string path) { return name; }); }
		}
	}
}
