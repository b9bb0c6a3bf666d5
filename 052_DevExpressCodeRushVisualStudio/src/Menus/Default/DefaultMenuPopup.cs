/*
 * A popup menu control with no children, built on DefaultMenuControl. Add, Insert and the typed
 * Add helpers create a new default control of the kind that matches the requested ControlType, but
 * keep nothing. So enumeration yields no items, Count is 0, IsEmpty is true, every Find and
 * FindByCaption overload returns null, and the indexer always throws. Bar returns a fresh
 * DefaultMenuBar on each read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.CodeRush.VisualStudio.Menus.Default
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class DefaultMenuPopup : DefaultMenuControl, IMenuPopup
    {
        #region IMenuPopup Members
        public MenuBar Bar
        {
            get { return new DefaultMenuBar(); }
        }

        public OLEMenuGroup OLEMenuGroup
        {
            get
            {
                return OLEMenuGroup.Unknown;
            }
            set
            {
            }
        }

        #endregion

        #region IMenuContainer Members
        /// <summary>
        /// The non-generic enumerator forwards to the generic one, so both are empty.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public IEnumerator<IMenuControl> GetEnumerator()
        {
            // yield break makes an iterator that ends at once without producing a control.
            yield break;
        }

        public IMenuControl Add(ControlType type)
        {
            // The type decides the class. Button gives a DefaultMenuButton, and the five popup
            // kinds give a DefaultMenuPopup. ComboBox and Dropdown give a DefaultMenuComboBox, and
            // any other type, such as Edit, falls back to a plain DefaultMenuControl.
            switch (type)
            {
                case ControlType.Button:
                    {
                        return new DefaultMenuButton();
                    }
                case ControlType.ButtonPopup:
                case ControlType.GraphicPopup:
                case ControlType.Popup:
                case ControlType.SplitButtonMRUPopup:
                case ControlType.SplitButtonPopup:
                    {
                        return new DefaultMenuPopup();
                    }
                case ControlType.ComboBox:
                case ControlType.Dropdown:
                    {
                        return new DefaultMenuComboBox();
                    }
                default:
                    {
                        return new DefaultMenuControl();
                    }
            }
        }

        public IMenuButton AddButton()
        {
            // The casts in AddButton, AddComboBox and AddPopup hold because Add maps Button,
            // ComboBox and Popup to classes that implement those interfaces.
            return (IMenuButton)Add(ControlType.Button);
        }

        public IMenuComboBox AddComboBox()
        {
            return (IMenuComboBox)Add(ControlType.ComboBox);
        }

        public IMenuControl AddDropdown()
        {
            // Dropdown maps to the combo box class, but it is returned only as IMenuControl.
            return Add(ControlType.Dropdown);
        }

        public IMenuControl AddEdit()
        {
            return Add(ControlType.Edit);
        }

        public IMenuPopup AddPopup()
        {
            return (IMenuPopup)Add(ControlType.Popup);
        }

        public IMenuControl Find(ControlType type, string tag, bool recursive)
        {
            return null;
        }

        public IMenuControl Find(ControlType type, string tag)
        {
            return null;
        }

        public IMenuControl Find(ControlType type, bool recursive)
        {
            return null;
        }

        public IMenuControl Find(ControlType type)
        {
            return null;
        }

        public IMenuControl Find(string tag, bool recursive)
        {
            return null;
        }

        public IMenuControl Find(string tag)
        {
            return null;
        }

        public IMenuControl FindByCaption(ControlType type, string caption, bool recursive)
        {
            return null;
        }

        public IMenuControl FindByCaption(ControlType type, string caption)
        {
            return null;
        }

        public IMenuControl FindByCaption(string caption, bool recursive)
        {
            return null;
        }

        public IMenuControl FindByCaption(string caption)
        {
            return null;
        }

        public IMenuControl FindByCommandName(string commandName)
        {
            return null;
        }

        /// <summary>
        /// The index is ignored; the control is created as by Add and not placed anywhere.
        /// </summary>
        public IMenuControl Insert(int index, ControlType type)
        {
            return Add(type);
        }

        /// <summary>
        /// Nothing is stored, so there is nothing to remove.
        /// </summary>
        public void Remove(IMenuControl control)
        {
        }

        public void RemoveAt(int index)
        {
        }

        public int Count
        {
            get { return 0; }
        }

        public bool IsEmpty
        {
            get { return true; }
        }

        public IMenuControl this[int index]
        {
            // Count is always 0, so every index is out of range and reading throws
            // ArgumentOutOfRangeException.
            get { throw new ArgumentOutOfRangeException("index", index, "Argument out of range."); }
        }
        #endregion
    }
}
