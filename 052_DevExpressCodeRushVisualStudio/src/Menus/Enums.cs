/*
 * Enums that mirror command-bar and control settings for the menu wrappers: which bar a menu lives
 * on, button and combo appearance, control kinds, OLE grouping and bar protection. Each starts
 * with Unknown at 0, except VsCommonBar, which starts with None. A default-initialized field
 * therefore reads as unknown or none rather than as a real setting.
 */
using System;
using System.Windows.Forms;
using EnvDTE;

namespace DevExpress.CodeRush.VisualStudio.Menus
{
    public enum VsCommonBar
    {
        None,
        MainMenu,
        FileMenu,
        EditMenu,
        DebugMenu,
        ToolsMenu,
        WindowMenu,
        HelpMenu,
        EditorContext,
        ProjectContext,
        SolutionContext,
        DevExpress
    }

    public enum ButtonState
    {
        Unknown,
        Down,
        Mixed,
        Up
    }

    public enum ComboStyle
    {
        Unknown,
        Label,
        Normal
    }

    public enum BarType
    {
        Unknown,
        MenuBar,
        Normal,
        Popup
    }

    public enum ButtonStyle
    {
        Unknown,
        Automatic,
        Caption,
        Icon,
        IconAndCaption,
        IconAndCaptionBelow,
        IconAndWrapCaption,
        IconAndWrapCaptionBelow,
        WrapCaption
    }

    public enum ControlOLEUsage
    {
        Unknown,
        Both,
        Client,
        Neither,
        Server
    }

    public enum ControlType
    {
        Unknown,
        None,
        ActiveX,
        AutoCompleteCombo,
        Button,
        ButtonDropdown,
        ButtonPopup,
        ComboBox,
        Custom,
        Dropdown,
        Edit,
        ExpandingGrid,
        Gauge,
        GenericDropdown,
        GraphicCombo,
        GraphicDropdown,
        GraphicPopup,
        Grid,
        Label,
        LabelEx,
        OCXDropdown,
        Pane,
        Popup,
        Spinner,
        SplitButtonMRUPopup,
        SplitButtonPopup,
        SplitDropdown,
        SplitExpandingGrid,
        WorkPane
    }

    public enum OLEMenuGroup
    {
        Unknown,
        Container,
        Edit,
        File,
        Help,
        None,
        Object,
        Window
    }

    public enum ButtonHyperlinkType
    {
        Unknown,
        InsertPicture,
        None,
        Open
    }

    /// <summary>
    /// Each member other than Unknown is a distinct power of two, so values combine with bitwise
    /// OR. For example, NoMove | NoResize is 16 + 64 = 80, and Unknown (0) means no bit is set.
    /// </summary>
    [Flags]
    public enum BarProtection
    {
        Unknown = 0,
        NoChangeDock = 1,
        NoChangeVisible = 2,
        NoCustomize = 4,
        NoHorizontalDock = 8,
        NoMove = 16,
        /// <summary>
        /// NoProtection is its own bit (32), not zero, so a test for it must check that bit rather
        /// than compare with Unknown.
        /// </summary>
        NoProtection = 32,
        NoResize = 64,
        NoVerticalDock = 128
    }
}
