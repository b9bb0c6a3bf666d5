// Stand-in for the IDE's command bars (DTE.CommandBars: the menu bar, its menus and the context
// menus, their controls, popups and buttons; the command bar events of DTE.Events; the IDE can't run
// here): the common bars the core asks for exist, empty, as the IDE's would before the program adds
// to them, and keep what it adds. A run picks a menu item by its path of captions ("Help|About...",
// "&" aside): the stand-in clicks the button, which raises its click events and runs its command.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using EnvDTE;
using Microsoft.VisualStudio.CommandBars;

namespace IdeHost
{
	/// <summary>
	/// The IDE's command bars (CommandBars): every bar, those of the menus' popups too, by index or
	/// name. An argument left out (Type.Missing) comes to the members below as their default, null.
	/// </summary>
	public class CommandBarsStandIn
	{
		internal readonly List<CommandBarStandIn> Bars = new List<CommandBarStandIn>();
		internal readonly Ide Ide;
		public readonly CommandBars Proxy;
		int _LastInstanceId;

		// The main menu's menus, by the names of their bars, and the context menus the core asks for.
		static readonly string[] MainMenus = { "File", "Edit", "Debug", "Tools", "Window", "Help" };
		static readonly string[] ContextMenus = { "Code Window", "Project", "Solution", "Script Context", "ASPX Context", "ASPX Code Context", "XAML Editor", "CSS Context", "Modules Window", "Folder", "Item" };

		internal CommandBarsStandIn(Ide ide)
		{
			Ide = ide;
			Proxy = ComStandIn.Create<CommandBars>(this, typeof(_CommandBars));
			CommandBarStandIn main = AddBar("MenuBar", MsoBarType.msoBarTypeMenuBar, MsoBarPosition.msoBarTop);
			foreach (string name in MainMenus)
				main.ControlList.Add(new CommandBarControlStandIn(main, MsoControlType.msoControlPopup, "&" + name, AddBar(name, MsoBarType.msoBarTypePopup, MsoBarPosition.msoBarPopup)));
			foreach (string name in ContextMenus)
				AddBar(name, MsoBarType.msoBarTypePopup, MsoBarPosition.msoBarPopup);
		}

		internal int NextInstanceId() { return ++_LastInstanceId; }

		internal CommandBarStandIn AddBar(string name, MsoBarType type, MsoBarPosition position)
		{
			CommandBarStandIn bar = new CommandBarStandIn(this, name, type, position);
			Bars.Add(bar);
			return bar;
		}

		internal CommandBarStandIn Find(string name) { return Bars.Find(bar => bar.get_Name() == name); }

		/// <summary>The stand-in behind a bar handed out.</summary>
		internal CommandBarStandIn BarOf(object bar) { return Bars.Find(b => ReferenceEquals(b.Proxy, bar)); }

		/// <summary>The stand-in behind a control handed out.</summary>
		internal CommandBarControlStandIn Of(object control)
		{
			foreach (CommandBarStandIn bar in Bars)
			{
				CommandBarControlStandIn found = bar.ControlList.Find(c => ReferenceEquals(c.Proxy, control));
				if (found != null)
					return found;
			}
			return null;
		}

		public int get_Count() { return Bars.Count; }

		/// <summary>A bar by its 1-based index or its name; an unknown one throws, as in the IDE.</summary>
		public CommandBar get_Item(object Index)
		{
			CommandBarStandIn bar = Index is int ? ((int)Index >= 1 && (int)Index <= Bars.Count ? Bars[(int)Index - 1] : null) : Find(Index as string);
			if (bar == null)
				throw new ArgumentException(string.Format("The IDE stand-in has no command bar {0}.", Index));
			return bar.Proxy;
		}

		/// <summary>A new toolbar (or a popup bar, at msoBarPopup).</summary>
		public CommandBar Add(object Name, object Position = null, object MenuBar = null, object Temporary = null)
		{
			MsoBarPosition position = Position is MsoBarPosition ? (MsoBarPosition)Position : MsoBarPosition.msoBarTop;
			return AddBar(Name as string ?? string.Empty, position == MsoBarPosition.msoBarPopup ? MsoBarType.msoBarTypePopup : MsoBarType.msoBarTypeNormal, position).Proxy;
		}

		/// <summary>
		/// The visible control at the end of a path of captions ("&" aside) that starts at a main
		/// menu's caption or a bar's name; where several controls of a bar bear a caption, each is tried.
		/// </summary>
		internal CommandBarControlStandIn FindByPath(string path)
		{
			string[] captions = path.Split('|');
			CommandBarStandIn start = Find(captions[0]);
			return Find(Bars[0], captions, 0) ?? (start == null ? null : Find(start, captions, 1));
		}

		static CommandBarControlStandIn Find(CommandBarStandIn bar, string[] captions, int index)
		{
			if (index >= captions.Length)
				return null;
			foreach (CommandBarControlStandIn control in bar.ControlList)
			{
				if (!control.Visible || !string.Equals(control.Caption.Replace("&", string.Empty), captions[index].Replace("&", string.Empty), StringComparison.OrdinalIgnoreCase))
					continue;
				CommandBarControlStandIn found = index == captions.Length - 1 ? control : control.Bar == null ? null : Find(control.Bar, captions, index + 1);
				if (found != null)
					return found;
			}
			return null;
		}
	}

	/// <summary>A command bar (CommandBar): its controls in order, its name and place.</summary>
	public class CommandBarStandIn
	{
		readonly CommandBarsStandIn _Bars;
		internal readonly List<CommandBarControlStandIn> ControlList = new List<CommandBarControlStandIn>();
		readonly MsoBarType _Type;
		readonly int _InstanceId;
		public readonly CommandBar Proxy;
		readonly string _Name;
		MsoBarPosition _Position;
		bool _Visible = true, _Enabled = true;
		/// <summary>The popup whose menu this bar is, if any: a bar the program makes so is named after the popup's caption.</summary>
		internal CommandBarControlStandIn Popup;

		internal CommandBarStandIn(CommandBarsStandIn bars, string name, MsoBarType type, MsoBarPosition position)
		{
			_Bars = bars;
			_Name = name;
			_Type = type;
			_Position = position;
			_InstanceId = bars.NextInstanceId();
			Proxy = ComStandIn.Create<CommandBar>(this);
		}

		internal CommandBarsStandIn Owner { get { return _Bars; } }
		public string get_Name() { return _Name ?? (Popup == null ? string.Empty : Popup.Caption); }
		/// <summary>The name the user sees: a menu's is its caption.</summary>
		public string get_NameLocal() { return Popup != null ? Popup.Caption : get_Name(); }
		public int get_Id() { return _InstanceId; }
		public int get_InstanceId() { return _InstanceId; }
		public int get_Index() { return _Bars.Bars.IndexOf(this) + 1; }
		public bool get_BuiltIn() { return _Name != null && Popup == null || Popup != null && Popup.BuiltIn; }
		public MsoBarType get_Type() { return _Type; }
		public MsoBarPosition get_Position() { return _Position; }
		public void set_Position(MsoBarPosition ppos) { _Position = ppos; }
		public bool get_Visible() { return _Visible; }
		public void set_Visible(bool pvarfVisible) { _Visible = pvarfVisible; }
		public bool get_Enabled() { return _Enabled; }
		public void set_Enabled(bool pvarfEnabled) { _Enabled = pvarfEnabled; }
		public object get_Parent() { return _Bars.Ide.DteObject; }
		public CommandBarControls get_Controls() { return ComStandIn.Create<CommandBarControls>(new CommandBarControlsStandIn(this)); }

		public void Delete()
		{
			_Bars.Bars.Remove(this);
			if (Popup != null)
				Popup.Delete(false);
		}

		/// <summary>The first control of the type (any when missing) with the tag (any when missing), in the popups too when recursive.</summary>
		public CommandBarControl FindControl(object Type = null, object Id = null, object Tag = null, object Visible = null, object Recursive = null)
		{
			foreach (CommandBarControlStandIn control in ControlList)
			{
				if ((!(Type is MsoControlType) || control.Type == (MsoControlType)Type) && (!(Tag is string) || control.Tag == (string)Tag) && (!(Visible is bool) || !(bool)Visible || control.Visible))
					return control.Proxy;
				if (Recursive is bool && (bool)Recursive && control.Bar != null)
				{
					CommandBarControl found = control.Bar.FindControl(Type, Id, Tag, Visible, Recursive);
					if (found != null)
						return found;
				}
			}
			return null;
		}

		/// <summary>Puts the control in the bar before the 1-based position (at the end when missing).</summary>
		internal void Insert(CommandBarControlStandIn control, object Before)
		{
			int index = Before is int ? Math.Max(0, Math.Min((int)Before - 1, ControlList.Count)) : ControlList.Count;
			ControlList.Insert(index, control);
			control.Parent = this;
		}
	}

	/// <summary>A bar's controls (CommandBarControls), 1-based.</summary>
	public class CommandBarControlsStandIn
	{
		readonly CommandBarStandIn _Bar;

		public CommandBarControlsStandIn(CommandBarStandIn bar) { _Bar = bar; }

		public int get_Count() { return _Bar.ControlList.Count; }
		public CommandBarControl get_Item(object Index) { return _Bar.ControlList[(int)Index - 1].Proxy; }
		public CommandBar get_Parent() { return _Bar.Proxy; }
		public IEnumerator GetEnumerator() { return _Bar.ControlList.ConvertAll(control => control.Proxy).GetEnumerator(); }

		/// <summary>A new control of the type (a button when missing) before the 1-based position (at the end when missing).</summary>
		public CommandBarControl Add(object Type = null, object Id = null, object Parameter = null, object Before = null, object Temporary = null)
		{
			MsoControlType type = Type is MsoControlType ? (MsoControlType)Type : MsoControlType.msoControlButton;
			CommandBarStandIn bar = null;
			if (type == MsoControlType.msoControlPopup)
				bar = _Bar.Owner.AddBar(null, MsoBarType.msoBarTypePopup, MsoBarPosition.msoBarPopup);
			CommandBarControlStandIn control = new CommandBarControlStandIn(_Bar, type, string.Empty, bar);
			_Bar.Insert(control, Before);
			return control.Proxy;
		}
	}

	/// <summary>
	/// A control of a bar (CommandBarControl; CommandBarButton and CommandBarPopup by its type): its
	/// caption, tag, place and state, a popup's menu, a button's command and its click event (the
	/// handlers of its Click events are kept here).
	/// </summary>
	public class CommandBarControlStandIn : EventSource
	{
		readonly int _InstanceId;
		public readonly MsoControlType Type;
		public readonly CommandBarStandIn Bar;
		public readonly CommandBarControl Proxy;
		/// <summary>The handlers of the control's click among the IDE's automation events (DTE.Events.CommandBarEvents).</summary>
		public readonly EventSource DteEvents = new EventSource();
		internal CommandBarStandIn Parent;
		internal NamedCommand Command;
		internal bool BuiltIn;
		public string Caption;
		public string Tag = string.Empty;
		public bool Visible = true;
		bool _Enabled = true, _BeginGroup;
		string _OnAction = string.Empty;
		MsoButtonStyle _Style = MsoButtonStyle.msoButtonAutomatic;
		stdole.StdPicture _Picture;

		public CommandBarControlStandIn(CommandBarStandIn parent, MsoControlType type, string caption, CommandBarStandIn bar)
		{
			Parent = parent;
			Type = type;
			Caption = caption;
			Bar = bar;
			BuiltIn = caption.Length > 0;
			_InstanceId = parent.Owner.NextInstanceId();
			if (bar != null)
			{
				bar.Popup = this;
				Proxy = ComStandIn.Create<CommandBarPopup>(this, typeof(CommandBarControl));
			}
			else
				Proxy = ComStandIn.Create<CommandBarButton>(this, typeof(CommandBarControl), typeof(_CommandBarButton), typeof(_CommandBarButtonEvents_Event));
		}

		public MsoControlType get_Type() { return Type; }
		public string get_Caption() { return Caption; }
		public void set_Caption(string pbstrCaption) { Caption = pbstrCaption ?? string.Empty; }
		public string get_Tag() { return Tag; }
		public void set_Tag(string pbstrTag) { Tag = pbstrTag ?? string.Empty; }
		public bool get_Visible() { return Visible; }
		public void set_Visible(bool pvarfVisible) { Visible = pvarfVisible; }
		public bool get_Enabled() { return _Enabled; }
		public void set_Enabled(bool pvarfEnabled) { _Enabled = pvarfEnabled; }
		public bool get_BeginGroup() { return _BeginGroup; }
		public void set_BeginGroup(bool pvarfBeginGroup) { _BeginGroup = pvarfBeginGroup; }
		public bool get_BuiltIn() { return BuiltIn; }
		public int get_InstanceId() { return _InstanceId; }
		public int get_Id() { return Command != null ? (int)Command.Id : 1; }
		public int get_Index() { return Parent.ControlList.IndexOf(this) + 1; }
		public CommandBar get_Parent() { return Parent.Proxy; }
		public void set_OnAction(string pbstrOnAction) { _OnAction = pbstrOnAction ?? string.Empty; }

		// CommandBarPopup
		public CommandBar get_CommandBar() { return Bar.Proxy; }
		public CommandBarControls get_Controls() { return Bar.get_Controls(); }

		// CommandBarButton
		public MsoButtonStyle get_Style() { return _Style; }
		public void set_Style(MsoButtonStyle pstyle) { _Style = pstyle; }
		/// <summary>The button's face (an action's image): the stand-in's menus are not drawn.</summary>
		public void set_Picture(stdole.StdPicture ppdispPicture) { _Picture = ppdispPicture; }

		/// <summary>Moves the control into the bar (its own when missing) before the 1-based position; the moved control is handed back.</summary>
		public CommandBarControl Move(object Bar = null, object Before = null)
		{
			CommandBarStandIn target = Bar is CommandBar ? Parent.Owner.BarOf(Bar) : Parent;
			Parent.ControlList.Remove(this);
			target.Insert(this, Before);
			return Proxy;
		}

		/// <summary>A copy of the control in the bar (its own when missing), with the same command and caption.</summary>
		public CommandBarControl Copy(object Bar = null, object Before = null)
		{
			CommandBarStandIn target = Bar is CommandBar ? Parent.Owner.BarOf(Bar) : Parent;
			CommandBarControlStandIn copy = new CommandBarControlStandIn(target, Type, Caption, this.Bar == null ? null : target.Owner.AddBar(null, MsoBarType.msoBarTypePopup, MsoBarPosition.msoBarPopup));
			copy.Command = Command;
			copy.Tag = Tag;
			target.Insert(copy, Before);
			return copy.Proxy;
		}

		public void Delete(object Temporary = null)
		{
			Parent.ControlList.Remove(this);
			if (Bar != null)
				Bar.Owner.Bars.Remove(Bar);
		}

		public void Execute() { Parent.Owner.Ide.Click(this); }
	}

	public partial class CommandTable
	{
		internal CommandBarsStandIn CommandBars;

		/// <summary>A button of the named command in the bar at the 1-based position (IVsProfferCommands4): clicking it runs the command.</summary>
		public int AddCommandBarControl(string pszCmdNameCanonical, object pCmdBarParent, uint dwIndex, uint dwCmdType, out object ppCmdBarCtrl)
		{
			ppCmdBarCtrl = null;
			NamedCommand command = Find(pszCmdNameCanonical);
			CommandBarStandIn bar = CommandBars.BarOf(pCmdBarParent);
			if (command == null || bar == null)
				return HResult.E_INVALIDARG;
			CommandBarControlStandIn control = new CommandBarControlStandIn(bar, MsoControlType.msoControlButton, command.ButtonText ?? command.Name, null);
			control.Command = command;
			bar.Insert(control, (int)dwIndex);
			ppCmdBarCtrl = control.Proxy;
			return 0;
		}

		public int RemoveCommandBarControl(object pCmdBarCtrl)
		{
			CommandBarControlStandIn control = CommandBars.Of(pCmdBarCtrl);
			if (control == null)
				return HResult.E_INVALIDARG;
			control.Delete(false);
			return 0;
		}
	}

	public partial class DteCommands
	{
		/// <summary>The group and id of the command a control runs (an empty group for a control of its own).</summary>
		public void CommandInfo(object CommandBarControl, out string Guid, out int ID)
		{
			CommandBarControlStandIn control = _Table.CommandBars.Of(CommandBarControl);
			Guid = control == null || control.Command == null ? System.Guid.Empty.ToString("B") : control.Command.get_Guid();
			ID = control == null || control.Command == null ? 0 : (int)control.Command.Id;
		}
	}

	public partial class DteEvents
	{
		/// <summary>The click of a command bar's control (CommandBarEvents).</summary>
		public CommandBarEvents get_CommandBarEvents(object CommandBarControl)
		{
			CommandBarControlStandIn control = CommandBars.Of(CommandBarControl);
			return control == null ? null : ComStandIn.Create<CommandBarEvents>(control.DteEvents);
		}

		internal CommandBarsStandIn CommandBars;
	}

	public partial class Dte
	{
		CommandBarsStandIn _CommandBars;

		public object get_CommandBars() { return _CommandBars.Proxy; }

		internal CommandBarsStandIn CommandBarsObject { get { return _CommandBars; } }

		internal void SetCommandBars(CommandBarsStandIn bars)
		{
			_CommandBars = bars;
			CommandTable.CommandBars = bars;
			_Events.CommandBars = bars;
		}
	}

	public partial class Ide
	{
		internal DTE DteObject { get { return _Dte.Object; } }

		void AddCommandBars()
		{
			_Dte.SetCommandBars(new CommandBarsStandIn(this));
		}

		/// <summary>
		/// Clicks a control as the user does: the handlers of its click (the control's and the IDE's
		/// command bar events) hear of it, and unless one cancels, its command runs.
		/// </summary>
		internal void Click(CommandBarControlStandIn control)
		{
			object[] args = { control.Proxy, false };
			control.Raise("Click", args);
			object[] dteArgs = { control.Proxy, false, args[1] };
			control.DteEvents.Raise("Click", dteArgs);
			_Thread.RunPosted();
			if (control.Command != null && !(bool)dteArgs[2])
				RunCommand(control.Command.Name, null);
		}

		/// <summary>
		/// Picks the menu item at the path of captions ("Help|About..."), as the user does; tells
		/// whether there is one. A dialog its action opens is reported and closed, as the user would;
		/// another window it opens is reported.
		/// </summary>
		public bool PickMenuItem(string path)
		{
			CommandBarControlStandIn control = _Dte.CommandBarsObject.FindByPath(path);
			if (control == null || control.Bar != null)
				return false;
			if (!control.get_Enabled())
			{
				_Out.WriteLine("Menu item {0} is disabled.", path);
				return true;
			}
			List<Form> before = new List<Form>(System.Linq.Enumerable.Cast<Form>(Application.OpenForms));
			CloseDialogsWhile(() => { Click(control); return 0; });
			// The windows it opened (tool windows report themselves) stay up until the run ends.
			foreach (Form form in System.Linq.Enumerable.Cast<Form>(Application.OpenForms))
				if (form.Visible && !before.Contains(form) && !(form.Tag is ToolWindowFrame))
					_Out.WriteLine("Shown window {0}.", form.Text);
			_Out.WriteLine("Picked {0}.", path);
			return true;
		}

		/// <summary>Runs the work; each modal dialog it opens meanwhile is reported and closed, as the user would.</summary>
		T CloseDialogsWhile<T>(Func<T> work)
		{
			Timer closer = new Timer { Interval = 100 };
			closer.Tick += delegate { CloseDialogs(); };
			closer.Start();
			try
			{
				return work();
			}
			finally
			{
				closer.Dispose();
			}
		}

		void CloseDialogs()
		{
			foreach (Form form in new List<Form>(System.Linq.Enumerable.Cast<Form>(Application.OpenForms)))
				if (form.Modal && form.Visible)
				{
					_Out.WriteLine("Shown dialog {0}.", form.Text);
					form.Close();
				}
		}
	}
}
