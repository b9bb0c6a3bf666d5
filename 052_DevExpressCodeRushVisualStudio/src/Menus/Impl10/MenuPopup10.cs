/*
 * Wraps a Visual Studio popup menu and exposes its contents by forwarding every container member
 * to the command bar behind the popup. Moving a popup goes through a save-and-restore cycle.
 * Before the move, the click handlers of each captioned button are captured per caption, nested
 * popups are walked recursively, and the wrappers are removed from the manager. After the move,
 * buttons found under the same captions get their handlers back. Each handler is captured in two
 * forms: the button's own Click handler, and the handler held in a private field of the interop
 * object, read through reflection.
 */
namespace DevExpress.CodeRush.VisualStudio.Menus.Impl10
{
    using System.Collections.Generic;
    using System.Collections;
    using System.Reflection;
    using Microsoft.VisualStudio.CommandBars;

    /// <summary>
    /// Represents a popup menu in a Visual Studio menu bar.
    /// </summary>
    public class MenuPopup10 : MenuControl10, IMenuPopup
    {
        /// <summary>
        /// Holds both click handlers of one button so they can be reattached to the button that
        /// carries the same caption after a move.
        /// </summary>
        private class ClickWrapper
        {
            /// <summary>
            /// The button's own handler is taken only when one is assigned. The DTE handler is read
            /// through reflection and may be null.
            /// </summary>
            public ClickWrapper(MenuButton10 button)
            {
                if (button.ClickAssigned)
                    CRClick = button.GetClick();
                DteClick = GetDteClickObject(button);
            }

            /// <summary>
            /// Scans the public properties for an exact, case-sensitive name match; an empty name
            /// gives null.
            /// </summary>
            private PropertyInfo FindPropertyInfo(System.Type marshType, string name)
            {
                if ((string.IsNullOrEmpty(name)))
                    return null;
                PropertyInfo[] infos = marshType.GetProperties();
                foreach (PropertyInfo info in infos)
                {
                    if (string.Compare(info.Name, name, false) == 0)
                        return info;
                }
                return null;
            }

            /// <summary>
            /// Reads the object behind the button's MarshaledObject property and looks on its type
            /// for a non-public instance field named Click, falling back to _click. Both outputs
            /// stay null when the property or its value is absent. fieldInfo is null when neither
            /// field exists.
            /// </summary>
            private void GetFieldInfo(CommandBarButton button, out object real, out FieldInfo fieldInfo)
            {
                real = null;
                fieldInfo = null;
                System.Type btnType = button.GetType();
                PropertyInfo pi = FindPropertyInfo(btnType, "MarshaledObject");
                if (pi == null)
                    return;
                real = pi.GetValue(button, null);
                if (real == null)
                    return;
                System.Type realType = real.GetType();
                fieldInfo = realType.GetField("Click", BindingFlags.Instance | BindingFlags.NonPublic);
                if (fieldInfo == null)
                    fieldInfo = realType.GetField("_click", BindingFlags.Instance | BindingFlags.NonPublic);
            }

            /// <summary>
            /// Returns the value of that private field. It returns null when the button is not a
            /// CommandBarButton or the field cannot be reached.
            /// </summary>
            private object GetDteClickObject(MenuButton10 button)
            {
                if (button == null) return null;
                CommandBarButton cmdButton = button.Control as CommandBarButton;
                if (cmdButton == null) return null;
                object real;
                FieldInfo fieldInfo;
                this.GetFieldInfo(cmdButton, out real, out fieldInfo);
                if (fieldInfo == null || real == null)
                    return null;

                return fieldInfo.GetValue(real);
            }

            /// <summary>
            /// Writes the field only when both the object and the field were found; otherwise
            /// nothing changes.
            /// </summary>
            private void SetDteClickObject(MenuButton10 button, object value)
            {
                if (button == null) return;
                CommandBarButton cmdButton = button.Control as CommandBarButton;
                if (cmdButton == null) return;
                object real;
                FieldInfo fieldInfo;
                this.GetFieldInfo(cmdButton, out real, out fieldInfo);
                if (fieldInfo != null && real != null)
                    fieldInfo.SetValue(real, value);
            }

            /// <summary>
            /// Marks the button's click as hooked before writing the saved DTE handler into its
            /// field, then re-adds the saved Click handler.
            /// </summary>
            public void RestoreButton(MenuButton10 button)
            {
                if (button == null) return;
                if (DteClick != null)
                {
                    button.SetClickHooked();
                    this.SetDteClickObject(button, this.DteClick);
                }
                if (CRClick != null)
                    button.Click += CRClick;
            }

            public object DteClick { get; private set; }
            public MenuButtonClickEventHandler CRClick { get; private set; }
        }

        /// <summary>
        /// Handlers of buttons found in nested popups, merged by caption, with the first entry for
        /// a caption kept. Filled during SaveControlsState and passed to nested popups during
        /// restore.
        /// </summary>
        Dictionary<string, ClickWrapper> popupHandlers;

        #region Constructors

        internal MenuPopup10(CommandBarPopup popup)
            : base(popup)
        {
        }
        #endregion

        #region Internal and Private properties

        /// <summary>
        /// The cast is valid because the constructor only takes a CommandBarPopup.
        /// </summary>
        internal CommandBarPopup Popup
        {
            get
            {
                return (CommandBarPopup)Control;
            }
        }
        #endregion

        #region Public properties

        /// <summary>
        /// Gets the menu bar object that represents this popup menu.
        /// </summary>
        public MenuBar Bar
        {
            // Returns null when the popup has no command bar or no manager is active. Otherwise it
            // returns the manager's wrapper for that bar.
            get
            {
                CommandBar bar = Popup.CommandBar;
                if (bar == null)
                    return null;

                if (MenuManager.ActiveManager == null)
                    return null;

                return MenuManager.ActiveManager.GetBar(bar);
            }
        }

        /// <summary>
        /// Gets or sets the menu group onto which the popup control is merged during an OLE in-place activation.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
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
        #endregion

        #region Public methods

        /// <summary>
        /// Starts the walk with an empty visited set.
        /// </summary>
        private Dictionary<string, ClickWrapper> SaveControlsState()
        {
            Hashtable controls = new Hashtable();
            return SaveControlsState(controls);
        }

        /// <summary>
        /// Walks this popup's bar, using the shared Hashtable to mark visited wrappers so a control
        /// reached twice is processed once. Captioned buttons are saved under their caption and
        /// removed from the manager. A nested popup is walked with the same set, its result is
        /// merged into popupHandlers, and it too is removed. Buttons without a caption are left
        /// alone and get nothing back after the move.
        /// </summary>
        private Dictionary<string, ClickWrapper> SaveControlsState(Hashtable controls)
        {
            Dictionary<string, ClickWrapper> storedHandlers = new Dictionary<string, ClickWrapper>();
            for (int i = 0; i < this.Bar.Count; i++)
            {
                IMenuControl control = this.Bar[i];
                if (control != null && !controls.ContainsKey(control))
                {
                    controls.Add(control, control);
                    MenuPopup10 popup = control as MenuPopup10;
                    if (popup != null)
                    {
                        // The nested popup returns its own direct buttons' handlers, which are
                        // merged here.
                        System.Collections.Generic.Dictionary<string, ClickWrapper> popupStoredHandlers = popup.SaveControlsState(controls);
                        if (this.popupHandlers == null)
                        {
                            this.popupHandlers = popupStoredHandlers;
                        }
                        else
                        {
                            foreach (string key in popupStoredHandlers.Keys)
                            {
                                ClickWrapper itemPopup = popupStoredHandlers[key];
                                if (!this.popupHandlers.ContainsKey(key))
                                    this.popupHandlers.Add(key, itemPopup);
                            }
                        }

                        // Saved before removal and then assigned to whatever wrapper Bar[i]
                        // returns afterwards, so the nested popup's collected handlers stay
                        // reachable after its wrapper is removed from the manager.
                        Dictionary<string, ClickWrapper> popupsClick = popup.popupHandlers;
                        ((MenuManager10)MenuManager.ActiveManager).RemoveTheObject(popup);
                        ((MenuPopup10)this.Bar[i]).popupHandlers = popupsClick;
                    }
                    else
                    {
                        MenuButton10 button = control as MenuButton10;
                        if (button != null && !string.IsNullOrEmpty(button.Caption))
                        {
                            ClickWrapper clicks = new ClickWrapper(button);
                            // The first saved button wins when two buttons in the same popup share a caption.
                            if (!storedHandlers.ContainsKey(button.Caption))
                                storedHandlers.Add(button.Caption, clicks);
                            ((MenuManager10)MenuManager.ActiveManager).RemoveTheObject(button);
                        }
                    }
                }
            }
            return storedHandlers;
        }

        /// <summary>
        /// Uses a fresh visited set, separate from the one used when saving.
        /// </summary>
        private void RestoreControlsState(Dictionary<string, ClickWrapper> storedHandlers)
        {
            Hashtable controls = new Hashtable();
            RestoreControlsState(storedHandlers, controls);
        }

        /// <summary>
        /// A nested popup is restored from this popup's popupHandlers, not from storedHandlers,
        /// because its buttons' handlers were merged there during saving; the popup is then enabled
        /// if it was disabled. A button gets the handlers saved under its caption, and one whose
        /// caption has no saved entry gets nothing.
        /// </summary>
        private void RestoreControlsState(Dictionary<string, ClickWrapper> storedHandlers, Hashtable controls)
        {
            for (int i = 0; i < this.Bar.Count; i++)
            {
                IMenuControl control = this.Bar[i];
                if (control != null && !controls.ContainsKey(control))
                {
                    controls.Add(control, control);
                    MenuPopup10 popup = control as MenuPopup10;
                    // When popupHandlers is null, a nested popup falls into the else branch, where
                    // the button cast fails and it is skipped.
                    if (popup != null && popupHandlers != null)
                    {
                        popup.RestoreControlsState(this.popupHandlers, controls);
                        if (!popup.Enabled)
                            popup.Popup.Enabled = true;
                    }
                    else
                    {
                        MenuButton10 button = control as MenuButton10;
                        if (button != null)
                            if (!string.IsNullOrEmpty(button.Caption) && storedHandlers.ContainsKey(button.Caption))
                            {
                                ClickWrapper clicks = storedHandlers[button.Caption];
                                if (clicks != null)
                                    clicks.RestoreButton(button);
                            }
                    }
                }
            }
        }

        /// <summary>
        /// The order matters. Handlers are captured from the old controls before base.MoveTo
        /// replaces the wrapped control, and they are reattached only once the move is done.
        /// </summary>
        public override void MoveTo(MenuBar bar, int index)
        {
            Dictionary<string, ClickWrapper> storedHandlers = SaveControlsState();
            base.MoveTo(bar, index);
            RestoreControlsState(storedHandlers);
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Enumerates the controls of the popup's command bar; both enumerators forward to Bar.
        /// </summary>
        public System.Collections.Generic.IEnumerator<IMenuControl> GetEnumerator()
        {
            return this.Bar.GetEnumerator();
        }
        #endregion

        #region IMenuContainer Members

        /// <summary>
        /// From here on, each container member forwards to the popup's command bar wrapper, with
        /// that wrapper's indexing and search rules.
        /// </summary>
        public IMenuControl Add(ControlType type)
        {
            return this.Bar.Add(type);
        }

        public IMenuButton AddButton()
        {
            return this.Bar.AddButton();
        }

        public IMenuComboBox AddComboBox()
        {
            return this.Bar.AddComboBox();
        }

        public IMenuControl AddDropdown()
        {
            return this.Bar.AddDropdown();
        }

        public IMenuControl AddEdit()
        {
            return this.Bar.AddEdit();
        }

        public IMenuPopup AddPopup()
        {
            return this.Bar.AddPopup();
        }

        public IMenuControl Find(ControlType type, string tag, bool recursive)
        {
            return this.Bar.Find(type, tag, recursive);
        }

        public IMenuControl Find(ControlType type, string tag)
        {
            return this.Bar.Find(type, tag);
        }

        public IMenuControl Find(ControlType type, bool recursive)
        {
            return this.Bar.Find(type, recursive);
        }

        public IMenuControl Find(ControlType type)
        {
            return this.Bar.Find(type);
        }

        public IMenuControl Find(string tag, bool recursive)
        {
            return this.Bar.Find(tag, recursive);
        }

        public IMenuControl Find(string tag)
        {
            return this.Bar.Find(tag);
        }

        public IMenuControl FindByCaption(ControlType type, string caption, bool recursive)
        {
            return this.Bar.FindByCaption(type, caption, recursive);
        }

        public IMenuControl FindByCaption(ControlType type, string caption)
        {
            return this.Bar.FindByCaption(type, caption);
        }

        public IMenuControl FindByCaption(string caption, bool recursive)
        {
            return this.Bar.FindByCaption(caption, recursive);
        }

        public IMenuControl FindByCaption(string caption)
        {
            return this.Bar.FindByCaption(caption);
        }

        public IMenuControl FindByCommandName(string commandName)
        {
            return this.Bar.FindByCommandName(commandName);
        }

        public IMenuControl Insert(int index, ControlType type)
        {
            return this.Bar.Insert(index, type);
        }

        public void Remove(IMenuControl control)
        {
            this.Bar.Remove(control);
        }

        public void RemoveAt(int index)
        {
            this.Bar.RemoveAt(index);
        }

        public int Count
        {
            get { return this.Bar.Count; }
        }

        public bool IsEmpty
        {
            get { return this.Bar.IsEmpty; }
        }

        public IMenuControl this[int index]
        {
            get { return this.Bar[index]; }
        }

        #endregion
    }
}
