/*
 * Acts as a menu bar that has no real command bar behind it. Every query returns an empty, zero,
 * false or Unknown value, and every setter and action discards its input. The bar never holds
 * controls. Add still returns a new default control of a matching kind, so code that builds menus
 * can run against it. Those controls are not stored, so Count stays 0 and enumeration yields
 * nothing.
 */
namespace DevExpress.CodeRush.VisualStudio.Menus.Default
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    /// <summary>
    /// Hidden from IntelliSense member lists while remaining public.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class DefaultMenuBar : MenuBar
    {
        /// <summary>
        /// There is nothing to delete, because no underlying bar exists.
        /// </summary>
        protected override void DeleteBar()
        {
            
        }

        /// <summary>
        /// Always reports alive, since there is no external object that could be released.
        /// </summary>
        protected internal override bool IsAlive
        {
            get { return true; }
        }

        /// <summary>
        /// Maps the requested type to a default wrapper of the matching interface. Button gives a
        /// button, ComboBox and Dropdown give a combo box, the five popup kinds give a popup, and
        /// any other type gives a plain control. The result is not added to the bar, so a later
        /// Count or indexer does not see it.
        /// </summary>
        public override IMenuControl Add(ControlType type)
        {
            switch (type)
            {
                case ControlType.Button: return new DefaultMenuButton();
                case ControlType.ComboBox:
                case ControlType.Dropdown: return new DefaultMenuComboBox();
                case ControlType.Popup:
                case ControlType.ButtonPopup:
                case ControlType.GraphicPopup:
                case ControlType.SplitButtonMRUPopup:
                case ControlType.SplitButtonPopup: return new DefaultMenuPopup();
                default: return new DefaultMenuControl();
            }
        }

        /// <summary>
        /// Finds nothing because the bar has no controls, and FindByCaption below behaves the same
        /// way.
        /// </summary>
        public override IMenuControl Find(ControlType type, string tag, bool recursive)
        {
            return null;
        }

        public override IMenuControl FindByCaption(ControlType type, string caption, bool recursive)
        {
            return null;
        }

        /// <summary>
        /// An iterator containing only yield break, so enumeration ends at once.
        /// </summary>
        public override IEnumerator<IMenuControl> GetEnumerator()
        {
            yield break;
        }

        /// <summary>
        /// Ignores both index and type and always returns a plain default control, even for button
        /// or popup types.
        /// </summary>
        public override IMenuControl Insert(int index, ControlType type)
        {
            return new DefaultMenuControl();
        }

        /// <summary>
        /// Removal does nothing, since there is no control at any index.
        /// </summary>
        public override void RemoveAt(int index)
        {
            
        }

        public override void Reset()
        {
            
        }

        public override void ShowPopup()
        {
            
        }

        public override void ShowPopup(int x, int y)
        {
            
        }

        public override bool AdaptiveMenu
        {
            get
            {
                return false;
            }
            set
            {
                
            }
        }

        public override bool BuiltIn
        {
            get { return false; }
        }

        public override string Context
        {
            get
            {
                return String.Empty;
            }
            set
            {
                
            }
        }

        public override int Count
        {
            get { return 0; }
        }

        public override bool Enabled
        {
            get
            {
                return false;
            }
            set
            {
                
            }
        }

        public override int Height
        {
            get
            {
                return 0;
            }
            set
            {
                
            }
        }

        public override int ID
        {
            get { return 0; }
        }

        public override int Index
        {
            get { return 0; }
        }

        public override int Left
        {
            get
            {
                return 0;
            }
            set
            {
                
            }
        }

        public override string LocalizedName
        {
            get
            {
                return String.Empty;
            }
            set
            {
                
            }
        }

        public override string Name
        {
            get
            {
                return String.Empty;
            }
            set
            {
                
            }
        }

        public override object Parent
        {
            get { return null; }
        }

        public override BarPosition Position
        {
            get
            {
                return BarPosition.Unknown;
            }
            set
            {
                
            }
        }

        public override BarProtection Protection
        {
            get
            {
                return BarProtection.Unknown;
            }
            set
            {
                
            }
        }

        public override int RowIndex
        {
            get
            {
                return 0;
            }
            set
            {
                
            }
        }

        public override int Top
        {
            get
            {
                return 0;
            }
            set
            {
                
            }
        }

        public override BarType Type
        {
            get { return BarType.Unknown; }
        }

        public override bool Visible
        {
            get
            {
                return false;
            }
            set
            {
                
            }
        }

        public override int Width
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
        /// Every index is out of range because Count is always 0, so the getter throws instead of
        /// returning a control.
        /// </summary>
        public override IMenuControl this[int index]
        {
            get { throw new ArgumentOutOfRangeException("index", index, "Argument out of range."); }
        }
    }
}
