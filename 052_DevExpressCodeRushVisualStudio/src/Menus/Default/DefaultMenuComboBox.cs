/*
 * A combo box that holds no items, built on DefaultMenuControl; DefaultMenuPopup.Add creates it
 * for the ComboBox and Dropdown control types. AddItem, RemoveItem and Clear do nothing, and Count
 * stays 0. Every settable property reads back its fixed default, whatever was set.
 */
using System;
using System.ComponentModel;

namespace DevExpress.CodeRush.VisualStudio.Menus.Default
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class DefaultMenuComboBox : DefaultMenuControl, IMenuComboBox
    {
        #region IMenuComboBox Members
        public void AddItem(string text, int index)
        {
        }

        public void AddItem(string text)
        {
        }

        /// <summary>
        /// Subscribers are discarded, so Change never fires.
        /// </summary>
        public event MenuComboBoxEventHandler Change
        {
            add { }
            remove { }
        }

        public void Clear()
        {
        }

        public int Count
        {
            get { return 0; }
        }

        public int DropDownLines
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }

        public int DropDownWidth
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }

        public int HeaderCount
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }

        /// <summary>
        /// With no items, every index is out of range, so both reading and writing throw
        /// ArgumentOutOfRangeException instead of returning a default.
        /// </summary>
        public string this[int index]
        {
            get
            {
                throw new ArgumentOutOfRangeException("index", index, "Argument out of range.");
            }
            set
            {
                throw new ArgumentOutOfRangeException("index", index, "Argument out of range.");
            }
        }

        public int SelectedIndex
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }

        public ComboStyle Style
        {
            get
            {
                return ComboStyle.Unknown;
            }
            set
            {
            }
        }

        public string Text
        {
            get
            {
                return string.Empty;
            }
            set
            {
            }
        }

        public void RemoveItem(int index)
        {
        }
        #endregion
    }
}
