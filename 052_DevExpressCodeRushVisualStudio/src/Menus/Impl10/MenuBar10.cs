/*
 * Wraps one Visual Studio CommandBar as a MenuBar, forwarding most properties straight to the COM
 * bar and translating enum values through EnumConverter. Every member reaches the COM object
 * through the Bar property, and every child control is handed out as an IMenuControl obtained from
 * MenuManager.ActiveManager.GetControl. Callers use zero-based positions, while the COM
 * collections are one-based, so the index-taking members add one before touching Bar.Controls.
 * Lookups search either the bar's own controls or, when asked to recurse, the bars behind its
 * popup controls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.CodeRush.Platform.Diagnostics;
using Microsoft.VisualStudio.CommandBars;

namespace DevExpress.CodeRush.VisualStudio.Menus.Impl10
{
	public class MenuBar10 : MenuBar
	{
        #region Members
        private CommandBar _Bar;
        #endregion
        #region constructors
        /// <summary>
        /// Any failure while looking the bar up by name is logged with that name and rethrown, so
        /// construction never yields a wrapper without a bar. That includes an active manager that
        /// is not a MenuManager10, because the as-cast then gives null. Both constructors call
        /// Initialize only once _Bar holds the bar.
        /// </summary>
        internal MenuBar10(string name)
        {
            if (name == null)
                throw new ArgumentNullException("name");

            try
            {
                MenuManager10 manager = MenuManager.ActiveManager as MenuManager10;
                _Bar = manager.CommandBars[name];
            }
            catch (Exception ex)
            {
                Log.SendException("Could not retrieve CommandBar with the name, \"" + name + "\"", ex);
                throw;
            }

            Initialize();
        }
        internal MenuBar10(CommandBar bar)
        {
            if (bar == null)
                throw new ArgumentNullException("bar");

            _Bar = bar;

            Initialize();
        }

        #endregion
        #region Finalize
        /// <summary>
        /// Deletes the underlying COM bar; throws ObjectDisposedException through Bar when no bar
        /// is held.
        /// </summary>
        protected override void DeleteBar() 
        {
            Bar.Delete();
        }
        #endregion

        /// <summary>
        /// Reads InstanceId only as a probe: any exception, including ObjectDisposedException from
        /// Bar, is swallowed and reported as false.
        /// </summary>
        protected internal override bool IsAlive
        {
            get
            {
                try
                {
                    int id = Bar.InstanceId;
                    return true;
                }
                catch
                {
                }
                return false;
            }
        }
        /// <summary>
        /// Controls with a non-negative SortedIndex are ordered by that index, and the rest are
        /// pushed to the end. For example, with SortedIndex values 5, -1 and 2, the -1 control gets
        /// MoveToEnd, then the 2 control gets MoveTo(0) and the 5 control MoveTo(1).
        /// </summary>
        public override void SortByIndex() 
        {
            List<IMenuControl> knownControlIndexes = new List<IMenuControl>();
            List<IMenuControl> unknownControlIndexes = new List<IMenuControl>();

            foreach (IMenuControl control in this) 
            {
                if (control.SortedIndex >= 0)
                    knownControlIndexes.Add(control);
                else
                    unknownControlIndexes.Add(control);
            }

            // The unindexed controls are moved to the end before the indexed ones are placed, so
            // the MoveTo calls that follow see them already out of the way.
            foreach (IMenuControl control in unknownControlIndexes)
                control.MoveToEnd();

            knownControlIndexes.Sort(new IndexSorter());

            for (int i = 0; i < knownControlIndexes.Count; i++)
                knownControlIndexes[i].MoveTo(i);

            // Only the first control without a sort index gets BeginGroup, which starts a group at
            // the boundary between the indexed and unindexed blocks; the loop returns right after.
            foreach (IMenuControl control in this) 
            {
                if (control.SortedIndex < 0) 
                {
                    control.BeginGroup = true;
                    return;
                }
            }
        }

        /// <summary>
        /// A null _Bar surfaces here as ObjectDisposedException rather than as a
        /// NullReferenceException inside each caller.
        /// </summary>
        internal CommandBar Bar
        {
            get 
            {
                if (_Bar == null)
                    throw new ObjectDisposedException("Bar");
                return _Bar; 
            }
        }

        /// <summary>
        /// Walks the COM controls one-based, from 1 to Count, and returns the first control whose
        /// caption matches exactly (ordinal, case-sensitive). Recursion sits inside the type test,
        /// so a popup's submenu is searched only when type is None or matches the popup's own type.
        /// Returns null when there is no active manager or no match.
        /// </summary>
        private IMenuControl FindByCaption(CommandBar bar, ControlType type, string caption, bool recursive)
        {
            IMenuControl control = null;
            if (MenuManager.ActiveManager == null)
                return null;

            CommandBarControls cts = bar.Controls;
            for (int i = 1; i <= cts.Count; i++)
            {
                CommandBarControl ct = cts[i];
                if (type == ControlType.None || ct.Type == EnumConverter.ToMsoControlType(type))
                {
                    if (ct.Caption == caption)
                    {
                        control = MenuManager.ActiveManager.GetControl(ct);
                        break;
                    }
                    else if (recursive && (ct is CommandBarPopup))
                    {
                        control = this.FindByCaption(((CommandBarPopup)ct).CommandBar, type, caption, recursive);
                        if (control != null)
                            break;
                    }
                }
            }

            return control;
        }
        #region Interface overrides

        #region Methods

        /// <summary>
        /// Equality requires the exact type MenuBar10, so subclass instances are never equal. Two
        /// wrappers are equal when their bars share a Name, even if they are different COM bars.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            else if (obj.GetType() != typeof(MenuBar10))
                return false;
            else
                return this.Bar.Name == ((MenuBar10)obj).Bar.Name;
        }

        public override int GetHashCode()
        {
            return this.Bar.GetHashCode();
        }

        public override string ToString()
        {
            return this.Bar.Name;
        }

        public override void Reset()
        {
            Bar.Reset();
        }

        /// <summary>
        /// Does nothing unless the bar is a popup bar; other positions get no popup and no error.
        /// </summary>
        public override void ShowPopup(int x, int y)
        {
            if (Bar.Position == MsoBarPosition.msoBarPopup)
            {
                Bar.ShowPopup(x, y);
            }
        }

        public override void ShowPopup()
        {
            if (Bar.Position == MsoBarPosition.msoBarPopup)
            {
                Bar.ShowPopup();
            }
        }
        #endregion

        #region properties
        public override bool AdaptiveMenu
        {
            get
            {
                return Bar.AdaptiveMenu;
            }
            set
            {
                Bar.AdaptiveMenu = value;
            }
        }

        public override bool BuiltIn
        {
            get
            {
                return this.Bar.BuiltIn;
            }
        }

        /// <summary>
        /// Assignments to a built-in bar are silently ignored.
        /// </summary>
        public override string Context
        {
            get
            {
                return this.Bar.Context;
            }
            set
            {
                if (this.Bar.BuiltIn)
                    return;
                this.Bar.Context = value;
            }
        }
        public override bool Enabled
        {
            get
            {
                return Bar.Enabled;
            }
            set
            {
                Bar.Enabled = value;
            }
        }
        public override int Height
        {
            get
            {
                // in vs, the height always returns 0
                return 0;
            }
            set
            {
                Bar.Height = value;
            }
        }
        public override int ID
        {
            get
            {
                return this.Bar.Id;
            }
        }

        /// <summary>
        /// Converts the COM one-based index to zero-based, so the first bar reports 0.
        /// </summary>
        public override int Index
        {
            get
            {
                return this.Bar.Index - 1;
            }
        }

        public override int Left
        {
            get
            {
                return Bar.Left;

            }
            set
            {
                Bar.Left = value;
            }
        }

        public override string LocalizedName
        {
            get
            {
                return this.Bar.NameLocal;
            }
            set
            {
                this.Bar.NameLocal = value;
            }
        }
        public override string Name
        {
            get
            {
                return this.Bar.Name;
            }
            set
            {
                this.Bar.Name = value;
            }
        }
        public override object Parent
        {
            get
            {
                return Bar.Parent;
            }
        }
        public override BarPosition Position
        {
            get
            {
                return EnumConverter.ToBarPosition(Bar.Position);
            }
            set
            {
                Bar.Position = EnumConverter.ToMsoBarPosition(value);
            }
        }
        public override BarProtection Protection
        {
            get
            {
                return EnumConverter.ToBarProtection(Bar.Protection);
            }
            set
            {
                Bar.Protection = EnumConverter.ToMsoBarProtection(value);
            }
        }
        public override int RowIndex
        {
            get
            {
                return Bar.RowIndex;
            }
            set
            {
                Bar.RowIndex = value;
            }
        }
        public override int Top
        {
            get
            {
                return this.Bar.Top;
            }
            set
            {
                Bar.Top = value;
            }
        }
        public override BarType Type
        {
            get
            {
                return EnumConverter.ToBarType(this.Bar.Type);
            }
        }
        public override bool Visible
        {
            get
            {
                return Bar.Visible;
            }
            set
            {
                Bar.Visible = value;
            }
        }
        public override int Width
        {
            get
            {
                return Bar.Width;
            }
            set
            {
                Bar.Width = value;
            }
        }
        #endregion
        #endregion
        #region ICollection overrides
        /// <summary>
        /// Yields nothing when there is no active manager. Otherwise it wraps each live COM control
        /// as it is reached.
        /// </summary>
        public override IEnumerator<IMenuControl> GetEnumerator()
        {
            if (MenuManager.ActiveManager == null)
                yield break;
            foreach (CommandBarControl c in Bar.Controls)
                yield return MenuManager.ActiveManager.GetControl(c);
        }
        #endregion
        #region IMenuBar overrides
        /// <summary>
        /// Appends at the end, because Before is Missing, as a temporary control. Adding a Button
        /// also hides caption-less popups in this bar, and the new control is forced enabled and
        /// visible before it is wrapped.
        /// </summary>
        public override IMenuControl Add(ControlType type)
        {
            int previous = Bar.Controls.Count;
            object msoType = EnumConverter.ToMsoControlType(type);
            CommandBarControl c = Bar.Controls.Add(msoType, System.Type.Missing, System.Type.Missing, System.Type.Missing, true);
            if (type == ControlType.Button)
                RemoveOddPopup(Bar.Controls);
            c.Enabled = true;
            c.Visible = true;
            return MenuManager.ActiveManager.GetControl(c);
        }
        /// <summary>
        /// Caption-less popups are only hidden, not deleted, so they still count in Controls.Count
        /// and indexing.
        /// </summary>
        private void RemoveOddPopup(CommandBarControls cts)
        {
            if (cts == null) { return; }
            foreach (Microsoft.VisualStudio.CommandBars.CommandBarControl ctr in cts)
            {
                Microsoft.VisualStudio.CommandBars.CommandBarPopup pop = ctr as Microsoft.VisualStudio.CommandBars.CommandBarPopup;
                if (pop != null && string.IsNullOrEmpty(ctr.Caption)) { pop.Visible = false; }
            }
        }
        /// <summary>
        /// Each criterion left as Type.Missing is unconstrained: ControlType.None matches any type,
        /// and a null tag matches any tag. Returns null when FindControl finds nothing.
        /// </summary>
        public override IMenuControl Find(ControlType type, string tag, bool recursive)
        {
            object msoType = type != ControlType.None ? EnumConverter.ToMsoControlType(type) : System.Type.Missing;
            object id = System.Type.Missing;
            object displayedName = (tag == null ? System.Type.Missing : tag);
            object visable = System.Type.Missing;
            object recurse = recursive;

            CommandBarControl c = Bar.FindControl(msoType, id, displayedName, visable, recurse);

            if (c != null) 
            {
                return MenuManager.ActiveManager.GetControl(c);
            }
            else
                return null;
        }
        public override IMenuControl FindByCaption(ControlType type, string caption, bool recursive)
        {
            if (caption == null)
                throw new ArgumentNullException("caption");

            return FindByCaption(this.Bar, type, caption, recursive);
        }
        /// <summary>
        /// The allowed range is 0 to Count-1, so index == Count is rejected and an empty bar
        /// rejects every index. After the shift, index 0 becomes Before=1, placing the new control
        /// ahead of the current first one. Unlike Add, this does not change Enabled or Visible and
        /// does not hide popups.
        /// </summary>
        public override IMenuControl Insert(int index, ControlType type)
        {
            CommandBarControls cts = Bar.Controls;
            if ((index < 0) || (index >= cts.Count))
                throw new ArgumentOutOfRangeException("index", index, string.Format("index is out of range. Valid values are 0 to {0}", cts.Count - 1));

            index++;        // Visual Studio uses a 1-based indexing scheme         
            object msoType = EnumConverter.ToMsoControlType(type);
            CommandBarControl c = cts.Add(msoType, System.Type.Missing, System.Type.Missing, index, true);
            return MenuManager.ActiveManager.GetControl(c);
        }
        /// <summary>
        /// Uses the same range check as the indexer; for example, index 2 deletes COM item 3.
        /// </summary>
        public override void RemoveAt(int index)
        {
            CommandBarControls cts = Bar.Controls;
            if ((index < 0) || (index >= cts.Count))
                throw new ArgumentOutOfRangeException("index", index, string.Format("index is out of range. Valid values are 0 to {0}", cts.Count - 1));
            index++;        // Visual Studio uses a 1-based indexing scheme         
            cts[index].Delete(false);
        }

        public override int Count
        {
            get
            {
                return Bar.Controls.Count;
            }
        }
        public override IMenuControl this[int index]
        {
            get
            {
                CommandBarControls cts = Bar.Controls;
                if ((index < 0) || (index >= cts.Count))
                    throw new ArgumentOutOfRangeException("index", index, string.Format("index is out of range. Valid values are 0 to {0}", cts.Count - 1));
                index++;        // Visual Studio uses a 1-based indexing scheme         
                return MenuManager.ActiveManager.GetControl(cts[index]);
            }
        }
        #endregion
        /// <summary>
        /// Sorts ascending by SortedIndex. List.Sort is not stable, so controls with equal indexes
        /// may swap places.
        /// </summary>
        private class IndexSorter : IComparer<IMenuControl>
        {
            #region IComparer<IMenuControl> Members

            public int Compare(IMenuControl x, IMenuControl y)
            {
                return x.SortedIndex.CompareTo(y.SortedIndex);
            }

            #endregion
        }
    }
}
