/*
 * Exposes the IDE's CommandBars collection as MenuBars, and wraps every bar it finds or creates
 * through Manager.Menus.GetBar. Callers use 0-based indexes, which are shifted up by one for the
 * 1-based command-bar collection. Lookups by name or index catch exceptions from the collection,
 * log them and return null. FindByID searches nested popup bars depth-first. The constructor
 * rejects a null collection.
 */
using System;

using Microsoft.VisualStudio.CommandBars;
using DevExpress.CodeRush.VSCore;

namespace DevExpress.CodeRush.Menus {
	public class MenuBars10 : MenuBars {
		CommandBars _CommandBars;

		internal MenuBars10(CommandBars bars) : base() {
			if (bars == null) throw new ArgumentNullException("bars");
			_CommandBars = bars;
		}

		private CommandBars CommandBars {
			get {
				if (_CommandBars == null) throw new ObjectDisposedException("CommandBars");
				return _CommandBars;
			}
		}

		/// <summary>
		/// Depth-first search. The bar itself is checked first, then each popup control's sub-bar
		/// is searched recursively, so the first match in control order wins. Controls are read at
		/// positions 1 to Count.
		/// </summary>
		private CommandBar SearchBarForID(CommandBar bar, int id) {
			if (bar.Id == id)
				return bar;
			for (int i = 1; i <= bar.Controls.Count; i++) {
				CommandBarControl ctrl = bar.Controls[i];
				if (ctrl is CommandBarPopup) {
					CommandBar bar2 = SearchBarForID(((CommandBarPopup)ctrl).CommandBar, id);
					if (bar2 != null)
						return bar2;
				}
			}
			return null;
		}

		/// <summary>
		/// The ID argument is Type.Missing. Any exception from CommandBars.Add is logged and turned
		/// into a null result instead of reaching the caller.
		/// </summary>
		private MenuBar Add(string name, object position, bool temporary) {
			if (name == null) throw new ArgumentNullException("name");
			object pVarName = name;
			object pVarId = Type.Missing;
			object pvarTemporary = temporary;
			CommandBar bar = null;
			try {
				bar = CommandBars.Add(pVarName, pVarId, position, pvarTemporary);
			}
			catch (Exception ex) {
				DevExpress.CodeRush.Diagnostics.Menus.Log.SendException("There was a problem creating a MenuBar with the name, " + name, ex);
			}
			if (bar == null)
				return null;
			return Manager.Menus.GetBar(bar);
		}

		#region Public Methods
		/// <summary>
		/// This overload and the name-only overload both create temporary bars. Only Add(name,
		/// temprary) lets the caller choose.
		/// </summary>
		public override MenuBar Add(string name, BarPosition position) {
			return Add(name, EnumConverter.ToMsoBarPosition(position), true);
		}
		public override MenuBar Add(string name) {
			return Add(name, Type.Missing, true);
		}
		public override MenuBar Add(string name, bool temprary) {
			return Add(name, Type.Missing, temprary);
		}
		/// <summary>
		/// Looking up an unknown name makes the indexer throw. The catch turns that into false.
		/// </summary>
		public override bool Exists(string name) {
			CommandBar bar;
			try {
				bar = CommandBars[name];
			} catch {
				bar = null;
			}
			return (bar != null);
		}
		/// <summary>
		/// Each top-level bar is searched, including its nested popups, in collection order. The
		/// first bar with a matching Id is wrapped and returned.
		/// </summary>
		public override MenuBar FindByID(int id) {
			for (int i = 1; i <= CommandBars.Count; i++) {
				CommandBar bar = SearchBarForID(CommandBars[i], id);
				if (bar != null)
					return Manager.Menus.GetBar(bar);
			}
			return null;
		}
		public override void ReleaseFocus() {
			CommandBars.ReleaseFocus();
		}
		public override MenuBar GetMenuBar(string name) {
			CommandBars bars = CommandBars;
			if (bars == null)
				return null;
			// The scan runs from the last bar to the first. If bars 2 and 5 are both named "X",
			// bar 5 is returned.
			for (int i = bars.Count; i > 0; i--) {
				CommandBar bar = bars[i];
				if (bar.Name == name)
					return Manager.Menus.GetBar(bar);
			}
			return null;
		}
		#endregion
		#region Public Properties
		public override int Count { get { return CommandBars.Count; } }
		public override MenuBar this[int index] {
			get {
				// Index 0 becomes collection position 1. The logged message reports the shifted,
				// 1-based index.
				index += 1;
				CommandBar bar;
				try {
					bar = CommandBars[index];
				} catch (Exception ex) {
					DevExpress.CodeRush.Diagnostics.Menus.Log.SendException(string.Format("There was a problem getting the CommandBar at index {0}", index), ex);
					bar = null;
				}
				if (bar == null)
					return null;
				return Manager.Menus.GetBar(bar);
			}
		}
		public override MenuBar this[string name] {
			get {
				// Null or empty names return null without logging. Other failures log the
				// exception and then a warning.
				if (name == null || name == string.Empty)
					return null;
				CommandBar Bar = null;
				if (Bar == null) {
					try {
						Bar = CommandBars[name];
					} catch (Exception ex) {
						DevExpress.CodeRush.Diagnostics.Menus.Log.SendException(string.Format("There was a problem getting the CommandBar with the name, \"{0}\"", name), ex);
						Bar = null;
					}
				}
				if (Bar == null) {
					DevExpress.CodeRush.Diagnostics.Menus.Log.SendWarning(string.Format("There was a problem getting the CommandBar with the name, \"{0}\"", name));
					return null;
				}
				return Manager.Menus.GetBar(Bar);
			}
		}
		#endregion
	}
}
