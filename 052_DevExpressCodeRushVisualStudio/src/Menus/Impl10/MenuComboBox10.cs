/*
 * Wraps a Visual Studio command-bar combo box and translates between its one-based list positions
 * and the zero-based indices of the public API. AddItem, RemoveItem, the indexer and SelectedIndex
 * each shift by one. The Change event keeps its own subscriber list and calls the hook helpers
 * whenever subscribers are added or removed. DeleteControl unhooks before the base class deletes
 * the control. Raising Change reuses one cached argument object, which is filled before and
 * cleared after each call.
 */
namespace DevExpress.CodeRush.VisualStudio.Menus.Impl10
{
    using System;
    using Microsoft.VisualStudio.CommandBars;

    /// <summary>
    /// Represents a ComboBox in a Visual Studio menu or toolbar.
    /// </summary>
    public partial class MenuComboBox10 : MenuControl10, IMenuComboBox
    {
        #region Fields

        bool _ChangeHooked;
        /// <summary>
        /// Subscribers to Change; ehChange returns at once while this is null.
        /// </summary>
        MenuComboBoxEventHandler _Change;
        /// <summary>
        /// Created lazily by ChangeArgs and reused for every raised event.
        /// </summary>
        MenuComboBoxEventArgs _ChangeArgs;

        #endregion

        #region Constructors

        internal MenuComboBox10(CommandBarComboBox comboBox)
            : base(comboBox)
        {
            
        }

        #endregion

        #region Internal and Private methods

        /// <summary>
        /// Handles the underlying control's change notification. It fills the shared args from this
        /// combo box, calls the subscribers, then clears the values so the cached object holds
        /// nothing between events. Values read from the args after the call returns are therefore
        /// gone.
        /// </summary>
        void ehChange(CommandBarComboBox Ctrl)
        {
            if (_Change == null)
                return;

            MenuComboBoxEventArgs args = ChangeArgs;
            args.SetValues(this);
            _Change(this, args);
            args.ClearValues();
        }

        MenuComboBoxEventArgs ChangeArgs
        {
            get
            {
                if (_ChangeArgs == null)
                    _ChangeArgs = new MenuComboBoxEventArgs();

                return _ChangeArgs;
            }
        }

        /// <summary>
        /// Unhooks first so the change notification is detached while the control still exists,
        /// then lets the base class delete it.
        /// </summary>
        protected override void DeleteControl()
        {
            UnhookChangeIfNeeded();
            base.DeleteControl();
        }

        /// <summary>
        /// The cast of the base Control is valid because the constructor only accepts a
        /// CommandBarComboBox.
        /// </summary>
        internal CommandBarComboBox ComboBox
        {
            get
            {
                return (CommandBarComboBox)Control;
            }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// A null text is rejected before reaching the control. The zero-based index is then
        /// converted to the control's one-based position, so 0 becomes 1.
        /// </summary>
        public void AddItem(string text, int index)
        {
            if (text==null)
                throw new ArgumentNullException("text");

            index++;
            ComboBox.AddItem(text, index);
        }

        /// <summary>
        /// Passes -1, which the shift in AddItem(string, int) turns into 0.
        /// </summary>
        public void AddItem(string text)
        {
            AddItem(text, -1);
        }

        public void Clear()
        {
            ComboBox.Clear();
        }

        /// <summary>
        /// Uses the same zero-to-one-based shift, so RemoveItem(0) removes list entry 1.
        /// </summary>
        public void RemoveItem(int index)
        {
            index++;
            ComboBox.RemoveItem(index);
        }

        #endregion

        #region Public properties

        public int Count
        {
            get { return ComboBox.ListCount; }
        }

        public int DropDownLines
        {
            get
            {
                return ComboBox.DropDownLines;
            }
            set
            {
                // The drop-down size is written only for custom controls of combo or
                // auto-complete type; for any other control the assignment is silently ignored.
                if (!BuiltIn)
                    if (Type == ControlType.ComboBox || Type == ControlType.AutoCompleteCombo)
                        ComboBox.DropDownLines = value;
            }
        }

        public int DropDownWidth
        {
            get
            {
                return ComboBox.DropDownWidth;
            }
            // Guarded like DropDownLines: built-in controls and other control types ignore the
            // value.
            set
            {
                if (!BuiltIn)
                    if (Type == ControlType.ComboBox || Type == ControlType.AutoCompleteCombo)
                        ComboBox.DropDownWidth = value;
            }
        }

        public int HeaderCount
        {
            get
            {
                return ComboBox.ListHeaderCount;
            }
            set
            {
                ComboBox.ListHeaderCount = value;
            }
        }

        /// <summary>
        /// A zero-based view of ListIndex. ListIndex 3 reads as 2 and ListIndex 0 reads as -1;
        /// setting -1 writes 0.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return ComboBox.ListIndex - 1;
            }
            set
            {
                ComboBox.ListIndex = value + 1;
            }
        }

        public ComboStyle Style
        {
            get
            {
                return EnumConverter.ToComboStyle(ComboBox.Style);
            }
            set
            {
                ComboBox.Style = EnumConverter.ToMsoComboStyle(value);
            }
        }

        public string Text
        {
            get
            {
                return ComboBox.Text;
            }
            set
            {
                ComboBox.Text = value;
            }
        }

        /// <summary>
        /// Valid indices run from 0 to Count - 1. With Count 3, index 2 reads List[3] and index 3
        /// throws.
        /// </summary>
        public string this[int index]
        {
            get
            {
                if (index < 0 || index >= Count)
                    throw new ArgumentOutOfRangeException("index", index, string.Format("index is out of range. Valid values are 0 to {0}", Count - 1));

                index++;
                return ComboBox.List[index];
            }
            set
            {
                if (index < 0 || index >= Count)
                    throw new ArgumentOutOfRangeException("index", index, string.Format("index is out of range. Valid values are 0 to {0}", Count - 1));

                index++;
                ComboBox.List[index] = value;
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Adding or removing a handler updates the subscriber list first and then calls the hook
        /// or unhook helper, so the helpers see the updated list.
        /// </summary>
        public event MenuComboBoxEventHandler Change
        {
            add
            {
                _Change += value;
                HookChangeIfNeeded();
            }
            remove
            {
                _Change -= value;
                UnhookChangeIfNeeded();
            }
        }
        #endregion
    }
}
