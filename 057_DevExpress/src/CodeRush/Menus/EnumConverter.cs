/*
 * Translates enum values in both directions between the CommandBars interop enumerations (aliased
 * as VSStage) and the package's own menu enumerations, with one static method per enumeration and
 * direction. Each method is a plain switch that pairs members by name. Any input without a case,
 * including numbers outside the defined members, comes back as Int32.MinValue cast to the target
 * enum, so a failed mapping yields a sentinel rather than an exception. ToControlType is the only
 * method that also recognises that sentinel on input; it turns it into ControlType.Custom, which
 * lets Custom survive a trip through ToMsoControlType and back. MenuBar10 relies on these methods
 * for its Position, Protection and Type properties and whenever it adds, inserts or searches for
 * controls.
 */
using System;

using VSStage = Microsoft.VisualStudio.CommandBars;

namespace DevExpress.CodeRush.Menus
{
    /// <summary>
    /// Holds only static conversion methods and keeps no state, so calls can come in any order and
    /// need no setup.
    /// </summary>
    internal sealed class EnumConverter
    {
        /// <summary>
        /// Private so that no instance can be created; callers always go through the static
        /// members.
        /// </summary>
        private EnumConverter() { }


        /// <summary>
        /// Maps the seven docking positions one to one. MenuBar10.Position reads through this
        /// method, so a position the interop reports without a case here reaches callers as the
        /// sentinel described below, not as an error.
        /// </summary>
        public static BarPosition ToBarPosition(VSStage.MsoBarPosition value)
        {
            switch (value)
            {
                case VSStage.MsoBarPosition.msoBarFloating:
                    return BarPosition.Floating;
                case VSStage.MsoBarPosition.msoBarLeft:
                    return BarPosition.Left;
                case VSStage.MsoBarPosition.msoBarMenuBar:
                    return BarPosition.MenuBar;
                case VSStage.MsoBarPosition.msoBarPopup:
                    return BarPosition.Popup;
                case VSStage.MsoBarPosition.msoBarRight:
                    return BarPosition.Right;
                case VSStage.MsoBarPosition.msoBarTop:
                    return BarPosition.Top;
                case VSStage.MsoBarPosition.msoBarBottom:
                    return BarPosition.Bottom;
                default:
                    // Casting an int to an enum never throws in C#, so this returns a value that
                    // matches none of the seven BarPosition members listed above; callers that
                    // care must test for it themselves.
                    return (BarPosition)Int32.MinValue;
            }
        }

        /// <summary>
        /// Each case maps exactly one named protection member. A value that is not exactly one of
        /// the eight listed members, such as a bitwise combination of two of them, matches no case
        /// and falls to the sentinel below; MenuBar10.Protection's getter passes that sentinel
        /// straight on.
        /// </summary>
        public static BarProtection ToBarProtection(VSStage.MsoBarProtection value)
        {
            switch (value)
            {
                case VSStage.MsoBarProtection.msoBarNoChangeVisible:
                    return BarProtection.NoChangeVisible;
                case VSStage.MsoBarProtection.msoBarNoHorizontalDock:
                    return BarProtection.NoHorizontalDock;
                case VSStage.MsoBarProtection.msoBarNoProtection:
                    return BarProtection.NoProtection;
                case VSStage.MsoBarProtection.msoBarNoChangeDock:
                    return BarProtection.NoChangeDock;
                case VSStage.MsoBarProtection.msoBarNoResize:
                    return BarProtection.NoResize;
                case VSStage.MsoBarProtection.msoBarNoVerticalDock:
                    return BarProtection.NoVerticalDock;
                case VSStage.MsoBarProtection.msoBarNoCustomize:
                    return BarProtection.NoCustomize;
                case VSStage.MsoBarProtection.msoBarNoMove:
                    return BarProtection.NoMove;
                default:
                    // Same Int32.MinValue marker as every other converter here, so one check
                    // against that number detects a failed mapping from any of them.
                    return (BarProtection)Int32.MinValue;
            }
        }

        /// <summary>
        /// Maps the three bar kinds: menu bar, normal toolbar and popup. MenuBar10.Type is
        /// read-only and uses only this direction, so ToMsoBarType is the reverse used when a
        /// BarType has to be sent to the interop.
        /// </summary>
        public static BarType ToBarType(VSStage.MsoBarType value)
        {
            switch (value)
            {
                case VSStage.MsoBarType.msoBarTypeMenuBar:
                    return BarType.MenuBar;
                case VSStage.MsoBarType.msoBarTypeNormal:
                    return BarType.Normal;
                case VSStage.MsoBarType.msoBarTypePopup:
                    return BarType.Popup;
                default:
                    return (BarType)Int32.MinValue;
            }

        }
        /// <summary>
        /// Maps the three hyperlink modes a command-bar button can have; any other value gives the
        /// sentinel.
        /// </summary>
        public static ButtonHyperlinkType ToButtonHyperlinkType(VSStage.MsoCommandBarButtonHyperlinkType value)
        {
            switch (value)
            {
                case VSStage.MsoCommandBarButtonHyperlinkType.msoCommandBarButtonHyperlinkInsertPicture:
                    return ButtonHyperlinkType.InsertPicture;
                case VSStage.MsoCommandBarButtonHyperlinkType.msoCommandBarButtonHyperlinkNone:
                    return ButtonHyperlinkType.None;
                case VSStage.MsoCommandBarButtonHyperlinkType.msoCommandBarButtonHyperlinkOpen:
                    return ButtonHyperlinkType.Open;
                default:
                    return (ButtonHyperlinkType)Int32.MinValue;
            }
        }

        /// <summary>
        /// Maps the three pressed states of a button (down, mixed, up); a value outside them gives
        /// the sentinel rather than defaulting to Up.
        /// </summary>
        public static ButtonState ToButtonState(VSStage.MsoButtonState value)
        {
            switch (value)
            {
                case VSStage.MsoButtonState.msoButtonDown:
                    return ButtonState.Down;
                case VSStage.MsoButtonState.msoButtonMixed:
                    return ButtonState.Mixed;
                case VSStage.MsoButtonState.msoButtonUp:
                    return ButtonState.Up;
                default:
                    return (ButtonState)Int32.MinValue;
            }
        }

        /// <summary>
        /// Maps the eight button display styles by name. For example
        /// msoButtonIconAndWrapCaptionBelow becomes ButtonStyle.IconAndWrapCaptionBelow; nothing is
        /// inferred from partial names, so only exact members match.
        /// </summary>
        public static ButtonStyle ToButtonStyle(VSStage.MsoButtonStyle value)
        {
            switch (value)
            {
                case VSStage.MsoButtonStyle.msoButtonAutomatic:
                    return ButtonStyle.Automatic;
                case VSStage.MsoButtonStyle.msoButtonCaption:
                    return ButtonStyle.Caption;
                case VSStage.MsoButtonStyle.msoButtonIcon:
                    return ButtonStyle.Icon;
                case VSStage.MsoButtonStyle.msoButtonIconAndCaption:
                    return ButtonStyle.IconAndCaption;
                case VSStage.MsoButtonStyle.msoButtonIconAndCaptionBelow:
                    return ButtonStyle.IconAndCaptionBelow;
                case VSStage.MsoButtonStyle.msoButtonIconAndWrapCaption:
                    return ButtonStyle.IconAndWrapCaption;
                case VSStage.MsoButtonStyle.msoButtonIconAndWrapCaptionBelow:
                    return ButtonStyle.IconAndWrapCaptionBelow;
                case VSStage.MsoButtonStyle.msoButtonWrapCaption:
                    return ButtonStyle.WrapCaption;
                default:
                    return (ButtonStyle)Int32.MinValue;
            }
        }

        /// <summary>
        /// Only the two combo styles, label and normal, are mapped; anything else gives the
        /// sentinel.
        /// </summary>
        public static ComboStyle ToComboStyle(VSStage.MsoComboStyle value)
        {
            switch (value)
            {
                case VSStage.MsoComboStyle.msoComboLabel:
                    return ComboStyle.Label;
                case VSStage.MsoComboStyle.msoComboNormal:
                    return ComboStyle.Normal;
                default:
                    return (ComboStyle)Int32.MinValue;
            }
        }

        /// <summary>
        /// Maps the four OLE usage settings of a control (both, client, neither, server) one to
        /// one.
        /// </summary>
        public static ControlOLEUsage ToControlOLEUsage(VSStage.MsoControlOLEUsage value)
        {
            switch (value)
            {
                case VSStage.MsoControlOLEUsage.msoControlOLEUsageBoth:
                    return ControlOLEUsage.Both;
                case VSStage.MsoControlOLEUsage.msoControlOLEUsageClient:
                    return ControlOLEUsage.Client;
                case VSStage.MsoControlOLEUsage.msoControlOLEUsageNeither:
                    return ControlOLEUsage.Neither;
                case VSStage.MsoControlOLEUsage.msoControlOLEUsageServer:
                    return ControlOLEUsage.Server;
                default:
                    return (ControlOLEUsage)Int32.MinValue;
            }
        }

        /// <summary>
        /// Covers the full list of interop control types plus one extra input, the Int32.MinValue
        /// sentinel, handled before the switch.
        /// </summary>
        public static ControlType ToControlType(VSStage.MsoControlType value)
        {
            // Checked first because Int32.MinValue is what ToMsoControlType returns for
            // ControlType.Custom, which has no case there. Example:
            // ToMsoControlType(ControlType.Custom) yields (MsoControlType)Int32.MinValue, and
            // passing that here returns ControlType.Custom instead of the sentinel.
            if ((int)value == Int32.MinValue)
                return ControlType.Custom;

            switch (value)
            {
                case VSStage.MsoControlType.msoControlActiveX:
                    return ControlType.ActiveX;
                case VSStage.MsoControlType.msoControlAutoCompleteCombo:
                    return ControlType.AutoCompleteCombo;
                case VSStage.MsoControlType.msoControlButton:
                    return ControlType.Button;
                case VSStage.MsoControlType.msoControlButtonDropdown:
                    return ControlType.ButtonDropdown;
                case VSStage.MsoControlType.msoControlButtonPopup:
                    return ControlType.ButtonPopup;
                case VSStage.MsoControlType.msoControlComboBox:
                    return ControlType.ComboBox;
                // msoControlCustom maps to CustomControl, not to Custom; Custom stands for the
                // sentinel here and for "any type" in MenuBar10's searches.
                case VSStage.MsoControlType.msoControlCustom:
                    return ControlType.CustomControl;
                case VSStage.MsoControlType.msoControlDropdown:
                    return ControlType.Dropdown;
                case VSStage.MsoControlType.msoControlEdit:
                    return ControlType.Edit;
                case VSStage.MsoControlType.msoControlExpandingGrid:
                    return ControlType.ExpandingGrid;
                case VSStage.MsoControlType.msoControlGauge:
                    return ControlType.Guage;
                case VSStage.MsoControlType.msoControlGenericDropdown:
                    return ControlType.GenericDropdown;
                case VSStage.MsoControlType.msoControlGraphicCombo:
                    return ControlType.GraphicCombo;
                case VSStage.MsoControlType.msoControlGraphicDropdown:
                    return ControlType.GraphicDropdown;
                case VSStage.MsoControlType.msoControlGraphicPopup:
                    return ControlType.GraphicPopup;
                case VSStage.MsoControlType.msoControlGrid:
                    return ControlType.Grid;
                case VSStage.MsoControlType.msoControlLabel:
                    return ControlType.Label;
                case VSStage.MsoControlType.msoControlLabelEx:
                    return ControlType.LabelEx;
                case VSStage.MsoControlType.msoControlOCXDropdown:
                    return ControlType.OCXDropdown;
                case VSStage.MsoControlType.msoControlPane:
                    return ControlType.Pane;
                case VSStage.MsoControlType.msoControlPopup:
                    return ControlType.Popup;
                case VSStage.MsoControlType.msoControlSpinner:
                    return ControlType.Spinner;
                case VSStage.MsoControlType.msoControlSplitButtonMRUPopup:
                    return ControlType.SplitButtonMRUPopup;
                case VSStage.MsoControlType.msoControlSplitButtonPopup:
                    return ControlType.SplitButtonPopup;
                case VSStage.MsoControlType.msoControlSplitDropdown:
                    return ControlType.SplitDropdown;
                case VSStage.MsoControlType.msoControlSplitExpandingGrid:
                    return ControlType.SplitExpandingGrid;
                case VSStage.MsoControlType.msoControlWorkPane:
                    return ControlType.WorkPane;
                default:
                    // Reached only by a value that is neither the sentinel handled above nor one
                    // of the listed members.
                    return (ControlType)Int32.MinValue;
            }
        }

        /// <summary>
        /// Maps the seven OLE menu groups one to one; any other value gives the sentinel.
        /// </summary>
        public static OLEMenuGroup ToOLEMenuGroup(VSStage.MsoOLEMenuGroup value)
        {
            switch (value)
            {
                case VSStage.MsoOLEMenuGroup.msoOLEMenuGroupContainer:
                    return OLEMenuGroup.Container;
                case VSStage.MsoOLEMenuGroup.msoOLEMenuGroupEdit:
                    return OLEMenuGroup.Edit;
                case VSStage.MsoOLEMenuGroup.msoOLEMenuGroupFile:
                    return OLEMenuGroup.File;
                case VSStage.MsoOLEMenuGroup.msoOLEMenuGroupHelp:
                    return OLEMenuGroup.Help;
                case VSStage.MsoOLEMenuGroup.msoOLEMenuGroupNone:
                    return OLEMenuGroup.None;
                case VSStage.MsoOLEMenuGroup.msoOLEMenuGroupObject:
                    return OLEMenuGroup.Object;
                case VSStage.MsoOLEMenuGroup.msoOLEMenuGroupWindow:
                    return OLEMenuGroup.Window;
                default:
                    return (OLEMenuGroup)Int32.MinValue;
            }
        }

        /// <summary>
        /// Reverse of ToBarPosition and used by MenuBar10.Position's setter. An unmapped
        /// BarPosition is not rejected here; it is passed to the interop setter as Int32.MinValue.
        /// </summary>
        public static VSStage.MsoBarPosition ToMsoBarPosition(BarPosition value)
        {
            switch(value)
            {
                case BarPosition.Floating:
                    return VSStage.MsoBarPosition.msoBarFloating;
                case BarPosition.Left:
                    return VSStage.MsoBarPosition.msoBarLeft;
                case BarPosition.MenuBar:
                    return VSStage.MsoBarPosition.msoBarMenuBar;
                case BarPosition.Popup:
                    return VSStage.MsoBarPosition.msoBarPopup;
                case BarPosition.Right:
                    return VSStage.MsoBarPosition.msoBarRight;
                case BarPosition.Top:
                    return VSStage.MsoBarPosition.msoBarTop;
                case BarPosition.Bottom:
                    return VSStage.MsoBarPosition.msoBarBottom;
                default:
                    return (VSStage.MsoBarPosition)Int32.MinValue;
            }
        }

        /// <summary>
        /// Reverse of ToBarProtection, member for member. As in that direction, only single named
        /// members match, so a BarProtection value combining two members converts to the sentinel
        /// rather than to the combined interop value.
        /// </summary>
        public static VSStage.MsoBarProtection ToMsoBarProtection(BarProtection value)
        {
            switch(value)
            {
                case BarProtection.NoChangeVisible:
                    return VSStage.MsoBarProtection.msoBarNoChangeVisible;
                case BarProtection.NoHorizontalDock:
                    return VSStage.MsoBarProtection.msoBarNoHorizontalDock;
                case BarProtection.NoProtection:
                    return VSStage.MsoBarProtection.msoBarNoProtection;
                case BarProtection.NoChangeDock:
                    return VSStage.MsoBarProtection.msoBarNoChangeDock;
                case BarProtection.NoResize:
                    return VSStage.MsoBarProtection.msoBarNoResize;
                case BarProtection.NoVerticalDock:
                    return VSStage.MsoBarProtection.msoBarNoVerticalDock;
                case BarProtection.NoCustomize:
                    return VSStage.MsoBarProtection.msoBarNoCustomize;
                case BarProtection.NoMove:
                    return VSStage.MsoBarProtection.msoBarNoMove;
                default:
                    return (VSStage.MsoBarProtection)Int32.MinValue;
            }
        }

        /// <summary>
        /// Reverse of ToBarType; the three kinds map back to the interop's msoBarType members.
        /// </summary>
        public static VSStage.MsoBarType ToMsoBarType(BarType value)
        {
            switch(value)
            {
                case BarType.MenuBar:
                    return VSStage.MsoBarType.msoBarTypeMenuBar;
                case BarType.Normal:
                    return VSStage.MsoBarType.msoBarTypeNormal;
                case BarType.Popup:
                    return VSStage.MsoBarType.msoBarTypePopup;
                default:
                    return (VSStage.MsoBarType)Int32.MinValue;
            }
        }

        /// <summary>
        /// Reverse of ToButtonHyperlinkType for the same three modes.
        /// </summary>
        public static VSStage.MsoCommandBarButtonHyperlinkType ToMsoCommandBarButtonHyperlinkType(ButtonHyperlinkType value)
        {
            switch(value)
            {
                case ButtonHyperlinkType.InsertPicture:
                    return VSStage.MsoCommandBarButtonHyperlinkType.msoCommandBarButtonHyperlinkInsertPicture;
                case ButtonHyperlinkType.None:
                    return VSStage.MsoCommandBarButtonHyperlinkType.msoCommandBarButtonHyperlinkNone;
                case ButtonHyperlinkType.Open:
                    return VSStage.MsoCommandBarButtonHyperlinkType.msoCommandBarButtonHyperlinkOpen;
                default:
                    return (VSStage.MsoCommandBarButtonHyperlinkType)Int32.MinValue;
            }
        }

        /// <summary>
        /// Reverse of ToButtonState for down, mixed and up.
        /// </summary>
        public static VSStage.MsoButtonState ToMsoButtonState(ButtonState value)
        {
            switch(value)
            {
                case ButtonState.Down:
                    return VSStage.MsoButtonState.msoButtonDown;
                case ButtonState.Mixed:
                    return VSStage.MsoButtonState.msoButtonMixed;
                case ButtonState.Up:
                    return VSStage.MsoButtonState.msoButtonUp;
                default:
                    return (VSStage.MsoButtonState)Int32.MinValue;
            }
        }

        /// <summary>
        /// Reverse of ToButtonStyle. Each of the eight styles maps back to the interop member with
        /// the matching name, so converting there and back returns the starting value for every
        /// listed member.
        /// </summary>
        public static VSStage.MsoButtonStyle ToMsoButtonStyle(ButtonStyle value)
        {
            switch(value)
            {
                case ButtonStyle.Automatic:
                    return VSStage.MsoButtonStyle.msoButtonAutomatic;
                case ButtonStyle.Caption:
                    return VSStage.MsoButtonStyle.msoButtonCaption;
                case ButtonStyle.Icon:
                    return VSStage.MsoButtonStyle.msoButtonIcon;
                case ButtonStyle.IconAndCaption:
                    return VSStage.MsoButtonStyle.msoButtonIconAndCaption;
                case ButtonStyle.IconAndCaptionBelow:
                    return VSStage.MsoButtonStyle.msoButtonIconAndCaptionBelow;
                case ButtonStyle.IconAndWrapCaption:
                    return VSStage.MsoButtonStyle.msoButtonIconAndWrapCaption;
                case ButtonStyle.IconAndWrapCaptionBelow:
                    return VSStage.MsoButtonStyle.msoButtonIconAndWrapCaptionBelow;
                case ButtonStyle.WrapCaption:
                    return VSStage.MsoButtonStyle.msoButtonWrapCaption;
                default:
                    return (VSStage.MsoButtonStyle)Int32.MinValue;
            }
        }

        /// <summary>
        /// Reverse of ToComboStyle for label and normal.
        /// </summary>
        public static VSStage.MsoComboStyle ToMsoComboStyle(ComboStyle value)
        {
            switch(value)
            {
                case ComboStyle.Label:
                    return VSStage.MsoComboStyle.msoComboLabel;
                case ComboStyle.Normal:
                    return VSStage.MsoComboStyle.msoComboNormal;
                default:
                    return (VSStage.MsoComboStyle)Int32.MinValue;
            }
        }

        /// <summary>
        /// Reverse of ToControlOLEUsage for the four usage settings.
        /// </summary>
        public static VSStage.MsoControlOLEUsage ToMsoControlOLEUsage(ControlOLEUsage value)
        {
            switch(value)
            {
                case ControlOLEUsage.Both:
                    return VSStage.MsoControlOLEUsage.msoControlOLEUsageBoth;
                case ControlOLEUsage.Client:
                    return VSStage.MsoControlOLEUsage.msoControlOLEUsageClient;
                case ControlOLEUsage.Neither:
                    return VSStage.MsoControlOLEUsage.msoControlOLEUsageNeither;
                case ControlOLEUsage.Server:
                    return VSStage.MsoControlOLEUsage.msoControlOLEUsageServer;
                default:
                    return (VSStage.MsoControlOLEUsage)Int32.MinValue;
            }
        }

        /// <summary>
        /// ControlType.Custom has no case, so it yields the Int32.MinValue sentinel, which
        /// ToControlType maps back to Custom. MenuBar10.Find and FindByCaption test for Custom
        /// before calling this method, so neither of them sends the sentinel to the interop as a
        /// search criterion.
        /// </summary>
        public static VSStage.MsoControlType ToMsoControlType(ControlType value)
        {
            switch(value)
            {
                case ControlType.ActiveX:
                    return VSStage.MsoControlType.msoControlActiveX;
                case ControlType.AutoCompleteCombo:
                    return VSStage.MsoControlType.msoControlAutoCompleteCombo;
                case ControlType.Button:
                    return VSStage.MsoControlType.msoControlButton;
                case ControlType.ButtonDropdown:
                    return VSStage.MsoControlType.msoControlButtonDropdown;
                case ControlType.ButtonPopup:
                    return VSStage.MsoControlType.msoControlButtonPopup;
                case ControlType.ComboBox:
                    return VSStage.MsoControlType.msoControlComboBox;
                case ControlType.CustomControl:
                    return VSStage.MsoControlType.msoControlCustom;
                case ControlType.Dropdown:
                    return VSStage.MsoControlType.msoControlDropdown;
                case ControlType.Edit:
                    return VSStage.MsoControlType.msoControlEdit;
                case ControlType.ExpandingGrid:
                    return VSStage.MsoControlType.msoControlExpandingGrid;
                case ControlType.Guage:
                    return VSStage.MsoControlType.msoControlGauge;
                case ControlType.GenericDropdown:
                    return VSStage.MsoControlType.msoControlGenericDropdown;
                case ControlType.GraphicCombo:
                    return VSStage.MsoControlType.msoControlGraphicCombo;
                case ControlType.GraphicDropdown:
                    return VSStage.MsoControlType.msoControlGraphicDropdown;
                case ControlType.GraphicPopup:
                    return VSStage.MsoControlType.msoControlGraphicPopup;
                case ControlType.Grid:
                    return VSStage.MsoControlType.msoControlGrid;
                case ControlType.Label:
                    return VSStage.MsoControlType.msoControlLabel;
                case ControlType.LabelEx:
                    return VSStage.MsoControlType.msoControlLabelEx;
                case ControlType.OCXDropdown:
                    return VSStage.MsoControlType.msoControlOCXDropdown;
                case ControlType.Pane:
                    return VSStage.MsoControlType.msoControlPane;
                case ControlType.Popup:
                    return VSStage.MsoControlType.msoControlPopup;
                case ControlType.Spinner:
                    return VSStage.MsoControlType.msoControlSpinner;
                case ControlType.SplitButtonMRUPopup:
                    return VSStage.MsoControlType.msoControlSplitButtonMRUPopup;
                case ControlType.SplitButtonPopup:
                    return VSStage.MsoControlType.msoControlSplitButtonPopup;
                case ControlType.SplitDropdown:
                    return VSStage.MsoControlType.msoControlSplitDropdown;
                case ControlType.SplitExpandingGrid:
                    return VSStage.MsoControlType.msoControlSplitExpandingGrid;
                case ControlType.WorkPane:
                    return VSStage.MsoControlType.msoControlWorkPane;
                default:
                    // This is also the result for ControlType.Custom, because only CustomControl
                    // has a case above.
                    return (VSStage.MsoControlType)Int32.MinValue;
            }
        }

        /// <summary>
        /// Reverse of ToOLEMenuGroup for the seven groups.
        /// </summary>
        public static VSStage.MsoOLEMenuGroup ToMsoOLEMenuGroup(OLEMenuGroup value)
        {
            switch(value)
            {
                case OLEMenuGroup.Container:
                    return VSStage.MsoOLEMenuGroup.msoOLEMenuGroupContainer;
                case OLEMenuGroup.Edit:
                    return VSStage.MsoOLEMenuGroup.msoOLEMenuGroupEdit;
                case OLEMenuGroup.File:
                    return VSStage.MsoOLEMenuGroup.msoOLEMenuGroupFile;
                case OLEMenuGroup.Help:
                    return VSStage.MsoOLEMenuGroup.msoOLEMenuGroupHelp;
                case OLEMenuGroup.None:
                    return VSStage.MsoOLEMenuGroup.msoOLEMenuGroupNone;
                case OLEMenuGroup.Object:
                    return VSStage.MsoOLEMenuGroup.msoOLEMenuGroupObject;
                case OLEMenuGroup.Window:
                    return VSStage.MsoOLEMenuGroup.msoOLEMenuGroupWindow;
                default:
                    // An unmapped group leaves here as the same Int32.MinValue marker the other
                    // converters use.
                    return (VSStage.MsoOLEMenuGroup)Int32.MinValue;
            }
        }
    }
}
