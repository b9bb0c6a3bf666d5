/*
 * Presents a menu popup as an older Office-style control container by forwarding every add, find,
 * count and index call to an OfficeBar built over the popup's own bar. Popup exposes the wrapped
 * menu popup and Bar builds the wrapper the other members use.
 */
using System;
using DevExpress.CodeRush.Menus;
namespace DevExpress.CodeRush.Core
{
    [Obsolete("Use types in DevExpress.CodeRush.Menus")]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class OfficePopup : OfficeControl, IOfficeContainer
    {
        /// <summary>
        /// The popup goes to the base class as its control, which Popup later casts back.
        /// </summary>
        internal OfficePopup(IMenuPopup aPopup) : base(aPopup) { }

        public OfficeControl Add(OfficeControlType aType, int aPosition)
        {
            return Bar.Add(aType, aPosition);
        }
        public OfficeControl Add(OfficeControlType aType)
        {
            return Bar.Add(aType);
        }
        public OfficeButton AddButton()
        {
            return Bar.AddButton();
        }
        public OfficeComboBox AddComboBox()
        {
            return Bar.AddComboBox();
        }
        public OfficeControl AddDropDown()
        {
            return Bar.AddDropDown();
        }
        public OfficeControl AddEdit()
        {
            return Bar.AddEdit();
        }
        public OfficePopup AddPopup()
        {
            return Bar.AddPopup();
        }
        public OfficeControl Find(string caption, OfficeControlType type)
        {
            return Bar.Find(caption, type);
        }
        public OfficeControl Find(string caption)
        {
            return Bar.Find(caption);
        }

        /// <summary>
        /// Each read builds a new OfficeBar over Popup.Bar, so every forwarding member gets a fresh
        /// wrapper.
        /// </summary>
        public OfficeBar Bar
        {
            get { return new OfficeBar(Popup.Bar); }
        }
        public int Count
        {
            get { return Bar.Count; }
        }
        public bool IsEmpty
        {
            // True only when the bar reports zero controls.
            get { return Count == 0; }
        }
        public IMenuPopup Popup
        {
            get { return (IMenuPopup)Control; }
        }
        /// <summary>
        /// Indexing is passed straight to the bar, so its range rules apply.
        /// </summary>
        public OfficeControl this[int index]
        {
            get { return Bar[index]; }
        }
    }
}
