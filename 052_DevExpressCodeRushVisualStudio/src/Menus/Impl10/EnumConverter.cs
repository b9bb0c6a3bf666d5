/*
 * Translates values between the command-bar enumerations of the Microsoft.VisualStudio.CommandBars
 * interop library and this namespace's own enumerations, in both directions, with one static
 * method per enum and direction. Each method matches its input member by member in a switch and
 * returns the counterpart named there, so the numeric values of the two enum sets never have to
 * agree. An input that no case lists does not throw; it yields the target type's value made from
 * int.MinValue, which callers must compare against themselves. The methods keep no state, share
 * nothing and can be called in any order.
 */
namespace DevExpress.CodeRush.VisualStudio.Menus.Impl10 {
	/// <summary>
	/// Each enum pair has two methods, one per direction, and they must list the same members. A
	/// member added to either enum without a case in both methods turns into the int.MinValue value
	/// whenever it is converted.
	/// </summary>
	internal sealed class EnumConverter {
		/// <summary>
		/// The private constructor stops instances from being created, because every member is
		/// static and there is no instance state to hold.
		/// </summary>
		EnumConverter() {
		}
		/// <summary>
		/// Maps each of the seven interop positions to the local member of the same meaning, for
		/// example msoBarFloating to BarPosition.Floating. Any other value, such as an arbitrary
		/// integer cast to MsoBarPosition, reaches no return inside the switch and ends at the
		/// fallback below.
		/// </summary>
		public static BarPosition ToBarPosition(Microsoft.VisualStudio.CommandBars.MsoBarPosition value) {
			switch (value) {
				case Microsoft.VisualStudio.CommandBars.MsoBarPosition.msoBarBottom:
					return BarPosition.Bottom;
				case Microsoft.VisualStudio.CommandBars.MsoBarPosition.msoBarFloating:
					return BarPosition.Floating;
				case Microsoft.VisualStudio.CommandBars.MsoBarPosition.msoBarLeft:
					return BarPosition.Left;
				case Microsoft.VisualStudio.CommandBars.MsoBarPosition.msoBarMenuBar:
					return BarPosition.MenuBar;
				case Microsoft.VisualStudio.CommandBars.MsoBarPosition.msoBarPopup:
					return BarPosition.Popup;
				case Microsoft.VisualStudio.CommandBars.MsoBarPosition.msoBarRight:
					return BarPosition.Right;
				case Microsoft.VisualStudio.CommandBars.MsoBarPosition.msoBarTop:
					return BarPosition.Top;
			}
			// Fallback for unlisted input: int.MinValue cast to the target enum. The unchecked
			// context keeps this constant cast from being a compile-time error if the enum's
			// underlying type cannot hold int.MinValue. Every converter in this class ends the
			// same way, so one test against that cast detects a miss from any of them.
			return unchecked((BarPosition)int.MinValue);
		}
		/// <summary>
		/// The switch compares the whole value, so an input built by OR-ing several protection
		/// members together is not split into separate flags. Unless the combined number equals one
		/// listed member, it returns the int.MinValue fallback rather than a combination of local
		/// flags.
		/// </summary>
		public static BarProtection ToBarProtection(Microsoft.VisualStudio.CommandBars.MsoBarProtection value) {
			switch (value) {
				case Microsoft.VisualStudio.CommandBars.MsoBarProtection.msoBarNoChangeDock:
					return BarProtection.NoChangeDock;
				case Microsoft.VisualStudio.CommandBars.MsoBarProtection.msoBarNoChangeVisible:
					return BarProtection.NoChangeVisible;
				case Microsoft.VisualStudio.CommandBars.MsoBarProtection.msoBarNoCustomize:
					return BarProtection.NoCustomize;
				case Microsoft.VisualStudio.CommandBars.MsoBarProtection.msoBarNoHorizontalDock:
					return BarProtection.NoHorizontalDock;
				case Microsoft.VisualStudio.CommandBars.MsoBarProtection.msoBarNoMove:
					return BarProtection.NoMove;
				case Microsoft.VisualStudio.CommandBars.MsoBarProtection.msoBarNoProtection:
					// msoBarNoProtection is an ordinary listed member and maps to
					// BarProtection.NoProtection. It is not the value returned for unknown input.
					return BarProtection.NoProtection;
				case Microsoft.VisualStudio.CommandBars.MsoBarProtection.msoBarNoResize:
					return BarProtection.NoResize;
				case Microsoft.VisualStudio.CommandBars.MsoBarProtection.msoBarNoVerticalDock:
					return BarProtection.NoVerticalDock;
			}
			return unchecked((BarProtection)int.MinValue);
		}
		/// <summary>
		/// Only the three bar kinds below are recognised, for example msoBarTypePopup gives
		/// BarType.Popup. Anything else gives the int.MinValue BarType.
		/// </summary>
		public static BarType ToBarType(Microsoft.VisualStudio.CommandBars.MsoBarType value) {
			switch (value) {
				case Microsoft.VisualStudio.CommandBars.MsoBarType.msoBarTypeMenuBar:
					return BarType.MenuBar;
				case Microsoft.VisualStudio.CommandBars.MsoBarType.msoBarTypeNormal:
					return BarType.Normal;
				case Microsoft.VisualStudio.CommandBars.MsoBarType.msoBarTypePopup:
					return BarType.Popup;
			}
			return unchecked((BarType)int.MinValue);
		}
		/// <summary>
		/// The interop None member is a real case here and returns ButtonHyperlinkType.None. Only
		/// values outside the three listed members reach the int.MinValue fallback, so None and
		/// "unknown" stay distinguishable.
		/// </summary>
		public static ButtonHyperlinkType ToButtonHyperlinkType(Microsoft.VisualStudio.CommandBars.MsoCommandBarButtonHyperlinkType value) {
			switch (value) {
				case Microsoft.VisualStudio.CommandBars.MsoCommandBarButtonHyperlinkType.msoCommandBarButtonHyperlinkInsertPicture:
					return ButtonHyperlinkType.InsertPicture;
				case Microsoft.VisualStudio.CommandBars.MsoCommandBarButtonHyperlinkType.msoCommandBarButtonHyperlinkNone:
					return ButtonHyperlinkType.None;
				case Microsoft.VisualStudio.CommandBars.MsoCommandBarButtonHyperlinkType.msoCommandBarButtonHyperlinkOpen:
					return ButtonHyperlinkType.Open;
			}
			return unchecked((ButtonHyperlinkType)int.MinValue);
		}
		/// <summary>
		/// Covers the three button states, including the mixed state, which maps to
		/// ButtonState.Mixed rather than being folded into Up or Down.
		/// </summary>
		public static ButtonState ToButtonState(Microsoft.VisualStudio.CommandBars.MsoButtonState value) {
			switch (value) {
				case Microsoft.VisualStudio.CommandBars.MsoButtonState.msoButtonDown:
					return ButtonState.Down;
				case Microsoft.VisualStudio.CommandBars.MsoButtonState.msoButtonMixed:
					return ButtonState.Mixed;
				case Microsoft.VisualStudio.CommandBars.MsoButtonState.msoButtonUp:
					return ButtonState.Up;
			}
			return unchecked((ButtonState)int.MinValue);
		}
		/// <summary>
		/// Each of the eight button styles maps to the local style of the same name. For example,
		/// msoButtonIconAndWrapCaptionBelow gives ButtonStyle.IconAndWrapCaptionBelow, and
		/// msoButtonAutomatic gives Automatic, not a specific style.
		/// </summary>
		public static ButtonStyle ToButtonStyle(Microsoft.VisualStudio.CommandBars.MsoButtonStyle value) {
			switch (value) {
				case Microsoft.VisualStudio.CommandBars.MsoButtonStyle.msoButtonAutomatic:
					return ButtonStyle.Automatic;
				case Microsoft.VisualStudio.CommandBars.MsoButtonStyle.msoButtonCaption:
					return ButtonStyle.Caption;
				case Microsoft.VisualStudio.CommandBars.MsoButtonStyle.msoButtonIcon:
					return ButtonStyle.Icon;
				case Microsoft.VisualStudio.CommandBars.MsoButtonStyle.msoButtonIconAndCaption:
					return ButtonStyle.IconAndCaption;
				case Microsoft.VisualStudio.CommandBars.MsoButtonStyle.msoButtonIconAndCaptionBelow:
					return ButtonStyle.IconAndCaptionBelow;
				case Microsoft.VisualStudio.CommandBars.MsoButtonStyle.msoButtonIconAndWrapCaption:
					return ButtonStyle.IconAndWrapCaption;
				case Microsoft.VisualStudio.CommandBars.MsoButtonStyle.msoButtonIconAndWrapCaptionBelow:
					return ButtonStyle.IconAndWrapCaptionBelow;
				case Microsoft.VisualStudio.CommandBars.MsoButtonStyle.msoButtonWrapCaption:
					return ButtonStyle.WrapCaption;
			}
			return unchecked((ButtonStyle)int.MinValue);
		}
		/// <summary>
		/// Only the label and normal combo styles are listed. Any other MsoComboStyle value returns
		/// the int.MinValue ComboStyle.
		/// </summary>
		public static ComboStyle ToComboStyle(Microsoft.VisualStudio.CommandBars.MsoComboStyle value) {
			switch (value) {
				case Microsoft.VisualStudio.CommandBars.MsoComboStyle.msoComboLabel:
					return ComboStyle.Label;
				case Microsoft.VisualStudio.CommandBars.MsoComboStyle.msoComboNormal:
					return ComboStyle.Normal;
			}
			return unchecked((ComboStyle)int.MinValue);
		}
		/// <summary>
		/// Maps the four OLE usage settings one to one. Neither is a listed member, so it does not
		/// reach the fallback.
		/// </summary>
		public static ControlOLEUsage ToControlOLEUsage(Microsoft.VisualStudio.CommandBars.MsoControlOLEUsage value) {
			switch (value) {
				case Microsoft.VisualStudio.CommandBars.MsoControlOLEUsage.msoControlOLEUsageBoth:
					return ControlOLEUsage.Both;
				case Microsoft.VisualStudio.CommandBars.MsoControlOLEUsage.msoControlOLEUsageClient:
					return ControlOLEUsage.Client;
				case Microsoft.VisualStudio.CommandBars.MsoControlOLEUsage.msoControlOLEUsageNeither:
					return ControlOLEUsage.Neither;
				case Microsoft.VisualStudio.CommandBars.MsoControlOLEUsage.msoControlOLEUsageServer:
					return ControlOLEUsage.Server;
			}
			return unchecked((ControlOLEUsage)int.MinValue);
		}
		/// <summary>
		/// This is the only converter that recognises the fallback value on input. ToMsoControlType
		/// has no case for ControlType.None, so None leaves as (MsoControlType)int.MinValue and
		/// comes back here as None. The trace is None, then int.MinValue, then None.
		/// </summary>
		public static ControlType ToControlType(Microsoft.VisualStudio.CommandBars.MsoControlType value) {
			// The value is cast to int and tested before the switch, because no MsoControlType
			// case lists int.MinValue and the switch alone would send it to the fallback at the
			// end.
			if ((int)value == int.MinValue)
				return ControlType.None;
			switch (value) {
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlActiveX:
					return ControlType.ActiveX;
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlAutoCompleteCombo:
					return ControlType.AutoCompleteCombo;
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlButton:
					return ControlType.Button;
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlButtonDropdown:
					return ControlType.ButtonDropdown;
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlButtonPopup:
					return ControlType.ButtonPopup;
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlComboBox:
					return ControlType.ComboBox;
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlCustom:
					return ControlType.Custom;
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlDropdown:
					return ControlType.Dropdown;
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlEdit:
					return ControlType.Edit;
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlExpandingGrid:
					return ControlType.ExpandingGrid;
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlGauge:
					return ControlType.Gauge;
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlGenericDropdown:
					return ControlType.GenericDropdown;
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlGraphicCombo:
					return ControlType.GraphicCombo;
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlGraphicDropdown:
					return ControlType.GraphicDropdown;
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlGraphicPopup:
					return ControlType.GraphicPopup;
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlGrid:
					return ControlType.Grid;
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlLabel:
					return ControlType.Label;
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlLabelEx:
					return ControlType.LabelEx;
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlOCXDropdown:
					return ControlType.OCXDropdown;
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlPane:
					return ControlType.Pane;
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlPopup:
					return ControlType.Popup;
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlSpinner:
					return ControlType.Spinner;
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlSplitButtonMRUPopup:
					return ControlType.SplitButtonMRUPopup;
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlSplitButtonPopup:
					return ControlType.SplitButtonPopup;
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlSplitDropdown:
					return ControlType.SplitDropdown;
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlSplitExpandingGrid:
					return ControlType.SplitExpandingGrid;
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlWorkPane:
					return ControlType.WorkPane;
			}
			// Any unlisted input other than that exact int.MinValue value still returns
			// (ControlType)int.MinValue, not ControlType.None. Only the fallback produced by
			// ToMsoControlType is folded back into None.
			return unchecked((ControlType)int.MinValue);
		}
		/// <summary>
		/// msoOLEMenuGroupNone is a listed case that returns OLEMenuGroup.None. It is a real group
		/// choice, separate from the int.MinValue result for unknown input.
		/// </summary>
		public static OLEMenuGroup ToOLEMenuGroup(Microsoft.VisualStudio.CommandBars.MsoOLEMenuGroup value) {
			switch (value) {
				case Microsoft.VisualStudio.CommandBars.MsoOLEMenuGroup.msoOLEMenuGroupNone:
					return OLEMenuGroup.None;
				case Microsoft.VisualStudio.CommandBars.MsoOLEMenuGroup.msoOLEMenuGroupFile:
					return OLEMenuGroup.File;
				case Microsoft.VisualStudio.CommandBars.MsoOLEMenuGroup.msoOLEMenuGroupEdit:
					return OLEMenuGroup.Edit;
				case Microsoft.VisualStudio.CommandBars.MsoOLEMenuGroup.msoOLEMenuGroupContainer:
					return OLEMenuGroup.Container;
				case Microsoft.VisualStudio.CommandBars.MsoOLEMenuGroup.msoOLEMenuGroupObject:
					return OLEMenuGroup.Object;
				case Microsoft.VisualStudio.CommandBars.MsoOLEMenuGroup.msoOLEMenuGroupWindow:
					return OLEMenuGroup.Window;
				case Microsoft.VisualStudio.CommandBars.MsoOLEMenuGroup.msoOLEMenuGroupHelp:
					return OLEMenuGroup.Help;
			}
			return unchecked((OLEMenuGroup)int.MinValue);
		}
		/// <summary>
		/// Inverse of ToBarPosition. For each of the seven listed members, converting one way and
		/// then back returns the starting member, for example Floating, then msoBarFloating, then
		/// Floating.
		/// </summary>
		public static Microsoft.VisualStudio.CommandBars.MsoBarPosition ToMsoBarPosition(BarPosition value) {
			switch (value) {
				case BarPosition.Bottom:
					return Microsoft.VisualStudio.CommandBars.MsoBarPosition.msoBarBottom;
				case BarPosition.Floating:
					return Microsoft.VisualStudio.CommandBars.MsoBarPosition.msoBarFloating;
				case BarPosition.Left:
					return Microsoft.VisualStudio.CommandBars.MsoBarPosition.msoBarLeft;
				case BarPosition.MenuBar:
					return Microsoft.VisualStudio.CommandBars.MsoBarPosition.msoBarMenuBar;
				case BarPosition.Popup:
					return Microsoft.VisualStudio.CommandBars.MsoBarPosition.msoBarPopup;
				case BarPosition.Right:
					return Microsoft.VisualStudio.CommandBars.MsoBarPosition.msoBarRight;
				case BarPosition.Top:
					return Microsoft.VisualStudio.CommandBars.MsoBarPosition.msoBarTop;
			}
			// An unlisted BarPosition comes out as the int.MinValue MsoBarPosition. This method
			// returns it without throwing, so the check for that value belongs to the caller
			// before the result is used.
			return unchecked((Microsoft.VisualStudio.CommandBars.MsoBarPosition)int.MinValue);
		}
		/// <summary>
		/// Inverse of ToBarProtection, matching single members only. A local value formed by OR-ing
		/// several protection flags is not split into interop flags; unless it equals one listed
		/// member, it returns the int.MinValue fallback.
		/// </summary>
		public static Microsoft.VisualStudio.CommandBars.MsoBarProtection ToMsoBarProtection(BarProtection value) {
			switch (value) {
				case BarProtection.NoChangeDock:
					return Microsoft.VisualStudio.CommandBars.MsoBarProtection.msoBarNoChangeDock;
				case BarProtection.NoChangeVisible:
					return Microsoft.VisualStudio.CommandBars.MsoBarProtection.msoBarNoChangeVisible;
				case BarProtection.NoCustomize:
					return Microsoft.VisualStudio.CommandBars.MsoBarProtection.msoBarNoCustomize;
				case BarProtection.NoHorizontalDock:
					return Microsoft.VisualStudio.CommandBars.MsoBarProtection.msoBarNoHorizontalDock;
				case BarProtection.NoMove:
					return Microsoft.VisualStudio.CommandBars.MsoBarProtection.msoBarNoMove;
				case BarProtection.NoProtection:
					return Microsoft.VisualStudio.CommandBars.MsoBarProtection.msoBarNoProtection;
				case BarProtection.NoResize:
					return Microsoft.VisualStudio.CommandBars.MsoBarProtection.msoBarNoResize;
				case BarProtection.NoVerticalDock:
					return Microsoft.VisualStudio.CommandBars.MsoBarProtection.msoBarNoVerticalDock;
			}
			return unchecked((Microsoft.VisualStudio.CommandBars.MsoBarProtection)int.MinValue);
		}
		/// <summary>
		/// Inverse of ToBarType. For example, BarType.MenuBar gives msoBarTypeMenuBar, and any
		/// other value gives the int.MinValue MsoBarType.
		/// </summary>
		public static Microsoft.VisualStudio.CommandBars.MsoBarType ToMsoBarType(BarType value) {
			switch (value) {
				case BarType.MenuBar:
					return Microsoft.VisualStudio.CommandBars.MsoBarType.msoBarTypeMenuBar;
				case BarType.Normal:
					return Microsoft.VisualStudio.CommandBars.MsoBarType.msoBarTypeNormal;
				case BarType.Popup:
					return Microsoft.VisualStudio.CommandBars.MsoBarType.msoBarTypePopup;
			}
			return unchecked((Microsoft.VisualStudio.CommandBars.MsoBarType)int.MinValue);
		}
		/// <summary>
		/// Inverse of ToButtonHyperlinkType. ButtonHyperlinkType.None is listed, so it converts to
		/// the interop None member and not to the fallback.
		/// </summary>
		public static Microsoft.VisualStudio.CommandBars.MsoCommandBarButtonHyperlinkType ToMsoCommandBarButtonHyperlinkType(ButtonHyperlinkType value) {
			switch (value) {
				case ButtonHyperlinkType.InsertPicture:
					return Microsoft.VisualStudio.CommandBars.MsoCommandBarButtonHyperlinkType.msoCommandBarButtonHyperlinkInsertPicture;
				case ButtonHyperlinkType.None:
					return Microsoft.VisualStudio.CommandBars.MsoCommandBarButtonHyperlinkType.msoCommandBarButtonHyperlinkNone;
				case ButtonHyperlinkType.Open:
					return Microsoft.VisualStudio.CommandBars.MsoCommandBarButtonHyperlinkType.msoCommandBarButtonHyperlinkOpen;
			}
			return unchecked((Microsoft.VisualStudio.CommandBars.MsoCommandBarButtonHyperlinkType)int.MinValue);
		}
		/// <summary>
		/// Inverse of ToButtonState. Up, Down and Mixed each round-trip unchanged through both
		/// methods.
		/// </summary>
		public static Microsoft.VisualStudio.CommandBars.MsoButtonState ToMsoButtonState(ButtonState value) {
			switch (value) {
				case ButtonState.Down:
					return Microsoft.VisualStudio.CommandBars.MsoButtonState.msoButtonDown;
				case ButtonState.Mixed:
					return Microsoft.VisualStudio.CommandBars.MsoButtonState.msoButtonMixed;
				case ButtonState.Up:
					return Microsoft.VisualStudio.CommandBars.MsoButtonState.msoButtonUp;
			}
			return unchecked((Microsoft.VisualStudio.CommandBars.MsoButtonState)int.MinValue);
		}
		/// <summary>
		/// Inverse of ToButtonStyle. Each of the eight local styles is matched by name, so the
		/// local enum may number its members differently from the interop enum.
		/// </summary>
		public static Microsoft.VisualStudio.CommandBars.MsoButtonStyle ToMsoButtonStyle(ButtonStyle value) {
			switch (value) {
				case ButtonStyle.Automatic:
					return Microsoft.VisualStudio.CommandBars.MsoButtonStyle.msoButtonAutomatic;
				case ButtonStyle.Caption:
					return Microsoft.VisualStudio.CommandBars.MsoButtonStyle.msoButtonCaption;
				case ButtonStyle.Icon:
					return Microsoft.VisualStudio.CommandBars.MsoButtonStyle.msoButtonIcon;
				case ButtonStyle.IconAndCaption:
					return Microsoft.VisualStudio.CommandBars.MsoButtonStyle.msoButtonIconAndCaption;
				case ButtonStyle.IconAndCaptionBelow:
					return Microsoft.VisualStudio.CommandBars.MsoButtonStyle.msoButtonIconAndCaptionBelow;
				case ButtonStyle.IconAndWrapCaption:
					return Microsoft.VisualStudio.CommandBars.MsoButtonStyle.msoButtonIconAndWrapCaption;
				case ButtonStyle.IconAndWrapCaptionBelow:
					return Microsoft.VisualStudio.CommandBars.MsoButtonStyle.msoButtonIconAndWrapCaptionBelow;
				case ButtonStyle.WrapCaption:
					return Microsoft.VisualStudio.CommandBars.MsoButtonStyle.msoButtonWrapCaption;
			}
			return unchecked((Microsoft.VisualStudio.CommandBars.MsoButtonStyle)int.MinValue);
		}
		/// <summary>
		/// Inverse of ToComboStyle. Label and Normal map across; any other ComboStyle gives the
		/// int.MinValue MsoComboStyle.
		/// </summary>
		public static Microsoft.VisualStudio.CommandBars.MsoComboStyle ToMsoComboStyle(ComboStyle value) {
			switch (value) {
				case ComboStyle.Label:
					return Microsoft.VisualStudio.CommandBars.MsoComboStyle.msoComboLabel;
				case ComboStyle.Normal:
					return Microsoft.VisualStudio.CommandBars.MsoComboStyle.msoComboNormal;
			}
			return unchecked((Microsoft.VisualStudio.CommandBars.MsoComboStyle)int.MinValue);
		}
		/// <summary>
		/// Inverse of ToControlOLEUsage. All four usage members round-trip, for example Server,
		/// then msoControlOLEUsageServer, then Server.
		/// </summary>
		public static Microsoft.VisualStudio.CommandBars.MsoControlOLEUsage ToMsoControlOLEUsage(ControlOLEUsage value) {
			switch (value) {
				case ControlOLEUsage.Both:
					return Microsoft.VisualStudio.CommandBars.MsoControlOLEUsage.msoControlOLEUsageBoth;
				case ControlOLEUsage.Client:
					return Microsoft.VisualStudio.CommandBars.MsoControlOLEUsage.msoControlOLEUsageClient;
				case ControlOLEUsage.Neither:
					return Microsoft.VisualStudio.CommandBars.MsoControlOLEUsage.msoControlOLEUsageNeither;
				case ControlOLEUsage.Server:
					return Microsoft.VisualStudio.CommandBars.MsoControlOLEUsage.msoControlOLEUsageServer;
			}
			return unchecked((Microsoft.VisualStudio.CommandBars.MsoControlOLEUsage)int.MinValue);
		}
		/// <summary>
		/// Lists every local control type except ControlType.None, so None and any other unlisted
		/// value fall to the int.MinValue result at the end. ToControlType turns exactly that
		/// result back into None, so a case added here for None would change what ToControlType
		/// receives for None.
		/// </summary>
		public static Microsoft.VisualStudio.CommandBars.MsoControlType ToMsoControlType(ControlType value) {
			switch (value) {
				case ControlType.ActiveX:
					return Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlActiveX;
				case ControlType.AutoCompleteCombo:
					return Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlAutoCompleteCombo;
				case ControlType.Button:
					return Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlButton;
				case ControlType.ButtonDropdown:
					return Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlButtonDropdown;
				case ControlType.ButtonPopup:
					return Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlButtonPopup;
				case ControlType.ComboBox:
					return Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlComboBox;
				case ControlType.Custom:
					return Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlCustom;
				case ControlType.Dropdown:
					return Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlDropdown;
				case ControlType.Edit:
					return Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlEdit;
				case ControlType.ExpandingGrid:
					return Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlExpandingGrid;
				case ControlType.Gauge:
					return Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlGauge;
				case ControlType.GenericDropdown:
					return Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlGenericDropdown;
				case ControlType.GraphicCombo:
					return Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlGraphicCombo;
				case ControlType.GraphicDropdown:
					return Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlGraphicDropdown;
				case ControlType.GraphicPopup:
					return Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlGraphicPopup;
				case ControlType.Grid:
					return Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlGrid;
				case ControlType.Label:
					return Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlLabel;
				case ControlType.LabelEx:
					return Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlLabelEx;
				case ControlType.OCXDropdown:
					return Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlOCXDropdown;
				case ControlType.Pane:
					return Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlPane;
				case ControlType.Popup:
					return Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlPopup;
				case ControlType.Spinner:
					return Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlSpinner;
				case ControlType.SplitButtonMRUPopup:
					return Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlSplitButtonMRUPopup;
				case ControlType.SplitButtonPopup:
					return Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlSplitButtonPopup;
				case ControlType.SplitDropdown:
					return Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlSplitDropdown;
				case ControlType.SplitExpandingGrid:
					return Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlSplitExpandingGrid;
				case ControlType.WorkPane:
					return Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlWorkPane;
			}
			return unchecked((Microsoft.VisualStudio.CommandBars.MsoControlType)int.MinValue);
		}
		/// <summary>
		/// The cases here are in a different order from ToOLEMenuGroup. A switch over constants
		/// does not depend on case order, so cases can be reordered or added anywhere, but each
		/// label may appear only once or the switch will not compile.
		/// </summary>
		public static Microsoft.VisualStudio.CommandBars.MsoOLEMenuGroup ToMsoOLEMenuGroup(OLEMenuGroup value) {
			switch (value) {
				case OLEMenuGroup.Container:
					return Microsoft.VisualStudio.CommandBars.MsoOLEMenuGroup.msoOLEMenuGroupContainer;
				case OLEMenuGroup.Edit:
					return Microsoft.VisualStudio.CommandBars.MsoOLEMenuGroup.msoOLEMenuGroupEdit;
				case OLEMenuGroup.File:
					return Microsoft.VisualStudio.CommandBars.MsoOLEMenuGroup.msoOLEMenuGroupFile;
				case OLEMenuGroup.Help:
					return Microsoft.VisualStudio.CommandBars.MsoOLEMenuGroup.msoOLEMenuGroupHelp;
				case OLEMenuGroup.None:
					return Microsoft.VisualStudio.CommandBars.MsoOLEMenuGroup.msoOLEMenuGroupNone;
				case OLEMenuGroup.Object:
					return Microsoft.VisualStudio.CommandBars.MsoOLEMenuGroup.msoOLEMenuGroupObject;
				case OLEMenuGroup.Window:
					return Microsoft.VisualStudio.CommandBars.MsoOLEMenuGroup.msoOLEMenuGroupWindow;
			}
			return unchecked((Microsoft.VisualStudio.CommandBars.MsoOLEMenuGroup)int.MinValue);
		}
	}
}
