/*
 * Wraps Visual Studio's CommandBars collection as MenuBars, returning each COM bar wrapped by
 * MenuManager.ActiveManager.GetBar. Bars can be created, tested for existence, and looked up by
 * zero-based index, by name, or by Id. An Id search descends through popup submenus. Lookup and
 * creation failures are logged and turned into null results rather than exceptions, except for a
 * null name passed to Add and a missing collection, which throw.
 */
using System;
using DevExpress.CodeRush.Platform.Diagnostics;
using Microsoft.VisualStudio.CommandBars;

namespace DevExpress.CodeRush.VisualStudio.Menus.Impl10
{
    public class MenuBars10 : MenuBars
    {
        #region Members
        private CommandBars _CommandBars;
        #endregion
        #region constructors
        internal MenuBars10(CommandBars bars)
        {
            if (bars == null)
                throw new ArgumentNullException("bars");

            _CommandBars = bars;
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Depth-first search: the bar itself is tested first, then each popup's submenu in
        /// one-based order, and the first match at any depth wins. Non-popup controls are skipped.
        /// </summary>
        private CommandBar SearchBarForID(CommandBar bar, int id)
        {
            if (bar.Id == id)
                return bar;

            CommandBarControls cts = bar.Controls;
            for (int i = 1; i <= cts.Count; i++)
            {
                CommandBarControl ct = cts[i];
                if (ct is Microsoft.VisualStudio.CommandBars.CommandBarPopup)
                {
                    CommandBar result = SearchBarForID(((CommandBarPopup)ct).CommandBar, id);
                    if (result != null)
                        return result;
                }
            }
            return null;
        }

        /// <summary>
        /// A null name throws, but any exception from the COM Add is logged and returns null
        /// instead of propagating.
        /// </summary>
        private MenuBar Add(string name, object position, bool temporary)
        {
            if (name == null)
                throw new ArgumentNullException("name");

            object param1 = name;
            object param2 = Type.Missing;
            object param3 = temporary;

            CommandBar result = null;
            try
            {
                result = CommandBars.Add(param1, param2, position, param3);
            }
            catch (Exception ex)
            {
                Log.SendException("There was a problem creating a MenuBar with the name, " + name, ex);
            }
            if (result == null)
                return null;
            else
                return MenuManager.ActiveManager.GetBar(result);
        }

        private CommandBars CommandBars
        {
            get
            {
                if (_CommandBars == null)
                    throw new ObjectDisposedException("CommandBars");
                return _CommandBars;
            }
        }
        #endregion
        #region Interface overrides
        public override MenuBar Add(string name, BarPosition position)
        {
            return Add(name, EnumConverter.ToMsoBarPosition(position), true);
        }
        /// <summary>
        /// Bars created through this overload, and through the BarPosition overload, are always
        /// temporary.
        /// </summary>
        public override MenuBar Add(string name)
        {
            return Add(name, Type.Missing, true);
        }
        public override MenuBar Add(string name, bool temprary)
        {
            return Add(name, Type.Missing, temprary);
        }

        /// <summary>
        /// Any exception from the name lookup counts as "does not exist" and is not logged.
        /// </summary>
        public override bool Exists(string name)
        {
            CommandBar result = null;
            try
            {
                result = CommandBars[name];
            }
            catch
            {
                ;
            }
            return result != null;
        }

        /// <summary>
        /// Top-level bars are tried in one-based order, each searched through its whole popup tree,
        /// so an Id found under an earlier bar wins.
        /// </summary>
        public override MenuBar FindByID(int id)
        {
            for (int i = 1; i <= CommandBars.Count; i++)
            {
                CommandBar cb = SearchBarForID(CommandBars[i], id);
                if (cb != null)
                    return MenuManager.ActiveManager.GetBar(cb);
            }
            return null;
        }

        public override void ReleaseFocus()
        {
             CommandBars.ReleaseFocus();
        }

        /// <summary>
        /// Scans from the last bar to the first, so when several bars share a name the one with the
        /// highest index wins. For example, if bars 3 and 7 are both named "X", bar 7 is returned.
        /// </summary>
        public override MenuBar GetMenuBar(string name)
        {
            CommandBars cmdBars = this.CommandBars;
            if (cmdBars == null)
                return null;

            for (int i = cmdBars.Count; i > 0; i--)
            {
                CommandBar bar = cmdBars[i];
                if (bar.Name == name)
                    return MenuManager.ActiveManager.GetBar(bar);
            }

            return null;
        }
        public override int Count
        {
            get 
            {
                return CommandBars.Count;
            }
        }

        /// <summary>
        /// There is no range check: an out-of-range index is logged and gives null. For example,
        /// index 0 reads COM item 1; the logged index is the one-based value.
        /// </summary>
        public override MenuBar this[int index]
        {
            get
            {
                index++;        // Visual Studio uses a 1-based indexing scheme         
                CommandBar cb;
                try
                {
                    cb = CommandBars[index];
                }
                catch (Exception ex)
                {
                    Log.SendException(string.Format("There was a problem getting the CommandBar at index {0}", index), ex);
                    cb = null;
                }
                if (cb == null)
                    return null;
                return MenuManager.ActiveManager.GetBar(cb);
            }
        }
        /// <summary>
        /// A null or empty name returns null without logging. A failed lookup logs the exception
        /// and then a warning before returning null.
        /// </summary>
        public override MenuBar this[string name]
        {
            get
            {
                if (name == null || name == string.Empty)
                    return null;
                CommandBar cb = null;
                if (cb == null)
                {
                    try
                    {
                        cb = CommandBars[name];
                    }
                    catch (Exception ex)
                    {
                        Log.SendException(string.Format("There was a problem getting the CommandBar with the name, \"{0}\"", name), ex);
                        cb = null;
                    }
                }
                if (cb == null)
                {
                    Log.SendWarning(string.Format("There was a problem getting the CommandBar with the name, \"{0}\"", name));
                    return null;
                }
                return MenuManager.ActiveManager.GetBar(cb);
            }
        }
        #endregion
    }
}
