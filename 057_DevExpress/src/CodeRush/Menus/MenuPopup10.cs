/*
 * Wraps a popup command bar control and exposes its child bar as an IMenuPopup, forwarding every
 * collection and search member to the MenuBar returned by Bar. MoveTo wraps the base move in a
 * save and a restore of click handlers. SaveControlsState walks the child controls depth-first,
 * stores each captioned button's CodeRush click delegate and DTE click object in a ClickWrapper
 * keyed by caption, and removes those wrappers from the manager; RestoreControlsState walks the
 * moved popup the same way and reattaches handlers by caption. A Hashtable shared by one walk
 * keeps any control from being visited twice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.VisualStudio.CommandBars;
using System.Reflection;
using System.ComponentModel;
using DevExpress.CodeRush.Diagnostics;

namespace DevExpress.CodeRush.Menus
{
    public class MenuPopup10 : MenuControl10, IMenuPopup
    {
        /// <summary>
        /// Caption-keyed handlers gathered from nested popups during a save and read back when this
        /// popup is restored; null when no nested popup was saved.
        /// </summary>
        Dictionary<string, ClickWrapper> popupHandlers;

        internal MenuPopup10(CommandBarPopup popup) : base(popup)
        {
        }

        internal CommandBarPopup Popup
        {
            get { return (CommandBarPopup)Control; }
        }

        public MenuBar Bar
        {
            get
            {
                // A popup without a child command bar yields null; otherwise this returns the
                // manager's wrapper for that bar.
                CommandBar bar = this.Popup.CommandBar;
                if (bar == null)
                    return null;
                return VSCore.Manager.Menus.GetBar(bar);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public OLEMenuGroup OLEMenuGroup
        {
            get
            {
                return EnumConverter.ToOLEMenuGroup(Popup.OLEMenuGroup);
            }
            set
            {
                Popup.OLEMenuGroup = EnumConverter.ToMsoOLEMenuGroup(value);
            }
        }

        #region Method Used To Preserve Popup State
        private Dictionary<string, ClickWrapper> SaveControlsState()
        {
            Hashtable controls = new Hashtable();
            return SaveControlsState(controls);
        }
        /// <summary>
        /// Worked example: popup P holds button "A" and sub-popup S with button "B". Saving P
        /// returns {A}, while the recursive call for S returns {B}, which becomes P.popupHandlers;
        /// restoring P later reattaches A from the returned dictionary and B from P.popupHandlers.
        /// </summary>
        private Dictionary<string, ClickWrapper> SaveControlsState(Hashtable controls)
        {
            // Find poped up controls first.
            Dictionary<string, ClickWrapper> ourHandlers = new Dictionary<string, ClickWrapper>();
            for (int i = 0; i < Bar.Count; i++)
            {
                IMenuControl control = Bar[i];
                if (control != null)
                {
                    // If control is encountered for the first time
                    if (!(controls.ContainsKey(control)))
                    {
                        // Hashtable keys use the wrappers' Equals and GetHashCode, so two wrappers
                        // of the same command bar object of the same type count as one visit.
                        controls.Add(control, control);
                        // If control is MenuPopup10, call it's save state method
                        if (control is MenuPopup10)
                        {
                            MenuPopup10 popup = (MenuPopup10)control;
                            // The recursion shares the visited table, so a control reachable by
                            // several paths is saved once. The sub-popup's own nested handlers are
                            // read before its wrapper is removed from the manager, then assigned
                            // to the wrapper that Bar[i] returns after the removal.
                            Dictionary<string, ClickWrapper> newKeys = popup.SaveControlsState(controls);
                            // Store returned click handlers
                            if (popupHandlers == null)
                                popupHandlers = newKeys;
                            else
                            {// Add resulted to the current
                                // When handlers are merged, the one already stored for a caption
                                // is kept.
                                foreach (string key in newKeys.Keys)
                                {
                                    ClickWrapper handler = newKeys[key];
                                    if (!(popupHandlers.ContainsKey(key)))
                                        popupHandlers.Add(key, handler);
                                }
                            }

                            // Get click handler of the sub-popup
                            Dictionary<string, ClickWrapper> subPopupHandlers = popup.popupHandlers;
                            ((MenuManager10)VSCore.Manager.Menus).RemoveTheObject(popup);
                            // Give it to it
                            ((MenuPopup10)Bar[i]).popupHandlers = subPopupHandlers;
                        }
                        else
                        {
                            MenuButton10 button = control as MenuButton10;
                            if (button != null)
                            {
                                // Only MenuButton10 children with a non-empty caption are recorded
                                // and removed; other controls and buttons without a caption stay
                                // registered unchanged.
                                if (!String.IsNullOrEmpty(button.Caption))
                                {
                                    // Store click manager for the button
                                    ClickWrapper manager = new ClickWrapper(button);
                                    // Captions are the keys; on a duplicate caption in the
                                    // same bar the first handler found is kept.
                                    if (!(ourHandlers.ContainsKey(button.Caption)))
                                        ourHandlers.Add(button.Caption, manager);
                                    // Remove button from the collection
                                    ((MenuManager10)VSCore.Manager.Menus).RemoveTheObject(button);
                                }
                            }
                        }
                    }
                }
            }
            // Holds only this level's buttons; the handlers of nested popups went into
            // popupHandlers.
            return ourHandlers;
        }
        private void RestoreControlsState(Dictionary<string, ClickWrapper> storedHandlers)
        {
            Hashtable controls = new Hashtable();
            RestoreControlsState(storedHandlers, controls);
        }
        /// <summary>
        /// Direct buttons take their handlers from storedHandlers, while a nested popup is restored
        /// with this popup's popupHandlers and then enabled if it reports disabled. When
        /// popupHandlers is null, a nested popup falls to the else branch, where the MenuButton10
        /// cast yields null, so it is skipped.
        /// </summary>
        private void RestoreControlsState(Dictionary<string, ClickWrapper> storedHandlers, Hashtable controls)
        {
            // Find poped up controls first.
            for (int i = 0; i < Bar.Count; i++)
            {
                IMenuControl control = Bar[i];
                if (control != null)
                {
                    // If control is encountered for the first time
                    if (!(controls.ContainsKey(control)))
                    {
                        controls.Add(control, control);
                        // If control is MenuPopup10, call it's save state method
                        if ((control is MenuPopup10) && (popupHandlers != null))
                        {
                            MenuPopup10 popup = (MenuPopup10)control;
                            popup.RestoreControlsState(popupHandlers, controls);
                            // Enabled is written on the raw popup object rather than through the
                            // wrapper's setter, so no retry timer is involved.
                            if (!(popup.Enabled))
                                popup.Popup.Enabled = true;

                        }
                        else
                        {
                            MenuButton10 button = control as MenuButton10;
                            if (button != null)
                            {
                                // Buttons whose caption is empty or was not saved keep whatever
                                // handlers they already have.
                                if ((!String.IsNullOrEmpty(button.Caption)) && (storedHandlers.ContainsKey(button.Caption)))
                                {
                                    // Write back stored click manager
                                    ClickWrapper manager = storedHandlers[button.Caption];
                                    if (manager != null)
                                        manager.RestoreButton(button);
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// The save must run before base.MoveTo; the caption keys let handlers be matched to the
        /// controls under the moved popup, whose wrappers may no longer be the same objects.
        /// </summary>
        public override void MoveTo(MenuBar bar, int index)
        {
            // Get handlers and wrappers that hold them
            Dictionary<string, ClickWrapper> wrappers = SaveControlsState();
            // Call real move
            base.MoveTo(bar, index);
            // Return wrappers to objects
            RestoreControlsState(wrappers);
        }

        /// <summary>
        /// Captures a button's two click sources when created and writes them onto a button later:
        /// the CodeRush event delegate from GetClick, and the DTE click object read by reflection
        /// from the runtime object behind the command bar button.
        /// </summary>
        class ClickWrapper
        {
            public ClickWrapper(MenuButton10 button)
            {
                if (button.ClickAssigned)
                    CRClick = button.GetClick();

                DteClick = GetDteClickObject(button);
            }

            /// <summary>
            /// Exact, case-sensitive name match over the type's public properties; an empty name
            /// gives null.
            /// </summary>
            private PropertyInfo FindPropertyInfo(Type marshType, string name)
            {
                if (String.IsNullOrEmpty(name))
                    return null;

                PropertyInfo[] marshProperties = marshType.GetProperties();
                foreach (PropertyInfo mtp in marshProperties)
                {
                    if (String.Compare(mtp.Name, name, false) == 0)
                        return mtp;
                }
                return null;
            }

            /// <summary>
            /// Finds the MarshaledObject property on the button's runtime type, reads the object
            /// behind it, and looks there for a non-public instance field named Click, then _click.
            /// Both outputs stay null when the property or its value is missing, and fieldInfo is
            /// null when neither field exists.
            /// </summary>
            void GetFieldInfo(CommandBarButton button, out object real, out FieldInfo fieldInfo)
            {
                real = null;
                fieldInfo = null;

                Type type = button.GetType();
                PropertyInfo realProp = FindPropertyInfo(type, "MarshaledObject");

                if (realProp == null)
                    return;

                real = realProp.GetValue(button, null);

                if (real == null)
                    return;

                Type realType = real.GetType();
                fieldInfo = realType.GetField("Click", BindingFlags.NonPublic | BindingFlags.Instance);
                if (fieldInfo == null)
                    fieldInfo = realType.GetField("_click", BindingFlags.NonPublic | BindingFlags.Instance);
            }

            /// <summary>
            /// Null when the wrapper is null, its control is not a CommandBarButton, or
            /// GetFieldInfo finds nothing; otherwise the current value of that field.
            /// </summary>
            private object GetDteClickObject(MenuButton10 button)
            {
                if (button == null)
                    return null;

                CommandBarButton realButton = button.Control as CommandBarButton;
                if (realButton == null)
                    return null;

                object real;
                FieldInfo fieldInfo;
                GetFieldInfo(realButton, out real, out fieldInfo);

                if (fieldInfo == null || real == null)
                    return null;

                return fieldInfo.GetValue(real);
            }

            /// <summary>
            /// Writes the value through the same reflected field GetDteClickObject reads, and does
            /// nothing when that field cannot be found.
            /// </summary>
            private void SetDteClickObject(MenuButton10 button, object value)
            {
                if (button == null)
                    return;

                CommandBarButton realButton = button.Control as CommandBarButton;
                if (realButton == null)
                    return;

                object real;
                FieldInfo fieldInfo;
                GetFieldInfo(realButton, out real, out fieldInfo);

                if (fieldInfo != null && real != null)
                    fieldInfo.SetValue(real, value);
            }

            /// <summary>
            /// The button is marked hooked before the DTE click object is written back, and the
            /// CodeRush delegate is then added to its Click event; each step is skipped when
            /// nothing was captured for it.
            /// </summary>
            public void RestoreButton(MenuButton10 button)
            {
                if (button == null)
                    return;

                // Restore previously set by VS click handler
                if (this.DteClick != null)
                {
                    button.SetClickHooked();
                    SetDteClickObject(button, this.DteClick);
                }

                if (CRClick != null)
                    button.Click += CRClick;
            }

            public object DteClick { get; private set; }
            public MenuButtonClickEventHandler CRClick { get; private set; }
        }

        #region IMenuPopup Members

        /// <summary>
        /// Every IMenuPopup member below forwards to Bar, which is looked up again on each call.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public IEnumerator<IMenuControl> GetEnumerator()
        {
            return Bar.GetEnumerator();
        }

        public IMenuControl Add(ControlType type)
        {
            return Bar.Add(type);
        }

        public IMenuButton AddButton()
        {
            return Bar.AddButton();
        }

        public IMenuComboBox AddComboBox()
        {
            return Bar.AddComboBox();
        }

        public IMenuControl AddDropdown()
        {
            return Bar.AddDropdown();
        }

        public IMenuControl AddEdit()
        {
            return Bar.AddEdit();
        }

        public IMenuPopup AddPopup()
        {
            return Bar.AddPopup();
        }

        public IMenuControl Find(ControlType type, string tag, bool recursive)
        {
            return Bar.Find(type, tag, recursive);
        }

        public IMenuControl Find(ControlType type, string tag)
        {
            return Bar.Find(type, tag);
        }

        public IMenuControl Find(ControlType type, bool recursive)
        {
            return Bar.Find(type, recursive);
        }

        public IMenuControl Find(ControlType type)
        {
            return Bar.Find(type);
        }

        public IMenuControl Find(string tag, bool recursive)
        {
            return Bar.Find(tag, recursive);
        }

        public IMenuControl Find(string tag)
        {
            return Bar.Find(tag);
        }

        public IMenuControl FindByCaption(ControlType type, string caption, bool recursive)
        {
            return Bar.FindByCaption(type, caption, recursive);
        }

        public IMenuControl FindByCaption(ControlType type, string caption)
        {
            return Bar.FindByCaption(type, caption);
        }

        public IMenuControl FindByCaption(string caption, bool recursive)
        {
            return Bar.FindByCaption(caption, recursive);
        }

        public IMenuControl FindByCaption(string caption)
        {
            return Bar.FindByCaption(caption);
        }

        public IMenuControl FindByCommandName(string commandName)
        {
            return Bar.FindByCommandName(commandName);
        }

        public IMenuControl Insert(int index, ControlType type)
        {
            return Bar.Insert(index, type);
        }

        public void Remove(IMenuControl control)
        {
            Bar.Remove(control);
        }

        public void RemoveAt(int index)
        {
            Bar.RemoveAt(index);
        }

        public int Count
        {
            get { return Bar.Count; }
        }

        public bool IsEmpty
        {
            get { return Bar.IsEmpty; }
        }

        public IMenuControl this[int index]
        {
            get { return Bar[index]; }
        }
        #endregion
    }

}
