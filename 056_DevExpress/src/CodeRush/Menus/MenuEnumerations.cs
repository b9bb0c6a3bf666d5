/*
 * Defines the enums used by the menu interfaces for bars, buttons, combo boxes and controls. Each
 * starts with Unknown = 0, so a field left at its default reads as Unknown. All other members have
 * explicit numbers, and ButtonStyle also has one alias.
 */
using System;
namespace DevExpress.CodeRush.Menus {
	#region BarPosition
	public enum BarPosition {
		Unknown = 0,
		Bottom = 1,
		Floating = 2,
		Left = 3,
		MenuBar = 4,
		Popup = 5,
		Right = 6,
		Top = 7,
	}//enum
	#endregion

	#region BarProtection
	/// <summary>
	/// Flags lets the values be combined with |, and every member except Unknown is a distinct
	/// power of two; for example, NoMove | NoResize is 16 + 64 = 80. Unknown is 0, so
	/// HasFlag(Unknown) is true for every value and cannot be used as a test.
	/// </summary>
	[Flags]
	public enum BarProtection {
		Unknown = 0,
		NoChangeDock = 1,
		NoChangeVisible = 2,
		NoCustomize = 4,
		NoHorizontalDock = 8,
		NoMove = 16,
		NoProtection = 32,
		NoResize = 64,
		NoVerticalDock = 128,
	}//enum
	#endregion

	#region BarType
	/// <summary>
	/// BarType and BarPosition both have MenuBar and Popup members, but with different numbers (1
	/// and 3 here, 4 and 5 in BarPosition), so a value of one enum must not be cast to the other.
	/// </summary>
	public enum BarType {
		Unknown  = 0,
		MenuBar  = 1,
		Normal  = 2,
		Popup  = 3,
	}//enum
	#endregion

	#region ButtonHyperlinkType
	public enum ButtonHyperlinkType {
		Unknown = 0,
		InsertPicture = 1,
		None = 2,
		Open = 3,
	}//enum
	#endregion

	#region ButtonState
	public enum ButtonState {
		Unknown	= 0,
		Down = 1,
		Mixed = 2,
		Up = 3,
	}//enum
	#endregion

	#region ButtonStyle
	public enum ButtonStyle {
		Unknown	= 0,
		Automatic = 1,
		Caption	= 2,
		Icon = 3,
		IconAndCaption = 4,
		IconAndCaptionBelow	= 5,
		IconAndWrapCaption = 6,
		IconAndWrapCaptionBelow	= 7,
		WrapCaption	= 8,
		/// <summary>The same as IconAndCaption: the caption shows beside the icon.</summary>
		CaptionAlways = IconAndCaption,
	}//enum
	#endregion

	#region ComboStyle
	public enum ComboStyle {
		Unknown	= 0,
		Label = 1,
		Normal = 2,
	}//enum
	#endregion

	#region ControlOLEUsage
	public enum ControlOLEUsage {
		Unknown	= 0,
		Both = 1,
		Client = 2,
		Neither	= 3,
		Server = 4,
	}//enum
	#endregion

	#region ControlType
	/// <summary>
	/// The values run from 0 to 29 without gaps, and CustomControl takes 29, the number after
	/// WorkPane.
	/// </summary>
	public enum ControlType {
		Unknown	= 0,
		None = 1,
		ActiveX = 2,
		AutoCompleteCombo = 3,
		Button = 4,
		ButtonDropdown	= 5,
		ButtonPopup	= 6,
		ComboBox = 7,
		Custom = 8,
		Dropdown = 9,
		Edit = 10,
		ExpandingGrid = 11,
		Guage = 12,
		GenericDropdown = 13,
		GraphicCombo = 14,
		GraphicDropdown	= 15,
		GraphicPopup = 16,
		Grid = 17,
		Label =	18,
		LabelEx	= 19,
		OCXDropdown	= 20,
		Pane = 21,
		Popup =	22,
		Spinner = 23,
		SplitButtonMRUPopup	= 24,
		SplitButtonPopup = 25,
		SplitDropdown =	26,
		SplitExpandingGrid = 27,
		WorkPane = 28,
		/// <summary>
		/// The IDE's own custom control; Custom stands for any control type where a control is looked up.
		/// </summary>
		CustomControl = 29,
	}//enum
	#endregion

	#region OLEMenuGroup
	public enum OLEMenuGroup {
		Unknown	= 0,
		Container = 1,
		Edit = 2,
		File = 3,
		Help = 4,
		None = 5,
		Object = 6,
		Window = 7,
	}//enum
	#endregion
}//namespace
