using System;
using System.ComponentModel;
using DevExpress.CodeRush.Menus;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// The old name of a menu bar: a wrapper around a MenuBar of DevExpress.CodeRush.Menus, whose
    /// controls it hands out in their Office* wrappers.
    /// </summary>
    [Obsolete("Use DevExpress.CodeRush.Menus.MenuBar")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class OfficeBar : IOfficeContainer
    {
        readonly MenuBar _Bar;

        internal OfficeBar(MenuBar aBar)
        {
            _Bar = aBar;
        }

        public OfficeControl Add(OfficeControlType aType)
        {
            return OfficeControl.Wrap(_Bar.Add((ControlType)aType));
        }
        /// <summary>
        /// Adds the control at the given place of the bar.
        /// </summary>
        public OfficeControl Add(OfficeControlType aType, int aPosition)
        {
            return OfficeControl.Wrap(_Bar.Insert(aPosition, (ControlType)aType));
        }
        public OfficeButton AddButton()
        {
            return (OfficeButton)OfficeControl.Wrap(_Bar.AddButton());
        }
        public OfficeComboBox AddComboBox()
        {
            return (OfficeComboBox)OfficeControl.Wrap(_Bar.AddComboBox());
        }
        public OfficeControl AddDropDown()
        {
            return OfficeControl.Wrap(_Bar.AddDropdown());
        }
        public OfficeControl AddEdit()
        {
            return OfficeControl.Wrap(_Bar.AddEdit());
        }
        public OfficePopup AddPopup()
        {
            return (OfficePopup)OfficeControl.Wrap(_Bar.AddPopup());
        }
        public OfficeControl Find(string caption)
        {
            return OfficeControl.Wrap(_Bar.FindByCaption(caption));
        }
        public OfficeControl Find(string caption, OfficeControlType type)
        {
            return OfficeControl.Wrap(_Bar.FindByCaption((ControlType)type, caption));
        }

        public MenuBar Bar
        {
            get { return _Bar; }
        }
        public int Count
        {
            get { return _Bar.Count; }
        }
        public bool IsEmpty
        {
            get { return Count == 0; }
        }
        public OfficeControl this[int index]
        {
            get { return OfficeControl.Wrap(_Bar[index]); }
        }
    }
}
