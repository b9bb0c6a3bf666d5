/*
 * Wraps a single command bar from the CommandBars interop as a MenuBar, forwarding properties and
 * operations to that COM object and converting enum values through EnumConverter. The bar is
 * either looked up by name in the collection held by MenuManager10 or handed in directly, and
 * every member reaches it through the Bar property, which throws ObjectDisposedException when the
 * stored reference is null. Controls come back as IMenuControl wrappers from
 * VSCore.Manager.Menus.GetControl. Public indices are zero-based while the interop collection is
 * one-based, so the indexer, Insert and RemoveAt add one before touching it. SortByIndex reorders
 * controls by SortedIndex, and FindByCaption walks the controls, optionally descending into
 * popups.
 */
using DevExpress.CodeRush.Diagnostics.Menus;

using System;
using System.Collections;
using System.Collections.Generic;

using VSStage = Microsoft.VisualStudio.CommandBars;

namespace DevExpress.CodeRush.Menus
{
    /// <summary>
    /// Two instances are equal when their bars have the same Name; the hash code comes from the
    /// wrapped COM bar.
    /// </summary>
    public class MenuBar10 : MenuBar
    {
        /// <summary>
        /// The wrapped interop bar, assigned only in the constructors and read everywhere else
        /// through Bar.
        /// </summary>
        private VSStage.CommandBar _Bar;

        #region Constructors

        // Called from MenuBars class
        internal MenuBar10(String name)
        {
            if (name == null)
                throw new ArgumentNullException("name");
            try
            {
                // Both casts throw if the menu manager or its CommandBars object is of another
                // type. Any exception from the lookup, including a bad cast, is logged with the
                // requested name and rethrown.
                _Bar = ((VSStage._CommandBars)((MenuManager10)(VSCore.Manager.Menus)).CommandBars)[name];
            }
            catch (Exception ex)
            {
                DevExpress.CodeRush.Diagnostics.Menus.Log.SendException(String.Format("Could not retrieve CommandBar with the name, \"{0}\"", name), ex);
                // Rethrowing keeps the original exception and stack, so construction fails and
                // Initialize is never reached with an unset bar.
                throw;
            }
            // Initialize runs only after _Bar has been set; both constructors keep this order.
            Initialize();
        }

        // Called from MenuBars class
        internal MenuBar10(VSStage.CommandBar bar)
        {
            if (bar == null)
                throw new ArgumentNullException("bar");
            _Bar = bar;

            Initialize();
        }
        protected override void DeleteBar()
        {
            Bar.Delete();
        }
        /// <summary>
        /// Reading InstanceId serves as a probe. Any exception, whether from a COM object that no
        /// longer exists or the ObjectDisposedException Bar throws for a null reference, is
        /// reported as false.
        /// </summary>
        protected override bool IsAlive
        {
            get { 
                try
                {
                    int id = Bar.InstanceId;
                    return true;
                }
                catch
                {
                    return false;
                }
            }
        }

        #endregion

        #region Private classes

        /// <summary>
        /// Orders controls by ascending SortedIndex. List.Sort is not stable, so two controls with
        /// the same SortedIndex may come out in either order.
        /// </summary>
        private class IndexSorter : IComparer<IMenuControl>
        {
            public int Compare(IMenuControl x, IMenuControl y)
            {
                return x.SortedIndex.CompareTo(y.SortedIndex);
            }
        }

        #endregion

        #region Public members

        /// <summary>
        /// Controls with a negative SortedIndex count as unsorted; all others are placed in index
        /// order ahead of them.
        /// </summary>
        public override void SortByIndex()
        {
            // Make list of assigned sort-order indices
            List<IMenuControl> sortedControls = new List<IMenuControl>();

            // Make a list of the unsorted controls
            List<IMenuControl> unsortedControls = new List<IMenuControl>();
            // The whole bar is split into the two lists before any control is moved.
            foreach (IMenuControl control in this)
            {
                if (control.SortedIndex >= 0)
                    sortedControls.Add(control);
                else
                    unsortedControls.Add(control);
            }
            
            // Move unsorted controls to end. By moving them to the end, we preserve the order they appear in the menu now.
            foreach (IMenuControl control in unsortedControls)
            {
                control.MoveToEnd();
            }
            
            // Sort the sorted controls and move them to where they belong.
            sortedControls.Sort(new IndexSorter());
            // Controls go to positions 0, 1, 2 by their rank, not by their SortedIndex value, so
            // gaps collapse. Example: A(2), B(-1), C(0) becomes A, C, B after B moves to the end,
            // then C goes to 0 and A to 1, giving C, A, B.
            for (int i = 0; i < sortedControls.Count; i++)
                sortedControls[i].MoveTo(i);

            // As a final touch, check to ensure that the first unsorted control has its BeginGroup property turned on
            // so it will begin a new group.
            foreach (IMenuControl control in this)
            {
                // Only the first unsorted control in the new order gets BeginGroup, which starts a
                // group at the boundary. If every control has a sorted index, nothing is changed.
                if (control.SortedIndex < 0)
                {
                    control.BeginGroup = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Only objects whose exact type is MenuBar10 can be equal, so instances of derived classes
        /// never compare equal to this one. Both sides are read through Bar, so comparing with a
        /// wrapper whose bar is null throws ObjectDisposedException.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (obj.GetType() != typeof(MenuBar10))
                return false;

            return (Bar.Name == ((MenuBar10)obj).Bar.Name);
        }

        public override int GetHashCode()
        {
            return Bar.GetHashCode();
        }

        public override string ToString()
        {
            return Bar.Name;
        }

        public override void Reset()
        {
            Bar.Reset();
        }

        /// <summary>
        /// Does nothing unless the bar's position is popup; x and y go to the interop call
        /// unchanged.
        /// </summary>
        public override void ShowPopup(int x, int y)
        {
            if (Bar.Position != VSStage.MsoBarPosition.msoBarPopup)
                return;
            Bar.ShowPopup(x, y);
        }

        public override void ShowPopup()
        {
            if (Bar.Position != VSStage.MsoBarPosition.msoBarPopup)
                return;
            // Type.Missing for both coordinates omits the optional arguments, so the interop picks
            // the position itself.
            Bar.ShowPopup(System.Type.Missing, System.Type.Missing);
        }

        #endregion

        #region Public properties

        public override bool AdaptiveMenu { get { return Bar.AdaptiveMenu; } set { Bar.AdaptiveMenu = value; } }
        public override bool BuiltIn { get { return Bar.BuiltIn; } }
        /// <summary>
        /// Writes to Context are silently ignored on built-in bars.
        /// </summary>
        public override String Context { get { return Bar.Context; } set { if (!Bar.BuiltIn) Bar.Context = value; } }
        public override bool Enabled { get { return Bar.Enabled; } set { Bar.Enabled = value; } }
        public override int Height { get { return 0; } set { Bar.Height = value; } }
        public override int ID {get { return Bar.Id; }}
        /// <summary>
        /// Converts the interop's one-based Index to zero-based; for example, an interop Index of 1
        /// is reported as 0.
        /// </summary>
        public override int Index { get { return Bar.Index - 1; } }
        public override int Left { get { return Bar.Left; } set { Bar.Left = value; } }
        public override String LocalizedName { get { return Bar.NameLocal; } set { Bar.NameLocal = value; } }
        public override String Name { get { return Bar.Name; } set { Bar.Name = value; } }
        public override object Parent { get { return Bar.Parent; } }
        /// <summary>
        /// Position and Protection convert in both directions through EnumConverter, so an unmapped
        /// value in either direction becomes the Int32.MinValue sentinel.
        /// </summary>
        public override BarPosition Position { get { return EnumConverter.ToBarPosition(Bar.Position); } set { Bar.Position = EnumConverter.ToMsoBarPosition(value); } }
        public override BarProtection Protection { get { return EnumConverter.ToBarProtection(Bar.Protection); } set { Bar.Protection = EnumConverter.ToMsoBarProtection(value); } }
        public override int RowIndex { get { return Bar.RowIndex; } set { Bar.RowIndex = value; } }
        public override int Top { get { return Bar.Top; } set { Bar.Top = value; } }
        public override BarType Type { get { return EnumConverter.ToBarType(Bar.Type); } }
        public override bool Visible { get { return Bar.Visible; } set { Bar.Visible = value; } }
        public override int Width { get { return Bar.Width; } set { Bar.Width = value; } }

        #endregion

        #region Public methods

        /// <summary>
        /// Yields one wrapper per interop control, in the interop collection's order, getting each
        /// from GetControl at the moment it is reached.
        /// </summary>
        public override IEnumerator<IMenuControl> GetEnumerator()
        {
            foreach (VSStage.CommandBarControl control in Bar.Controls)
                yield return VSCore.Manager.Menus.GetControl(control);
        }

        #endregion

        #region Internal members

        /// <summary>
        /// Every member goes through this property, so a null _Bar shows up as
        /// ObjectDisposedException rather than NullReferenceException.
        /// </summary>
        internal VSStage.CommandBar Bar
        {
            get
            {
                if (_Bar == null)
                    throw new ObjectDisposedException("Bar");
                return _Bar;
            }
        } 
        #endregion

    #region Controls
        #region Public methods
        /// <summary>
        /// The Add arguments are, in order, Type, Id, Parameter, Before and Temporary. With Id,
        /// Parameter and Before omitted, the control is appended after the last one, and true in
        /// the last slot makes it temporary.
        /// </summary>
        public override IMenuControl Add(ControlType type)
        {
            int index = Bar.Controls.Count;

            object oType = EnumConverter.ToMsoControlType(type);
            object adjacent = System.Type.Missing;
            object temporary = System.Type.Missing;
            object missing = true;

            VSStage.CommandBarControl control = Bar.Controls.Add(oType, adjacent, temporary, adjacent, missing);
                 // Dynamic Popup Creation : Fix popup creation in VS2012+     
            if (type == ControlType.Button)
                RemoveOddPopup(Bar.Controls);
            // The new control is enabled and made visible before its wrapper is returned.
            control.Enabled = true;
            control.Visible = true;
            return VSCore.Manager.Menus.GetControl(control);
        }
            
        /// <summary>
        /// Hides, but does not delete, each popup in the collection whose caption is null or empty;
        /// a null collection is ignored. Add calls it only after adding a Button.
        /// </summary>
        void RemoveOddPopup(VSStage.CommandBarControls cts)
        {
            if (cts == null)
                return;
            foreach (VSStage.CommandBarControl control in cts)
            {
                VSStage.CommandBarPopup popup = control as VSStage.CommandBarPopup;
                if (popup != null && String.IsNullOrEmpty(control.Caption))
                    popup.Visible = false;
            }
        }

        /// <summary>
        /// ControlType.Custom and a null tag become Type.Missing, so FindControl ignores that
        /// criterion; Id and Visible are always omitted. Returns null when nothing matches.
        /// </summary>
        public override IMenuControl Find(ControlType type, String tag, bool recursive)
        {
            object oType = (type == ControlType.Custom) ? System.Type.Missing : (object)EnumConverter.ToMsoControlType(type);
            object id = System.Type.Missing;
            object oTag = (tag == null) ? System.Type.Missing : (object)tag;
            object visible = System.Type.Missing;
            object recurs = recursive;

            VSStage.CommandBarControl control = Bar.FindControl(oType, id, oTag, visible, recurs);

            if (control != null)
                return VSCore.Manager.Menus.GetControl(control);
            return null;
        }

        /// <summary>
        /// Unlike Find, a null argument is rejected here instead of being treated as "any caption".
        /// </summary>
        public override IMenuControl FindByCaption(ControlType type, String caption, bool recursive)
        {
            if (caption == null)
                throw new ArgumentNullException("caption");
            return FindByCaption(Bar, type, caption, recursive);
        }

        /// <summary>
        /// Valid indices are 0 to Count-1, so Insert cannot append at the end, and on an empty bar
        /// every index throws. Example: index 0 becomes Before 1, so the new temporary control is
        /// placed first.
        /// </summary>
        public override IMenuControl Insert(int index, ControlType type)
        {
            VSStage.CommandBarControls Controls = Bar.Controls;
            if ((index < 0) || (index >= Controls.Count))
                throw new ArgumentOutOfRangeException("index", index, String.Format("index is out of range. Valid values are 0 to {0}", (Controls.Count - 1)));
            // Collections start at 1.
            index++;
            object oType = EnumConverter.ToMsoControlType(type);
            VSStage.CommandBarControl control = Controls.Add(oType, System.Type.Missing, System.Type.Missing, index, true);
            return VSCore.Manager.Menus.GetControl(control);
        }

        /// <summary>
        /// Example: RemoveAt(2) deletes the interop item at position 3. Passing false to Delete
        /// makes the removal not temporary.
        /// </summary>
        public override void RemoveAt(int index)
        {
            VSStage.CommandBarControls Controls = Bar.Controls;
            if ((index < 0) || (index >= Controls.Count))
                throw new ArgumentOutOfRangeException("index", index, String.Format("index is out of range. Valid values are 0 to {0}", (Controls.Count - 1)));
            // Collections start at 1.
            index++;
            Controls[index].Delete(false);
        }
        #endregion

        #region Public properties
        /// <summary>
        /// Counts only direct controls of this bar, not controls inside its popups.
        /// </summary>
        public override int Count { get { return Bar.Controls.Count; } }
        /// <summary>
        /// Zero-based like Index. Example: this[0] reads interop item 1, and on a bar with three
        /// controls this[3] throws.
        /// </summary>
        public override IMenuControl this[int index]
        {
            get
            {
                VSStage.CommandBarControls Controls = Bar.Controls;
                if ((index < 0) || (index >= Controls.Count))
                    throw new ArgumentOutOfRangeException("index", index, String.Format("index is out of range. Valid values are 0 to {0}", (Controls.Count - 1)));
                // Collections start at 1.
                index++;
                return VSCore.Manager.Menus.GetControl(Controls[index]);
            }
        }
        #endregion
    #region FindByCaption
        /// <summary>
        /// Depth-first search in collection order that returns the first control whose caption is
        /// exactly equal (ordinal, case-sensitive). The type filter also applies to popups: a popup
        /// is searched only if it passes the filter, so a recursive search for any type other than
        /// Custom or a popup type never looks inside popups.
        /// </summary>
        private IMenuControl FindByCaption(VSStage.CommandBar bar, ControlType type, String caption, bool recursive)
        {
            IMenuControl foundControl = null;
            VSStage.CommandBarControls controls = bar.Controls;
            int count = controls.Count;
            // The interop collection is one-based, so the loop runs from 1 to Count inclusive.
            for (int i = 1; i <= count; i++)
            {
                VSStage.CommandBarControl control = controls[i];
                if ((type == ControlType.Custom) || (control.Type == EnumConverter.ToMsoControlType(type)))
                {
                    if (control.Caption == caption)
                    {
                        foundControl = VSCore.Manager.Menus.GetControl(control);
                        break;
                    }
                    if ((recursive) && (control is VSStage.CommandBarPopup))
                    {
                        // Searches the popup's own command bar with the same criteria and stops at
                        // the first match found there; otherwise the loop goes on with the next
                        // sibling.
                        foundControl = FindByCaption(((VSStage.CommandBarPopup)control).CommandBar, type, caption, recursive);
                        if (foundControl != null)
                            break;
                    }
                }
            }
            return foundControl;
        }
    #endregion

    #endregion
    }


}
