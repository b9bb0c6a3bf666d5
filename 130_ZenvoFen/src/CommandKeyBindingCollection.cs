using System.Collections;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;

namespace ZenvoFen
{
	/// <summary>
	/// The bindings of a folder, or of all folders at once; finds the bindings of a pressed key
	/// (or chord), of a mouse action and of a shortcut's name. Only bindings that are completely
	/// enabled and whose contexts hold are found for a key or mouse action.
	/// </summary>
	public class CommandKeyBindingCollection : CollectionBase
	{
		public void Add(CommandKeyBinding binding)
		{
			InnerList.Add(binding);
		}
		public void AddRange(CommandKeyBindingCollection bindings)
		{
			InnerList.AddRange(bindings);
		}
		public void Sort(IComparer comparer)
		{
			InnerList.Sort(comparer);
		}
		public static IComparer GetComparer(SortOrder order)
		{
			switch (order)
			{
				case SortOrder.ByCommand:
					return new ShortcutCommandComparer();
				case SortOrder.ByContext:
					return new ShortcutReadableContextComparer();
				default:
					return new ShortcutNameComparer();
			}
		}

		/// <summary>
		/// The binding whose shortcut has this name ("Ctrl+K, Ctrl+C", "Ctrl+Left Click").
		/// </summary>
		public CommandKeyBinding Find(string shortcut)
		{
			foreach (CommandKeyBinding binding in InnerList)
				if (binding.DisplayShortcut == shortcut)
					return binding;
			return null;
		}
		/// <summary>
		/// The first binding of these keys; see FindGroup.
		/// </summary>
		public CommandKeyBinding Find(Shortcut key1, Shortcut key2, out bool canBeChord)
		{
			CommandKeyBindingCollection group = FindGroup(key1, key2, out canBeChord);
			return group.Count > 0 ? group[0] : null;
		}
		/// <summary>
		/// The bindings of the first key and the second (an unassigned second key finds the
		/// single-key bindings). canBeChord tells whether, with no second key yet, the first key
		/// starts a chord of some binding.
		/// </summary>
		public CommandKeyBindingCollection FindGroup(Shortcut key1, Shortcut key2, out bool canBeChord)
		{
			CommandKeyBindingCollection result = new CommandKeyBindingCollection();
			canBeChord = false;
			CodeRush.Context.BeginCheck();
			try
			{
				foreach (CommandKeyBinding binding in InnerList)
				{
					if (binding.Binding != BindingType.Keyboard || !binding.IsCompletelyEnabled || !binding.Key1.Matches(key1))
						continue;
					if (!binding.Key2.Matches(key2))
					{
						if (binding.Key2.Assigned && !key2.Assigned && binding.ContextMatches())
							canBeChord = true;
						continue;
					}
					if (binding.ContextMatches())
						result.Add(binding);
				}
			}
			finally
			{
				CodeRush.Context.EndCheck();
			}
			return result;
		}
		/// <summary>
		/// The binding of the mouse button pressed or the wheel turned, with the modifier keys
		/// held now.
		/// </summary>
		public CommandKeyBinding Find(EditorMouseEventArgs ea)
		{
			MouseAction action;
			if (ea.Delta > 0)
				action = MouseAction.WheelUp;
			else if (ea.Delta < 0)
				action = MouseAction.WheelDown;
			else if (ea.Button == MouseButtons.Left)
				action = MouseAction.LeftClick;
			else if (ea.Button == MouseButtons.Middle)
				action = MouseAction.MiddleClick;
			else if (ea.Button == MouseButtons.Right)
				action = MouseAction.RightClick;
			else if (ea.Button == MouseButtons.XButton1)
				action = MouseAction.BrowseBack;
			else if (ea.Button == MouseButtons.XButton2)
				action = MouseAction.BrowseForward;
			else
				return null;
			Keys modifiers = Control.ModifierKeys;
			foreach (CommandKeyBinding binding in InnerList)
				if (binding.IsCompletelyEnabled && binding.Matches(action, modifiers) && binding.ContextMatches())
					return binding;
			return null;
		}

		public CommandKeyBinding this[int index]
		{
			get { return (CommandKeyBinding)InnerList[index]; }
		}
	}
}
