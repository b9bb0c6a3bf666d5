/*
 * Declares the data shared by control painting code: text-layout flags, control styles, numbered
 * part and state enums for buttons, check boxes, group boxes, headers, combo boxes and menus, and
 * one argument struct per kind of painted element. Every struct repeats the same core fields (a
 * Graphics and a device-context handle, bounds, text, font, colors, focus and disabled flags,
 * mouse position and buttons, modifier keys, Themed and Style) and adds the state its element
 * needs. No methods are declared here; the types only carry values between callers and painters.
 */
namespace DevExpress.ZenmeRix.Controls.Rallador.Drawing.ControlPaint{
    using System;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Windows.Forms;

    // Define flags.
    [Flags] public enum DrawTextFlags{
        /// <summary>
        /// TOP and LEFT are zero, so they are the defaults when no vertical or horizontal bit is
        /// set, and a bitwise test such as (flags &amp; TOP) == TOP is true for every value.
        /// </summary>
        TOP                  = 0x00000000,
        LEFT                 = 0x00000000,
        CENTER               = 0x00000001,
        RIGHT                = 0x00000002,
        VCENTER              = 0x00000004,
        BOTTOM               = 0x00000008,
        WORDBREAK            = 0x00000010,
        SINGLELINE           = 0x00000020,
        EXPANDTABS           = 0x00000040,
        TABSTOP              = 0x00000080,
        NOCLIP               = 0x00000100,
        EXTERNALLEADING      = 0x00000200,
        CALCRECT             = 0x00000400,
        NOPREFIX             = 0x00000800,
        INTERNAL             = 0x00001000,
        EDITCONTROL          = 0x00002000,
        PATH_ELLIPSIS        = 0x00004000,
        END_ELLIPSIS         = 0x00008000,
        MODIFYSTRING         = 0x00010000,
        RTLREADING           = 0x00020000,
        WORD_ELLIPSIS        = 0x00040000,
        NOFULLWIDTHCHARBREAK = 0x00080000,
        HIDEPREFIX           = 0x00100000,
        PREFIXONLY           = 0x00200000
    }

    /// <summary>
    /// Members take the implicit values 0 through 6, so an unset Style field in any of the structs
    /// below reads as Standard.
    /// </summary>
    [Flags] public enum ControlStyle{
        Standard,
        StandardThin,
        SystemDefault,
        Flat,
        PopUp,
        OfficeXP,
        Office2003
    }

    /// <summary>
    /// As a struct with public fields, it is copied on assignment and when passed by value, so a
    /// painter that changes a field does not change the caller's copy unless it is passed by ref.
    /// </summary>
    public struct ControlPaintArgs{
        public Graphics g;
        public IntPtr hDC;
        public Rectangle Bounds;
        public string Text;
        public Font Font;
        public Color ForeColor;
        public Color BackColor;
        public bool Focused;
        public bool Disabled;
        public int MouseX;
        public int MouseY;
        public MouseButtons MouseButtons;
        public bool KeyShift;
        public bool KeyCtrl;
        public bool KeyAlt;
        public bool Themed;
        public ControlStyle Style;
    };

    /// <summary>
    /// Values run consecutively from 3801 to 3823 with no zero member, so
    /// default(ColorPropertyType) is not a named value.
    /// </summary>
    public enum ColorPropertyType{
        BORDERCOLOR = 3801,
        FILLCOLOR = 3802,
        TEXTCOLOR = 3803,
        GELIGHTCOLOR = 3804,
        GEHIGHLIGHTCOLOR = 3805,
        GESHADOWCOLOR = 3806,
        GEDKSHADOWCOLOR = 3807,
        GEFILLCOLOR = 3808,
        TRANSPARENTCOLOR = 3809,
        GRADIENTCOLOR1 = 3810,
        GRADIENTCOLOR2 = 3811,
        GRADIENTCOLOR3 = 3812,
        GRADIENTCOLOR4 = 3813,
        GRADIENTCOLOR5 = 3814,
        SHADOWCOLOR = 3815,
        GLOWCOLOR = 3816,
        TEXTBORDERCOLOR = 3817,
        TEXTSHADOWCOLOR = 3818,
        GLYPHTEXTCOLOR = 3819,
        GLYPHTRANSPARENTCOLOR = 3820,
        ILLCOLORHINT = 3821,
        BORDERCOLORHINT = 3822,
        ACCENTCOLORHINT = 3823
    }

    public enum ButtonParts{
        PUSHBUTTON = 1,
        RADIOBUTTON,
        CHECKBOX,
        GROUPBOX,
        USERBUTTON,
    }

    public enum CheckBoxStates{
        /// <summary>
        /// The twelve states form three groups of four (unchecked, checked and mixed), each ordered
        /// normal, hot, pressed, disabled, so a state equals group times four plus position plus
        /// one; CHECKEDHOT is 1*4+1+1 = 6.
        /// </summary>
        UNCHECKEDNORMAL = 1,
        UNCHECKEDHOT,
        UNCHECKEDPRESSED,
        UNCHECKEDDISABLED,
        CHECKEDNORMAL,
        CHECKEDHOT,
        CHECKEDPRESSED,
        CHECKEDDISABLED,
        MIXEDNORMAL,
        MIXEDHOT,
        MIXEDPRESSED,
        MIXEDDISABLED,
    }

    public enum GroupBoxStates{
        NORMAL = 1,
        DISABLED,
    }

    /// <summary>
    /// Adds press, default-button and hover state, separate text and image alignment, and an image
    /// to the common fields.
    /// </summary>
    public struct ButtonControlPaintArgs{
        public Graphics g;
        public IntPtr hDC;
        public Rectangle Bounds;
        public string Text;
        public Font Font;
        public Color ForeColor;
        public Color BackColor;
        public bool Focused;
        public bool Disabled;
        public int MouseX;
        public int MouseY;
        public MouseButtons MouseButtons;
        public bool KeyShift;
        public bool KeyCtrl;
        public bool KeyAlt;
        public bool Themed;
        public ControlStyle Style;
        public bool Pressed;
        public bool Defaulted;
        public bool Hover;
        public ContentAlignment TextAlign;
        public ContentAlignment ImageAlign;
        public Image Image;
    }

    public struct CheckBoxControlPaintArgs{
        public Graphics g;
        public IntPtr hDC;
        public Rectangle Bounds;
        public string Text;
        public Font Font;
        public Color ForeColor;
        public Color BackColor;
        public bool Focused;
        public bool Disabled;
        public int MouseX;
        public int MouseY;
        public MouseButtons MouseButtons;
        public bool KeyShift;
        public bool KeyCtrl;
        public bool KeyAlt;
        public bool Themed;
        public ControlStyle Style;
        /// <summary>
        /// Uses the Windows Forms CheckState, so an indeterminate state can be passed as well as
        /// checked and unchecked.
        /// </summary>
        public CheckState CheckState;
        public bool Hover;
        public bool Pressed;
        public ContentAlignment CheckAlign;
        public ContentAlignment TextAlign;
    }

    /// <summary>
    /// Has exactly the common fields of ControlPaintArgs, but is a distinct type, so one cannot be
    /// assigned to the other without copying each field.
    /// </summary>
    public struct CaptionControlPaintArgs{
        public Graphics g;
        public IntPtr hDC;
        public Rectangle Bounds;
        public string Text;
        public Font Font;
        public Color ForeColor;
        public Color BackColor;
        public bool Focused;
        public bool Disabled;
        public int MouseX;
        public int MouseY;
        public MouseButtons MouseButtons;
        public bool KeyShift;
        public bool KeyCtrl;
        public bool KeyAlt;
        public bool Themed;
        public ControlStyle Style;
    }

    public enum MenuTable{
        /// <summary>
        /// Unlike most state enums here, this one starts at zero.
        /// </summary>
        NORMAL =      0,
        HOT =         1,
        PRESSED =     2,
        DISABLED =    3,
        CHECKED =     4,
        HOTCHECKED =  5,
    }

    public enum HeaderParts{
        HEADERITEM = 1,
        HEADERITEMLEFT,
        HEADERITEMRIGHT,
        HEADERSORTARROW,
    }

    public enum ComboBoxParts{
        DROPDOWNBUTTON = 1,
    }

    public enum ComboBoxStates{
        NORMAL =   1,
        HOT,
        PRESSED,
        DISABLED,
    }

    public enum HeaderItemStates{
        NORMAL = 1,
        HOT,
        PRESSED,
    }

    public enum HeaderItemLeftStates{
        NORMAL = 1,
        HOT,
        PRESSED,
    }

    public enum HeaderItemRightStates{
        NORMAL = 1,
        HOT,
        PRESSED,
    }

    public enum HeaderPinStates{
        /// <summary>
        /// Also zero-based; each SELECTED state is its plain counterpart plus three, for example
        /// SELECTEDHOT = HOT + 3 = 4.
        /// </summary>
        NORMAL = 0,
        HOT,
        PRESSED,
        SELECTEDNORMAL,
        SELECTEDHOT,
        SELECTEDPRESSED,
    }

    public enum HeaderCloseStates{
        NORMAL = 0,
        HOT,
        PRESSED,
    }

    public enum HeaderSortArrowStates{
        SORTEDUP = 1,
        SORTEDDOWN,
    }

    /// <summary>
    /// Left is zero, so an unset Location reads as Left, not Normal.
    /// </summary>
    public enum ItemLocation{
        Left = 0,
        Normal = 1,
        Right = 2
    }

    public struct HeaderControlPaintArgs{
        public Graphics g;
        public IntPtr hDC;
        public Rectangle Bounds;
        public string Text;
        public Font Font;
        public Color ForeColor;
        public Color BackColor;
        public bool Focused;
        public bool Disabled;
        public int MouseX;
        public int MouseY;
        public MouseButtons MouseButtons;
        public bool KeyShift;
        public bool KeyCtrl;
        public bool KeyAlt;
        public bool Themed;
        public ControlStyle Style;
        public ItemLocation Location;
        /// <summary>
        /// The sort arrow's direction, as System.Windows.Forms.SortOrder.
        /// </summary>
        public SortOrder SortDirection;
        public int SortArrowOffset;
        public bool Hover;
        public bool Pressed;
    }

    /// <summary>
    /// Carries the common fields plus hover, press and an image for the drop-down button.
    /// </summary>
    public struct DropDownButtonControlPaintArgs{
        public Graphics g;
        public IntPtr hDC;
        public Rectangle Bounds;
        public string Text;
        public Font Font;
        public Color ForeColor;
        public Color BackColor;
        public bool Focused;
        public bool Disabled;
        public int MouseX;
        public int MouseY;
        public MouseButtons MouseButtons;
        public bool KeyShift;
        public bool KeyCtrl;
        public bool KeyAlt;
        public bool Hover;
        public bool Pressed;
        public Image Image;
        public bool Themed;
        public ControlStyle Style;
    }
}
